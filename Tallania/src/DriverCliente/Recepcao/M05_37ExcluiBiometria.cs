/*
 * Handles an incoming biometrics-deletion message by passing a copy of its received fields to the
 * thread pool. There the content is parsed as a 4-byte device, a 4-byte count and that many
 * PessoasCartaoBio records, then passed to Driver.RaiseM05_37ExcluiBiometria. The parsed values
 * are stored on the copy, not on the instance that received the message.
 */
using System;
using System.Collections.Generic;
using Tallania.LOG;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Recepcao
{
    public class M05_37ExcluiBiometria : MsgRespostaSenior
    {
        /// <summary>
        /// This is set only on the worker's copy during parsing, so the receiving instance keeps 0.
        /// </summary>
        public int dispositivo { get; set; }
        /// <summary>
        /// Parsing replaces this with a new list each time, so records from two messages never mix.
        /// </summary>
        private List<PessoasCartaoBio> listaPessoa = new List<PessoasCartaoBio>();

        /*******************************************************************
         * Construtores
         *******************************************************************/
        public M05_37ExcluiBiometria()
            : base()
        {
            RespondeMensagemRecebida = true;
        }

        /*******************************************************************
         * Metodos
         *******************************************************************/
        /// <summary>
        /// Montar Pacote
        /// </summary>
        public override void FormarRetorno()
        {
            try
            {
                // Using a separate instance means later reassignments of this object's fields do
                // not reach the queued work item.
                M05_37ExcluiBiometria montagem = new M05_37ExcluiBiometria();

                montagem.Conteudo = this.Conteudo;
                montagem.Numero = this.Numero;
                montagem.BufferOriginal = this.BufferOriginal;
                montagem.TamanhoCabecalho = this.TamanhoCabecalho;
                montagem.Mensagem = this.Mensagem;
                montagem.TamanhoMensagem = this.TamanhoMensagem;
                System.Threading.ThreadPool.QueueUserWorkItem(ExecutarThread, montagem);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        private void ExecutarThread(object o)
        {
            try
            {
                System.Threading.Thread.Sleep(1);
                M05_37ExcluiBiometria automacao = (M05_37ExcluiBiometria)o;

                byte numero = automacao.Numero;
                byte[] conteudo = new byte[automacao.Conteudo.Length];
                // The Desloca helpers take the array by ref, so parsing a copy leaves
                // automacao.Conteudo unchanged.
                Array.Copy(automacao.Conteudo, conteudo, automacao.Conteudo.Length);

                //Montar o Evento
                automacao.dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);

                // The count follows the device field, and a count of zero or less yields an empty
                // list.
                int qtd = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                automacao.listaPessoa = new List<PessoasCartaoBio>();
                for (int i = 0; i < qtd; i++)
                {
                    // Here false is passed to PessoasCartaoBio, where the insert-or-update message
                    // passes true.
                    automacao.listaPessoa.Add(new PessoasCartaoBio(ref conteudo, false));
                }

                //Gerar o evento
                Driver.RaiseM05_37ExcluiBiometria(numero, automacao.listaPessoa, automacao.dispositivo);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, since nothing on the pool thread catches it.
                LOGManager.GetInstance().GravaLogException(new Exception("M05_37ExcluiBiometria -> " + ex.Message));
            }
        }
    }
}
