/*
 * Reads a time band from 4 bytes: two 2-byte values, start then end, each turned into a TimeSpan
 * by Utils.ConverterNumeroParaHora.
 */
using System;

namespace Tallania.Entidades
{
    public class FaixaHoraria : TratamentoEntidade
    {
        public FaixaHoraria(ref byte[] array)
        {
            HoraInicial = Utils.ConverterNumeroParaHora(BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0));
            HoraFinal = Utils.ConverterNumeroParaHora(BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0));
        }

        public TimeSpan HoraInicial { get; set; }

        public TimeSpan HoraFinal { get; set; }
    }
}
