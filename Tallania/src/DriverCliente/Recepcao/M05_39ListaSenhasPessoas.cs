/*
 * Parses a received list of Senhas on a pool thread and raises RaiseM05_39Senhas. FormarRetorno
 * snapshots the fields into a new instance and queues ExecutarThread, which copies the content
 * before reading it. The layout is a 1-byte flag, a 4-byte last returned value, a 4-byte count,
 * and then count Senhas records. Each record takes 8 card bytes and 16 password bytes, so n
 * entries span 9 + 24n bytes. Failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Recepcao
{
    public class M05_39ListaSenhasPessoas : MsgRespostaSenior
    {
        public M05_39ListaSenhasPessoas() : base()
        {
            this.RespondeMensagemRecebida = true;
        }

        public override void FormarRetorno()
        {
            try
            {
                M05_39ListaSenhasPessoas resposta = new M05_39ListaSenhasPessoas();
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
                Thread.Sleep(1);
                M05_39ListaSenhasPessoas resposta = (M05_39ListaSenhasPessoas)o;
                Byte numero = resposta.Numero;
                Byte[] conteudo = new Byte[resposta.Conteudo.Length];
                Array.Copy(resposta.Conteudo, conteudo, resposta.Conteudo.Length);
                List<Senhas> senhas = new List<Senhas>();
                // Any nonzero flag byte gives true, and zero gives false.
                Boolean temMais = Convert.ToBoolean(Convert.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 1)[0]));
                Int32 ultimoRetornado = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                Int32 numeroEntradas = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                // Example: a count of 3 reads 72 bytes after the 9-byte preamble, 81 bytes in all.
                // A zero or negative count raises an empty list.
                for (int i = 0; i < numeroEntradas; i++)
                {
                    senhas.Add((Senhas)new Senhas(ref conteudo));
                }
                // Arguments go in the order list, last returned value, flag; the M05_32 event call
                // passes the flag first.
                Driver.RaiseM05_39Senhas(numero, senhas, ultimoRetornado, temMais);
            }
            catch (Exception e)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M05_39ListaSenhasPessoas -> " + e.Message));
            }
        }

    }
}
