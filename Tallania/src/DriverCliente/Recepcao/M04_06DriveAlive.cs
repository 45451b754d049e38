/*
 * Handles a driver keep-alive message. FormarRetorno copies the received fields onto a new
 * instance and queues ExecutarThread on the thread pool, which only forwards the message number to
 * Driver.RaiseM0406Alive; the content is not parsed.
 */
using System;
using System.Threading;
using Tallania.Entidades;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public class M04_06DriveAlive : MsgRespostaSenior
    {
      

         public override void FormarRetorno()
        {
            try
            {

                //Comando para a formação da entidade a qual será tratada
                
                M04_06DriveAlive obj = new M04_06DriveAlive();

                 obj.Conteudo = Conteudo;
                 obj.Numero = Numero;
                 obj.BufferOriginal = BufferOriginal;
                 obj.TamanhoCabecalho = TamanhoCabecalho;
                 obj.Mensagem= Mensagem;
                 obj.TamanhoMensagem = TamanhoMensagem;

                 // Returns as soon as the work item is queued; the event is raised later on a pool
                 // thread.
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
                Thread.Sleep(1);

                M04_06DriveAlive obj = (M04_06DriveAlive)o;

                byte numero_msg = obj.Numero;

                Driver.RaiseM0406Alive(numero_msg);

            }
            catch (Exception e)
            {
                // Failures, including a failed cast of the work item, are logged and not rethrown,
                // so nothing propagates out of the pool thread.
                LOGManager.GetInstance().GravaLogException(new Exception("M04_06DriveAlive -> " + e.Message));
            }
            finally
            {
                
            }

        }//fim metodo


       

    }
}
