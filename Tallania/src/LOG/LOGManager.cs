/*
 * Writes two text logs: protocol traffic lines and exceptions, in a dated folder under the
 * registry path or the application's LOG folder. GravarLogSenior formats a line and hands it to a
 * BackgroundWorker. IniciarGravacao then buffers it under a lock and writes in batches through a
 * writer kept open. GravaLogException writes at once under a semaphore. Both logs rotate when
 * their counted bytes exceed 5 MB, and both check for a change of day before writing, sharing the
 * folder, writer and counters of the instance from GetInstance.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel;

using System.Text;

using System.IO;



using Microsoft.Win32;

using System.Threading;

using System.Diagnostics;



namespace Tallania.LOG
{



    public class LOGManager
    {

        /// <summary>
        /// Lines waiting to be written to the Senior file; a new list replaces it after each flush.
        /// </summary>
        private List<string> listaLogs = new List<string>();

        private DateTime ultimaAtualzacao = DateTime.Now;

        /// <summary>
        /// Append writer for the Senior file, kept open across flushes. FecharEscrevedor closes and
        /// clears it, and a day change seen by the exception path also reaches FecharEscrevedor.
        /// </summary>
        private StreamWriter escreveLog = null;

        private string diretorioLog;

        private int maximoBytes = 1024 * 1024 * 5;//5mb

        private DateTime dataException = DateTime.Now;

        private DateTime dataGeral = DateTime.Now;

        private DateTime dataSenior = DateTime.Now;

        /// <summary>
        /// Byte totals are seeded from each base file's size at startup. The numbers hold the
        /// highest existing suffix: -1 when no file exists, capped at 50 by rotation.
        /// </summary>
        private int qtdBytesArquivoException = 0;

        private int qtdBytesArquivoSenior = 0;

        private int numeroArquivoSenior = 0;

        private int numeroArquivoException = 0;

        private static LOGManager _log;

        public static LOGManager Log
        {
            get { return _log; }
            set { _log = value; }
        }

        /// <summary>
        /// Creates the instance on the first call and returns the stored one afterward; the static
        /// Log setter can replace it.
        /// </summary>
        public static LOGManager GetInstance()
        {
            if (Log == null)
                Log = new LOGManager();

            return Log;
        }



        public LOGManager()
        {

            diretorioLog = VerificaDiretorioTemp();

            ValidarCaminho(diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_Comunicacao_Senior", ref numeroArquivoSenior, ref qtdBytesArquivoSenior);

            ValidarCaminho(diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_TALLANIA_EXCEPTION", ref numeroArquivoException, ref qtdBytesArquivoException);

        }





        /// <summary>
        /// Compares only the day of the month. On a change, it resets the counter passed by ref,
        /// closes the Senior writer, builds the new dated folder and rescans both base files. The
        /// counter not passed starts its scan from its old value instead of 0.
        /// </summary>
        private void ValidarViradaDeDia(ref DateTime data, ref int numero)
        {

            if (data.Day != DateTime.Now.Day)
            {

                data = DateTime.Now;

                numero = 0;

                FecharEscrevedor();

                diretorioLog = VerificaDiretorioTemp();

                ValidarCaminho(diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_Comunicacao_Senior", ref numeroArquivoSenior, ref qtdBytesArquivoSenior);

                ValidarCaminho(diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_TALLANIA_EXCEPTION", ref numeroArquivoException, ref qtdBytesArquivoException);
            }
        }



        private void FecharEscrevedor()
        {

            try
            {

                if (escreveLog != null)
                {

                    escreveLog.Dispose();

                    escreveLog.Close();

                    escreveLog = null;

                }

            }

            catch (Exception)
            {
            }

        }



        /// <summary>
        /// Reads GravarLogSenior under HKLM\Software\Brimeno\&lt;NomeSistema&gt;. A missing key or
        /// a value that does not parse gives false, while any exception, such as a missing value,
        /// gives true.
        /// </summary>
        public Boolean isGravarLogSenior()
        {

            // Called for every Senior line, so the registry is read each time and a changed value
            // takes effect without a restart.
            try
            {

                bool GravarLog = false;

                // The key is opened read-only, so it can be read without rights to change HKLM.
                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software", false);

                key = key.OpenSubKey("Brimeno", false);

                if (key != null)
                {

                    key = key.OpenSubKey(Tallania.Utils.NomeSistema, false);

                    if (key != null)
                        bool.TryParse(key.GetValue("GravarLogSenior").ToString(), out GravarLog);

                }

                return GravarLog;

            }
            catch (Exception)
            {

                return true;
            }

        }

        /// <summary>
        /// Returns CAMINHOLOGS under the same key, or an empty string when a key is missing or
        /// reading throws, including a missing value.
        /// </summary>
        private static string CaminhoLog()
        {

            try
            {

                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software", false);

                key = key.OpenSubKey("Brimeno", false);

                if (key != null)
                {

                    key = key.OpenSubKey(Tallania.Utils.NomeSistema, false);

                    if (key != null)
                    {

                        return key.GetValue("CAMINHOLOGS").ToString();

                    }

                }

                return "";
            }
            catch (Exception)
            {
                return "";
            }

        }
        /// <summary>
        /// Static lock for IniciarGravacao only; the exception log uses its own semaphore, so the
        /// two do not wait on each other.
        /// </summary>
        private static object objSenior = new Object();

        public void IniciarGravacao(string log)
        {
            lock (objSenior)
            {

                try
                {

                    if (isGravarLogSenior())
                    {

                        ValidarViradaDeDia(ref dataSenior, ref numeroArquivoSenior);

                        var caminhoSenior = diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_Comunicacao_Senior.txt";



                        Thread.BeginCriticalRegion();



                        listaLogs.Add(log);

                        qtdBytesArquivoSenior += Encoding.UTF8.GetBytes(log).Length;



                        // Writes when a sixth line is buffered or the count passes the limit;
                        // until then, up to five lines stay only in memory.
                        if (listaLogs.Count > 5 || qtdBytesArquivoSenior > maximoBytes)
                        {
                            Stopwatch sw = new Stopwatch();

                            if (escreveLog == null)
                                escreveLog = new StreamWriter(caminhoSenior, true);

                            foreach (string logar in listaLogs)
                                escreveLog.WriteLine(logar);

                            listaLogs = new List<string>();

                            if (qtdBytesArquivoSenior > maximoBytes)
                            {

                                FecharEscrevedor();

                                // The writer is closed first so the base file can be moved. The
                                // suffix grows by one per rotation until it reaches 50, then stays
                                // there, so _50 is overwritten each time.
                                numeroArquivoSenior = numeroArquivoSenior == 50 ? numeroArquivoSenior : numeroArquivoSenior + 1;

                                qtdBytesArquivoSenior = 0;

                                CascatarArquivo(caminhoSenior, numeroArquivoSenior);
                            }
                        }

                        Thread.EndCriticalRegion();
                    }

                }
                catch (Exception e)
                {
                    GetInstance().GravaLogException(e); ;

                }
                finally
                {
                    // Runs even after an error. If the writer is open and more than 30 seconds
                    // have passed since ultimaAtualzacao, which changes only here, it is closed;
                    // the next flush reopens it in append mode.
                    if (escreveLog != null)
                    {

                        if (Math.Abs(System.DateTime.Now.Subtract(ultimaAtualzacao).TotalSeconds) > 30)
                        {

                            FecharEscrevedor();

                            ultimaAtualzacao = System.DateTime.Now;

                        }

                    }
                }

            }

        }





        /// <summary>
        /// Shifts numbered files up from the top, then moves the base file to _1. For example, with
        /// numero 3: delete _3 and move _2 to _3, move _1 to _2, move base to _1. Each step sleeps
        /// 100 ms under the caller's lock. The first failure, such as a missing file to move,
        /// silently ends the remaining steps.
        /// </summary>
        private void CascatarArquivo(string caminho, int numero)
        {
            try
            {
                var sw = Stopwatch.StartNew();
                for (int i = numero; i > 0; i--)
                {
                    Thread.Sleep(100);

                    if (File.Exists(caminho.Replace(".txt", "_" + i + ".txt")))
                        File.Delete(caminho.Replace(".txt", "_" + i + ".txt"));

                    if (i == 1)
                        File.Move(caminho, caminho.Replace(".txt", "_" + i + ".txt"));
                    else
                        File.Move(caminho.Replace(".txt", "_" + (i - 1) + ".txt"), caminho.Replace(".txt", "_" + i + ".txt"));
                }

                sw.Stop();
                var teste = new DateTime(sw.ElapsedTicks);



            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sets qtdbytes to the base file's size if it exists, then probes suffixes upward from
        /// numero and leaves numero at the last one found. Example from 0 with base, _1 and _2
        /// present: 0, 1, 2, 3; _3 is missing, so numero becomes 2. With no base file it ends at
        /// -1.
        /// </summary>
        private void ValidarCaminho(string caminho, ref int numero, ref int qtdbytes)
        {
            string path = "";

            try
            {
                if (File.Exists(caminho + ".txt"))
                {

                    qtdbytes = File.ReadAllBytes(caminho + ".txt").Length;

                }

                bool cont = false;

                do
                {
                    path = caminho + (numero == 0 ? "" : "_" + (numero.ToString())) + ".txt";
                    if (File.Exists(path))
                        numero++;
                    else
                    {
                        numero--;
                        break;
                    }

                }
                while (!cont);

            }
            catch
            {

            }
        }


        /// <summary>
        /// Formats the line with time to milliseconds and the message padded to 35 characters, then
        /// returns at once. Workers run on the pool, so close calls can reach the file out of call
        /// order.
        /// </summary>
        public void GravarLogSenior(string mensagem, string buffer)
        {
            try
            {
                string log = "LOG:" + System.DateTime.Now.ToString("HH:mm:ss fff") + " Mensagem: " + mensagem.PadRight(35, ' ') + "| Conteúdo " + buffer;
                BackgroundWorker bw = new BackgroundWorker();
                bw.WorkerSupportsCancellation = true;
                bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                bw.RunWorkerAsync(log);
            }
            catch (Exception)
            {

            }
        }



        public void GravarLogSenior(string mensagem, byte[] pacote)
        {
            try
            {
                // Bytes become hyphen-separated hex pairs, e.g. {0x01, 0xAB} gives 01-AB.
                String buffer = BitConverter.ToString(pacote);
                string log = "LOG:" + System.DateTime.Now.ToString("HH:mm:ss fff") + " Mensagem: " + mensagem.PadRight(35, ' ') + "| Conteúdo " + buffer;
                BackgroundWorker bw = new BackgroundWorker();
                bw.WorkerSupportsCancellation = true;
                bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                bw.RunWorkerAsync(log);
            }
            catch (Exception)
            {
            }
        }


        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ((BackgroundWorker)sender).Dispose();
        }

        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            String log = (String)e.Argument;
            IniciarGravacao(log);
        }


        /// <summary>
        /// A count of 1 lets one GravaLogException run at a time; Release in finally frees it even
        /// when writing fails.
        /// </summary>
        private static Semaphore PoolException = new Semaphore(1, 1);


        public void GravaLogException(Exception erro)
        {
            try
            {
                PoolException.WaitOne();

                Thread.BeginCriticalRegion();

                ValidarViradaDeDia(ref dataException, ref numeroArquivoException);

                string caminhoException = diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_TALLANIA_EXCEPTION.txt";

                // A new append writer is opened per call and closed after both lines, so each
                // exception is written out before the method returns.
                StreamWriter writer = new StreamWriter(caminhoException, true);

                string textoLog = "LOG:" + System.DateTime.Now.ToString("HH:mm:ss fff") + " Erro: " + erro.Message;

                writer.WriteLine(textoLog);

                writer.WriteLine("Trace:" + System.DateTime.Now.ToString("HH:mm:ss fff") + " Trace: " + erro.StackTrace);

                writer.Close();

                // Only the Erro line is counted, not the Trace line, so rotation follows this
                // total rather than the file's real size.
                qtdBytesArquivoException += Encoding.UTF8.GetBytes(textoLog).Length;





                if (qtdBytesArquivoException > maximoBytes)
                {

                    numeroArquivoException = numeroArquivoException == 50 ? numeroArquivoException : numeroArquivoException + 1;

                    qtdBytesArquivoException = 0;

                    CascatarArquivo(caminhoException, numeroArquivoException);

                }

                Thread.EndCriticalRegion();
            }
            catch (Exception)
            {

                Console.WriteLine("Ocorreu um erro e não foi possível gravar a exception");

            }
            finally
            {
                PoolException.Release();
            }
        }





        /// <summary>
        /// Uses CAMINHOLOGS when set, otherwise the base directory plus LOG. It then adds a
        /// yyyyMMdd folder, creating it and any missing parents.
        /// </summary>
        private static string VerificaDiretorioTemp()
        {

            string DiretorioLog = CaminhoLog() == "" ? AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\LOG" : CaminhoLog();

            DiretorioLog += "\\" + System.DateTime.Now.ToString("yyyyMMdd");

            if (!Directory.Exists(DiretorioLog))
            {

                Directory.CreateDirectory(DiretorioLog);

            }

            return DiretorioLog;
        }

    }



}
