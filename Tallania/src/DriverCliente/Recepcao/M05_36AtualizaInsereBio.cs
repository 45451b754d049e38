/*
 * Handles an incoming insert-or-update biometrics message by passing a copy of its received fields
 * to the thread pool. There the content is parsed and handed to
 * Driver.RaiseM05_36AtualizaInsereBio. The content is read as one flag byte, a 4-byte device, a
 * 4-byte count, then that many PessoasCartaoBio records. Errors during parsing are logged through
 * LOGManager instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using Tallania.Entidades;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public class M05_36AtualizaInsereBio : MsgRespostaSenior
    { 
        /*******************************************************************
         * Construtores
         *******************************************************************/
        public M05_36AtualizaInsereBio()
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
                M05_36AtualizaInsereBio montagem = new M05_36AtualizaInsereBio();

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
                // This is paired with EndCriticalRegion in the finally block, so the region is
                // closed even when parsing throws.
                System.Threading.Thread.BeginCriticalRegion();
                M05_36AtualizaInsereBio automacao = (M05_36AtualizaInsereBio)o;

                byte numero = automacao.Numero;
                // The Desloca helpers take the array by ref, so working on a copy leaves
                // automacao.Conteudo as it was received.
                byte[] conteudo = new byte[automacao.Conteudo.Length];
                Array.Copy(automacao.Conteudo, conteudo, automacao.Conteudo.Length);

                //Montar o Evento
                Boolean atualiza = Convert.ToBoolean(DeslocaArrayBytes(ref conteudo, 1)[0]);
                // Device and count are 4 bytes each and follow the flag byte, where any nonzero
                // flag byte means true.
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                int qtd = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                List<PessoasCartaoBio> pessoa = new List<PessoasCartaoBio>();
                // A count of zero or less leaves the list empty. Each record is read in turn from
                // the same array, with true passed to PessoasCartaoBio where the deletion message
                // passes false.
                for (int i = 0; i < qtd; i++)
                {
                    pessoa.Add(new PessoasCartaoBio(ref conteudo, true));
                }

                //Gerar o evento
                Driver.RaiseM05_36AtualizaInsereBio(numero, atualiza, pessoa, dispositivo);
            }
            catch (Exception ex)
            {
                // Nothing waits on the pool thread, so the error is only logged and the event is
                // not raised.
                LOGManager.GetInstance().GravaLogException(new Exception("M05_36AtualizaInsereBio -> " + ex.Message));
            }
            finally
            {
                System.Threading.Thread.EndCriticalRegion();
            }
        }
    }
}
