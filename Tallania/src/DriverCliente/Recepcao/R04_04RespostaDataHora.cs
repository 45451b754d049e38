/*
 * Reads one 4-byte number from a received reply, converts it to a DateTime with
 * Utils.ConverterNumeroParaData and raises RaiseR04_04RespostaDataHora with the message number. It
 * follows the same snapshot-and-queue pattern as the other reception classes. Unlike them, it has
 * no constructor setting RespondeMensagemRecebida and does not sleep before parsing.
 */
using System;
using System.Threading;

namespace Tallania.DriverCliente.Recepcao
{
    internal class R04_04RespostaDataHora : MsgRespostaSenior
    {
        public override void FormarRetorno()
        {
            try
            {
                R04_04RespostaDataHora resposta = new R04_04RespostaDataHora();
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
                R04_04RespostaDataHora resposta = (R04_04RespostaDataHora)o;
                Byte numero = resposta.Numero;
                Byte[] conteudo = new Byte[resposta.Conteudo.Length];
                Array.Copy(resposta.Conteudo, conteudo, resposta.Conteudo.Length);
                // If the read or the date conversion throws, the catch below logs it and no event
                // is raised for this message.
                DateTime resultado = Utils.ConverterNumeroParaData(BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref conteudo, 4), 0));
                Driver.RaiseR04_04RespostaDataHora(numero, resultado);
            }
            catch (Exception e)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("R04_04RespostaDataHora -> " + e.Message));
            }
        }

    }
}
