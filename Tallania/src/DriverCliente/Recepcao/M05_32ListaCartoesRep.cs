/*
 * Parses a received list on a pool thread and raises RaiseM05_32ListaListaCartoesEmpregadoRep with
 * a more-data flag, the last returned value and the Empregado list. FormarRetorno snapshots the
 * fields into a new instance and queues ExecutarThread. The content is read in order: a 1-byte
 * flag, a 4-byte ultimoRetornado, a 4-byte entry count, then that many Empregado records, each
 * reading its own bytes from the same array. Failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Tallania.Entidades;
namespace Tallania.DriverCliente.Recepcao
{
    public class M05_32ListaCartoesRep : MsgRespostaSenior
    {
        public M05_32ListaCartoesRep()
            : base()
        {
            this.RespondeMensagemRecebida = true;
        }

        public override void FormarRetorno()
        {
            try
            {
                // The snapshot decouples the queued work from this instance's fields.
                M05_32ListaCartoesRep resposta = new M05_32ListaCartoesRep();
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
                M05_32ListaCartoesRep resposta = (M05_32ListaCartoesRep)o;
                Byte numero = resposta.Numero;
                Byte[] conteudo = new Byte[resposta.Conteudo.Length];
                Array.Copy(resposta.Conteudo, conteudo, resposta.Conteudo.Length);
                List<Empregado> listaEmpregados = new List<Empregado>();
                // Any nonzero byte makes temMais true, and zero makes it false.
                Boolean temMais = Convert.ToBoolean(DeslocaArrayBytesNumeros(ref conteudo, 1)[0]);
                Int32 ultimoRetornado = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                Int32 numeroEntradas = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref conteudo, 4), 0);
                // A zero or negative count leaves the list empty, and the event is still raised.
                // Example: flag 1, last value 120 and count 2 read two Empregado records and raise
                // temMais true with 120.
                for (int i = 0; i < numeroEntradas; i++)
                {
                    listaEmpregados.Add((Empregado)new Empregado(ref conteudo, true));
                    // Sleeps 1 ms after each entry, so parsing n entries takes at least n
                    // milliseconds.
                    Thread.Sleep(1);
                }
                Driver.RaiseM05_32ListaListaCartoesEmpregadoRep(numero, temMais, ultimoRetornado, listaEmpregados);
            }
            catch (Exception e)
            {
                // Logged because an exception on a pool thread otherwise leaves no trace here.
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M05_32ListaCartoesRep -> " + e.Message));
            }
        }
    }
}
