using System;
using System.Security.Cryptography;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Collections.Generic;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    /// <summary>
    /// Driver settings stored under HKLM\Software\Brimeno\DriverAcessoBrimeno. Many getters return
    /// a built-in default when the stored value is empty.
    /// </summary>
    public class Registro
    {
        /// <summary>
        /// Offset base for the simple character-shift password format; see
        /// CriptografaSenha(String).
        /// </summary>
        private const int base_senha = 80;
        private const string CHAVE_TIPOBD = "TipoBanco";
        private const string CHAVE_SERVIDOR = "Banco_De_dados_Servidor";
        private const string CHAVE_BASEDEDADOS = "Banco_de_dados_Nome";
        private const string CHAVE_USUARIO = "Banco_de_dados_Usuario_Nome";
        private const string CHAVE_SENHA = "Banco_de_dados_Usuario_Senha";
        private const string AUTENTICACAO_BANCO = "Banco_de_dados_Autenticacao_Windows";
        private const string SENIOR_SERVIDOR = "Senior_Servidor";
        private const string INFO_DRIVER = "Senior_Driver";
        private const string CERTIFICADO_LOCAL = "Senior_Certificado";
        private const string TLM = "INNER_TLM";
        private const string CHAVE_PORTA_SENIOR = "Senior_Porta";
        private const string CHAVE_PINNER = "Inner_Porta_Comunicacao";
        private const string LOG_DRIVER = "GravarLogGeral";
        private const string LOG_SENIOR = "GravarLogSenior";
        private const string LOG_INNER = "GravarLogINNER";
        private const string CHAVE_CAMINHO = "CaminhoBanco";
        private const string CHAVE_TEMPO_RESPOSTA = "Tempo_Resposta_Senior";
        private const string CHAVE_PORTA = "Porta_Banco";
        private static Registro registro;
        private string servidorBanco, banco, usuario, senha, caminhoCertificado, driver, servidorSenior,
        portaSenior, portaInner, caminhoBanco;
        private bool autenticacao, gravarLogGeral, gravarLogInner, gravarLogSenior;

        /// <summary>
        /// Lazy singleton that loads from the registry on first use. The null check is not locked,
        /// so two threads arriving at the same time could each build an instance.
        /// </summary>
        public static Registro getInstance()
        {
            if (registro == null)
            {
                registro = new Registro();
                registro.Ler();
            }

            return registro;
        }

        public double TempoResposta { get; set; }

        public string ServidorBanco
        {
            get
            {
                if (servidorBanco == null || servidorBanco == "")
                    return "127.0.0.1\\SQLEXPRESS";

                return servidorBanco;
            }
            set
            {
                servidorBanco = value;
            }
        }

        public string Banco
        {
            get
            {
                return banco;
            }

            set
            {
                banco = value;
            }
        }

        public string Usuario
        {
            get
            {
                // Only an empty string falls back to the default; a null value is returned as
                // null.
                if (usuario != "")
                return usuario;
                return "USR_DRIVERACESSO";
            }

            set
            {
                usuario = value;
            }
        }

        public string Senha
        {
            get
            {
                if (senha != "")
                return senha;
                return "<SENHA_PADRAO>";
            }

            set
            {
                senha = value;
            }
        }

        /// <summary>
        /// With neither a user nor a password stored, this reports true whatever flag was read from
        /// the registry.
        /// </summary>
        public bool Autenticacao
        {
            get
            {

                if ((senha == null || senha == "") && (usuario == null || usuario == ""))
                {
                    return true;
                }

                return autenticacao;
            }

            set
            {
                autenticacao = value;
            }
        }

        public string CaminhoCertificado
        {
            get
            {
                return caminhoCertificado;
            }

            set
            {
                caminhoCertificado = value;
            }
        }

        public string Driver
        {
            get
            {
                if (driver == null || driver == "")
                    return "123";

                return driver;
            }

            set
            {
                driver = value;
            }
        }

        public string ServidorSenior
        {
            get
            {
                if (servidorSenior == null || servidorSenior == "")
                    return "127.0.0.1";

                return servidorSenior;
            }

            set
            {
                servidorSenior = value;
            }
        }

        public string PortaSenior
        {
            get
            {
                if (portaSenior == null || portaSenior == "")
                    return "61000";

                return portaSenior;
            }

            set
            {
                portaSenior = value;
            }
        }

        public string portaBanco { get; set; }

        public string PortaInner
        {
            get
            {
                if (portaInner == null || portaInner == "")
                    return "3570";

                return portaInner;
            }

            set
            {
                portaInner = value;
            }
        }

        /// <summary>
        /// Returns the stored path even when it is empty; only null falls back to the folder beside
        /// the executable.
        /// </summary>
        public string CaminhoBanco
        {
            get
            {
                if (caminhoBanco != null)
                {
                    return caminhoBanco;
                }

                return Path.GetDirectoryName(Application.ExecutablePath) + @"\Acesso\Base\DriverAcessoBrimeno";
            }

            set
            {
                caminhoBanco = value;
            }
        }

        public bool GravarLogGeral
        {
            get
            {
                return gravarLogGeral;
            }

            set
            {
                gravarLogGeral = value;
            }
        }

        public bool GravarLogInner
        {
            get
            {
                return gravarLogInner;
            }

            set
            {
                gravarLogInner = value;
            }
        }

        public bool GravarLogSenior
        {
            get
            {
                return gravarLogSenior;
            }

            set
            {
                gravarLogSenior = value;
            }
        }

        public string CaminhoTLM { get; set; }

        public int TipoBanco { get; set; }

        public int AGUARDA_COMANDO { get; set; }
        public int AGUARDA_MENSAGEM { get; set; }
        public int AGUARDA_COLETA { get; set; }
        public int AGUARDA_PING_ONLINE { get; set; }
        public int TEMPO_TENTAR_RECONECTAR { get; set; }
        public byte TEMPO_MUDANCA_ON_OFF { get; set; }

        /// <summary>
        /// Opens the keys read-only, so reading needs no write access to HKLM. If the parent
        /// key is missing, every value keeps its default, and any error leaves the remaining
        /// loaders skipped.
        /// </summary>
        public void Ler()
        {
            try
            {
                RegistryKey registro = Registry.LocalMachine.OpenSubKey("Software", false);
                registro = registro.OpenSubKey("Brimeno", false);
                if (registro != null)
                {
                    registro = registro.OpenSubKey("DriverAcessoBrimeno", false);
                    if (registro != null)
                    {
                        CarregarServidor(registro);
                        CarregarInfoBanco(registro);
                        CarregarUsuarioBanco(registro);
                        CarregarSenhaBanco(registro);
                        CarregarAutenticacaoBanco(registro);
                        CarregarLocalCertificado(registro);
                        CarregarInfoDriver(registro);
                        CarregarServidorSenior(registro);
                        CarregarPortaSenior(registro);
                        CarregarLogGeral(registro);
                        CarregarLogInner(registro);
                        CarregarLogSenior(registro);
                        CarregarPortaInner(registro);
                        CarregarCaminhoBanco(registro);
                        CarregarRegistroTipoBanco(registro);

                        CarregarAguardaComando(registro);
                        CarregarAguardaMensagem(registro);
                        CarregarAguardaColeta(registro);
                        CarregarAguardaPingOnline(registro);
                        CarregarAguardaReconectar(registro);
                        CarregarAguardaMudandaOnOFF(registro);
                        CarregarTempoRespostaSenior(registro);
                        CarregarLocalTLM(registro);
                        CarregarPortaBanco(registro);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Values outside 10–30, or a missing value (which converts to 0), fall back to 10.
        /// </summary>
        private void CarregarAguardaComando(RegistryKey registro)
        {
            try
            {
                AGUARDA_COMANDO = Convert.ToInt32(registro.GetValue("AGUARDA_COMANDO"));

                if (AGUARDA_COMANDO < 10 || AGUARDA_COMANDO > 30)
                {
                    AGUARDA_COMANDO = 10;
                }
            }
            catch (Exception)
            {
                AGUARDA_COMANDO = 10;
            }
        }

        /// <summary>
        /// Valid range is 1–8; the fallback is 2.
        /// </summary>
        private void CarregarAguardaMensagem(RegistryKey registro)
        {
            try
            {
                AGUARDA_MENSAGEM = Convert.ToInt32(registro.GetValue("AGUARDA_MENSAGEM"));

                if (AGUARDA_MENSAGEM < 1 || AGUARDA_MENSAGEM > 8)
                {
                    AGUARDA_MENSAGEM = 2;
                }
            }
            catch (Exception)
            {
                AGUARDA_MENSAGEM = 2;
            }
        }

        
        /// <summary>
        /// Valid range is 3–15; the fallback is 5.
        /// </summary>
        private void CarregarAguardaColeta(RegistryKey registro)
        {
            try
            {
                AGUARDA_COLETA = Convert.ToInt32(registro.GetValue("AGUARDA_COLETA"));

                if (AGUARDA_COLETA < 3 || AGUARDA_COLETA > 15)
                {
                    AGUARDA_COLETA = 5;
                }
            }
            catch (Exception)
            {
                AGUARDA_COLETA = 5;
            }
        }
        /// <summary>
        /// Valid range is 3–8; the fallback is 6.
        /// </summary>
        private void CarregarAguardaPingOnline(RegistryKey registro)
        {
            try
            {
                AGUARDA_PING_ONLINE = Convert.ToInt32(registro.GetValue("AGUARDA_PING_ONLINE"));

                if (AGUARDA_PING_ONLINE < 3 || AGUARDA_PING_ONLINE > 8)
                {
                    AGUARDA_PING_ONLINE = 6;
                }
            }
            catch (Exception)
            {
                AGUARDA_PING_ONLINE = 6;
            }
        }
        /// <summary>
        /// Valid range is 10–30; the fallback is 10.
        /// </summary>
        private void CarregarAguardaReconectar(RegistryKey registro)
        {
            try
            {
                TEMPO_TENTAR_RECONECTAR = Convert.ToInt32(registro.GetValue("TEMPO_TENTAR_RECONECTAR"));

                if (TEMPO_TENTAR_RECONECTAR < 10 || TEMPO_TENTAR_RECONECTAR > 30)
                {
                    TEMPO_TENTAR_RECONECTAR = 10;
                }
            }
            catch (Exception)
            {
                TEMPO_TENTAR_RECONECTAR = 10;
            }
        }

        /// <summary>
        /// Valid range is 10–30; the fallback is 20. A value above 255 makes Convert.ToByte throw,
        /// which also ends in 20.
        /// </summary>
        private void CarregarAguardaMudandaOnOFF(RegistryKey registro)
        {
            try
            {
                TEMPO_MUDANCA_ON_OFF = Convert.ToByte(registro.GetValue("TEMPO_MUDANCA_ON_OFF"));

                if (TEMPO_MUDANCA_ON_OFF < 10 || TEMPO_MUDANCA_ON_OFF > 30)
                {
                    TEMPO_MUDANCA_ON_OFF = 20;
                }
            }
            catch (Exception)
            {
                TEMPO_MUDANCA_ON_OFF = 20;
            }
        }

        private void CarregarRegistroTipoBanco(RegistryKey registro)
        {
            if (registro.GetValue(CHAVE_TIPOBD) != null)
            {
                TipoBanco = Convert.ToInt32(registro.GetValue(CHAVE_TIPOBD));
            }
        }

        private void CarregarCaminhoBanco(RegistryKey registro)
        {
            if (registro.GetValue(CHAVE_CAMINHO) != null)
                caminhoBanco = registro.GetValue(CHAVE_CAMINHO).ToString();
            else
                caminhoBanco = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) +
                    @"\Acesso\Base\DriverAcessoBrimeno";
        }

        private void CarregarPortaBanco(RegistryKey registro)
        {
            if (registro.GetValue(CHAVE_PORTA) != null)
                portaBanco = registro.GetValue(CHAVE_PORTA).ToString();
            else
                portaBanco = "0";
        }

        private void CarregarPortaInner(RegistryKey registro)
        {
            if (registro.GetValue(CHAVE_PINNER) != null)
                portaInner = registro.GetValue(CHAVE_PINNER).ToString();
            else
                portaInner = "3570";
        }

        private void CarregarLogSenior(RegistryKey registro)
        {
            // If TryParse fails, the out field is set to false.
            if (registro.GetValue(LOG_SENIOR) != null)
                Boolean.TryParse(registro.GetValue(LOG_SENIOR).ToString(), out gravarLogSenior);
            else
                gravarLogSenior = false;
        }

        private void CarregarLogInner(RegistryKey registro)
        {
            if (registro.GetValue(LOG_INNER) != null)
                Boolean.TryParse(registro.GetValue(LOG_INNER).ToString(), out gravarLogInner);
            else
                gravarLogInner = false;
        }

        private void CarregarLogGeral(RegistryKey registro)
        {
            if (registro.GetValue(LOG_DRIVER) != null)
                Boolean.TryParse(registro.GetValue(LOG_DRIVER).ToString(), out gravarLogGeral);
            else
                GravarLogGeral = false;
        }

        private void CarregarPortaSenior(RegistryKey registro)
        {
            if (registro.GetValue(CHAVE_PORTA_SENIOR) != null)
                portaSenior = registro.GetValue(CHAVE_PORTA_SENIOR).ToString();
            else
                portaSenior = "";
        }

        private void CarregarServidorSenior(RegistryKey registro)
        {
            if (registro.GetValue(SENIOR_SERVIDOR) != null)
                servidorSenior = registro.GetValue(SENIOR_SERVIDOR).ToString();
            else
                servidorSenior = "";
        }

        private void CarregarInfoDriver(RegistryKey registro)
        {
            if (registro.GetValue(INFO_DRIVER) != null)
                driver = registro.GetValue(INFO_DRIVER).ToString();
            else
                driver = "";
        }

        private void CarregarLocalCertificado(RegistryKey registro)
        {
            if (registro.GetValue(CERTIFICADO_LOCAL) != null)
                caminhoCertificado = registro.GetValue(CERTIFICADO_LOCAL).ToString();
            else
                caminhoCertificado = "";
        }

        private void CarregarLocalTLM(RegistryKey registro)
        {
            if (registro.GetValue(TLM) != null)
                CaminhoTLM = registro.GetValue(TLM).ToString();
            else
                CaminhoTLM = "";
        }

        private void CarregarAutenticacaoBanco(RegistryKey registro)
        {
            if (registro.GetValue(AUTENTICACAO_BANCO) != null)
                Boolean.TryParse(registro.GetValue(AUTENTICACAO_BANCO).ToString(), out autenticacao);
            else
                autenticacao = false;
        }

        private void CarregarSenhaBanco(RegistryKey registro)
        {
            // Values that start with "##" use the character-shift format; any other value is read
            // as Base64 Triple DES. A stored value shorter than 2 characters makes Substring
            // throw, which Ler's catch swallows, so the later settings are skipped.
            if (registro.GetValue(CHAVE_SENHA) != null)
            {
                if (registro.GetValue(CHAVE_SENHA).ToString().Substring(0, 2) == "##")
                {
                    senha = DescriptografaSenha(registro.GetValue(CHAVE_SENHA).ToString());
                }
                else
                {
                    Senha = DescriptografaSenha(registro.GetValue(CHAVE_SENHA).ToString(), "<CHAVE_CRIPTOGRAFIA>");
                }
            }
            else
                Senha = "";
        }

        private void CarregarUsuarioBanco(RegistryKey registro)
        {
            if (registro.GetValue(CHAVE_USUARIO) != null)
                usuario = registro.GetValue(CHAVE_USUARIO).ToString();
            else
                usuario = "";
        }

        private void CarregarInfoBanco(RegistryKey registro)
        {
            if (registro.GetValue(CHAVE_BASEDEDADOS) != null)
                Banco = registro.GetValue(CHAVE_BASEDEDADOS).ToString();
            else
                banco = "DRIVERACESSO";
        }

        private void CarregarServidor(RegistryKey registro)
        {
            if (registro.GetValue(CHAVE_SERVIDOR) != null)
                ServidorBanco = registro.GetValue(CHAVE_SERVIDOR).ToString() == "" ? @"localhost\sqlexpress" : registro.GetValue(CHAVE_SERVIDOR).ToString();
            else
                servidorBanco = "";
        }

        private void CarregarTempoRespostaSenior(RegistryKey registro)
        {
            // Parsed with the current culture, so a value saved as "5.5" may be read differently
            // where ',' is the decimal separator.
            if (registro.GetValue(CHAVE_TEMPO_RESPOSTA) != null)
                TempoResposta = Convert.ToDouble(registro.GetValue(CHAVE_TEMPO_RESPOSTA).ToString());
            else
                TempoResposta = 5.5;
        }


        /// <summary>
        /// Creates any missing keys and writes every setting back. Returns false and prints the
        /// error if anything throws.
        /// </summary>
        public Boolean Gravar()
        {
            try
            {
                RegistryKey registro = Registry.LocalMachine.OpenSubKey("Software", true);
                registro = registro.OpenSubKey("Brimeno", true);
                if (registro != null)
                {
                    registro = registro.OpenSubKey("DriverAcessoBrimeno", true);
                    if (registro == null)
                        registro = CriarRegistro(registro);
                }
                else
                {
                    registro = CriarRegistro(registro);
                }
                // A TipoBanco of 0 is saved as 1.
                registro.SetValue(CHAVE_TIPOBD, TipoBanco == 0 ? 1 : TipoBanco);
                registro.SetValue(CHAVE_SERVIDOR, servidorBanco == null ? @"Localhost\Sqlexpress" : servidorBanco);
                registro.SetValue(CHAVE_BASEDEDADOS, Banco == null || Banco == "" ? "DriverAcesso" : banco);
                registro.SetValue(CHAVE_USUARIO, Usuario == null ? "" : usuario);
                // Always saved in the "##" shift format, even when it was loaded in the Triple DES
                // format.
                registro.SetValue(CHAVE_SENHA, CriptografaSenha(Senha == null ? "" : senha));
                registro.SetValue(AUTENTICACAO_BANCO, autenticacao);
                registro.SetValue(SENIOR_SERVIDOR, servidorSenior == null ? "" : servidorSenior);
                registro.SetValue(INFO_DRIVER, driver == null ? "" : driver);
                registro.SetValue(CERTIFICADO_LOCAL, CaminhoCertificado == null ? "" : caminhoCertificado);
                registro.SetValue(TLM, CaminhoTLM == null ? "" : CaminhoTLM);
                registro.SetValue(CHAVE_PORTA_SENIOR, portaSenior == null ? "" : portaSenior);
                registro.SetValue(CHAVE_PINNER, portaInner == null ? "3570" : portaInner);
                registro.SetValue(LOG_DRIVER, GravarLogGeral);
                registro.SetValue(LOG_SENIOR, gravarLogSenior);
                registro.SetValue(LOG_INNER, GravarLogInner);
                registro.SetValue(CHAVE_CAMINHO, CaminhoBanco);
                // A time of 0 is saved as the default of 5.5.
                registro.SetValue(CHAVE_TEMPO_RESPOSTA, TempoResposta == 0 || TempoResposta == 0.0 ? 5.5 : TempoResposta);
                registro.SetValue(CHAVE_PORTA, portaBanco == null || portaBanco.Equals("") ? "" : portaBanco);
                registro.Close();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        private static RegistryKey CriarRegistro(RegistryKey registro)
        {
            registro = Registry.LocalMachine.OpenSubKey("Software", true);
            registro = registro.CreateSubKey("Brimeno");
            registro = registro.CreateSubKey("DriverAcessoBrimeno");
            return registro;
        }

        public static String CriptografaSenha(String senhaCripto, String chave)
        {
            try
            {
                TripleDESCryptoServiceProvider desProvider = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider MD5provider = new MD5CryptoServiceProvider();

                byte[] by = MD5provider.ComputeHash(System.Text.Encoding.ASCII.GetBytes(chave));
                MD5provider = null;
                desProvider.Key = by;
                desProvider.Mode = CipherMode.ECB;
                byte[] buffer = System.Text.Encoding.ASCII.GetBytes(senhaCripto);
                return Convert.ToBase64String(desProvider.CreateEncryptor().TransformFinalBlock(buffer, 0, buffer.Length));
            }
            catch (Exception e)
            {
                return "Digite os valores Corretamente : " + e.Message;
            }
        }

        /// <summary>
        /// Prefixes "##" plus four marker characters (six in total), then shifts each character up
        /// by 80, 70, 60… and from the eighth character on by a constant 10. For example, "AB"
        /// becomes 'A'+80 followed by 'B'+70.
        /// </summary>
        public static String CriptografaSenha(String senhaCripto)
        {
            try
            {
                String novaSenha = "##±ƒƒÆ";
                char[] senhaChar = senhaCripto.ToCharArray();

                for (int i = 0; i < senhaChar.Length; i++)
                {
                    if ((base_senha - (10 * i)) > 10)
                        novaSenha += Convert.ToChar(Convert.ToInt32(senhaChar[i]) + (base_senha - (10 * i))).ToString();
                    else
                        novaSenha += Convert.ToChar(Convert.ToInt32(senhaChar[i]) + 10).ToString();
                }

                return novaSenha;
            }
            catch (Exception e)
            {
                return "Digite os valores Corretamente : " + e.Message;
            }
        }

        /// <summary>
        /// Removes the 6-character prefix and reverses the shifts. An input shorter than 6
        /// characters goes into the catch, and the error text comes back as the password.
        /// </summary>
        public static String DescriptografaSenha(String senhaCripto)
        {
            try
            {
                String novaSenha = "";
                char[] senhaChar = senhaCripto.Remove(0, 6).ToCharArray();

                for (int i = 0; i < senhaChar.Length; i++)
                {
                    if ((base_senha - (10 * i)) > 10)
                        novaSenha += Convert.ToChar(Convert.ToInt32(senhaChar[i]) - (base_senha - (10 * i))).ToString();
                    else
                        novaSenha += Convert.ToChar(Convert.ToInt32(senhaChar[i]) - 10).ToString();
                }

                return novaSenha;
            }
            catch (Exception e)
            {
                return "Digite os valores Corretamente : " + e.Message;
            }
        }

        /// <summary>
        /// Key is the MD5 hash of the ASCII key text, used with Triple DES in ECB mode; the input
        /// is Base64. On any failure it returns an error message in place of the password.
        /// </summary>
        public static String DescriptografaSenha(String strCriptografada, String chave)
        {
            try
            {
                TripleDESCryptoServiceProvider objchiperDes = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider objmd5 = new MD5CryptoServiceProvider();
                byte[] objtdeskey = objmd5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(chave));
                objmd5 = null;
                objchiperDes.Key = objtdeskey;
                objchiperDes.Mode = CipherMode.ECB;
                byte[] objbytebuff = Convert.FromBase64String(strCriptografada);
                String strDescriptografado = System.Text.Encoding.ASCII.GetString(objchiperDes.CreateDecryptor().TransformFinalBlock(objbytebuff, 0, objbytebuff.Length));
                objchiperDes = null;
                return strDescriptografado;
            }
            catch (Exception e)
            {
                return "Digite os valores Corretamente : " + e.Message;
            }
        }

        public Boolean compararStrings(String num01, String num02)
        {
            if (num01.Equals(num02))
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
