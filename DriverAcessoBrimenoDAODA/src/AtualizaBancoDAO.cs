using System;
using System.IO;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoBrimeno.DAO.DA
{
    /// <summary>
    /// Brings the database to this build's version when the service or the monitor starts: while
    /// Configuracao.Versao differs from VERSAOATUAL it runs the schema script shipped beside the
    /// program (it creates only what is missing), then keeps the single Configuracao row with the
    /// current version. Errors are logged, never thrown.
    /// </summary>
    public class AtualizaBancoDAO : AcessoBanco
    {
        public const string VERSAOATUAL = "1.0.0.9";

        #region Singleton

        private static AtualizaBancoDAO atualizaBanco;

        public static AtualizaBancoDAO getInstance()
        {
            if (atualizaBanco == null)
            {
                atualizaBanco = new AtualizaBancoDAO();
            }

            return atualizaBanco;
        }

        #endregion

        public void AtualizarBanco()
        {
            try
            {
                // VersaoBase answers "1.0.0.0" when the table or the row is missing.
                if (ConfiguracaoBaseDAO.getInstance().VersaoBase() != VERSAOATUAL)
                {
                    Registro reg = Registro.getInstance();
                    ConexaoDao.getInstance().Provedor.CriarBanco(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DriverAcessoBrimeno.sql"), reg.ServidorBanco, reg.Usuario, reg.Senha);
                    string sql = ExecutaSQL("SELECT Versao FROM Configuracao") ? "UPDATE Configuracao SET Versao = @Versao"
                        : "INSERT INTO Configuracao (Versao, TempoEnvioTemplatesAutomatico, ModeloEnvioTemplate, ModeloEnvioLista) VALUES (@Versao, 0, 0, 0)";
                    Executar(sql, ValidaString("@Versao", VERSAOATUAL, 20));
                }
            }
            catch (Exception erro)
            {
                GravaLogException(erro);
            }
        }

        public override bool Adicionar(object objeto)
        {
            return true;
        }

        public override bool Excluir(int codigo)
        {
            return true;
        }

        public override bool Excluir()
        {
            return true;
        }

        public override bool Atualizar(object objeto)
        {
            return true;
        }
    }
}
