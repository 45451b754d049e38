using System;
using System.Threading;
using Tallania.DriverCliente;
using Tallania.Entidades;


namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>
    /// Classe que representa a mensagem recebida R06_17 do protocolos senior
    /// </summary>
    public class M06_17ColetaBio : MsgRespostaSenior
    {

        /// <summary>
        /// Método construtor da classe M06_17ColetaBio
        /// </summary>
        public M06_17ColetaBio()
            : base()
        {
            // This message asks for a reply to the sender once it has been received.
            this.RespondeMensagemRecebida = true;
        }


        /// <summary>
        /// Metodo que envia uma informação para uma Thread tratar. 
        /// </summary>
        public override void FormarRetorno()
        {
            try
            {

                // Copies the message into a new object so the pool thread works on its own copy.
                M06_17ColetaBio msg = new M06_17ColetaBio();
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

                System.Threading.Thread.Sleep(1);
                M06_17ColetaBio mensagem = (M06_17ColetaBio)o;



                byte numero = mensagem.Numero;

                byte[] Conteudo = new byte[mensagem.Conteudo.Length];

                Array.Copy(mensagem.Conteudo, Conteudo, mensagem.Conteudo.Length);
                // Only the first 4 bytes, the device id, are read.
                Int32 idDispositivo = BitConverter.ToInt32((DeslocaArrayBytesNumeros(ref Conteudo, 4)), 0);


                Driver.RaiseM06_17ColetaBio(numero, idDispositivo);

            }
            catch (Exception ex)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M06_17ColetaBio -> " + ex.Message));
                // A rethrow on a pool thread would end the process, so the error is only logged.
            }

        }

    }

}
