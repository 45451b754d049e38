/*
 * Handles a received reply that lists biometric person records. FormarRetorno copies the message
 * fields into a new instance and queues it on the thread pool. ExecutarThread then parses a record
 * count and that many records from the content, and raises the driver event with the message
 * number and the list.
 */
using System;
using System.Collections.Generic;
namespace Tallania.DriverCliente.Recepcao{


   public class R05_16RespostaRequisicaoBio : MsgRespostaSenior
    {

        public override void FormarRetorno()
        {
            try
            {


                // The worker gets a separate instance; its Conteudo refers to the same array as
                // this one, not a copy.
                R05_16RespostaRequisicaoBio msg = new R05_16RespostaRequisicaoBio();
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
                R05_16RespostaRequisicaoBio mensagem = (R05_16RespostaRequisicaoBio)o;



                byte numero = mensagem.Numero;

                byte[] Conteudo = new byte[mensagem.Conteudo.Length];

                // Parsing passes the local copy by ref, so the shared Conteudo array is left as
                // received.
                Array.Copy(mensagem.Conteudo, Conteudo, mensagem.Conteudo.Length);

                var pessoas = new List<Tallania.Entidades.PessoasBio>();

                // The first 4 bytes give the record count. Each PessoasBio constructor then reads
                // its own record from the front of the same array, so records must be read in
                // sequence.
                Int32 length = BitConverter.ToInt32((DeslocaArrayBytesNumeros(ref Conteudo, 4)), 0);

                for (int i = 0; i < length; i++)
                {
                    pessoas.Add(new Entidades.PessoasBio(ref Conteudo));

                }

                Driver.RaiseR05_16RespostaRequisicaoBio(numero, pessoas);


            }
            catch (Exception ex)
            {
                // When parsing fails, the error is logged and no event is raised for this message.
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("R05_16RespostaRequisicaoBio -> " + ex.Message));
            }
        }

    }

}
