/*
 * Handles the message that deletes a device's permission and schedule list. FormarRetorno copies
 * the received fields into a new instance and queues ExecutarThread on the thread pool.
 * ExecutarThread reads a four-byte device code and raises
 * Driver.Raise_M05_04DeletarListaPermissoesHorarios with it and the message number. The copy keeps
 * the single instance registered in Utils.GetRespostaSenior free for the next message.
 */
using System;
using System.Security;
using Tallania.Entidades;
using Tallania.LOG;
using System.Threading;

namespace Tallania.DriverCliente.Recepcao
{
    public class M05_04DeletarListaPermissoesHorarios : MsgRespostaSenior
    {
        public M05_04DeletarListaPermissoesHorarios()
        {
            this.RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {
                M05_04DeletarListaPermissoesHorarios m054 = new M05_04DeletarListaPermissoesHorarios();

                m054.Conteudo = this.Conteudo;
                m054.Numero = this.Numero;
                m054.BufferOriginal = this.BufferOriginal;
                m054.TamanhoCabecalho = this.TamanhoCabecalho;
                m054.Mensagem = this.Mensagem;
                m054.TamanhoMensagem = this.TamanhoMensagem;
                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), m054);
            }catch (Exception e)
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
                M05_04DeletarListaPermissoesHorarios m054 = (M05_04DeletarListaPermissoesHorarios)o;
                byte numero = m054.Numero;
                byte[] conteudo = new byte[m054.Conteudo.Length];
                Array.Copy(m054.Conteudo, conteudo, m054.Conteudo.Length);
                // Only the first four bytes are read; anything after them is ignored.
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                Driver.Raise_M05_04DeletarListaPermissoesHorarios(numero, dispositivo);
                }catch (Exception e)
            {
                // A payload shorter than four bytes lands here. No event is raised, and only the
                // exception message, prefixed with the class name, is logged.
                LOGManager.GetInstance().GravaLogException(new Exception("M05_04DeletarListaPermissoesHorarios -> " + e.Message));
            }
        }
    }
}
