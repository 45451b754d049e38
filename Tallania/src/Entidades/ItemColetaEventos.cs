/*
 * Describes a collection range for one device: the device id, start and end dates, and start and
 * end NSR values. The ref constructor reads a fixed 28-byte layout in order from the caller's
 * array. The parameterless constructor leaves zeros and DateTime.MinValue.
 */
using System;

namespace Tallania.Entidades
{
    public class ItemColetaEventos : TratamentoEntidade
    {
        private Int32 dispositivo;
        private DateTime dataInicial;
        private DateTime dataFinal;
        private Int64 nsrInicial;
        private Int64 nsrFinal;

        public ItemColetaEventos()
        {
        }

        public ItemColetaEventos(ref Byte[] array)
        {
            this.dispositivo = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            // Dates arrive here as 4-byte Int32 values, while DispositivoGerenciador reads its
            // dates as 8-byte Int64 values before the same conversion helper.
            this.dataInicial = Utils.ConverterNumeroParaData(BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0));
            this.dataFinal = Utils.ConverterNumeroParaData(BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0));
            // Each NSR value is 8 bytes. NsrFinal is assigned through its property, which sets the
            // same field.
            this.nsrInicial = BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0);
            this.NsrFinal = BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0);
        }

        public Int32 Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }
        public DateTime DataInicial
        {
            get { return dataInicial; }
            set { dataInicial = value; }
        }
        public DateTime DataFinal
        {
            get { return dataFinal; }
            set { dataFinal = value; }
        }
        public Int64 NsrInicial
        {
            get { return nsrInicial; }
            set { nsrInicial = value; }
        }
        public Int64 NsrFinal
        {
            get { return nsrFinal; }
            set { nsrFinal = value; }
        }
    }
}
