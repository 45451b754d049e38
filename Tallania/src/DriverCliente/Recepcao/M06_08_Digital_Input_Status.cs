/*
 * Decodes an incoming frame whose body starts with a 4-byte id and passes the message number and
 * that id to Driver.RaiseM06_08SolicitaStatusSaida. FormarRetorno copies the parsed fields into a
 * new instance and queues it on the thread pool, so the driver call happens later on a pool
 * thread.
 */
using System;
using Tallania.Entidades;
using Tallania.LOG;
using System.Threading;

namespace Tallania.DriverCliente.Recepcao
{
    public class M06_08_Digital_Input_Status : MsgRespostaSenior
    {


        public override void FormarRetorno()
        {
            try
            {
                
                // Driver is not copied; the worker calls this instance's Driver with the copy's
                // number and body.
                M06_08_Digital_Input_Status status = new M06_08_Digital_Input_Status();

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
                                      
                M06_08_Digital_Input_Status msg = (M06_08_Digital_Input_Status)o;

                byte numero = msg.Numero;

                byte[] corpo = new byte[msg.Conteudo.Length];

                Array.Copy(msg.Conteudo, corpo, msg.Conteudo.Length);

                // Only the first 4 bytes are read, reversed, and any further body bytes are
                // ignored. A shorter body throws, and the catch logs it with the class name
                // prefixed.
                int id = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref corpo, 4), 0);

                Driver.RaiseM06_08SolicitaStatusSaida(numero, id);


            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M06_08_Digital_Input_Status -> " + ex.Message));
            }
        }


    }

  

   
}
