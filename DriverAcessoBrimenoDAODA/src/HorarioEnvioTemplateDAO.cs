/*
 * Reads and writes the scheduled times in HorarioEnvioTemplate, each row holding a code and a time
 * stored as text. Listar converts each stored text with ConverterStringHorario. Inserir looks the
 * row up by code and either inserts a new row or hands over to Atualizar, which writes the time's
 * ToString() by code. The base-class overrides do no work and return true. Read errors yield the
 * rows gathered so far, while write errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class HorarioEnvioTemplateDAO : AcessoBanco
    {

        /// <summary>
        /// Shared instance, created lazily by getInstance.
        /// </summary>
        private static HorarioEnvioTemplateDAO configuracao;

        public static HorarioEnvioTemplateDAO getInstance()
        {
            if (configuracao == null)
            {
                configuracao = new HorarioEnvioTemplateDAO();
            }
            return configuracao;
        }

 
        /// <summary>
        /// On any failure, including a row whose text fails conversion, it returns the rows read
        /// before the failure, so a partial list looks like success.
        /// </summary>
        public List<HorarioEnvioProgramado> Listar()
        {
            List<HorarioEnvioProgramado> dados = new List<HorarioEnvioProgramado>();
            StringBuilder sql = new StringBuilder();
            sql.Append("Select Codigo, Horario from HorarioEnvioTemplate ");
            try
            {
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                using (DbDataReader reader = Comando.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        dados.Add(new HorarioEnvioProgramado
                        {
                            Codigo = ValidaInteiro(reader, "Codigo"),
                            Horario = ConverterStringHorario(ValidarNulo(reader, "Horario"))
                        });
                    }
                    return dados;
                }
            }
            catch (Exception)
            {
                return dados;
            }
        }

 

        /// <summary>
        /// This and the next three overrides do nothing and report success; the typed Atualizar and
        /// Inserir do the real writes.
        /// </summary>
        public override bool Adicionar(Object objeto)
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

        public override bool Atualizar(Object objeto)
        {
            return true;
        }

        /// <summary>
        /// Updates the time of the row with the given code on the write connection; a database
        /// error is rethrown to the caller.
        /// </summary>
        public void Atualizar(HorarioEnvioProgramado horario)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("UPDATE HorarioEnvioTemplate ");
            sql.Append("SET Horario = @Horario ");
            sql.Append("WHERE Codigo = @Codigo ");

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                Comando.Parameters.Add(ValidaString("@Horario", horario.Horario.ToString(), 5));
                Comando.Parameters.Add(ValidaInteiro("@Codigo", horario.Codigo));


                try
                {
                    Comando.ExecuteNonQuery();

                }
                catch (Exception e)
                {
                    // throw e restarts the exception's stack trace at this line.
                    throw e;
                }
            }

        }

        /// <summary>
        /// The integer code is concatenated into the query, and ExecutaSQL's result is taken as
        /// "row exists". Any error counts as "not found", which sends Inserir down the insert path.
        /// </summary>
        private bool VerificaExistencia(HorarioEnvioProgramado horario)
        {
            DbDataReader reader = null;
            StringBuilder sql = new StringBuilder();
            sql.Append("Select Codigo FROM HorarioEnvioTemplate ");
            sql.Append("WHERE Codigo = " + horario.Codigo);

            try
            {
                return ExecutaSQL(sql.ToString());
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Inserts when the code is not found, otherwise updates. The insert lets the database
        /// assign Codigo and passes any error on to the caller.
        /// </summary>
        public void Inserir(HorarioEnvioProgramado horario)
        {
            if (!VerificaExistencia(horario))
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("Insert into HorarioEnvioTemplate ");
                sql.Append("(Horario) ");
                sql.Append("Values (@Horario)");

                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    Comando.Parameters.Add(ValidaString("@Horario", horario.Horario.ToString(), 8));


                    try
                    {
                        Comando.ExecuteNonQuery();

                    }
                    catch (Exception e)
                    {
                        // The bare throw keeps the original stack trace.
                        throw;
                    }
                }
            }
            else
            {
                Atualizar(horario);
            }

        }

        

    }
}
