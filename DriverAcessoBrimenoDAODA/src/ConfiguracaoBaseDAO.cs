/*
 * Reads and updates the Configuracao table through the provider and connections obtained from
 * ConexaoDao. BuscarItem and VersaoBase query on the read connection. Atualizar writes three
 * columns on the write connection, using parameters built by the inherited Valida helpers.
 * getInstance creates one shared instance on first use. Adicionar and both Excluir overloads do
 * nothing and report success.
 */
using System;
using System.Data.Common;
using System.Text;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class ConfiguracaoBaseDAO : AcessoBanco
    {
        /// <summary>
        /// Holds the instance returned by getInstance, created on its first call.
        /// </summary>
        static ConfiguracaoBaseDAO configuracao;

        public static ConfiguracaoBaseDAO getInstance()
        {
            if (configuracao == null)
            {
                configuracao = new ConfiguracaoBaseDAO();
            }
            return configuracao;
        }
        public ConfiguracaoBase BuscarItem()
        {
            ConfiguracaoBase configBase = new ConfiguracaoBase();
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append(" Select Versao ");
                sql.Append(" ,TempoEnvioTemplatesAutomatico ");
                sql.Append(" ,ModeloEnvioTemplate ");
                sql.Append(" ,ModeloEnvioLista ");
                sql.Append(" FROM Configuracao ");
                using (DbCommand comando = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    using (DbDataReader rd = comando.ExecuteReader())
                    {
                        if (rd != null)
                        {
                            // Every row is read into the same object, so with several rows the
                            // last one wins; with no rows the defaults of a new ConfiguracaoBase
                            // are returned.
                            while (rd.Read())
                            {
                                configBase.Versao = ValidarNulo(rd, "Versao");
                                // ValidaInteiro gives 0 for a NULL column, so a NULL model becomes
                                // enum value 0.
                                configBase.Modelo = (ConfiguracaoBase.ModeloEnvioTemplate)ValidaInteiro(rd, "ModeloEnvioTemplate");
                                configBase.TempoEnvioAutomatico = ValidaInteiro(rd, "TempoEnvioTemplatesAutomatico");
                                configBase.ModeloEnvioLista = ValidaInteiro(rd, "ModeloEnvioLista");

                            }
                        }
                    }
                }
            }
            catch (Exception erro)
            {
                // Errors are only printed to the console, not passed to GravaLogException, and the
                // caller still gets whatever was filled before the failure.
                Console.WriteLine(erro.Message);
            }
            return configBase;

        }
        public string VersaoBase()
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append(" Select Versao ");
                sql.Append(" FROM Configuracao ");
                using (DbCommand comando = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    using (DbDataReader rd = comando.ExecuteReader())
                    {
                        if (rd != null)
                        {
                            while (rd.Read())
                            {
                                // Returns the version from the first row, or an empty string when
                                // that column is NULL.
                                return ValidarNulo(rd, "Versao");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached when the table has no rows or the query throws.
            return "1.0.0.0";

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
            // The UPDATE has no WHERE clause, so it sets these columns on every row of
            // Configuracao.
            StringBuilder sql = new StringBuilder();
            sql.Append("UPDATE Configuracao ");
            sql.Append("SET TempoEnvioTemplatesAutomatico = @Tempo ");
            sql.Append(", ModeloEnvioLista = @ModeloEnvioLista ");
            sql.Append(", ModeloEnvioTemplate = @Modelo");

            ConfiguracaoBase objConfiguracao = (ConfiguracaoBase)objeto;

            using (DbCommand comando = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                CarregarParametros(objConfiguracao, comando);
                try
                {
                    // Success means at least one row changed; an exception is swallowed and leads
                    // to the false below.
                    return comando.ExecuteNonQuery() > 0;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        private void CarregarParametros(ConfiguracaoBase config, DbCommand Comando)
        {
            Comando.Parameters.Add(ValidaInteiro("@Tempo", config.TempoEnvioAutomatico));
            // ValidaSmallInt types these parameters as Int16 and sends DBNull only for
            // Int16.MinValue, while @Tempo goes through ValidaInteiro, which sends DBNull for
            // Int32.MinValue.
            Comando.Parameters.Add(ValidaSmallInt("@ModeloEnvioLista", config.ModeloEnvioLista));
            Comando.Parameters.Add(ValidaSmallInt("@Modelo", (int)config.Modelo));
        }
    }
}
