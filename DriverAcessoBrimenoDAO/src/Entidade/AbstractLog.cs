/*
 * Base for file loggers that write into a per-day folder under the application's LOG directory and
 * roll over to numbered files once a file grows past MaximoBytes. A subclass gets the folder from
 * VerificaDiretorioTemp and then calls ValidarCaminho to choose Caminho and load QtdBytesArquivo.
 * As it writes, the subclass keeps QtdBytesArquivo and NumeroArquivo up to date.
 */
using System;
using System.IO;
namespace Entidade
{
    public abstract class AbstractLog
    {
        protected string DiretorioTemp { get; set; }
        public abstract void IniciarGravacao(string log);
        /// <summary>
        /// Size limit in bytes. A file is moved past only when its size is strictly greater than
        /// this, so a file of exactly this size is still reused.
        /// </summary>
        private int maximoBytes = 2621440;
        public int MaximoBytes
        {
            get
            {
                return maximoBytes;
            }

            set
            {
                maximoBytes = value;
            }
        }
        private string caminho = "";
        public string Caminho
        {
            get { return caminho; }
            set { caminho = value; }
        }
        public int NumeroArquivo { get; set; }
        public int QtdBytesArquivo { get; set; }

        

        /// <summary>
        /// Builds BaseDirectory plus \LOG\yyyyMMdd for today, creates the folder if it is absent,
        /// and returns the path.
        /// </summary>
        public string VerificaDiretorioTemp()
        {
            string DiretorioGeral = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\LOG";
            DiretorioGeral = DiretorioGeral + "\\" + DateTime.Now.ToString("yyyyMMdd");
            if (!Directory.Exists(DiretorioGeral))
            {
                Directory.CreateDirectory(DiretorioGeral);
            }
            return DiretorioGeral;
        }
        private DateTime dataGeral = DateTime.Now;

        /// <summary>
        /// Returns true on the first call where the stored date's day of the month differs from
        /// today's. That call also resets the stored date and sets NumeroArquivo back to 0.
        /// </summary>
        public bool ValidarViradaDeDia()
        {
            if (dataGeral.Day != DateTime.Now.Day)
            {
                dataGeral = DateTime.Now;
                NumeroArquivo = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starting at numero, tries base.txt when numero is 0, otherwise base_numero.txt, and
        /// moves to the next number while the file exists and exceeds MaximoBytes. For example, if
        /// base.txt is too large and base_1.txt is absent, Caminho becomes base_1.txt and
        /// QtdBytesArquivo is 0. NumeroArquivo is not changed here, and an exception stops the
        /// search with Caminho at the last name built.
        /// </summary>
        protected void ValidarCaminho(string caminho, int numero, int qtdbytes)
        {
            try
            {
                bool continuar = false;
                do
                {
                    Caminho = caminho + ((numero == 0) ? "" : "_" + numero) + ".txt";

                    if (File.Exists(Caminho))
                    {
                        QtdBytesArquivo = File.ReadAllBytes(Caminho).Length;
                        if (QtdBytesArquivo > MaximoBytes)
                        {
                            numero++;
                        }
                        else
                        {
                            continuar = true;
                        }
                    }
                    else
                    {
                        continuar = true;
                        QtdBytesArquivo = 0;
                    }
                } while (continuar == false);
            }
            catch { }
        }
    }
}
