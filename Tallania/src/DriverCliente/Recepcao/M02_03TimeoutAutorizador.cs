/*
 * Handles an authorizer-timeout notice. FormarRetorno copies the received fields onto a new
 * instance and queues ExecutarThread on the thread pool. The worker reads a 4-byte device id from
 * a copy of Conteudo and raises Driver.Raise_M02_03TimeoutAutorizador with the message number and
 * that id.
 */
using System;
using System.Threading;
using Tallania.Entidades;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public class M02_03TimeoutAutorizador : MsgRespostaSenior
    {
        /// <summary>
        /// Device id decoded by ExecutarThread; it is set on the queued copy, not on the instance
        /// that received the message.
        /// </summary>
        public int dispositivo { get; set; }
       

        public override void FormarRetorno()
        {
            try
            {

                //Comando para a formação da entidade a qual será tratada
                
                M02_03TimeoutAutorizador obj = new M02_03TimeoutAutorizador();

                 // These assignments copy references, so the new instance shares the Conteudo and
                 // buffer arrays with this one.
                 obj.Conteudo = Conteudo;
                 obj.Numero = Numero;
                 obj.BufferOriginal = BufferOriginal;
                 obj.TamanhoCabecalho = TamanhoCabecalho;
                 obj.Mensagem= Mensagem;
                 obj.TamanhoMensagem = TamanhoMensagem;

                 ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), obj);

            }
            catch (System.Exception e)
            {

                throw e;
            }
        }

        private void ExecutarThread(object o)
        {
            try
            {
                
                M02_03TimeoutAutorizador obj = (M02_03TimeoutAutorizador)o;
                Thread.Sleep(1);
                // Copies the content before reading so the ref-based helper works on its own array
                // and obj.Conteudo stays as received.
                byte[] novo_conteudo = new byte[obj.Conteudo.Length];
                
                
                System.Array.Copy(obj.Conteudo, novo_conteudo, obj.Conteudo.Length);


                obj.dispositivo = System.BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref novo_conteudo, 4), 0);


                // Raised only after the id is read; any earlier exception skips the raise and is
                // logged below.
                Driver.Raise_M02_03TimeoutAutorizador(obj.Numero, obj.dispositivo);
               
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M02_03TimeoutAutorizador -> Os dados Recebidos não estão integros " + e.Message));
                // The exception is logged and not rethrown on the pool thread.
            }
            finally
            {

            }

        }//fim metodo


    }
}
