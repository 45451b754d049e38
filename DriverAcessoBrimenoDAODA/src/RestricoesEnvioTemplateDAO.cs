/*
 * Reads and writes the time windows kept in RestricaoEnvioTemplate, each with a Codigo and start
 * and end times stored as text. Listar converts the stored text through ConverterStringHorario.
 * Inserir checks by Codigo and either inserts a new row or hands the record to the typed Atualizar
 * overload. Errors from executing the SQL are caught and not rethrown, so callers get a normal
 * return either way. One instance is shared through getInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DriverAcessoBrimeno.DAO.Entidade;
using System.Data.Common;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class RestricoesEnvioTemplateDAO : AcessoBanco
    {
        private static RestricoesEnvioTemplateDAO configuracao;

        public static RestricoesEnvioTemplateDAO getInstance()
        {
            if (configuracao == null)
            {
                configuracao = new RestricoesEnvioTemplateDAO();
            }

            return configuracao;
        }

        /// <summary>
        /// On an exception the rows already read are returned. A failure mid-read gives a partial
        /// list and a failure before reading gives an empty one, and callers cannot tell either
        /// from a short table.
        /// </summary>
        public List<RestricoesEnvioTemplate> Listar()
        {
            List<RestricoesEnvioTemplate> lista = new List<RestricoesEnvioTemplate>();
            
            StringBuilder SQL = new StringBuilder();
            SQL.Append("Select Codigo, Inicio, Fim From RestricaoEnvioTemplate ");
            try
            {
                using (DbCommand comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    using (DbDataReader DR = comando.ExecuteReader())
                    {
                        while (DR.Read())
                        {
                            lista.Add(new RestricoesEnvioTemplate
                            {
                                Codigo = ValidaInteiro(DR, "Codigo")
                                ,
                                Inicio = ConverterStringHorario(ValidarNulo(DR, "Inicio"))
                                ,
                                Final = ConverterStringHorario(ValidarNulo(DR, "Fim"))
                            });
                        }
                        return lista;
                    }
                }
            }
            catch (Exception)
            {
                return lista;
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

        /// <summary>
        /// This overload, not the Atualizar(object) override, is chosen whenever the argument's
        /// static type is RestricoesEnvioTemplate, as in Inserir.
        /// </summary>
        public void Atualizar(RestricoesEnvioTemplate restricoes)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("UPDATE RestricaoEnvioTemplate ");
            SQL.Append("SET Inicio = @Inicio ");
            SQL.Append(", Fim = @Fim ");
            SQL.Append("WHERE Codigo = @Codigo ");


            using (DbCommand comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                // Inicio and Final are written as their ToString text, with 8 as the length
                // argument of ValidaString.
                comando.Parameters.Add(ValidaString("@Inicio", restricoes.Inicio.ToString(), 8));
                comando.Parameters.Add(ValidaString("@Fim", restricoes.Final.ToString(), 8));
                comando.Parameters.Add(ValidaInteiro("@Codigo", restricoes.Codigo));

                try
                {
                    // An exception here is discarded, so the method returns normally whether or
                    // not the row was written.
                    comando.ExecuteNonQuery();
                }
                catch (Exception)
                {        
                }
            }
        }

        /// <summary>
        /// Codigo is appended to the SQL text. An exception counts as not found, which makes
        /// Inserir attempt an insert.
        /// </summary>
        private bool VerificaExistencia(RestricoesEnvioTemplate restricao)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("Select Codigo From RestricaoEnvioTemplate ");
            SQL.Append("WHERE Codigo = " + restricao.Codigo);

            try
            {
                return ExecutaSQL(SQL.ToString());
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Inserir(RestricoesEnvioTemplate restricao)
        {

            // The INSERT does not list Codigo, so the new row's code comes from the database, not
            // from restricao.Codigo.
            if (!VerificaExistencia(restricao))
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append("Insert into RestricaoEnvioTemplate ");
                SQL.Append("(Inicio, Fim) ");
                SQL.Append("Values (@Inicio, @Fim)");

                using (DbCommand comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    comando.Parameters.Add(ValidaString("@Inicio", restricao.Inicio.ToString(), 8));
                    comando.Parameters.Add(ValidaString("@Fim", restricao.Final.ToString(), 8));
                    
                    try
                    {
                        comando.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                // An existing Codigo leads to an update of its start and end times instead of a
                // second row.
                this.Atualizar(restricao);
            }
        }
    }
}
