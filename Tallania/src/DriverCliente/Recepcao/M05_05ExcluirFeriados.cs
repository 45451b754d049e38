/*
 * Handles the holiday deletion message in two steps. FormarRetorno hands a copy of the received
 * fields to the thread pool. ExecutarThread then reads the target device code from the first four
 * payload bytes and raises Driver.RaiseM05_05DeleteFeriados with the message number. Working on a
 * copy keeps the instance registered once in Utils.GetRespostaSenior free to receive the next
 * message.
 */
using System;
using System.Security;
using Tallania.Entidades;
using System.Threading;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public class M05_05ExcluirFeriados: MsgRespostaSenior
    {
        public M05_05ExcluirFeriados()
        {
            this.RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {
                M05_05ExcluirFeriados m055 = new M05_05ExcluirFeriados();
                m055.Conteudo = this.Conteudo;
                m055.Numero = this.Numero;
                m055.BufferOriginal = this.BufferOriginal;
                m055.TamanhoCabecalho = this.TamanhoCabecalho;
                m055.Mensagem = this.Mensagem;
                m055.TamanhoMensagem = this.TamanhoMensagem;

                // FormarRetorno returns as soon as the work item is queued; parsing and the event
                // happen later on a pool thread.
                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), m055);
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
                M05_05ExcluirFeriados m055 = (M05_05ExcluirFeriados)o;
                byte numero = m055.Numero;
                byte[] conteudo = new byte[m055.Conteudo.Length];
                Array.Copy(m055.Conteudo, conteudo, m055.Conteudo.Length);
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                Driver.RaiseM05_05DeleteFeriados(numero,dispositivo);

            }catch (Exception e)
            {
                // A parse failure ends the work item here without raising the event.
                LOGManager.GetInstance().GravaLogException(new Exception("M05_05ExcluirFeriados -> " + e.Message));
            }
            

        }
    }
}
