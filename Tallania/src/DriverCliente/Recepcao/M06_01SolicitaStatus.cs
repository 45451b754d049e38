/*
 * Decodes an incoming frame whose body starts with a 4-byte id, and passes the message number and
 * that id to Driver.RaiseM06_01SolicitaStatus on a thread-pool thread. FormarRetorno only copies
 * the parsed fields into a new instance and queues it, so it returns before the driver is called.
 */
using System;
using Tallania.Entidades;
using Tallania.LOG;
using System.Threading;

namespace Tallania.DriverCliente.Recepcao
{
    public class M06_01SolicitaStatus : MsgRespostaSenior
    {

        public override void FormarRetorno()
        {
            try
            {
                
                // Driver is not copied; the worker calls this instance's Driver with the copy's
                // number and body.
                M06_01SolicitaStatus status = new M06_01SolicitaStatus();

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

                


                M06_01SolicitaStatus msg = (M06_01SolicitaStatus)o;




                byte numero = msg.Numero;

                byte[] corpo = new byte[msg.Conteudo.Length];

                Array.Copy(msg.Conteudo, corpo, msg.Conteudo.Length);

                // A body shorter than 4 bytes makes DeslocaArrayBytesNumeros log and rethrow. The
                // catch here then logs again with the class name prefixed and ends the work item.
                int id = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref corpo, 4), 0);

                Driver.RaiseM06_01SolicitaStatus(numero, id);


            }
            catch (Exception ex)
            {

                LOGManager.GetInstance().GravaLogException(new Exception("M06_01SolicitaStatus -> " + ex.Message));
            }
        }


    }

  


}
