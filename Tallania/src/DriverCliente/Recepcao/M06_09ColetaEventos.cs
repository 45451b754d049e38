/*
 * Parses a received payload into one ItemColetaEventos on a pool thread and raises
 * RaiseM06_09Coleta with the message number. FormarRetorno snapshots the fields into a new
 * instance and queues ExecutarThread, which reads from a private copy of the content. Failures are
 * logged, not thrown.
 */
using System;
using System.Threading;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Recepcao
{
    public class M06_09ColetaEventos : MsgRespostaSenior
    {
        public M06_09ColetaEventos()
            : base()
        {
            this.RespondeMensagemRecebida = true;
        }

        public override void FormarRetorno()
        {
            try
            {
                M06_09ColetaEventos resposta = new M06_09ColetaEventos();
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
                M06_09ColetaEventos resposta = (M06_09ColetaEventos)o;
                Byte numero = resposta.Numero;
                Byte[] conteudo = new Byte[resposta.Conteudo.Length];
                Array.Copy(resposta.Conteudo, conteudo, resposta.Conteudo.Length);
                // Only one item is read. It takes 28 bytes: a 4-byte device, two 4-byte dates and
                // two 8-byte NSR values. Any bytes past these are ignored.
                ItemColetaEventos item  = new ItemColetaEventos(ref conteudo);
                Driver.RaiseM06_09Coleta(numero, item);
            }
            catch (Exception e)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M06_09ColetaEventos -> " + e.Message));
            }
        }
    }
}
