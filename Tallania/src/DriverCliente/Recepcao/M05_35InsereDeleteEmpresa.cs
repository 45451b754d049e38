/*
 * Handles the company insert, update or delete message. FormarRetorno copies the received fields
 * into a new instance and queues it on the thread pool. ExecutarThread reads an operation byte, an
 * Empresa, a device count and that many device codes, then raises either the insert/update or the
 * delete event on Driver. The copy keeps the instance registered in Utils.GetRespostaSenior free
 * for the next message.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading;
using Tallania.Entidades;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public class M05_35InsereDeleteEmpresa : MsgRespostaSenior
    {
        public override void FormarRetorno()
        {
            try
            {
                M05_35InsereDeleteEmpresa m053 = new M05_35InsereDeleteEmpresa();
                m053.Conteudo = this.Conteudo;
                m053.Numero = this.Numero;
                m053.BufferOriginal = this.BufferOriginal;
                m053.TamanhoCabecalho = this.TamanhoCabecalho;
                m053.Mensagem = this.Mensagem;
                m053.TamanhoMensagem = this.TamanhoMensagem;

                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), m053);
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
                M05_35InsereDeleteEmpresa m053 = (M05_35InsereDeleteEmpresa)o;
                byte numero = m053.Numero;
                byte[] conteudo = new byte[m053.Conteudo.Length];
                Array.Copy(m053.Conteudo, conteudo, m053.Conteudo.Length);
                List<int> listadispositivo = new List<int>();
                // Per Utils.Operacao, 1 selects InserirAtualizar and 2 selects Excluir.
                Utils.Operacao Operacao = (Utils.Operacao)Convert.ToInt32(DeslocaArrayBytes(ref conteudo, 1)[0]);
                // Empresa consumes its own part of the buffer before the device count is read, so
                // this call must stay between the operation byte and the count.
                Empresa empresa = new Empresa(ref conteudo,true);
                // Two-byte count. For example, 3 means the next 12 bytes hold three four-byte
                // device codes; a zero or negative count leaves the list empty.
                int quantidadedispositivo=Convert.ToInt32(BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref conteudo, 2), 0));
                for (int i = 0; i < quantidadedispositivo; i++)
                {
                    listadispositivo.Add(BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0));
                }
                // Any operation other than 1 or 2 matches neither branch, so the payload is parsed
                // but no event is raised.
                if (Operacao == Utils.Operacao.InserirAtualizar)
                {

                    // This call uses the copied numero, as the delete branch does.
                    Driver.RaiseM05_35InsereAtualizaEmpresa(numero, empresa, listadispositivo);
                }
                else if (Operacao == Utils.Operacao.Excluir)
                {

                    Driver.RaiseM05_35DeleteEmpresa(numero, empresa, listadispositivo);
                }
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_35InsereDeleteEmpresa -> " + e.Message));
            }


        }


    }
}
