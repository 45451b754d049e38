using System;
using System.Threading;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>
    /// Tipo: 0x00, subtipo 0x00
    /// o retorno esperado será um ACK da mensagem enviada.
    /// Resposta da ultima mensagem solicitada
    /// </summary>
    public class R00_00Ack : MsgRespostaSenior
    {
        /// <summary>
        /// Monta o retorno resposta a uma solicitação
        /// </summary>
        public override void FormarRetorno()
        {
            try
            {
                R00_00Ack ack = new R00_00Ack();

                ack.Conteudo = this.Conteudo;
                ack.Numero = this.Numero;
                ack.BufferOriginal = this.BufferOriginal;
                ack.TamanhoCabecalho = this.TamanhoCabecalho;
                ack.Mensagem = this.Mensagem;
                ack.TamanhoMensagem = this.TamanhoMensagem;

                // The copy is handed to the pool so that Driver.RaiseR00_00Ack runs off the
                // receiving thread.
                ThreadPool.QueueUserWorkItem(ExecutarThread, ack);
            }
            catch (Exception ex)
            {
                // This failure is logged and then rethrown; failures inside the worker are only
                // logged.
                LOGManager.GetInstance().GravaLogException(new Exception("R00_00Ack -> " + ex.Message));
                throw ex;
            }
        }

        private void ExecutarThread(Object o)
        {
            try
            {
                R00_00Ack ack = (R00_00Ack)o;
                byte numero = ack.Numero;
                
                Driver.RaiseR00_00Ack(numero);
            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("R00_00Ack -> " + ex.Message));
            }
        }
    }
}
