using System;



using System.Threading;

using Tallania.DriverCliente;





namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>

    /// Classe que representa a mensagem recebida R05_09 do protocolos senior

    /// </summary>

    public class M05_09StatusListaCartao : MsgRespostaSenior
    {

        /// <summary>

        /// Metodo que envia uma informação para uma Thread tratar. 

        /// </summary>

        public override void FormarRetorno()
        {
            try
            {

                // Copies the message into a new object so the pool thread works on its own copy.
                M05_09StatusListaCartao msg = new M05_09StatusListaCartao();
                msg.Conteudo = this.Conteudo;
                msg.Numero = this.Numero;
                msg.BufferOriginal = this.BufferOriginal;
                msg.TamanhoCabecalho = this.TamanhoCabecalho;
                msg.Mensagem = this.Mensagem;
                msg.TamanhoMensagem = this.TamanhoMensagem;
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), msg);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        /// <summary>

        /// Metodo que executa em uma Thread e chama um evento que contem suas informacoes para os clientes.

        /// Metodo que trata informacoes de uma mensagem recebida.

        /// </summary>

        /// <param name="o">Classe que contem as informações da mensagem recebida.</param>

        private void ExecutarThread(object o)
        {

            try
            {

                Thread.Sleep(1);
                M05_09StatusListaCartao mensagem = (M05_09StatusListaCartao)o;



                byte numero = mensagem.Numero;
                byte[] Conteudo = new byte[mensagem.Conteudo.Length];

                Array.Copy(mensagem.Conteudo, Conteudo, mensagem.Conteudo.Length);


                // The status byte must be taken first, because every read removes bytes from the
                // front of the buffer.
                Int32 status = Convert.ToInt32(DeslocaArrayBytes(ref Conteudo, 1)[0]);

                // The device id comes after the status byte, so changing the order of these reads
                // would shift every field.
                Int32 dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);

                Driver.RaiseM05_09StatusLista(numero, dispositivo, status);

            }
            catch (Exception ex)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M05_09StatusListaCartao -> " + ex.Message));

            }

        }

    }

}
