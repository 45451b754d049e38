/*
 * Reads and writes time ranges during which list sending is restricted, kept in
 * RestricaoEnvioLista with a start and an end time. Listar reads every row over the read
 * connection and converts both times from text. Inserir checks whether a row with the entry's
 * Codigo exists. It inserts the range when none does, and otherwise delegates to the typed
 * Atualizar. Insert and update errors are caught and discarded, so callers never learn whether a
 * write took effect.
 */
using System;
using System.Collections.Generic;
using DriverAcessoBrimeno.DAO.Entidade;
using System.Text;
using System.Data.Common;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class RestricoesEnvioListaDAO : AcessoBanco
    {
        #region Singleton

        /// <summary>
        /// Created on the first getInstance call and reused afterwards.
        /// </summary>
        private static RestricoesEnvioListaDAO configuracao;

        public static RestricoesEnvioListaDAO getInstance()
        {
            if (configuracao == null)
            {
                configuracao = new RestricoesEnvioListaDAO();
            }

            return configuracao;
        }

        #endregion

        public List<FaixaRestricaoEnvioLista> Listar()
        {
            List<FaixaRestricaoEnvioLista> restricoes = new List<FaixaRestricaoEnvioLista>();
            StringBuilder strSql = new StringBuilder();
            // Fim in the table maps to Final in the entity.
            strSql.Append("Select Codigo, Inicio, Fim From RestricaoEnvioLista ");

            try
            {

                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(strSql.ToString(), DriverAcessoBrimeno.DAO.DA.ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    using (DbDataReader Dados = Comando.ExecuteReader())
                    {
                        while (Dados.Read())
                        {
                            FaixaRestricaoEnvioLista entidade = new FaixaRestricaoEnvioLista();

                            entidade.Codigo = ValidaInteiro(Dados, "Codigo");
                            entidade.Inicio = ConverterStringHorario(ValidarNulo(Dados, "Inicio"));
                            entidade.Final = ConverterStringHorario(ValidarNulo(Dados, "Fim"));

                            restricoes.Add(entidade);                            
                        }

                        return restricoes;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure returns the rows read so far, which may be none, with no sign of the
                // error.
                return restricoes;
            }
        }

        /// <summary>
        /// The object-typed overrides do nothing and report success; the typed Inserir and
        /// Atualizar do the writes.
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
        /// Updates both times of the row whose Codigo matches; no match leaves the table unchanged.
        /// </summary>
        public void Atualizar(FaixaRestricaoEnvioLista restricoes)
        {
            var dados = new StringBuilder();

            dados.Append("UPDATE RestricaoEnvioLista ");
            dados.Append("SET Inicio = @Inicio ");
            dados.Append(", Fim = @Fim ");
            dados.Append("WHERE Codigo = @Codigo ");


            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(dados.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                Comando.Parameters.Add(ValidaString("@Inicio", restricoes.Inicio.ToString(), 5));
                Comando.Parameters.Add(ValidaString("@Fim", restricoes.Final.ToString(), 5));
                Comando.Parameters.Add(ValidaInteiro("@Codigo", restricoes.Codigo));

                // Failures are swallowed here, so this method returns normally whether or not the
                // row was updated.
                try
                {
                    Comando.ExecuteNonQuery();
                }
                catch (Exception)
                {


                }
            }
        }

        /// <summary>
        /// Any exception during the check counts as "not found", so Inserir then attempts an
        /// insert.
        /// </summary>
        private bool VerificaExistencia(FaixaRestricaoEnvioLista restricao)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Select Codigo From RestricaoEnvioLista ");
            strSql.Append("WHERE Codigo = " + restricao.Codigo);

            try
            {
                return ExecutaSQL(strSql.ToString());
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Existence is checked by Codigo only, so an overlapping or identical range under a new
        /// Codigo is inserted as another row.
        /// </summary>
        public void Inserir(FaixaRestricaoEnvioLista restricao)
        {
            if (VerificaExistencia(restricao) == false)
            {
                var dados = new StringBuilder();

                dados.Append("Insert into RestricaoEnvioLista ");
                // Codigo is not supplied in the insert, only the two times.
                dados.Append("(Inicio, Fim) ");
                dados.Append("Values (@Inicio, @Fim)");

                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(dados.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    Comando.Parameters.Add(ValidaString("@Inicio", restricao.Inicio.ToString(), 8));
                    Comando.Parameters.Add(ValidaString("@Fim", restricao.Final.ToString(), 8));

                    // An insert failure is discarded, so Inserir gives the caller no indication
                    // that nothing was stored.
                    try
                    {
                        Comando.ExecuteNonQuery();                        
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            else
            {
                // Caso contrário atualiza o registro
                Atualizar(restricao);
            }
        }

    }
}
