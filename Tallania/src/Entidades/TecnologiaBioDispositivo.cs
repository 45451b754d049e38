/*
 * Reads one biometric technology entry for a device from 5 bytes: a 1-byte code (0–255), then the
 * maximum and minimum levels as 2-byte Int16 values, in that order.
 */
using System;

namespace Tallania.Entidades
{
    public class TecnologiaBioDispositivo : TratamentoEntidade
    {
        private int codigo;
        private Int16 maximoNivel;
        private Int16 minimoNivel;

        public TecnologiaBioDispositivo(ref Byte[] array)
        {
            codigo = DeslocaArrayBytes(ref array, 1)[0];
            // Swapping these two reads would exchange the maximum and minimum levels.
            maximoNivel = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
            minimoNivel = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
        }

        public int Codigo
        {
            get { return codigo; }
            set { codigo = value; }
        }

        public Int16 MaximoNivel
        {
            get { return maximoNivel; }
            set { maximoNivel = value; }
        }

        public Int16 MinimoNivel
        {
            get { return minimoNivel; }
            set { minimoNivel = value; }
        }
    }
}
