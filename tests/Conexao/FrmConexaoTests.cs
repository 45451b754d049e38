using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DriverAcessoBrimeno.DAO.Entidade;
using DriverAcessoConexao;
using Microsoft.Win32;
using Xunit;

namespace DriverAcesso.Tests
{
    /// <summary>
    /// The connection window against the MariaDB of this machine (127.0.0.1, user driveracesso):
    /// frmProgresso's two processes, and the settings it saves read back by Registro. Forms need a
    /// display (the run is wrapped in xvfb-run).
    /// </summary>
    public class FrmConexaoTests
    {
        private const string Usuario = "driveracesso";
        private const string Senha = "driveracesso";

        /// <summary>
        /// Each dialog targets the same server and database type; only the process and the password
        /// vary between tests.
        /// </summary>
        private static frmProgresso Progresso(frmProgresso.Processos processo, string senha)
        {
            frmProgresso progresso = new frmProgresso(processo);
            progresso.Servidor = "127.0.0.1";
            progresso.Usuario = Usuario;
            progresso.Senha = senha;
            progresso.TipoBanco = Constantes.Tipo_Banco.Mysql;
            return progresso;
        }

        [Fact]
        public void VerificandoConexao_ServidorBom_Yes()
        {
            using (frmProgresso progresso = Progresso(frmProgresso.Processos.VerificandoConexao, Senha))
            {
                // ShowDialog blocks, so the test returns only after the form closes itself with a
                // result.
                Assert.Equal(DialogResult.Yes, progresso.ShowDialog());
            }
        }

        [Fact]
        public void VerificandoConexao_SenhaErrada_NaoYesComErro()
        {
            using (frmProgresso progresso = Progresso(frmProgresso.Processos.VerificandoConexao, "errada"))
            {
                Assert.NotEqual(DialogResult.Yes, progresso.ShowDialog());
                Assert.False(string.IsNullOrEmpty(progresso.Erro));
            }
        }

        [Fact]
        public void CriandoBase_ServidorVazio_YesETabelasCriadasPeloScript()
        {
            BancoTeste.Apagar();
            using (frmProgresso progresso = Progresso(frmProgresso.Processos.CriandoBase, Senha))
            {
                Assert.Equal(DialogResult.Yes, progresso.ShowDialog());
            }
            // Counts the tables in information_schema for BancoTeste.Banco; any table at all
            // passes, so this shows the script ran without checking which tables.
            Assert.True(Convert.ToInt64(BancoTeste.Executar("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = '" + BancoTeste.Banco + "'")) > 0);
        }

        [Fact]
        public void CriandoBase_SenhaErrada_NaoYesComErroDoServidor()
        {
            using (frmProgresso progresso = Progresso(frmProgresso.Processos.CriandoBase, "errada"))
            {
                Assert.NotEqual(DialogResult.Yes, progresso.ShowDialog());
                // Checks the server's own message text, so it depends on the server's wording.
                Assert.Contains("Access denied", progresso.Erro);
            }
        }

        #region Janela

        /// <summary>
        /// Runs acao on a new FrmConexao and puts the settings singleton and the registry key back
        /// as they were. The window's mutex is released after, so the next window is not refused.
        /// </summary>
        private static void ComJanela(Action<FrmConexao> acao)
        {
            Registro registro = Registro.getInstance();
            // MemberwiseClone is protected, so reflection takes a shallow copy of every field of
            // the shared instance before the test changes it.
            object copia = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(registro, null);
            Dictionary<string, object> valores = LerChave();
            FrmConexao janela = new FrmConexao();
            try
            {
                acao(janela);
            }
            finally
            {
                // ReleaseMutex throws unless called by the thread that owns the mutex, so this
                // must run on the thread that built the window.
                Mutex mutex = (Mutex)typeof(FrmConexao).GetField("instanceMutex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(janela);
                mutex.ReleaseMutex();
                mutex.Close();
                janela.Dispose();
                // Copies each instance field back from the clone, auto-property backing fields
                // included, so values set during acao do not carry into later tests.
                foreach (FieldInfo campo in typeof(Registro).GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
                {
                    campo.SetValue(registro, campo.GetValue(copia));
                }
                // The key is deleted and rebuilt from the snapshot, so values the test added
                // disappear and a key that did not exist before stays absent.
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\Brimeno\DriverAcessoBrimeno", false);
                if (valores != null)
                {
                    RegistryKey chave = Registry.LocalMachine.CreateSubKey(@"Software\Brimeno\DriverAcessoBrimeno");
                    foreach (KeyValuePair<string, object> valor in valores)
                    {
                        // SetValue chooses the registry kind from the .NET type; for example, an
                        // int read from a DWORD is written back as a DWORD.
                        chave.SetValue(valor.Key, valor.Value);
                    }
                    chave.Close();
                }
            }
        }

        private static Dictionary<string, object> LerChave()
        {
            // Opened read-only. A missing key returns null, not an empty dictionary, which tells
            // ComJanela to leave the key deleted.
            using (RegistryKey chave = Registry.LocalMachine.OpenSubKey(@"Software\Brimeno\DriverAcessoBrimeno"))
            {
                if (chave == null)
                {
                    return null;
                }
                Dictionary<string, object> valores = new Dictionary<string, object>();
                foreach (string nome in chave.GetValueNames())
                {
                    valores[nome] = chave.GetValue(nome);
                }
                return valores;
            }
        }

        private static T Controle<T>(Form janela, string nome) where T : Control
        {
            // Searches all nested controls and takes the first match; an unknown name throws
            // IndexOutOfRangeException.
            return (T)janela.Controls.Find(nome, true)[0];
        }

        #endregion

        [Fact]
        public void GravarRegistro_Mysql_LidoDeVoltaPeloRegistro()
        {
            // A separate instance, not the singleton, so the read-back reflects only what is in
            // the registry after the window saves.
            Registro lido = new Registro();
            string senhaGravada = null;
            ComJanela(janela =>
            {
                Controle<ComboBox>(janela, "cboTipoBanco").SelectedIndex = (int)Constantes.Tipo_Banco.Mysql;
                Controle<CheckBox>(janela, "chkAutenticacaoWindows").Checked = false;
                Controle<TextBox>(janela, "txtServidorBanco").Text = "127.0.0.1";
                Controle<TextBox>(janela, "txtUsuarioBanco").Text = Usuario;
                Controle<TextBox>(janela, "txtSenhaBanco").Text = Senha;
                // A fresh install, saved before a database server or path was ever set.
                Assert.True(new Registro().Gravar());

                janela.GravarRegistro();

                lido.Ler();
                // Reads the raw value so the test can check the stored form, not just the decoded
                // password.
                senhaGravada = (string)LerChave()["Banco_de_dados_Usuario_Senha"];
            });

            Assert.Equal((int)Constantes.Tipo_Banco.Mysql, lido.TipoBanco);
            Assert.Equal("127.0.0.1", lido.ServidorBanco);
            // "DriverAcesso" is what Gravar writes for an empty database name, as on the fresh
            // instance saved above.
            Assert.Equal("DriverAcesso", lido.Banco);
            Assert.Equal(Usuario, lido.Usuario);
            Assert.Equal(Senha, lido.Senha);
            Assert.False(lido.Autenticacao);
            // The raw value must equal the shift format, showing that Gravar used
            // CriptografaSenha(String) and not the Triple DES overload.
            Assert.Equal(Registro.CriptografaSenha(Senha), senhaGravada);
        }

        [Fact]
        public void DefinirAutenticacao_MysqlSemUsuario_NaoMarcaAutenticacaoWindows()
        {
            bool marcada = true;
            ComJanela(janela =>
            {
                Controle<ComboBox>(janela, "cboTipoBanco").SelectedIndex = (int)Constantes.Tipo_Banco.Mysql;
                Controle<CheckBox>(janela, "chkAutenticacaoWindows").Checked = false;
                Controle<TextBox>(janela, "txtUsuarioBanco").Text = "";

                // DefinirAutenticacao is private, so it is invoked by reflection with no
                // arguments.
                typeof(FrmConexao).GetMethod("DefinirAutenticacao", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(janela, null);
                marcada = Controle<CheckBox>(janela, "chkAutenticacaoWindows").Checked;
            });

            // With an empty user, Registro.Autenticacao would report true; this asserts that the
            // checkbox stays cleared for a MySQL-type database.
            Assert.False(marcada);
        }
    }
}
