/*
 * Builds an access message for one device from a received byte buffer. The constructor reads the
 * event code, the text and two display flags in that order through the inherited
 * TratamentoEntidade helpers. The device code comes from the caller, not from the buffer.
 */
using System;
using System.Text;

namespace Tallania.Entidades
{
    public class MensagemAcesso : TratamentoEntidade
    {
        private Int32 evento;
        private string mensagem;
        private bool exibeDataHora;
        private bool exibeCartao;
        private Int32 codigoDispositivo;

        public MensagemAcesso(ref byte[] array, int dispositivo)
        {
            // The two bytes are read as Int16 and widened, so the event code stays within -32768
            // to 32767.
            this.Evento = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
            // One length byte, so the text is 0 to 255 bytes. For a length of 5 the constructor
            // consumes 2 + 1 + 5 + 1 + 1 = 10 bytes in all.
            int tamanhoMen = DeslocaArrayBytes(ref array, 1)[0];
            this.mensagem = Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamanhoMen));
            // Convert.ToBoolean treats any nonzero byte as true.
            this.exibeDataHora = Convert.ToBoolean(DeslocaArrayBytes(ref array, 1)[0]);
            this.ExibeCartao = Convert.ToBoolean(DeslocaArrayBytes(ref array, 1)[0]);
            this.codigoDispositivo = dispositivo;
        }

        #region propriedades
        public Int32 Evento
        {
            get
            {
                return evento;
            }
            set
            {
                evento = value;
            }
        }

        public string Mensagem
        {
            get
            {
                return mensagem;
            }
            set
            {
                mensagem = value;
            }
        }

        public bool ExibeDataHora
        {
            get
            {
                return exibeDataHora;
            }
            set
            {
                exibeDataHora = value;
            }
        }

        public bool ExibeCartao
        {
            get
            {
                return exibeCartao;
            }
            set
            {
                exibeCartao = value;
            }
        }

        public Int32 CodigoDispositivo
        {
            get
            {
                return codigoDispositivo;
            }
            set
            {
                codigoDispositivo = value;
            }
        }
        #endregion
    }
}
