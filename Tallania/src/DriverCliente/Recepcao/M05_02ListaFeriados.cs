/*
 * Decodes a holiday list. FormarRetorno copies the received fields onto a new instance and queues
 * ExecutarThread. The worker reads from a copy of Conteudo a 4-byte device id, a 4-byte holiday
 * count, then one 8-byte number per holiday, converted by Utils.ConverterNumeroParaData_s. The
 * filled list goes with the message number and device to Driver.RaiseM05_02ListaFeriados.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Tallania.Entidades;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    class M05_02ListaFeriados : MsgRespostaSenior
    {
        
        
        public int dispositivo { get; set; }

        public int qtdFeriados { get; set; }
        
        /// <summary>
        /// Starts empty for each instance; because ExecutarThread fills the fresh copy queued by
        /// FormarRetorno, each message builds its own list.
        /// </summary>
        List<Feriados> listaCartao = new List<Feriados>();

        public M05_02ListaFeriados()
        {
            // Sets the inherited RespondeMensagemRecebida flag for every instance, including the
            // copies made in FormarRetorno.
            RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {

                //Comando para a formação da entidade a qual será tratada
                
                M05_02ListaFeriados obj = new M05_02ListaFeriados();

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
                Thread.Sleep(1);
               
                M05_02ListaFeriados obj = (M05_02ListaFeriados)o;
                byte numero_msg = obj.Numero;
                byte[] novo_conteudo = new byte[obj.Conteudo.Length];
              
                System.Array.Copy(obj.Conteudo, novo_conteudo, obj.Conteudo.Length);

                obj.dispositivo = System.BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref novo_conteudo, 4), 0);

                obj.qtdFeriados = System.BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref novo_conteudo, 4), 0);

                

              
                    // A count of 0 or less skips the loop and raises the event with an empty list;
                    // a count of 2 expects 4 + 4 + 2 × 8 = 24 content bytes.
                    for (int i = 0; i < obj.qtdFeriados; i++)
                    {
                        Feriados Feriado= new Feriados();

                        Feriado.Data = Utils.ConverterNumeroParaData_s(System.BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref novo_conteudo, 8), 0));

                        obj.listaCartao.Add(Feriado);
                    }
                

               



                Driver.RaiseM05_02ListaFeriados(numero_msg, obj.listaCartao, obj.dispositivo);

            }
            catch (Exception e)
            {
                // Any exception during parsing lands here before the raise, so the event is
                // skipped and the error is only logged.
                LOGManager.GetInstance().GravaLogException(new Exception("M05_02ListaFeriados -> " + e.Message));
            }
            finally
            {
            }

        }//fim metodo


    }
}
