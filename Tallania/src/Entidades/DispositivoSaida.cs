/*
 * Output device entity that reads its output id from 4 bytes, then a one-byte default value, from
 * the front of a received array.
 */
using System;

namespace Tallania.Entidades
{
    public class DispositivoSaida : Dispositivo
    {
        public Int32 IdSaida { get; set; }
        public Byte ValorDefault { get; set; }

        public override void TratarDispositivo(ref byte[] array)
        {
            IdSaida = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            ValorDefault = DeslocaArrayBytes(ref array, 1)[0];
        }
    }
}
