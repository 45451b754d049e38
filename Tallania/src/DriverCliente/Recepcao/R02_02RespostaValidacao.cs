/*
 * Receives the answer to an access validation request. It builds a RespostaAcesso from the content
 * on a pool thread and passes it, with the message number, to
 * Driver.RaiseR02_02RespostaValidacaoAcesso.
 */
using System;
using Tallania.Entidades;
using System.Threading;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>
    /// Tipo: 0x02, Subtipo: 0x02
    /// Classe 0x02 para Resposta de um acesso informado pelo 0x02 0x01
    /// </summary>
    public class R02_02RespostaValidacao : MsgRespostaSenior
    {
        /// <summary>
        /// Monta o retorno resposta a uma solicitação
        /// </summary>
        public override void FormarRetorno()
        {
            try
            {
                R02_02RespostaValidacao resposta = new R02_02RespostaValidacao();

                resposta.Conteudo = this.Conteudo;
                resposta.Numero = this.Numero;
                resposta.BufferOriginal = this.BufferOriginal;
                resposta.TamanhoCabecalho = this.TamanhoCabecalho;
                resposta.Mensagem = this.Mensagem;
                resposta.TamanhoMensagem = this.TamanhoMensagem;

                // Queues a copy that carries the received fields, so RespostaAcesso is built off
                // the caller's thread.
                ThreadPool.QueueUserWorkItem(ExecutarThread, resposta);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private readonly object balanceLock = new object();
        private void ExecutarThread(Object o)
        {
            try
            {
                R02_02RespostaValidacao msg = (R02_02RespostaValidacao)o;

                byte numero = msg.Numero;

                Byte[] array = new Byte[msg.Conteudo.Length];
                // RespostaAcesso reads from this copy by ref, which leaves msg.Conteudo untouched.
                Array.Copy(msg.Conteudo, array, msg.Conteudo.Length);



                RespostaAcesso entidade = new RespostaAcesso(ref array);
                

                Driver.RaiseR02_02RespostaValidacaoAcesso(numero, entidade);

                
            }
            catch (Exception ex)
            {
                // A parse failure writes two log entries, one marking the content as outside the
                // expected protocol and one naming this class. No event is raised.
                LOGManager.GetInstance().GravaLogException(new Exception("Mensagem fora do Protocolo VII da Senior \n\r" + ex.Message));
                LOGManager.GetInstance().GravaLogException(new Exception("R02_02RespostaValidacao -> " + ex.Message));
            }
        }
    }
}
