/*
 * Gathers static helpers shared by the service. They cover text cleanup (accent and symbol
 * removal, digit extraction, centring, two 16-character display lines), lenient number parsing
 * that falls back to 0, card-number packing into byte arrays, and date and time parsing. Each
 * lookup table (devices, biometric board models, reader origins) stays null until its getter's
 * first call. It is then filled once and the same dictionary is returned on every later call. The
 * AGUARDA_* and TEMPO_* properties are plain settable statics and read 0 until something assigns
 * them.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;
using DriverAcessoService.Acesso;
using System.Text.RegularExpressions;
using DriverAcessoService.LOG;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.ModeloBio;

namespace DriverAcessoService
{
    public class Utils
    {
        /// <summary>
        /// Filled by CarregarInners on the first getInstanceInner call; keys 1 to 3 map to the
        /// singletons of the three device classes.
        /// </summary>
        private static IDictionary<int, AbstractInner> inners = null;

        public const string VERSAO_ATUAL_BASE = "1.0.0.9";
        public const int QUANTIDADE_BYTES_BILHETE_ONLINE = 22;
        /// <summary>
        /// Also used by StringDisplay32 as the width of each of its two halves.
        /// </summary>
        public const int QUANTIDADE_BYTES_BILHETE_OFFLINE = 16;
        public const byte FF_CONTEUDO_NAO_PROCESSADO = 255;
        public const byte BYTE_INICIAL_PADRAOBRIMENO = 8;
        public const byte BYTE_FINAL_PADRAOBRIMENO = 9;
        public const int BASE_CALCULO_BYTES = 256;

        public static int AGUARDA_COMANDO { get; set; }

        public static int AGUARDA_MENSAGEM { get; set; }

        public static int AGUARDA_COLETA { get; set; }

        public static int AGUARDA_PING_ONLINE { get; set; }

        public static int TEMPO_TENTAR_RECONECTAR { get; set; }

        public static byte TEMPO_MUDANCA_ON_OFF { get; set; }

        /// <summary>
        /// Taken from the database-update DAO's constant, so both always hold the same text.
        /// </summary>
        public const string VERSAOATUAL = DriverAcessoBrimeno.DAO.DA.AtualizaBancoDAO.VERSAOATUAL;

        /// <summary>
        /// Fourteen digits with no separators: year, month, day, hour, minute, second.
        /// </summary>
        public const string PADRAODATASTRING = "yyyyMMddHHmmss";
        
        public const string REGISTRO_SISTEMA = "DriverAcessoBrimeno";
        public const string REGISTRO_BANCO = "Banco_de_dados_Nome";
        public const string REGISTRO_NOTIFICACOES = "Notificacoes";
        public const string REGISTRO_SERVIDOR_BANCO = "Banco_De_dados_Servidor";
        public const string REGISTRO_SENHA = "Banco_de_dados_Usuario_Senha";
        public const string REGISTRO_USUARIO = "Banco_de_dados_Usuario_Nome";
        public const string TEMPO_RESPOSTA = "Tempo_Resposta_Senior";
        public const string REGISTRO_TLM = "INNER_TLM";
        public const string REGISTRO_AUTENTICACAO = "Banco_de_dados_Autenticacao_Windows";
        public const string REGISTRO_CERTIFICADO = "Senior_Certificado";
        public const string REGISTRO_DRIVER = "Senior_Driver";
        public const string REGISTRO_SERVIDOR_SENIOR = "Senior_Servidor";
        public const string REGISTRO_PORTA_SENIOR = "Senior_Porta";
        public const string REGISTRO_PORTA_COMUNICACAO_INNER = "Inner_Porta_Comunicacao";
        public const string REGISTRO_LOG_SENIOR = "GravarLogSenior";
        public const string REGISTRO_LOG_INNER = "GravarLogINNER";
        public const string REGISTRO_LOG_Geral = "GravarLogGeral";

        public static String RemoverAcentos(String texto)
        {
            // FormD splits a letter such as 'ã' into 'a' plus a combining tilde; the loop then
            // drops each NonSpacingMark, so only base letters remain.
            String stFormD = texto.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();
            for (int ich = 0; ich < stFormD.Length; ich++)
            {
                UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]);
                if (uc != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(stFormD[ich]);
                }
            }
            stFormD = sb.ToString();
            GetStringNoAccents(stFormD);
            return (stFormD);
        }

        public static String Versao(String str)
        {
            string[] vetor = str.Split('.');
            return vetor[0] + "." + vetor[1] + "." + vetor[2];
        }

        public static String build(String str)
        {
            string[] vetor = str.Split('.');
            return vetor[3];
        }

        public static String GetStringNoAccents(String str)
        {
            // The two arrays are paired by index, so acentos[i] becomes semAcento[i]; they must
            // keep the same length and order.
            string[] acentos = new string[] { "ç", "Ç", "á", "é", "í", "ó", "ú", "ý", "Á", "É", "Í", "Ó", "Ú", "Ý", "à", "è", "ì", "ò", "ù", "À", "È", "Ì", "Ò", "Ù", "ã", "õ", "ñ", "ä", "ë", "ï", "ö", "ü", "ÿ", "Ä", "Ë", "Ï", "Ö", "Ü", "Ã", "Õ", "Ñ", "â", "ê", "î", "ô", "û", "Â", "Ê", "Î", "Ô", "Û" };
            string[] semAcento = new string[] { "c", "C", "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y", "a", "e", "i", "o", "u", "A", "E", "I", "O", "U", "a", "o", "n", "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "A", "O", "N", "a", "e", "i", "o", "u", "A", "E", "I", "O", "U" };

            for (int i = 0; i < acentos.Length; i++)
            {
                str = str.Replace(acentos[i], semAcento[i]);
            }

            // These are regex patterns, so '.', '(', ')', '|' and '\' are escaped to match
            // literally; each match is removed, not replaced by a space.
            string[] simbolos = { @"\.", ",", ":", @"\(", @"\)", "ª", @"\|", @"\\", "°", "º", "°", "ª" };

            for (int i = 0; i < simbolos.Length; i++)
            {
                str = Regex.Replace(str, simbolos[i], "");
            }

            // Trim both ends, then collapse inner whitespace runs to one space: "  a.b ,  c "
            // becomes "ab c".
            str = Regex.Replace(str, @"^\s+", "");
            str = Regex.Replace(str, @"\s+$", "");
            str = Regex.Replace(str, @"\s+", " ");

            return str;
        }

        /// <summary>
        /// Retorna a string com apenas números
        /// </summary>
        /// <param name="texto">str a ser convertida</param>
        /// <returns></returns>
        public static String Sonumeros(String texto)
        {
            String novo = "";

            // Null gives an empty string; otherwise a character is kept only if it equals one of
            // "0" to "9", so "a1-2b" gives "12".
            if (texto == null)
                return "";
            
            for (int i = 0; i < texto.Length; i++)
            {
                String caractere = texto.Substring(i, 1);
                for (int y = 0; y <= 9; y++)
                {
                    if (caractere == y.ToString())
                        novo += caractere;
                }
            }

            return novo;
        }

        /// <summary>
        /// Converte uma string para um numero inteiro
        /// </summary>
        /// <param name="valor">string que será convertido para inteiro</param>
        /// <returns></returns>
        public static Int32 RetornaNumero(String valor)
        {
            // Null, empty or digit-free input and anything Convert.ToInt32 rejects, such as values
            // beyond Int32 range, all give 0.
            try
            {
                if (valor != null)
                {
                    if (valor.Length > 0)
                    {
                        String sinalNegativo = "";

                        // A minus sign counts only as the first character; Sonumeros then drops it
                        // with every other non-digit, so "-12a3" gives -123 while "12-3" gives
                        // 123.
                        if (valor.Substring(0, 1).Equals("-"))
                            sinalNegativo = "-";

                        valor = Sonumeros(valor);

                        if (valor.Equals(""))
                            return 0;

                        return Convert.ToInt32(sinalNegativo + valor);
                    }
                    else
                        return 0;
                }
                else
                    return 0;
            }
            catch
            {
                return 0;
            }
        }

        public static Int64 RetornaNumeroLong(String valor)
        {
            // Same rules as RetornaNumero but on Int64; null input throws at valor.Length and the
            // catch turns it into 0.
            try
            {
                if (valor.Length > 0)
                {
                    String sinalNegativo = "";

                    if (valor.Substring(0, 1).Equals("-"))
                        sinalNegativo = "-";

                    valor = Sonumeros(valor);

                    if (valor.Equals(""))
                        return 0;

                    return Convert.ToInt64(sinalNegativo + valor);
                }
                else
                    return 0;
            }
            catch
            {
                return 0;
            }
        }

        public static String StringDisplay32(String texto)
        {
            // Padding to 32 before cutting keeps Substring in range for short text; the halves are
            // rejoined, so the result is exactly 32 characters and longer text is cut at 32.
            String linha1 = texto.PadRight(32, ' ').Substring(0, QUANTIDADE_BYTES_BILHETE_OFFLINE);
            String linha2 = texto.PadRight(32, ' ').Substring(QUANTIDADE_BYTES_BILHETE_OFFLINE, QUANTIDADE_BYTES_BILHETE_OFFLINE);

            return linha1 + linha2;
        }

        public static Byte[] StrToByteArray(string str)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            // ASCIIEncoding writes '?' for each character outside ASCII, so there is one byte per
            // character.
            return encoding.GetBytes(str);
        }

        public static DateTime FormaData(String data)
        {
            DateTime dataD;
            dataD = new DateTime();

            // Only eight-character "yyyyMMdd" text is parsed; any other length returns
            // default(DateTime), and non-numeric parts or an impossible date throw.
            if (data.Length == 8)
            {
                dataD = new DateTime(Convert.ToInt32(data.Substring(0, 4)), Convert.ToInt32(data.Substring(4, 2)), Convert.ToInt32(data.Substring(6, 2)));
            }

            return dataD;
        }

        public static string Centralizar(string str, int tamanhoTotal)
        {
            int espaco = 0;
            string comando = "";
            // Pads only on the left with half the spare width, rounded down: "AB" in 7 gives two
            // spaces plus "AB". Text at or above the width comes back unchanged.
            if (tamanhoTotal > str.Length)
            {
                espaco = (tamanhoTotal - str.Length) / 2;
                return comando.PadLeft(espaco, ' ') + str;
            }
            else
                return str;
        }

        /// <summary>
        /// Packs decimal digits as BCD, right-aligned before a fixed 0x65 in the last byte, with
        /// unused leading bytes left 0. "1234" with tamanho 4 gives 00 12 34 65. An odd digit count
        /// gets a leading 0. Non-digits throw, and more than 2*(tamanho-1) digits drive j below
        /// zero and throw.
        /// </summary>
        public static Byte[] ConverterCartaoParaBCD(string card, int tamanho)
        {
            Byte[] cardHex = new Byte[tamanho];
            int j = tamanho - 2;

            cardHex[tamanho - 1] = (byte)0x65;

            if (card.Length % 2 != 0)
            {
                card = "0" + card;
            }

            for (int i = card.Length; i > 0; i = i - 2)
            {
                cardHex[j] = Utils.DecimalToBCD(Convert.ToByte(card.Substring(i - 2, 2)));
                j--;
            }

            return cardHex;
        }

        /// <summary>
        /// Tens go to the high nibble and units to the low one, so 45 becomes 0x45. Only 0 to 99
        /// gives valid BCD; from 160 the sum passes 255 and Convert.ToByte throws.
        /// </summary>
        public static Byte DecimalToBCD(Byte dec)
        {
            Byte bcdResultT = Convert.ToByte(dec % 10);// convert the least significant digit
            bcdResultT = Convert.ToByte((dec / 10 << 4)+bcdResultT);// convert the most significant digit
            return bcdResultT;
        }

        private static void CarregarInners()
        {
            inners = new Dictionary<int, AbstractInner>();
            inners.Add(1, Coletor.getInstance());
            inners.Add(2, Catraca.getInstance());
            inners.Add(3, Torniquete.getInstance());
        }

        /// <summary>
        /// Builds the table on first use and hands out the same dictionary afterwards, so all
        /// callers share it.
        /// </summary>
        public static IDictionary<int, AbstractInner> getInstanceInner()
        {
            if (inners == null)
            {
                CarregarInners();
            }
            return inners;
        }

        private static IDictionary<string, ModeloAbstract> placaFIM = null;


        /// <summary>
        /// Looks the board up by code, either a short numeric code or a four-digit model name. An
        /// unknown or null code makes the indexer throw; that is logged against device 0 and
        /// answered with a new FIMDesconhecido.
        /// </summary>
        public static ModeloAbstract ModeloBio(string modelo)
        {
            try
            {
                return PlacasFim()[modelo];
            }
            catch (Exception e)
            {
                Log.GetInstance().GravaLogException(0, e.StackTrace + " Não foi possível encontrar o modelo " + modelo);
                return new FIMDesconhecido();
            }

        }

        private static IDictionary<string, ModeloAbstract> PlacasFim()
        {
            if (placaFIM == null)
            {
                CarregarPlacas();
            }
            return placaFIM;
        }

        private static void CarregarPlacas()
        {
            // Numeric codes and model names such as "80" and "5060" hold separate instances of the
            // same class; "0" and "255" both give FIMDesconhecido.
            placaFIM = new Dictionary<string, ModeloAbstract>();
            placaFIM.Add("0", new FIMDesconhecido());
            placaFIM.Add("1", new FIM10());
            placaFIM.Add("2", new FIM2());
            placaFIM.Add("4", new FIM4());
            placaFIM.Add("48", new FIM3030());
            placaFIM.Add("51", new FIM2030());
            placaFIM.Add("52", new FIM2040());
            placaFIM.Add("64", new FIM3040());
            placaFIM.Add("80", new FIM5060());
            placaFIM.Add("82", new FIM5260());
            placaFIM.Add("83", new FIM5360());
            placaFIM.Add("96", new FIM6060());
            placaFIM.Add("SM25", new ModeloLC());
            placaFIM.Add("5360", new FIM5360());
            placaFIM.Add("5260", new FIM5260());
            placaFIM.Add("5060", new FIM5060());
            placaFIM.Add("6060", new FIM6060());
            placaFIM.Add("255", new FIMDesconhecido());
        }

        /// <summary>
        /// Lazily filled by CarregarLeitorOrigem, mapping 2, 3, 1 and 12 to bytes 1 to 4.
        /// </summary>
        private static IDictionary<int, byte> LeitorOrigem = null;

        public static IDictionary<int, byte> getInstanceLeitorOrigem()
        {
            if (LeitorOrigem == null)
            {
                CarregarLeitorOrigem();
            }
            return LeitorOrigem;
        }

        private static void CarregarLeitorOrigem()
        {
            LeitorOrigem = new Dictionary<int, byte>();
            LeitorOrigem.Add(2, 1);
            LeitorOrigem.Add(3, 2);
            LeitorOrigem.Add(1, 3);
            LeitorOrigem.Add(12, 4);
        }

        public static string SomenteLetras(string str)
        {
            // Removes everything outside ASCII letters and digits, accented letters included:
            // "Ab-1 ç" gives "Ab1".
            return Regex.Replace(str, "[^0-9a-zA-Z]+", "");
        }

        /// <summary>
        /// Unlike ConverterCartaoParaBCD, each character pair is parsed as hex and stored as is,
        /// with no trailing 0x65: "1A2B" in 3 bytes gives 00 1A 2B. Non-hex text throws
        /// FormatException, and too many characters push j below zero.
        /// </summary>
        public static Byte[] ConverterNumeroCartaoParaBCD(string card, int tamanho)
        {
            Byte[] cardHex = new Byte[tamanho];

            int j = cardHex.Length - 1;

            if (card.Length % 2 != 0)
            {
                card = "0" + card;
            }

            for (int i = card.Length; i > 0; i = i - 2)
            {
                cardHex[j] = Convert.ToByte(Int32.Parse(card.Substring(i - 2, 2), System.Globalization.NumberStyles.HexNumber));
                j--;
            }
            return cardHex;
        }

        /// <summary>
        /// Expects "HH:mm" text. Blank digits count as zero and a single digit is padded on the
        /// left, so "9:3" gives 9 and 3. Missing ':' throws.
        /// </summary>
        public static TimeSpan ConverterStringHorario(string txt)
        {
            string[] spHorario = txt.Split(':');
            // Parts after the second are ignored, and a field RetornaNumero cannot read becomes 0.
            return new TimeSpan(RetornaNumero(spHorario[0].Replace(' ', '0').PadLeft(2, '0')), RetornaNumero(spHorario[1].Replace(' ', '0').PadLeft(2, '0')), 0);
        }

        /// <summary>
        /// Retorna uma cópia da imagem no tamanho informado.
        /// </summary>
        public static System.Drawing.Image redimensionarImagem(System.Drawing.Image imagem, System.Drawing.Size tamanho)
        {
            // The result is a new Bitmap separate from imagem, so the caller owns and disposes it.
            return new System.Drawing.Bitmap(imagem, tamanho);
        }

    }
}
