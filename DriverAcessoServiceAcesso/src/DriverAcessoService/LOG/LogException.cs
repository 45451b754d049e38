/*
 * Appends timestamped exception messages to LOG_EXCEPTION_dd.MM files in the day's log folder. The
 * constructor resolves the folder and the first file that still has room. IniciarGravacao puts
 * each message on the thread pool, where gravarLog appends it while holding a lock on this
 * instance. When the tracked byte count passes MaximoBytes, gravarLog moves on to the next
 * numbered file. Errors are swallowed, so callers never learn whether a line was written.
 */
using System;
using System.Text;
using System.IO;
using DriverAcessoService.Acesso.Entidades;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;

namespace DriverAcessoService.LOG
{
    public class LogException : AbstractLog
    {
        public LogException()
        {
            DiretorioTemp = VerificaDiretorioTemp();
            // NumeroArquivo is still 0 at this point, so the base name has no suffix;
            // ValidarCaminho adds _n itself when it has to skip full files.
            ValidarCaminho(DiretorioTemp + "\\LOG_EXCEPTION_" + DateTime.Now.ToString("dd.MM") + (NumeroArquivo == 0 ? "" : ("_" + NumeroArquivo)), NumeroArquivo, QtdBytesArquivo);
        }

        public override void IniciarGravacao(string log)
        {
            try
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(gravarLog), log);
            }
            catch (Exception)
            { }
        }

        private void bw_RunWorkerCompleted(object sender,
                                        System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            //Aqui você vê se seu processo foi cancelado
            if (e.Cancelled)
                Console.WriteLine("Canceled");
            else if (e.Error != null)
                Console.WriteLine("Error: " + e.Error.Message);
        }
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            string log = (string)e.Argument;
            gravarLog(log);
        }


        private void gravarLog(Object o)
        {
            string log = (string)o;
            StreamWriter sw = null;
            try
            {
                Thread.Sleep(4);
                if (this.Caminho != "")
                {
                    // The lock serializes pool threads, so the append, the byte counter and the
                    // rollover never interleave. The file is opened in append mode for each
                    // message and closed in finally.
                    lock(this)
                    {
                        sw = new StreamWriter(this.Caminho, true);

                        string texto = "LOG:" + DateTime.Now.ToString("HH:mm:ss fff") + " Método: " + log;
                        sw.WriteLine(texto);
                        // Counts the UTF-8 bytes of the text only; the line ending added by
                        // WriteLine is not included.
                        this.QtdBytesArquivo += Encoding.UTF8.GetBytes(texto).Length;
                        if (this.QtdBytesArquivo > this.MaximoBytes)
                        {
                            // Raises the number and points Caminho at the next numbered file.
                            this.NumeroArquivo += 1;
                            this.QtdBytesArquivo = 0;
                            // The base name goes in without a suffix together with the new number.
                            // Example: once LOG_EXCEPTION_dd.MM.txt passes the limit, number 1
                            // makes Caminho LOG_EXCEPTION_dd.MM_1.txt, or a higher number if that
                            // file is also over the limit.
                            ValidarCaminho(DiretorioTemp + "\\LOG_EXCEPTION_" + DateTime.Now.ToString("dd.MM"), NumeroArquivo, QtdBytesArquivo);
                        }
                    }

                                   
                }
            }
            catch
            {
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
        }
    }
}
