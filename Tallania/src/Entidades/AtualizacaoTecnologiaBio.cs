/*
 * Reads one biometric technology update from a byte stream: an operation byte and a technology
 * byte, a 16-bit maximum and minimum, a 16-bit reader count, then one 32-bit device code per
 * reader.
 */
using System;
using System.Collections.Generic;

namespace Tallania.Entidades
{
    public class AtualizacaoTecnologiaBio : TratamentoEntidade
    {
        private byte operacao;
        public byte Operacao
        {
            get { return operacao; }
            set { operacao = value; }
        }
        private byte tecnologia;
        public byte Tecnologia
        {
            get { return tecnologia; }
            set { tecnologia = value; }
        }
        private short maximoAceitavel;
        public short MaximoAceitavel
        {
            get { return maximoAceitavel; }
            set { maximoAceitavel = value; }
        }
        private short minimoAceitavel;
        public short MinimoAceitavel
        {
            get { return minimoAceitavel; }
            set { minimoAceitavel = value; }
        }
        private List<Int32> dispositivos = new List<int>();
        public List<Int32> Dispositivos
        {
            get { return dispositivos; }
            set { dispositivos = value; }
        }

        /// <summary>
        /// The parameterless constructor leaves Dispositivos as an empty list.
        /// </summary>
        public AtualizacaoTecnologiaBio() { }

        public AtualizacaoTecnologiaBio(ref Byte[] array)
        {
            operacao = DeslocaArrayBytes(ref array, 1)[0];
            tecnologia = DeslocaArrayBytes(ref array, 1)[0];
            maximoAceitavel = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
            minimoAceitavel = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
            int qtdLeitores = Convert.ToInt32(BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0));
            // Each device code needs four bytes, so the count may not exceed a quarter of the
            // remaining bytes; for example, 20 bytes left allow at most 5. A negative count is
            // rejected as well.
            if (qtdLeitores < 0 || qtdLeitores > array.Length / 4)
                throw new ArgumentOutOfRangeException("array", "Quantidade de leitores inválida: " + qtdLeitores);
            for (int i = 0; i < qtdLeitores; i++)
            {
                dispositivos.Add(BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0));
            }
        }
    }
}
