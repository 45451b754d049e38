/*
 * Decodes a NACK that carries a text message and reports it through Driver.RaiseR00_01Nack.
 * FormarRetorno hands a copy of the received fields to the thread pool. ExecutarThread then reads
 * a 2-byte length, that many text bytes, and an optional trailing error-count byte.
 */
using System;
using System.Text;
using Tallania.Entidades;
using System.Threading;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>
    /// Tipo: 0x00, Subtipo: 0x01
    /// NACK com Mensagem
    /// Obedecendo ao PDF
    /// </summary>
    public class R00_01Nack : MsgRespostaSenior
    {

        /// <summary>
        /// Monta o retorno resposta a uma solicitação
        /// </summary>
        public override void FormarRetorno()
        {
            try
            {
                R00_01Nack resposta = new R00_01Nack();

                resposta.Conteudo = this.Conteudo;
                resposta.Numero = this.Numero;
                resposta.BufferOriginal = this.BufferOriginal;
                resposta.TamanhoCabecalho = this.TamanhoCabecalho;
                resposta.Mensagem = this.Mensagem;
                resposta.TamanhoMensagem = this.TamanhoMensagem;

                ThreadPool.QueueUserWorkItem(ExecutarThread, resposta);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ExecutarThread(Object o)
        {
            try
            {
                Thread.Sleep(1);

                R00_01Nack msg = (R00_01Nack)o;

                byte numero = msg.Numero;
                Byte[] array = new Byte[msg.Conteudo.Length];

                Array.Copy(msg.Conteudo, array, msg.Conteudo.Length);

                byte quantidadeErroMsg  = 0x00;
                // Layout: length (2 bytes, Int16), then text of that length decoded with
                // Encoding.Default, then an optional 1-byte error count.
                Int16 tamanhoMsg        = (BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0));
                string mensagem         = Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamanhoMsg));


                // The error count is read only when bytes remain after the text. If the content is
                // exactly 2 + length bytes long (for example 7 bytes for a 5-byte text), it stays
                // 0x00.
                if (array.Length > 0)
                {
                    quantidadeErroMsg = DeslocaArrayBytesNumeros(ref array, 1)[0];
                }
                
                Driver.RaiseR00_01Nack(numero, quantidadeErroMsg, mensagem);
            }
            catch (Exception ex)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("R00_01Nack -> " + ex.Message));
            }
        }
    }
}
