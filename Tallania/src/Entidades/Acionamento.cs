/*
 * Reads an activation record from a byte array in fixed order: 4-byte device id, 1-byte event
 * type, 2-byte activation code, 4-byte output device, 4-byte time and 1-byte Dependente value, 16
 * bytes in all.
 */
namespace Tallania.Entidades
{
    public class Acionamento : TratamentoEntidade
    {
        /// <summary>
        /// The array is passed by ref to each read, so the caller sees it as the reads leave it.
        /// </summary>
        public Acionamento(ref byte[] array)
        {
            DeviceId = System.BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            TipoEvento = DeslocaArrayBytesNumeros(ref array, 1)[0];
            CodigoAcionamento = System.BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
            DispositivoSaida = System.BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            TempoAcionamento = System.BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            Dependente = DeslocaArrayBytesNumeros(ref array, 1)[0];
        }

        public int DeviceId { get; set; }
        public byte TipoEvento { get; set; }
        public short CodigoAcionamento { get; set; }
        public int TempoAcionamento { get; set; }
        public int DispositivoSaida { get; set; }
        public byte Dependente { get; set; }
    }
}
