/*
 * Keeps the driver's database, external server, device port, logging and timeout settings in one
 * shared instance. Ler walks Software, the vendor key and the driver key read-only and fills each
 * field, falling back to a default when a value is missing. Gravar writes the same settings back
 * and creates missing keys. The database password is stored encrypted: it passes through
 * CriptografaSenha on write and DescriptografaSenha on read, both with the same fixed key string.
 */
using System;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;


namespace DriverAcessoService.Acesso
{
    /// <summary>
    /// Process-wide settings read from HKLM\Software\Brimeno\DriverAcessoBrimeno; the first
    /// getInstance call loads them.
    /// </summary>
    public class Registro
    {
        /// <summary>
        /// The shared instance. getInstance creates it and runs Ler once, and a later Ler call
        /// re-reads the registry into the same object.
        /// </summary>
        static Registro registro;

        bool gravaNotificacoes;
        string servidorBanco, banco, usuario, senha;
        bool autenticacao;
        string caminhoCertificado;
        string driver, servidorSenior, portaSenior;
        string portaInner;
        bool gravarLogGeral, gravarLogInner, gravarLogSenior;
        double tempoResposta;
        string caminhoTLM;

        public static Registro getInstance()
        {
            if (registro == null)
            {
                registro = new Registro();
                registro.Ler();
            }
            return registro;
        }


        public bool GravaNotificacoes
        {
            get { return gravaNotificacoes; }

            set { gravaNotificacoes = value; }
        }

        public string ServidorBanco
        {
            get { return servidorBanco; }
            set { servidorBanco = value; }
        }

        public string Banco
        {
            get { return banco; }
            set { banco = value; }
        }

        public string Usuario
        {
            get { return usuario; }
            set { usuario = value; }
        }

        public string Senha
        {
            get { return senha; }
            set { senha = value; }
        }

        public bool Autenticacao
        {
            get { return autenticacao; }
            set { autenticacao = value; }
        }

        public string CaminhoCertificado
        {
            get { return caminhoCertificado; }
            set { caminhoCertificado = value; }
        }

        public string CaminhoTLM
        {
            get { return caminhoTLM; }
            set { caminhoTLM = value; }
        }

        public string Driver
        {
            get { return driver; }
            set { driver = value; }
        }

        public string ServidorSenior
        {
            get { return servidorSenior; }
            set { servidorSenior = value; }
        }

        public string PortaSenior
        {
            get { return portaSenior; }
            set { portaSenior = value; }
        }

        public string PortaInner
        {
            get { return portaInner; }
            set { portaInner = value; }
        }

        public bool GravarLogGeral
        {
            get { return gravarLogGeral; }
            set { gravarLogGeral = value; }
        }

        public bool GravarLogInner
        {
            get { return gravarLogInner; }
            set { gravarLogInner = value; }
        }

        public bool GravarLogSenior
        {
            get { return gravarLogSenior; }
            set { gravarLogSenior = value; }
        }

        public double TempoResposta
        {
            // Reading a 0 writes 5 back into the field, so the getter never returns 0. Ler's own
            // fallback is 5.5, so 5 applies only when the setter was given 0 or Ler found no
            // driver key.
            get { return tempoResposta = tempoResposta == 0 ? tempoResposta = 5 : tempoResposta; }
            set { tempoResposta = value; }
        }



        /// <summary>
        /// If the vendor or driver key is absent, no field is touched. Within the driver key each
        /// value is read by name, and a missing one takes the default set in its else branch.
        /// Fields assigned before a failure keep their new values and the rest stay as they were.
        /// </summary>
        public Registro Ler()
        {
            try
            {
                // The keys are opened read-only, so reading needs no rights to change HKLM; any
                // failure is swallowed below and leaves the fields at their defaults.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("Software", false);
                rk = rk.OpenSubKey("Brimeno", false);

                if (rk != null)
                {
                    rk = rk.OpenSubKey("DriverAcessoBrimeno", false);

                    if (rk != null)
                    {
                        if (rk.GetValue("Banco_De_dados_Servidor") != null)
                        {
                            // An empty server value becomes localhost\sqlexpress, while a missing
                            // value leaves the server empty. For example, the empty string Gravar
                            // stores for a null ServidorBanco reads back as the local SQL Express
                            // instance.
                            ServidorBanco = rk.GetValue("Banco_De_dados_Servidor").ToString() == "" ? @"localhost\sqlexpress" : rk.GetValue("Banco_De_dados_Servidor").ToString();
                        }
                        else
                        {
                            servidorBanco = "";
                        }


                        if (rk.GetValue("Banco_de_dados_Nome") != null)
                        {
                            Banco = rk.GetValue("Banco_de_dados_Nome").ToString();
                        }
                        else
                        {
                            // A missing name gives DriverAcesso, but an empty stored name stays
                            // empty. Gravar never stores an empty name, because it writes
                            // DriverAcesso instead.
                            banco = "DriverAcesso";
                        }


                        if (rk.GetValue("Banco_de_dados_Usuario_Nome") != null)
                        {
                            usuario = rk.GetValue("Banco_de_dados_Usuario_Nome").ToString();
                        }
                        else
                        {
                            usuario = "";
                        }


                        if (rk.GetValue("Tempo_Resposta_Senior") != null && rk.GetValue("Tempo_Resposta_Senior").ToString() != "0")
                        {
                            TempoResposta = Convert.ToDouble(rk.GetValue("Tempo_Resposta_Senior").ToString());
                        }
                        else
                        {
                            TempoResposta = 5.5;
                        }

                        if (rk.GetValue("INNER_TLM") != null)
                        {
                            CaminhoTLM = rk.GetValue("INNER_TLM").ToString();
                        }
                        else
                        {
                            CaminhoTLM = "";
                        }

                        if (rk.GetValue("Banco_de_dados_Usuario_Senha") != null)
                        {
                            // The stored text must be the Base64 output of CriptografaSenha with
                            // the same key string for this to give back the plain password.
                            Senha = DescriptografaSenha(rk.GetValue("Banco_de_dados_Usuario_Senha").ToString(), "driver");
                        }
                        else
                        {
                            Senha = "";
                        }

                        if (rk.GetValue("Banco_de_dados_Autenticacao_Windows") != null)
                        {
                            // bool.TryParse accepts True or False in any letter case and sets the
                            // field to false for any other text; this is how the flags Gravar
                            // stores are read back.
                            bool.TryParse(rk.GetValue("Banco_de_dados_Autenticacao_Windows").ToString(), out autenticacao);
                        }
                        else
                        {
                            autenticacao = false;
                        }

                        if (rk.GetValue("Notificacoes") != null)
                        {
                            bool.TryParse(rk.GetValue("Notificacoes").ToString(), out gravaNotificacoes);
                        }
                        else
                        {
                            gravaNotificacoes = false;
                        }

                        if (rk.GetValue("Senior_Certificado") != null)
                        {
                            caminhoCertificado = rk.GetValue("Senior_Certificado").ToString();
                        }
                        else
                        {
                            caminhoCertificado = "";
                        }

                        if (rk.GetValue("Senior_Driver") != null)
                        {
                            driver = rk.GetValue("Senior_Driver").ToString();
                        }
                        else
                        {
                            driver = "";
                        }

                        if (rk.GetValue("Senior_Servidor") != null)
                        {
                            servidorSenior = rk.GetValue("Senior_Servidor").ToString();
                        }
                        else
                        {
                            servidorSenior = "";
                        }

                        if (rk.GetValue("Senior_Porta") != null)
                        {
                            portaSenior = rk.GetValue("Senior_Porta").ToString();
                        }
                        else
                        {
                            portaSenior = "";
                        }

                        if (rk.GetValue("GravarLogGeral") != null)
                        {
                            bool.TryParse(rk.GetValue("GravarLogGeral").ToString(), out gravarLogGeral);
                        }
                        else
                        {
                            GravarLogGeral = false;
                        }

                        if (rk.GetValue("GravarLogINNER") != null)
                        {
                            bool.TryParse(rk.GetValue("GravarLogINNER").ToString(), out gravarLogInner);
                        }
                        else
                        {
                            gravarLogInner = false;
                        }

                        if (rk.GetValue("GravarLogSenior") != null)
                        {
                            bool.TryParse(rk.GetValue("GravarLogSenior").ToString(), out gravarLogSenior);
                        }
                        else
                        {
                            gravarLogSenior = false;
                        }

                        if (rk.GetValue("Inner_Porta_Comunicacao") != null)
                        {
                            portaInner = rk.GetValue("Inner_Porta_Comunicacao").ToString();
                        }
                        else
                        {
                            // 3570 is used when no port value exists, and Gravar uses the same
                            // default for a null port.
                            portaInner = "3570";
                        }


                    }

                }
            }
            catch (Exception)
            {
            }

            return this;
        }

        /// <summary>
        /// Opens the keys writable, so it needs rights to change HKLM, and any failure, including
        /// missing rights, returns false. Values are written in the order shown, so a failure part
        /// way leaves the earlier ones stored.
        /// </summary>
        public bool Gravar()
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("Software", true);
                rk = rk.OpenSubKey("Brimeno", true);

                if (rk != null)
                {
                    rk = rk.OpenSubKey("DriverAcessoBrimeno", true);
                    // When the driver key is missing, CriarRegistro creates it under the vendor
                    // key; the else branch below uses the same call when the vendor key itself is
                    // missing.
                    if (rk == null)
                    {
                        rk = CriarRegistro(rk);
                    }
                }
                else
                {
                    rk = CriarRegistro(rk);
                }

                rk.SetValue("Banco_De_dados_Servidor", ServidorBanco != null ? servidorBanco : "");
                rk.SetValue("Banco_de_dados_Nome", (Banco != null && Banco != "") ? banco : "DriverAcesso");
                rk.SetValue("Banco_de_dados_Usuario_Nome", Usuario != null ? usuario : "");
                // A null Senha is stored as the ciphertext of an empty string, not as an empty
                // value.
                rk.SetValue("Banco_de_dados_Usuario_Senha", CriptografaSenha(Senha != null ? senha : "", "driver"));
                // SetValue stores these bools and the double timeout as string values, so Ler
                // reads them back through ToString and parsing.
                rk.SetValue("Banco_de_dados_Autenticacao_Windows", autenticacao);
                rk.SetValue("Senior_Servidor", servidorSenior != null ? servidorSenior : "");
                rk.SetValue("Senior_Driver", Driver != null ? driver : "");
                rk.SetValue("Senior_Certificado", CaminhoCertificado != null ? caminhoCertificado : "");
                rk.SetValue("Senior_Porta", portaSenior != null ? portaSenior : "");
                rk.SetValue("Inner_Porta_Comunicacao", portaInner != null ? portaInner : "3570");
                // The getter never yields 0, so this writes the current value, which is 5 for a
                // timeout that was never set.
                rk.SetValue("Tempo_Resposta_Senior", TempoResposta == 0 ? 5 : TempoResposta);

                rk.SetValue("GravarLogGeral", GravarLogGeral);
                rk.SetValue("GravarLogSenior", gravarLogSenior);
                rk.SetValue("GravarLogINNER", GravarLogInner);
                rk.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// The argument is overwritten and never read. It always reopens Software writable from
        /// HKLM, creates or opens the vendor and driver keys, and returns the driver key.
        /// </summary>
        static RegistryKey CriarRegistro(RegistryKey registro)
        {
            registro = Registry.LocalMachine.OpenSubKey("Software", true);
            registro = registro.CreateSubKey("Brimeno");
            registro = registro.CreateSubKey("DriverAcessoBrimeno");
            return registro;
        }

        /// <summary> 
        ///  Criptografa senha a ser armazenada no registro.
        /// </summary> 
        /// <param name="senhaCripto">Senha a ser criptograda.</param> 
        /// <returns>String Criptografada.</returns> 
        public static string CriptografaSenha(string senhaCripto, string chave)
        {
            // The key is the 16-byte MD5 hash of the key string, which TripleDES takes as a
            // two-key key. With ECB mode and the default PKCS7 padding, the same password and key
            // always give the same Base64 text.
            try
            {
                //Declaração das variáveis de criptografia 
                TripleDESCryptoServiceProvider desCryptoProvider = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
                byte[] byteHash, byteBuff;
                string strTempKey = chave;
                //Gerando Hash de criptografia para a senha. 
                byteHash = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(strTempKey));
                hashMD5Provider = null;
                //Atribuindo Hash para a Chave do provedor de criptografia 
                desCryptoProvider.Key = byteHash;
                desCryptoProvider.Mode = CipherMode.ECB;
                // ASCII turns any non-ASCII character into ?, so such characters do not survive a
                // round trip. A 5-character password pads to one 8-byte block and gives 12 Base64
                // characters; an 8-character one gives 16 bytes and 24 characters.
                byteBuff = ASCIIEncoding.ASCII.GetBytes(senhaCripto);
                //Retornando a senha Criptografada. 
                return Convert.ToBase64String(desCryptoProvider.CreateEncryptor().TransformFinalBlock(byteBuff, 0, byteBuff.Length));
            }
            catch (Exception ex)
            {
                return string.Format("Digite os valores Corretamente : {0}", ex.Message);
            }
        }

        /// <summary> 
        /// Descriptografa senha recuperada do Registro.
        /// </summary> 
        /// <param name="strCriptografada">String criptografada para ser recuperada.</param>
        /// <returns>String Descriptografada.</returns>
        public static string DescriptografaSenha(string strCriptografada, string chave)
        {
            // Mirrors CriptografaSenha step by step, so only the same key string gives the same
            // MD5 key. A changed key or damaged text makes Base64 decoding or decryption throw
            // into the catch.
            try
            {
                //Declaração das variáveis de criptografia 
                TripleDESCryptoServiceProvider desCryptoProvider = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
                byte[] byteHash, byteBuff;
                string strTempKey = chave;
                //Gerando Hash de criptografia para a senha. 
                byteHash = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(strTempKey));
                hashMD5Provider = null;
                //Atribuindo Hash para a Chave do provedor de criptografia 
                desCryptoProvider.Key = byteHash;
                desCryptoProvider.Mode = CipherMode.ECB;
                byteBuff = Convert.FromBase64String(strCriptografada);
                string strDecrypted = ASCIIEncoding.ASCII.GetString(desCryptoProvider.CreateDecryptor().TransformFinalBlock(byteBuff, 0, byteBuff.Length));
                desCryptoProvider = null;
                return strDecrypted;
            }
            catch (Exception ex)
            {
                return string.Format("Digite os valores Corretamente : {0}", ex.Message);
            }
        }



        /// <summary>
        /// Plain ordinal equality through string.Equals. A null num01 throws
        /// NullReferenceException, while a null num02 gives false.
        /// </summary>
        public bool compararStrings(String num01, String num02)
        {

            if (num01.Equals(num02))
            {
                return true;
            }
            else
                return false;
        }


    }
}
