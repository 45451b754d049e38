/*
 * Holds one biometric reply record, made of a status byte, a payload buffer and a request number;
 * the request handlers below read it from the device's queue.
 */
namespace DriverAcessoService.Acesso.Entidades
{
    public class BilheteBio
    {
        private byte resposta;

        public byte Resposta
        {
            get { return resposta; }
            set { resposta = value; }
        }

        /// <summary>
        /// It starts as 14 zero bytes. The setter replaces the whole array, so the length is
        /// whatever the caller last assigned.
        /// </summary>
        private byte[] retorno = new byte[14];

        public byte[] Retorno
        {
            get { return retorno; }
            set { retorno = value; }
        }

        private int requisicao;

        public int Requisicao
        {
            get { return requisicao; }
            set { requisicao = value; }
        }
    }
}
