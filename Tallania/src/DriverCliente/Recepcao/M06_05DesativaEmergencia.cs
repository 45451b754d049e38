/*
 * Handles the device command that switches emergency mode. FormarRetorno copies the received
 * fields into a new instance and queues it on the thread pool, and ExecutarThread reads the device
 * number and passes it to Driver.RaiseM06_05DesativaEmergencia.
 */
using System;
using Tallania.Entidades;
using System.Threading;

namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>
    /// Tipo: 0x06, Sub-Tipo: 0x05
    /// Classe 0x06 para Sistema.
    /// Comando do Host usado para desativar/ativar o modo de Emergência no dispositivo.
    /// </summary>
    public class M06_05DesativaEmergencia : MsgRespostaSenior
    {
        /// <summary>
        /// Monta o retorno resposta a uma solicitação
        /// </summary>
        public override void FormarRetorno()
        {


            try
            {
                M06_05DesativaEmergencia resposta = new M06_05DesativaEmergencia();

                resposta.Conteudo = this.Conteudo;
                resposta.Numero = this.Numero;
                resposta.BufferOriginal = this.BufferOriginal;
                resposta.TamanhoCabecalho = this.TamanhoCabecalho;
                resposta.Mensagem = this.Mensagem;
                resposta.TamanhoMensagem = this.TamanhoMensagem;

                // The copy is parsed on a pool thread, so this method returns before the event is
                // raised.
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
                M06_05DesativaEmergencia msg = (M06_05DesativaEmergencia)o;
                byte numero = msg.Numero;
                Byte[] array = new Byte[msg.Conteudo.Length];

                // Only the first 4 bytes of the copy are read, as the device number. Any bytes
                // after them are ignored.
                Array.Copy(msg.Conteudo, array, msg.Conteudo.Length);
                Int32 dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);

                Driver.RaiseM06_05DesativaEmergencia(numero,dispositivo);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the event is not raised and no exception
                // leaves the pool thread.
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M06_05DesativaEmergencia -> " + ex.Message));
            }
        }
    }
}
