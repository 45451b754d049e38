/*
 * Handles the person update message. FormarRetorno copies the received fields into a new instance
 * and queues it on the thread pool. There ExecutarThread reads a device code, an operation byte
 * and an Empregado record, in that order, and passes all three with the message number to
 * Driver.RaiseM05_31AtualizaPessoa. The copy keeps the single registered instance from
 * Utils.GetRespostaSenior free for the next message.
 */
using System;
using System.Security;
using System.Threading;
using Tallania.Entidades;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public class M05_31AtualizaPessoa : MsgRespostaSenior
    {
        public M05_31AtualizaPessoa()
        {
            this.RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {
                M05_31AtualizaPessoa m0531 = new M05_31AtualizaPessoa();
                m0531.Conteudo = this.Conteudo;
                m0531.Numero = this.Numero;
                m0531.BufferOriginal = this.BufferOriginal;
                m0531.TamanhoCabecalho = this.TamanhoCabecalho;
                m0531.Mensagem = this.Mensagem;
                m0531.TamanhoMensagem = this.TamanhoMensagem;

                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), m0531);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Método responsável em formar o pacote e chamar o evento para Processar o Método
        /// Saída no Modo On-line, por demanda.
        /// </summary>
        private void ExecutarThread(object o)
        {
            try
            {
                Thread.Sleep(1);
                M05_31AtualizaPessoa m0531 = (M05_31AtualizaPessoa)o;
                byte numero = m0531.Numero;
                byte[] conteudo = new byte[m0531.Conteudo.Length];
                Array.Copy(m0531.Conteudo, conteudo, m0531.Conteudo.Length);
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                // The operation byte is passed on as an int from 0 to 255 without being checked
                // here.
                int operacao = Convert.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 1)[0]);
                // Empregado reads its fields from whatever follows the first five bytes, so the
                // read order above must match the payload layout.
                Empregado empre = new Empregado(ref conteudo);
                Driver.RaiseM05_31AtualizaPessoa(numero, dispositivo, empre, operacao);

            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_31AtualizaPessoa -> " + e.Message));
            }


        }
    }
}
