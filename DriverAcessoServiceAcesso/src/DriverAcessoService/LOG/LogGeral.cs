/*
 * Writes the method trace log. IniciarGravacao queues each text on the thread pool, and gravarLog
 * appends it with a timestamp to the current file, adding its size to a byte count and moving to
 * the next numbered file once the count passes MaximoBytes. Writes are skipped while Caminho is
 * empty, so the constructor must set the path first.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;

namespace DriverAcessoService.LOG
{
    /// <summary>
    /// General log (method trace), written only when Registro.GravarLogGeral is on. Files are named
    /// LOG_GERAL_dd.MM[_k].txt in the same day folder as the error log.
    /// </summary>
    public class LogGeral : AbstractLog
    {
        public LogGeral()
        {
            DiretorioTemp = VerificaDiretorioTemp();
            ValidarCaminho(DiretorioTemp + "\\LOG_GERAL_" + DateTime.Now.ToString("dd.MM"), NumeroArquivo, QtdBytesArquivo);
        }

        public override void IniciarGravacao(string log)
        {
            try
            {
                // Returns at once, and any failure inside gravarLog is swallowed.
                ThreadPool.QueueUserWorkItem(new WaitCallback(gravarLog), log);
            }
            catch (Exception)
            { }
        }

        private void gravarLog(Object o)
        {
            string log = (string)o;
            StreamWriter sw = null;
            try
            {
                if (this.Caminho != "")
                {
                    // Pool threads can run together, so this lock keeps the file, the byte count
                    // and the file number consistent between them.
                    lock (this)
                    {
                        sw = new StreamWriter(this.Caminho, true);

                        string texto = "LOG:" + DateTime.Now.ToString("HH:mm:ss fff") + " Método: " + log;
                        sw.WriteLine(texto);
                        this.QtdBytesArquivo += Encoding.UTF8.GetBytes(texto).Length;
                        if (this.QtdBytesArquivo > this.MaximoBytes)
                        {
                            // Moves on to the next numbered file.
                            this.NumeroArquivo += 1;
                            // The date is read again here, so a roll-over after midnight takes the
                            // new day's name.
                            ValidarCaminho(DiretorioTemp + "\\LOG_GERAL_" + DateTime.Now.ToString("dd.MM"), NumeroArquivo, 0);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Closes the writer even when the write throws, so the file is not left open for
                // the next pool thread.
                if (sw != null)
                    sw.Close();
            }
        }
    }
}
