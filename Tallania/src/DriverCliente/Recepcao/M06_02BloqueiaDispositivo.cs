/*
 * Handles a device-block order. FormarRetorno copies the received fields onto a new instance and
 * queues ExecutarThread on the thread pool. The worker reads a 4-byte device id from a copy of
 * Conteudo and raises Driver.RaiseM06_02BloqueioDipositivo with the message number and that id.
 */
using System;
using System.Threading;
using Tallania.Entidades;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public class M06_02BloqueiaDispositivo : MsgRespostaSenior
    {
        public override void FormarRetorno()
        {
            try
            {

                //Comando para a formação da entidade a qual será tratada
                
                M06_02BloqueiaDispositivo obj = new M06_02BloqueiaDispositivo();

                 obj.Conteudo = Conteudo;
                 obj.Numero = Numero;
                 obj.BufferOriginal = BufferOriginal;
                 obj.TamanhoCabecalho = TamanhoCabecalho;
                 obj.Mensagem= Mensagem;
                 obj.TamanhoMensagem = TamanhoMensagem;

                 // Work is deferred to a pool thread; this call returns once it is queued.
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
                
                M06_02BloqueiaDispositivo obj = (M06_02BloqueiaDispositivo)o;
                byte numero_msg = obj.Numero;
                // The content is copied so the ref-based read below works on a private array and
                // obj.Conteudo stays as received.
                byte[] novo_conteudo = new byte[obj.Conteudo.Length];
                
                System.Array.Copy(obj.Conteudo, novo_conteudo, obj.Conteudo.Length);
                
                int device_id =System.BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref novo_conteudo, 4),0);

                Driver.RaiseM06_02BloqueioDipositivo(numero_msg, device_id);
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so when the read fails no event is raised.
                LOGManager.GetInstance().GravaLogException(new Exception("M06_02BloqueiaDispositivo -> " + e.Message));
            }
            finally
            {
            }

        }//fim metodo

        
    }
}
