using System;



using System.Threading;

using Tallania.DriverCliente;





namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>

    /// Classe que representa a mensagem recebida R00_06 do protocolos senior

    /// </summary>

    public class R00_06ComandoDesconhecido : MsgRespostaSenior
    {

        /// <summary>

        /// Metodo que envia uma informação para uma Thread tratar. 

        /// </summary>

        public override void FormarRetorno()
        {
            try
            {

                // Copies the message into a new object so the thread works on its own copy.
                R00_06ComandoDesconhecido msg = new R00_06ComandoDesconhecido();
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
                R00_06ComandoDesconhecido mensagem = (R00_06ComandoDesconhecido)o;



                byte numero = mensagem.Numero;

                // this.Mensagem is read from the handler instance, not from the copied mensagem;
                // both hold the same value.
                Driver.RaiseR00_06ComandoDesconhecido(numero, this.Mensagem);

            }
            catch (Exception ex)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("R00_06ComandoDesconhecido -> " + ex.Message));

            }

        }

    }

}
