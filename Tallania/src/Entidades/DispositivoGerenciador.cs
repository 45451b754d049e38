/*
 * Describes a managing device and fills itself from a byte record in TratarDispositivo. The parse
 * reads fields strictly in order from the array passed by ref, each read moving past the bytes it
 * took. Text fields carry a one-byte length prefix and are decoded with the platform default
 * encoding. Multi-byte numbers go through DeslocaArrayBytesNumeros, while single bytes and text go
 * through DeslocaArrayBytes. The parse never touches DispositivoFilho, and it appends to
 * MessagemAcesso.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Tallania.Entidades
{
    public class DispositivoGerenciador : Dispositivo
    {
        private String ip;
        private String numeroSerial;
        private String mensagemPadrao;
        private Int16 gmt;
        private DateTime inicioHorarioVerao;
        private DateTime fimHorarioVerao;
        private Int32 tempoBurla;
        private String mascaraCartao;
        private Boolean bloqueiaTeclado;
        private Empresa empresa;
        private List<Dispositivo> dispositivoFilho = new List<Dispositivo>();
        /// <summary>
        /// Both lists start empty. TratarDispositivo appends without clearing, so parsing twice
        /// into one instance doubles the access messages.
        /// </summary>
        private List<MensagemAcesso> messagemAcesso = new List<MensagemAcesso>();

        public DispositivoGerenciador()
        {
        }

        #region Propriedades

        public String Ip
        {
            get { return ip; }
            set { ip = value; }
        }

        public String NumeroSerial
        {
            get { return numeroSerial; }
            set { numeroSerial = value; }
        }

        public String MensagemPadrao
        {
            get { return mensagemPadrao; }
            set { mensagemPadrao = value; }
        }

        public Int16 Gmt
        {
            get { return gmt; }
            set { gmt = value; }
        }

        public DateTime InicioHorarioVerao
        {
            get { return inicioHorarioVerao; }
            set { inicioHorarioVerao = value; }
        }

        public DateTime FimHorarioVerao
        {
            get { return fimHorarioVerao; }
            set { fimHorarioVerao = value; }
        }

        public Int32 TempoBurla
        {
            get { return tempoBurla; }
            set { tempoBurla = value; }
        }

        public String MascaraCartao
        {
            get { return mascaraCartao; }
            set { mascaraCartao = value; }
        }

        public Boolean BloqueiaTeclado
        {
            get { return bloqueiaTeclado; }
            set { bloqueiaTeclado = value; }
        }

        public Empresa Empresa
        {
            get { return empresa; }
            set { empresa = value; }
        }

        public List<Dispositivo> DispositivoFilho
        {
            get { return dispositivoFilho; }
            set { dispositivoFilho = value; }
        }

        public List<MensagemAcesso> MessagemAcesso
        {
            get { return messagemAcesso; }
            set { messagemAcesso = value; }
        }

        #endregion

        public override void TratarDispositivo(ref Byte[] array)
        {
            Int32 qtd;

            this.Ip = this.DeslocaArrayBytes(ref array, 1)[0] + "." +
                this.DeslocaArrayBytes(ref array, 1)[0] + "." +
                this.DeslocaArrayBytes(ref array, 1)[0] + "." +
                this.DeslocaArrayBytes(ref array, 1)[0];

            // The Empresa constructor reads its own bytes, and parsing continues right after them.
            this.Empresa = new Empresa(ref array);

            // The length prefix is one byte, so each of these strings is at most 255 bytes, and a
            // length of 0 gives an empty string.
            qtd = this.DeslocaArrayBytes(ref array, 1)[0];
            this.numeroSerial = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, qtd));

            qtd = this.DeslocaArrayBytes(ref array, 1)[0];
            this.mensagemPadrao = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, qtd));

            // gmt is 2 bytes. The summer-time start and end are 8 bytes each, passed as Int64 to
            // ConverterNumeroParaData, and tempoBurla is 4 bytes.
            this.gmt = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            this.inicioHorarioVerao = Utils.ConverterNumeroParaData(BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0));
            this.fimHorarioVerao = Utils.ConverterNumeroParaData(BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0));
            this.tempoBurla = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            qtd = this.DeslocaArrayBytes(ref array, 1)[0];
            this.MascaraCartao = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, qtd));
            // Four bytes are read and discarded to reach the keyboard flag.
            this.DeslocaArrayBytes(ref array, 4);
            // Any nonzero byte sets BloqueiaTeclado to true.
            this.BloqueiaTeclado = Convert.ToBoolean(this.DeslocaArrayBytes(ref array, 1)[0]);

            // The access-message count is a signed 2-byte value, so zero or a negative count adds
            // none. Each MensagemAcesso receives DeveciId and reads its own bytes.
            qtd = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);

            for (int i = 0; i < qtd; i++)
            {
                this.MessagemAcesso.Add(new MensagemAcesso(ref array, this.DeveciId));
            }
        }
    }
}
