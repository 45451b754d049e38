/*
 * Reads and writes scheduled send times in the HorarioEnvioLista table through one lazily created
 * shared instance. Listar reads every Codigo and Horario row over the read connection and turns
 * the stored text into a time value. Inserir looks the row up by Codigo and either inserts just
 * the time or hands the entry to the typed Atualizar, which updates it by Codigo. Insert and
 * update errors reach the caller. Listar instead hides its errors behind a possibly partial list.
 */
using System;
using System.Collections.Generic;
using DriverAcessoBrimeno.DAO.Entidade;
using System.Text;
using System.Data.Common;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class HorarioEnvioListaDAO : AcessoBanco
    {
        #region Singleton

        /// <summary>
        /// Created on the first getInstance call and returned by every later call.
        /// </summary>
        private static HorarioEnvioListaDAO configuracao;

        public static HorarioEnvioListaDAO getInstance()
        {
            if (configuracao == null)
            {
                configuracao = new HorarioEnvioListaDAO();
            }

            return configuracao;
        }

        #endregion

        public List<HorarioEnvioProgramado> Listar()
        {
            List<HorarioEnvioProgramado> horarios = new List<HorarioEnvioProgramado>();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Select Codigo, Horario from HorarioEnvioLista ");

            try
            {

                // The command runs on the read connection; the using blocks dispose the reader and
                // command even on the early return below.
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(strSql.ToString(), DriverAcessoBrimeno.DAO.DA.ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    using (DbDataReader Dados = Comando.ExecuteReader())
                    {
                        while (Dados.Read())
                        {
                            HorarioEnvioProgramado entidade = new HorarioEnvioProgramado();

                            entidade.Codigo = ValidaInteiro(Dados, "Codigo");
                            // Horario is read as text and converted, so the column's text must be
                            // in the form ConverterStringHorario accepts.
                            entidade.Horario = ConverterStringHorario(ValidarNulo(Dados, "Horario"));

                            horarios.Add(entidade);
                        }

                        return horarios;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including one in the middle of reading, returns the rows already
                // collected. A caller cannot tell an error from an empty or shorter table.
                return horarios;
            }
        }

        /// <summary>
        /// The object-typed overrides do nothing and report success; the typed Atualizar and
        /// Inserir below hold the real writes.
        /// </summary>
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
        /// Updates only the time of the row whose Codigo matches. If no row matches, nothing
        /// changes and no error is raised.
        /// </summary>
        public void Atualizar(HorarioEnvioListaProgramado horario)
        {
            var dados = new StringBuilder();

            dados.Append("UPDATE HorarioEnvioLista ");
            dados.Append("SET Horario = @Horario ");
            dados.Append("WHERE Codigo = @Codigo ");


            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(dados.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                Comando.Parameters.Add(ValidaString("@Horario", horario.Horario.ToString(), 5));
                Comando.Parameters.Add(ValidaInteiro("@Codigo", horario.Codigo));

                try
                {
                    Comando.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // As with the insert, update errors reach the caller; 'throw ex' resets the
                    // stack trace to this point.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Decides between insert and update in Inserir; any exception while checking counts as
        /// "not found", which sends the entry down the insert path.
        /// </summary>
        private bool VerificaExistencia(HorarioEnvioListaProgramado horario)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Select Codigo FROM HorarioEnvioLista ");
            strSql.Append("WHERE Codigo = " + horario.Codigo);

            try
            {
                return ExecutaSQL(strSql.ToString());
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Inserir(HorarioEnvioListaProgramado horario)
        {
            // Existence is checked by Codigo alone, so a new entry whose Codigo matches no row is
            // inserted even if the same time is already stored.
            if (VerificaExistencia(horario) == false)
            {
                var dados = new StringBuilder();

                dados.Append("Insert into HorarioEnvioLista ");
                // Codigo is not supplied in the insert, only the time text.
                dados.Append("(Horario) ");
                dados.Append("Values (@Horario)");

                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(dados.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    Comando.Parameters.Add(ValidaString("@Horario", horario.Horario.ToString(), 8));

                    try
                    {
                        // Insert errors reach the caller.
                        Comando.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        // A bare throw keeps the original stack trace.
                        throw;
                    }
                }
            }
            else
            {
                // Caso contrário atualiza o registro
                Atualizar(horario);
            }
        }
    }
}
