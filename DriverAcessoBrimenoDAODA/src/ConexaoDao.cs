/*
 * Creates database connections through a provider chosen from the registry's database type
 * (SqlServer, Oracle or Mysql) and hands them to the DAOs. getInstance lazily builds the single
 * ConexaoDao, whose constructor picks the provider. ConexaoLeitura and ConexaoEscrita create the
 * calling thread's connection on first use, setting the provider's read-only flag just before
 * asking it for a connection, and reopen the connection whenever it is not open. Connection errors
 * are logged and turn into a null return.
 */
using System;
using System.Data.Common;
using System.Data;

using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoBrimeno.DAO.DA
{
    /// <summary>
    /// Holds one lazily opened read connection and one write connection per thread, shared by every
    /// DAO on that thread through the static instance: the control loop, the server link's handlers
    /// and the service's stop use the database at once, and a connection serves one command at a time.
    /// </summary>
    public class ConexaoDao : IDisposable
    {
        /// <summary>
        /// Chosen once in the constructor; stays null for an unrecognised database type.
        /// </summary>
        private AbstractProvedor provedor;
        /// <summary>
        /// Single shared instance; Iniciar replaces it.
        /// </summary>
        private static ConexaoDao conexoes = null;

        /// <summary>
        /// ThreadLocal slots start null for each thread, and a value set on one thread is not seen
        /// by another.
        /// </summary>
        private readonly System.Threading.ThreadLocal<DbConnection> cnEscrita = new System.Threading.ThreadLocal<DbConnection>();
        private readonly System.Threading.ThreadLocal<DbConnection> cnLeitura = new System.Threading.ThreadLocal<DbConnection>();
 
        public AbstractProvedor Provedor
        {
            get { return provedor; }
            set { provedor = value; }
        }



        /// <summary>
        /// Builds the instance on the first call, without locking.
        /// </summary>
        public static ConexaoDao getInstance()
        {
            if (ConexaoDao.conexoes == null)
            {
                Iniciar();
            }
            return ConexaoDao.conexoes;
        }

        /// <summary>
        /// Closes only the calling thread's connections, write first, then read. The objects stay
        /// in their slots, so the next ConexaoLeitura or ConexaoEscrita call reopens them.
        /// </summary>
        public static void PararConexaoBD()
        {
 
            fecharEscrita();
            FecharLeitura();
        }

        private static void FecharLeitura()
        {
            // If this thread never opened a read connection, Value is null; the resulting
            // exception is swallowed, as is any error from Close.
            try
            {
                ConexaoDao.conexoes.cnLeitura.Value.Close();
            }
            catch (Exception ex)
            { }
        }

        private static void fecharEscrita()
        {
            try
            {
                ConexaoDao.conexoes.cnEscrita.Value.Close();
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Replaces the shared instance and its provider; connections held by the previous instance
        /// are not closed here.
        /// </summary>
        public static void Iniciar()
        {

            ConexaoDao.conexoes = new ConexaoDao();
        }

        public ConexaoDao()
        {
            this.IniciarProcedor();
        }


        private void IniciarProcedor()
        {
            // Any database type other than the three listed leaves provedor null, and later calls
            // through Provedor then fail.
            switch ((Constantes.Tipo_Banco)Registro.getInstance().TipoBanco)
            {
                case Constantes.Tipo_Banco.SqlServer:
                    this.provedor = new SqlServer();
                    break;

                case Constantes.Tipo_Banco.Oracle:
                    this.provedor = new Oracle();
                    break;

                case Constantes.Tipo_Banco.Mysql:
                    this.provedor = new Mysql();
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Unlike ConexaoEscrita, this does not retry provider selection; with a null provider the
        /// exception is logged and null is returned.
        /// </summary>
        public DbConnection ConexaoLeitura()
        {
            try
            {
                if (this.cnLeitura.Value == null)
                {
                    // Set immediately before Conexao so the provider sees read mode while it
                    // creates this connection; ConexaoEscrita sets the flag back to false.
                    provedor.SomenteLeitura = true;
                    String caminho = Registro.getInstance().CaminhoBanco;
                    this.cnLeitura.Value = this.provedor.Conexao(Registro.getInstance());
                }

                // Reopens a connection that was closed, for example by PararConexaoBD.
                if (this.cnLeitura.Value.State != ConnectionState.Open)
                {
                    this.cnLeitura.Value.Open();
                }
                return this.cnLeitura.Value;
            }
            catch (Exception ex)
            {
                // Callers receive null, and the DAOs pass it straight into Provedor.Comando.
                this.GravarLog(ex);
                return null;
            }
        }

        public DbConnection ConexaoEscrita()
        {
            try
            {
                if (this.cnEscrita.Value == null)
                {
                    // Retries provider selection if the constructor left the provider null.
                    this.VerificaProvedor();
                    String caminho = Registro.getInstance().CaminhoBanco;
                    this.provedor.SomenteLeitura = false;
                    this.cnEscrita.Value = this.provedor.Conexao(Registro.getInstance());
                }

                if (this.cnEscrita.Value.State != ConnectionState.Open)
                {
                    this.cnEscrita.Value.Open();
                }
                return this.cnEscrita.Value;
            }
            catch (Exception ex)
            {
                this.GravarLog(ex);
                return null;
            }
        }

        private void VerificaProvedor()
        {
            if (provedor == null)
            {
                this.IniciarProcedor();
            }
        }

        private void GravarLog(Exception erro)
        {
            global::Entidade.LogException logExce = new global::Entidade.LogException();
            // Logged text has the form "Erro: <message>", then a new line and "Trace <stack
            // trace>".
            String erroMensagem = "Erro: " + erro.Message;
            erroMensagem += "\r\nTrace " + erro.StackTrace;
            logExce.IniciarGravacao(erroMensagem);
        }

        /// <summary>
        /// Clears the calling thread's two connections after disposing, so its next request builds
        /// fresh ones.
        /// </summary>
        public void Dispose()
        {

            if (cnEscrita.Value != null)
            {
                cnEscrita.Value.Close();
                cnEscrita.Value.Dispose();
                cnEscrita.Value = null;
            }

            if (cnLeitura.Value != null)
            {
                cnLeitura.Value.Close();
                cnLeitura.Value.Dispose();
                cnLeitura.Value = null;
            }
        }


    }
}
