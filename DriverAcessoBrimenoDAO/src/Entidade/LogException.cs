/*
 * Logs exceptions by appending timestamped lines to LOG_EXCEPTION_BD_dd.MM files in the daily log
 * folder, writing on thread-pool threads. The constructor picks the starting file. Each
 * IniciarGravacao call queues gravarLog, which appends under a lock on the instance. When the
 * running byte count passes MaximoBytes, gravarLog rolls over to the next numbered file through
 * ValidarCaminho.
 */
using System;
using System.Text;
using System.Threading;
using System.IO;
using System.ComponentModel;
namespace Entidade
{
    public class LogException : AbstractLog
    {
        public LogException()
        {
            DiretorioTemp = VerificaDiretorioTemp();
            // NumeroArquivo is still 0 at this point, so the base name has no suffix and the
            // search starts from the unnumbered file.
            ValidarCaminho((DiretorioTemp + "\\LOG_EXCEPTION_BD_" + DateTime.Now.ToString("dd.MM") + ((NumeroArquivo == 0) ? "" : "_" + NumeroArquivo)), NumeroArquivo, QtdBytesArquivo);
        }

        public override void  IniciarGravacao(string log)
        {
            try
            {
                // Returns at once and the write happens later on a pool thread, so queued messages
                // may reach the file in a different order than they were queued.
                ThreadPool.QueueUserWorkItem(new WaitCallback(gravarLog), log);
            }
            catch (Exception) { }
        }

        private void bw_RunWorkerCompleted(System.Object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                Console.WriteLine("Canceled");
            }
            else if (e.Error != null)
            {
                Console.WriteLine("Error: " + e.Error.Message);
            }
        }
        /// <summary>
        /// Runs gravarLog synchronously with the worker argument, which must be a string.
        /// </summary>
        private void bw_DoWork(System.Object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            string log = ((string)e.Argument);
            gravarLog(log);
        }
        private void gravarLog(object o)
        {
            String log = ((String)o);
            StreamWriter writer = null;
            try
            {
                Thread.Sleep(4);

                if (Caminho != "")
                {
                    // Keeps concurrent pool threads from interleaving the file append, the byte
                    // count update and the rollover.
                    lock (this)
                    {

                        writer = new StreamWriter(Caminho, true);
                        string logData = ("LOG:" + DateTime.Now.ToString("HH:mm:ss fff") + " Método: " + log);
                        writer.WriteLine(logData);
                        QtdBytesArquivo += Encoding.UTF8.GetBytes(logData).Length;
                        // Moves the counters forward and points Caminho at the next numbered file,
                        // so later writes go to that file.
                        if (QtdBytesArquivo > MaximoBytes)
                        {
                            NumeroArquivo += 1;
                            QtdBytesArquivo = 0;
                            ValidarCaminho((DiretorioTemp + "\\LOG_EXCEPTION_BD_" + DateTime.Now.ToString("dd.MM")), NumeroArquivo, QtdBytesArquivo);
                        }
                    }
                }
            }
            catch { }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }
    }
}
