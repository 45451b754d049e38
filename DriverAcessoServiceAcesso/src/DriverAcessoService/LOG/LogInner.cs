/*
 * Writes one device's log lines to text files in a temp directory, moving on to a numbered file
 * once the running byte count passes MaximoBytes. DefinirCaminhoArquivoLog must run first: it
 * records the device number, skips files already over the cap and queues RedefinirEscrevedor to
 * open the writer. IniciarGravacao queues GravarLogInner, which opens the writer if needed and
 * appends the line under a lock on the instance. After the lock is released it updates the count
 * through CalcularArquivoInner.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace DriverAcessoService.LOG
{
    public class LogInner : AbstractLog
    {
      
        #region "Métodos"

        
                
        private StreamWriter escrevedor;
        private Int32 _numeroInner;

        public Int32 NumeroInner
        {
            get { return _numeroInner; }
            set { _numeroInner = value; }
        }

        public void DefinirCaminhoArquivoLog(Int32 numeroInner)
        {
            NumeroInner = numeroInner;
            String caminhoArquivo = "";
            // The base name is the VerificaDiretorioTemp directory plus LOG_dd.MM_Inner_N, so each
            // day starts a new family of files.
            Caminho = VerificaDiretorioTemp() + "\\LOG_" + DateTime.Now.ToString("dd.MM") + "_Inner_" + numeroInner;
            try
            {
                Boolean existe = false;
                do
                {
                    // E.g. device 7 with NumeroArquivo 0 gives LOG_dd.MM_Inner_7.txt, and with
                    // NumeroArquivo 2 gives LOG_dd.MM_Inner_7_2.txt.
                    caminhoArquivo = Caminho + (NumeroArquivo == 0 ? "" : "_" + NumeroArquivo) + ".txt";
                    if (File.Exists(caminhoArquivo))
                    {
                        QtdBytesArquivo = File.ReadAllBytes(caminhoArquivo).Length;
                        if (QtdBytesArquivo > MaximoBytes)
                        {
                            // A full file is skipped and the next number is tried on the next
                            // pass; e.g. if the unsuffixed file and _1 are both full, the loop
                            // stops at _2.
                            NumeroArquivo += 1;
                            QtdBytesArquivo = 0;
                        }
                        else
                        {
                            // The writer opens on a pool thread, so this method can return before
                            // it exists; GravarLogInner opens it itself while it is still null.
                            ThreadPool.QueueUserWorkItem(new WaitCallback(RedefinirEscrevedor));
                            existe = true;
                        }
                    }
                    else
                    {
                        existe = true;
                        QtdBytesArquivo = 0;
                        ThreadPool.QueueUserWorkItem(new WaitCallback(RedefinirEscrevedor));
                    }

                } while (!existe);
            }
            catch
            {
            }
        }

        private void CalcularArquivoInner(String log)
        {

            // Counts the UTF-8 bytes of the text only, not the newline that WriteLine adds.
            QtdBytesArquivo += Encoding.UTF8.GetBytes(log).Length;

            // E.g. MaximoBytes 1000, a count of 980 and a 30-byte line give 1010, so the next line
            // goes to the next number.
            if (QtdBytesArquivo > MaximoBytes)
            {
                NumeroArquivo += 1;
                QtdBytesArquivo = 0;
                // Redefinir o escrevedor na próxima gravação
                ThreadPool.QueueUserWorkItem(new WaitCallback(RedefinirEscrevedor));
            }
        }

        private BackgroundWorker bw = null;

        /// <summary>
        /// Retries only on IOException; the loop condition allows the first try plus three retries,
        /// four attempts in all.
        /// </summary>
        private void GravarLogInner(Object o)
        {
            Int32 tentativas = 0;
            Boolean gravado = false;
            String log = (String)o;

            
            try 
            {
                do
                {

                    try
                    {
                        // A null writer or a new day reopens the file before the current line
                        // is written.
                        // Appends and reopens are serialized on this instance.
                        lock (this)
                        {
                            if (escrevedor == null || ValidarViradaDeDia())
                            {   // Forçar abertura de novo arquivo.
                                RedefinirEscrevedor(null);
                            }
                            if (escrevedor != null) escrevedor.WriteLine(log);
                        }


                        CalcularArquivoInner(log);

                        gravado = true;
                    }
                    catch (IOException)
                    {
                        gravado = false;
                    }

                } while (!gravado && (tentativas++) < 3);
            }
            catch (Exception)
            {
                Thread.Sleep(5);

            }
        }

        /// <summary>
        /// Does nothing while NumeroInner is 0. Otherwise it closes the current writer and reopens,
        /// in append mode, the file for today's date and the current NumeroArquivo, so the same
        /// call serves first opening, a rollover and a day change.
        /// </summary>
        private void RedefinirEscrevedor(Object o)
        {
            try
            {
                lock (this)
                if (NumeroInner != 0)
                {
                    if (escrevedor != null)
                    {
                        escrevedor.Close();
                        escrevedor = null;
                    }
                    Caminho = VerificaDiretorioTemp() + "\\LOG_" + DateTime.Now.ToString("dd.MM") + "_Inner_" + NumeroInner;
                    String arquivo = Caminho + (NumeroArquivo == 0 ? "" : "_" + NumeroArquivo) + ".txt";


                    escrevedor = new StreamWriter(arquivo, true);
                }
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

       
        /// <summary>
        /// Returns at once; each line is written on its own pool thread, so lines from back-to-back
        /// calls may be written in either order.
        /// </summary>
        public override void IniciarGravacao(string log)
        {

            try
            {


                ThreadPool.QueueUserWorkItem(new WaitCallback(GravarLogInner), log);
            }
            catch (Exception)
            {

            }
        }

        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                Console.WriteLine("Canceled");
            }
            else if (e.Error != null)
            {
                Console.WriteLine("Error: " + e.Error.Message);
            }
                  
            bw.Dispose();
        }

        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            String log = (String)e.Argument;
            GravarLogInner(log);
        }

         
    
               

        #endregion
    }
}
