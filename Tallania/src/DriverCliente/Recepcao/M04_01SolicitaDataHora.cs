/*
 * Handles a received message by reading one 32-bit number from its content and raising
 * RaiseM04_01SolicitaData with the message number. FormarRetorno snapshots the received fields
 * into a new instance and queues ExecutarThread on the thread pool, so it returns before any
 * parsing happens. ExecutarThread works on a private copy of the content and logs failures instead
 * of throwing them.
 */
using System;
using System.Threading;

namespace Tallania.DriverCliente.Recepcao
{
    public class M04_01SolicitaDataHora : MsgRespostaSenior
    {
        public M04_01SolicitaDataHora()
            : base()
        {
            this.RespondeMensagemRecebida = true;
        }

        public override void FormarRetorno()
        {
            try
            {
                // The work item reads its data from this new instance, not from the instance that
                // received the message.
                M04_01SolicitaDataHora resposta = new M04_01SolicitaDataHora();
                resposta.Conteudo = this.Conteudo;
                resposta.Numero = this.Numero;
                resposta.BufferOriginal = this.BufferOriginal;
                resposta.TamanhoCabecalho = this.TamanhoCabecalho;
                resposta.Mensagem = this.Mensagem;
                resposta.TamanhoMensagem = this.TamanhoMensagem;
                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), resposta);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void ExecutarThread(object o)
        {
            try
            {
                Thread.Sleep(1);
                M04_01SolicitaDataHora resposta = (M04_01SolicitaDataHora)o;
                Byte numero = resposta.Numero;
                // The content is copied because the read helper takes the array by ref; reads then
                // act on the copy, and the shared Conteudo array keeps its bytes.
                Byte[] conteudo = new Byte[resposta.Conteudo.Length];
                Array.Copy(resposta.Conteudo, conteudo, resposta.Conteudo.Length);
                // The first 4 bytes of the copy are taken as the Int32 passed to the event.
                Int32 resultado = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                Driver.RaiseM04_01SolicitaData(numero, resultado);
            }
            catch (Exception e)
            {
                // Logged so failures on the pool thread are recorded.
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M04_01SolicitaDataHora -> " + e.Message));
            }
        }
    }
}
