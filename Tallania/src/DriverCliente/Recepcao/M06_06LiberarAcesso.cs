using System;



using System.Threading;

using Tallania.DriverCliente;





namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>

    /// Classe que representa a mensagem recebida R06_06 do protocolos senior

    /// </summary>

    public class M06_06LiberarAcesso : MsgRespostaSenior
    {

        /// <summary>

        /// Metodo que envia uma informação para uma Thread tratar. 

        /// </summary>

        public override void FormarRetorno()
        {
            try
            {

                // Copies the message into a new object so the pool thread works on its own copy.
                M06_06LiberarAcesso msg = new M06_06LiberarAcesso();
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
                M06_06LiberarAcesso mensagem = (M06_06LiberarAcesso)o;



                byte numero = mensagem.Numero;

                byte[] Conteudo = new byte[mensagem.Conteudo.Length];

                Array.Copy(mensagem.Conteudo, Conteudo, mensagem.Conteudo.Length);
                // The first 4 bytes hold the device id; bytes after it are not read.
                Int32 id_Dispositivo = BitConverter.ToInt32((DeslocaArrayBytesNumeros(ref Conteudo, 4)), 0);

                Driver.RaiseM06_06LiberaAcesso(numero, id_Dispositivo);

            }
            catch (Exception ex)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M06_06LiberarAcesso -> " + ex.Message));
                // The exception is only logged here, as a rethrow on a pool thread ends the process.
            }

        }

    }

}
