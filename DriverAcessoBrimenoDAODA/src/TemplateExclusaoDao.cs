/*
 * Keeps a queue of device and card pairs in TemplateExclusao. Each card goes through
 * RetornaNumeroLong and is stored as text, in the duplicate check, the insert and both deletes
 * alike, so every lookup compares the same form. Adicionar skips a pair already queued. The
 * Excluir overloads remove one pair, all pairs of a device, or every row. ListarCartoes returns
 * the stored card texts for a device, logging errors and returning whatever was read.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Common;
using DriverAcessoBrimeno.DAO.Entidade;
using System.Text;
using Tallania.Entidades;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class TemplateExclusaoDao : AcessoBanco
    {

        #region Singleton

        /// <summary>
        /// Created on the first getInstance call and reused afterwards.
        /// </summary>
        private static TemplateExclusaoDao templateExclusao;

        public static TemplateExclusaoDao getInstance()
        {
            if (templateExclusao == null)
            {
                templateExclusao = new TemplateExclusaoDao();
            }

            return templateExclusao;
        }

        #endregion

        /// <summary>
        /// Returns false both when the pair is already queued and when the insert fails, so false
        /// alone does not say which happened.
        /// </summary>
        public override bool Adicionar(object objeto)
        {
            TemplateExclusao item = ((TemplateExclusao)objeto);
            StringBuilder dados = new StringBuilder();

            if (VerificarDispositivoExiste(item) == false)
            {
                dados.Append(" INSERT INTO TemplateExclusao  ");
                dados.Append(" (CodigoDispositivo ");
                dados.Append(" ,Cartao)");
                dados.Append(" VALUES");
                dados.Append("  (@CodigoDispositivo");
                dados.Append(" ,@Cartao)");

                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(dados.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    CarregarParametros(item, Comando);
                    try
                    {
                        Comando.ExecuteNonQuery();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        GravaLogException(ex);
                        return false;
                    }
                }
            }
            // Reached only when the same device and card are already present.
            return false;
        }

        public override bool Excluir(int codigo)
        {
            StringBuilder dados = new StringBuilder();

            // Removes every queued card for the device.
            dados.Append("DELETE FROM TemplateExclusao ");
            dados.Append(" WHERE CodigoDispositivo = " + codigo);
            // Removes every queued card for the device.
            return Executar(dados.ToString());
        }

        public override bool Excluir()
        {
            StringBuilder dados = new StringBuilder();

            // No filter, so every queued row is removed.
            dados.Append("DELETE FROM TemplateExclusao ");
            return Executar(dados.ToString());
        }

        /// <summary>
        /// Updating is a no-op that reports success.
        /// </summary>
        public override bool Atualizar(object objeto)
        {
            return true;
        }

        /// <summary>
        /// Checks for an existing row with the same device and normalized card, not for the device
        /// alone.
        /// </summary>
        private bool VerificarDispositivoExiste(TemplateExclusao item)
        {
            StringBuilder dados = new StringBuilder();

            dados.Append("SELECT * FROM TemplateExclusao ");
            dados.Append(" WHERE CodigoDispositivo = " + item.Dispositivo);
            // The card is normalized before comparison, so a card given in a different textual
            // form that converts to the same number counts as a duplicate.
            dados.Append(" AND Cartao = '" + RetornaNumeroLong(item.Cartao).ToString() + "'");
            return ExecutaSQL(dados.ToString());
        }

        private void CarregarParametros(TemplateExclusao item, DbCommand Comando)
        {
            Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", item.Dispositivo));
            // The card is stored in its normalized form with a size of 16.
            Comando.Parameters.Add(ValidaString("@Cartao", RetornaNumeroLong(item.Cartao).ToString(), 16));
        }

        /// <summary>
        /// Removes one queued pair. The finally block disposes the command whether the delete
        /// succeeds or fails.
        /// </summary>
        public bool Excluir(int dispositivo, string cartao)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("DELETE FROM TemplateExclusao  ");
            strSql.Append(" WHERE CodigoDispositivo = " + dispositivo);
            strSql.Append(" AND cartao = '" + RetornaNumeroLong(cartao).ToString() + "'");
            var Comando = ConexaoDao.getInstance().Provedor.Comando(strSql.ToString(), ConexaoDao.getInstance().ConexaoEscrita());

            try
            {
                // True only when at least one row was deleted; a pair that was not queued gives
                // false.
                return Comando.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                GravaLogException(ex);
                return false;
            }
            finally
            {
                if (Comando != null)
                {
                    Comando.Dispose();
                }
            }
        }

        /// <summary>
        /// The device filter is built into the SQL as a number; on error the cards collected so far
        /// are returned after logging.
        /// </summary>
        public List<string> ListarCartoes(int dispositivo)
        {
            StringBuilder sql = new StringBuilder();
            List<string> cartoes = new List<string>();
            sql.Append("SELECT * FROM TemplateExclusao  ");
            sql.Append(" WHERE CodigoDispositivo = " + dispositivo);
            try
            {
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    using (DbDataReader Dados = Comando.ExecuteReader())
                    {
                        while (Dados.Read())
                        {
                            // Cards come back exactly as stored, that is, in the normalized text
                            // form written by Adicionar.
                            cartoes.Add(ValidarNulo(Dados, "cartao"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GravaLogException(ex);
            }
            return cartoes;
        }
    }
}
