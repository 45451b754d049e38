/*
 * Handles the driver authentication reply. FormarRetorno copies the message into a new instance
 * and queues ExecutarThread on the thread pool, which reads a one-byte count followed by that many
 * PropriedadesExtensiveis entries from a copy of Conteudo.
 */
using System;
using System.Collections.Generic;
using Tallania.Entidades;
using System.Threading;

namespace Tallania.DriverCliente.Recepcao
{

    public class R01_01DriverAutenticado : MsgRespostaSenior
    {
       
        public R01_01DriverAutenticado()
        {
             
        }

        public override void FormarRetorno()
        {
            // Tratar com threads
            try
            {
                R01_01DriverAutenticado r = new R01_01DriverAutenticado();
                r.Conteudo = Conteudo;
                r.Numero = Numero;
                r.BufferOriginal = this.BufferOriginal;
                r.TamanhoCabecalho = TamanhoCabecalho;
                r.Mensagem = Mensagem;
                r.TamanhoMensagem = TamanhoMensagem;
                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), r);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ExecutarThread(Object o)
        {
            Thread.Sleep(1);
            R01_01DriverAutenticado obj = (R01_01DriverAutenticado)o;
            Byte numero = obj.Numero;
            Byte[] array = new Byte[obj.Conteudo.Length];

            // Parsing works on this copy, so obj.Conteudo stays as received.
            Array.Copy(obj.Conteudo, array, obj.Conteudo.Length);
            List<PropriedadesExtensiveis> extensiveis = new List<PropriedadesExtensiveis>();           
            
            try
            {
                // A single byte limits the property count to 255.
                Int32 quantidadePropriedades = DeslocaArrayBytesNumeros(ref array, 1)[0];

                for (int posicao = 0; posicao < quantidadePropriedades; posicao++)
                {
                    extensiveis.Add(new PropriedadesExtensiveis(ref array));
                }
            }
            catch (Exception e)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(
                    new Exception("R01_01DriverAutenticado -> " + e.Message));
            }
            finally
            {
              // Raised in finally, so the driver is always notified, with every property parsed
              // before any error; the list may be empty.
              Driver.RaiseR01_01Autenticado(numero, extensiveis);
            }                                      
        }
    }
}
