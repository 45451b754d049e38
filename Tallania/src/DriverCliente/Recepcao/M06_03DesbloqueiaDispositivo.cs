/*
 * Decodes an incoming frame whose body starts with a 4-byte id and passes the message number and
 * that id to Driver.RaiseM06_03DesbloqueioDipositivo. FormarRetorno copies the parsed fields into
 * a new instance and queues it on the thread pool, so the driver call runs after FormarRetorno
 * returns.
 */
using System;
using Tallania.Entidades;
using Tallania.LOG;
using System.Threading;

namespace Tallania.DriverCliente.Recepcao
{
    public class M06_03DesbloqueiaDispositivo : MsgRespostaSenior
    {

        public override void FormarRetorno()
        {
            try
            {
                // Driver is not copied; the worker calls this instance's Driver with the copy's
                // number and body.
                M06_03DesbloqueiaDispositivo status = new M06_03DesbloqueiaDispositivo();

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

                


                M06_03DesbloqueiaDispositivo msg = (M06_03DesbloqueiaDispositivo)o;




                byte numero = msg.Numero;

                byte[] corpo = new byte[msg.Conteudo.Length];

                Array.Copy(msg.Conteudo, corpo, msg.Conteudo.Length);

                // The 4 bytes are reversed before decoding. A body shorter than that throws, and
                // the catch logs it with the class name prefixed instead of rethrowing.
                int id = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref corpo, 4), 0);

                Driver.RaiseM06_03DesbloqueioDipositivo(numero, id);


            }
            catch (Exception ex)
            {

                LOGManager.GetInstance().GravaLogException(new Exception("M06_03DesbloqueiaDispositivo -> " + ex.Message));
              
            }
        }


    }

  


}
