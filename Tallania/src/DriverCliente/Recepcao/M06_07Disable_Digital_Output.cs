using System;



using System.Threading;

using Tallania.DriverCliente;





namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>

    /// Classe que representa a mensagem recebida R06_07 do protocolos senior

    /// </summary>

    public class M06_07Disable_Digital_Output : MsgRespostaSenior
    {

        /// <summary>

        /// Metodo que envia uma informação para uma Thread tratar. 

        /// </summary>

        public override void FormarRetorno()
        {
            try
            {

                // Copies the message into a new object so the pool thread works on its own copy.
                M06_07Disable_Digital_Output msg = new M06_07Disable_Digital_Output();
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
                M06_07Disable_Digital_Output mensagem = (M06_07Disable_Digital_Output)o;



                byte numero = mensagem.Numero;

                byte[] Conteudo = new byte[mensagem.Conteudo.Length];

                // Work on a copy, because the shift helper removes the bytes it reads from the
                // buffer.
                Array.Copy(mensagem.Conteudo, Conteudo, mensagem.Conteudo.Length);



                // The 4-byte device id is read through the Numeros helper, which handles the byte
                // order of the number.
                Int32 id_Dispositivo = BitConverter.ToInt32((DeslocaArrayBytesNumeros(ref Conteudo, 4)), 0);



                Driver.RaiseM06_07DesabilitarSaida(numero, id_Dispositivo);

            }
            catch (Exception ex)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M06_07Disable_Digital_Output -> " + ex.Message));

            }

        }

    }

}
