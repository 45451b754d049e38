/*
 * Base for size-limited text logs kept in one folder per day under the application's LOG
 * directory. VerificaDiretorioTemp resolves and creates that day's folder. ValidarCaminho then
 * chooses the first numbered .txt file there that is still at or under the limit, and stores both
 * the chosen path and its current size. Subclasses write through IniciarGravacao.
 * ValidarViradaDeDia sets the file number back to 0 when the day changes.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace DriverAcessoService.LOG
{
    public abstract class AbstractLog
    {
        /// <summary>
        /// 2621440 is 2.5 × 1024 × 1024. A file is only left behind once its counted bytes go past
        /// this value, so a file can end up to one line over it.
        /// </summary>
        private int maximoBytes = 2621440;  //2.5 megabytes
        private string caminho = "";
        private string diretorioTemp;
        private int numeroArquivo = 0;
        private int qtdBytesArquivo = 0;
        /// <summary>
        /// Reference date for ValidarViradaDeDia; it is set when the object is created, so calls
        /// made later on that same day return false.
        /// </summary>
        private DateTime dataGeral = DateTime.Now;

        protected string DiretorioTemp
        {
            get { return diretorioTemp; }
            set { diretorioTemp = value; }
        }

        public int MaximoBytes
        {
            get { return maximoBytes; }
            set { maximoBytes = value; }
        }

        public string Caminho
        {
            get { return caminho; }
            set { caminho = value; }
        }

        public int NumeroArquivo
        {
            get { return numeroArquivo; }
            set { numeroArquivo = value; }
        }

        public int QtdBytesArquivo
        {
            get { return qtdBytesArquivo; }
            set { qtdBytesArquivo = value; }
        }


        public string VerificaDiretorioTemp()
        {
            // Gives BaseDirectory\LOG\ followed by the eight-digit year-month-day folder;
            // CreateDirectory also creates the LOG parent when it is absent.
            string caminho = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\LOG";
            caminho += "\\" + DateTime.Now.ToString("yyyyMMdd");
            if (!Directory.Exists(caminho))
            {
                Directory.CreateDirectory(caminho);
            }

            return caminho;
        }

        /// <summary>
        /// Valida se houve a virada de dia; Caso afirmativo retorna TRUE, caso contrário retorna FALSE
        /// </summary>
        /// <returns></returns>
        public Boolean ValidarViradaDeDia()
        {
            // Only the day of the month is compared, not the month or the year.
            if (dataGeral.Day != DateTime.Now.Day)
            {
                dataGeral = DateTime.Now;
                NumeroArquivo = 0; //Reinicia o número do arquivo
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Tries base.txt, then base_1.txt, base_2.txt and so on, and stops at the first file that
        /// is missing or not over maximoBytes. Example: with numero 0, base.txt at 3000000 bytes
        /// and no base_1.txt, Caminho becomes base_1.txt and QtdBytesArquivo becomes 0. The
        /// increased numero stays local to this method. An exception ends the search quietly,
        /// leaving Caminho on the last path tried.
        /// </summary>
        protected void ValidarCaminho(string caminho, int numero, int qtdbytes)
        {
            try
            {
                Boolean sair = false;
                do
                {
                    this.Caminho = caminho + (numero == 0 ? "" : "_" + numero.ToString()) + ".txt";
                    if (File.Exists(this.Caminho))
                    {
                        this.QtdBytesArquivo = File.ReadAllBytes(this.Caminho).Length;
                        if (this.QtdBytesArquivo > this.maximoBytes)
                        {
                            numero++;
                        }
                        else
                        {
                            sair = true;
                        }
                    }
                    else
                    {
                        sair = true;
                        this.QtdBytesArquivo = 0;
                    }
                } while (!sair);
            }
            catch
            {
            }
        }

        public abstract void IniciarGravacao(string log);
    }
}
