/*
 * Handles the biometric technology update message. FormarRetorno copies the received fields into a
 * new instance and queues it on the thread pool. ExecutarThread builds an AtualizacaoTecnologiaBio
 * from the payload and raises Driver.RaiseM05_34AtualizaTecnologiaBio with it and the message
 * number. The copy keeps the instance registered in Utils.GetRespostaSenior free for the next
 * message.
 */
using System;
using System.Security;
using System.Threading;
using Tallania.Entidades;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public class M05_34AtualizaTecnologiaBio : MsgRespostaSenior
    {
        public M05_34AtualizaTecnologiaBio()
        {
            this.RespondeMensagemRecebida = true;
        }

        public override void FormarRetorno()
        {
            try
            {
                M05_34AtualizaTecnologiaBio m534 = new M05_34AtualizaTecnologiaBio();
                m534.Conteudo = this.Conteudo;
                m534.Numero = this.Numero;
                m534.BufferOriginal = this.BufferOriginal;
                m534.TamanhoCabecalho = this.TamanhoCabecalho;
                m534.Mensagem = this.Mensagem;
                m534.TamanhoMensagem = this.TamanhoMensagem;

                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), m534);
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Método responsável em formar o pacote e chamar o evento
        /// Saída no Modo On-line, por demanda.
        /// </summary>
        private void ExecutarThread(object o)
        {
            try
            {
                Thread.Sleep(1);
                M05_34AtualizaTecnologiaBio m534 = (M05_34AtualizaTecnologiaBio)o;
                byte numero = m534.Numero;
                byte[] conteudo = new byte[m534.Conteudo.Length];
                Array.Copy(m534.Conteudo, conteudo, m534.Conteudo.Length);
                // No device code is read here, unlike the other handlers; the whole payload goes
                // to AtualizacaoTecnologiaBio to parse.
                AtualizacaoTecnologiaBio tecnologiabio = new AtualizacaoTecnologiaBio(ref conteudo);
                Driver.RaiseM05_34AtualizaTecnologiaBio(numero, tecnologiabio);
            }
            catch (Exception e)
            {
                // If that parse fails, the event is not raised and the exception message is logged
                // with the class name in front.
                LOGManager.GetInstance().GravaLogException(new Exception("M05_34AtualizaTecnologiaBio -> " + e.Message));
            }

            
        }
    }
}
