/*
 * Parses the reader permission and schedule list off the receiving thread. FormarRetorno copies
 * the message fields into a new instance and queues it. ExecutarThread then reads a device code, a
 * reader count and one PermissaoLeitor per reader, and raises
 * Driver.Raise_M05_01EnviaListaPermissoes. Utils.GetRespostaSenior keeps one instance per message
 * code, so the copy keeps later messages from overwriting fields the pool thread still reads.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Tallania.Entidades;
using Tallania.LOG;
using System.Threading;

namespace Tallania.DriverCliente.Recepcao
{
    public class M05_01ListaDePermissoesHorarios: MsgRespostaSenior
    {
        public M05_01ListaDePermissoesHorarios()
        {
            this.RespondeMensagemRecebida = true;
        }

        public int dispositivo { get; set; }

        public int qtdLeitores { get; set; }

        List<PermissaoLeitor> lista = new List<PermissaoLeitor>();


        public override void FormarRetorno()
        {
            try
            {
                // Only these six fields are carried over. The copy runs its own constructor, so
                // RespondeMensagemRecebida is set on it too.
                M05_01ListaDePermissoesHorarios m051 = new M05_01ListaDePermissoesHorarios();
                m051.Conteudo = this.Conteudo;
                m051.Numero = this.Numero;
                m051.BufferOriginal = this.BufferOriginal;
                m051.TamanhoCabecalho = this.TamanhoCabecalho;
                m051.Mensagem = this.Mensagem;
                m051.TamanhoMensagem = this.TamanhoMensagem;


                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), m051);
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
                M05_01ListaDePermissoesHorarios m051 = (M05_01ListaDePermissoesHorarios)o;
                byte numero = m051.Numero;
                byte[] conteudo = new byte[m051.Conteudo.Length];
                // Parsing consumes a private copy, so the array shared with the registered
                // instance stays as received.
                Array.Copy(m051.Conteudo, conteudo, m051.Conteudo.Length);
                
                m051.lista = new List<PermissaoLeitor>();

                m051.dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                // One byte, so 0 to 255 readers. With 0 the loop is skipped and the event still
                // fires with an empty list.
                m051.qtdLeitores = Convert.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 1)[0]);

                for (int i = 0; i < m051.qtdLeitores; i++)
                {
                    m051.lista.Add(new PermissaoLeitor(ref conteudo));
                }
                    Driver.Raise_M05_01EnviaListaPermissoes(numero,m051.lista,m051.dispositivo);
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_01ListaDePermissoesHorarios -> " + e.Message));
            }
        }
    }
}
