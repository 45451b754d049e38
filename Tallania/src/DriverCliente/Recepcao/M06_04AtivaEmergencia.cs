using System;



using System.Threading;

using Tallania.DriverCliente;





namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>
    /// Command to turn on emergency mode for the device given by the first 4 bytes.
    /// </summary>
    public class M06_04AtivaEmergencia : MsgRespostaSenior
    {

        /// <summary>

        /// Metodo que envia uma informação para uma Thread tratar. 

        /// </summary>

        public override void FormarRetorno()
        {
            try
            {

                // Copies the message into a new object so the pool thread works on its own copy.
                M06_04AtivaEmergencia msg = new M06_04AtivaEmergencia();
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
                M06_04AtivaEmergencia mensagem = (M06_04AtivaEmergencia)o;



                byte numero = mensagem.Numero;
                byte[] Conteudo = new byte[mensagem.Conteudo.Length];

                Array.Copy(mensagem.Conteudo, Conteudo, mensagem.Conteudo.Length);


                // Work on a copy, because the helper removes the bytes it reads.
                Int32 dispositivo = BitConverter.ToInt32((DeslocaArrayBytesNumeros(ref Conteudo, 4)), 0);






                Driver.RaiseM06_04Emergencia(numero, dispositivo);

            }
            catch (Exception ex)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M06_04AtivaEmergencia -> " + ex.Message));

            }

        }

    }

}
