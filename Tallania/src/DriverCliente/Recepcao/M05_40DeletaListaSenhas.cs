/*
 * Decodes an incoming frame on a thread-pool thread. FormarRetorno hands a copy of the parsed
 * fields to the pool. The worker reads a 4-byte dispositivo value, a 4-byte count and that many
 * 8-byte numbers, then passes the message number, the dispositivo and the numbers as decimal
 * strings to Driver.RaiseM05_40DeleteListaSenhas. Failures on the worker are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public class M05_40DeletaListaSenhas : MsgRespostaSenior
    {
        
        public M05_40DeletaListaSenhas()
        {
            // Set to true here. The M06 handlers have no constructor and leave this property
            // false.
            this.RespondeMensagemRecebida = true;
        }

        public override void FormarRetorno()
        {
            try
            {

                // The worker reads the copy's fields, not this instance's. Driver is not copied,
                // so the worker uses this instance's Driver.
                M05_40DeletaListaSenhas status = new M05_40DeletaListaSenhas();

                status.Conteudo = Conteudo;
                status.Numero = Numero;
                status.BufferOriginal = BufferOriginal;
                status.TamanhoCabecalho = TamanhoCabecalho;
                status.Mensagem = Mensagem;
                status.TamanhoMensagem = TamanhoMensagem;

                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), status);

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

                M05_40DeletaListaSenhas msg = (M05_40DeletaListaSenhas)o;

                byte numero = msg.Numero;

                byte[] corpo = new byte[msg.Conteudo.Length];

                Array.Copy(msg.Conteudo, corpo, msg.Conteudo.Length);

                List<string> templatesDeletados = new List<string>();

                // Each numeric read reverses its bytes, so on a little-endian machine these values
                // are sent most significant byte first.
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref corpo, 4), 0);

                int qntTemplates = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref corpo, 4), 0);

                // Each entry takes 8 bytes, so the count may not exceed what remains. With 24
                // bytes left, a count of 3 passes and a count of 4 throws, which the catch below
                // logs.
                if (qntTemplates < 0 || qntTemplates > corpo.Length / 8)
                {
                    throw new ArgumentOutOfRangeException("qntTemplates");
                }

                for (int i = 0; i < qntTemplates; i++)
                {
                    templatesDeletados.Add(BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref corpo, 8), 0).ToString());
                }


                Driver.RaiseM05_40DeleteListaSenhas(numero, dispositivo, templatesDeletados);
              

            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_40DeletaListaSenhas -> " + ex.Message));
            }
        }
    }
}
