/*
 * Stores access card numbers per device in the Cartao table, each row pairing a card string with a
 * device code. A single lazily created instance runs its commands on the per-thread connections
 * handed out by ConexaoDao: writes go to the write connection and reads to the read connection.
 * Adding one card first checks for an identical card and device pair. Replacing a device's whole
 * card list deletes every row for that device, then runs the insert statements the provider builds
 * from preformatted value fragments. Most failures are logged through GravaLogException and
 * reported as false or an empty list, but the unfiltered Listar rethrows.
 */
using System;
using System.Collections.Generic;

using System.Data.Common;
using Tallania.Entidades;
using DriverAcessoBrimeno.DAO.Entidade;
using System.Data.SqlClient;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class CartaoDao : AcessoBanco
    {

        /// <summary>
        /// Shared instance, created on the first getInstance call; nothing here resets it.
        /// </summary>
        private static CartaoDao cartoes;

        /// <summary>
        /// Returns the shared instance, building it on the first call.
        /// </summary>
        public static CartaoDao getInstance()
        {
            if (cartoes == null)
            {
                cartoes = new CartaoDao();
            }
            return cartoes;
        }
       
        public override bool Adicionar(Object objeto)
        {
            // Any object that is not a CartaoAcesso makes this cast throw InvalidCastException,
            // which reaches the caller.
            CartaoAcesso cartao = (CartaoAcesso)objeto;
            // Inserts only when no row already holds this card on this device, so adding the same
            // pair twice returns false the second time without touching the table.
            if (!VerificarCartaoExiste(cartao))
            {
                String sql = "INSERT INTO Cartao ( Cartao ,  CodigoDispositivo )VALUES(@Cartao,@CodigoDispositivo)";
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql, ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    if (cartao == null)
                    {
                        Comando.Parameters.Add(ConexaoDao.getInstance().Provedor.Parametro("@Cartao", DBNull.Value));
                    }
                    else
                    {
                        Comando.Parameters.Add(ConexaoDao.getInstance().Provedor.Parametro("@Cartao", cartao.cartao));
                    }
                    // Int32.MinValue marks "no device" and is written as SQL NULL.
                    if (cartao.dispositivo == Int32.MinValue)
                    {
                        Comando.Parameters.Add(ConexaoDao.getInstance().Provedor.Parametro("@CodigoDispositivo", DBNull.Value));
                    }
                    else
                    {
                        Comando.Parameters.Add(ConexaoDao.getInstance().Provedor.Parametro("@CodigoDispositivo", cartao.dispositivo));
                    }
                    // A failed insert is logged and reported as false instead of being thrown.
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
            // Reached when the card and device pair is already stored.
            return false;
        }

        /// <summary>
        /// Removes every card of one device. It returns true whenever the statement runs, even if
        /// no row matched, because the affected-row count is not checked.
        /// </summary>
        public override bool Excluir(int dispositivo)
        {
            String sql = "DELETE FROM Cartao WHERE codigoDispositivo = @codigoDispositivo";
            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql, ConexaoDao.getInstance().ConexaoEscrita()))
            {
                // Int32.MinValue becomes a NULL parameter, and an SQL equality test against NULL
                // matches no rows.
                if (dispositivo == Int32.MinValue)
                {
                    Comando.Parameters.Add(ConexaoDao.getInstance().Provedor.Parametro("@codigoDispositivo", DBNull.Value));
                }
                else
                {
                    Comando.Parameters.Add(ConexaoDao.getInstance().Provedor.Parametro("@codigoDispositivo", dispositivo));
                }
 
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

        /// <summary>
        /// Removes the card number from every device that holds it, not just one device.
        /// </summary>
        public  bool Excluir(string cartao)
        {
            String sql = "DELETE FROM Cartao WHERE Cartao = @Cartao";
            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql, ConexaoDao.getInstance().ConexaoEscrita()))
            {
                if (cartao == null)
                {
                    Comando.Parameters.Add(ConexaoDao.getInstance().Provedor.Parametro("@cartao", DBNull.Value));
                }
                else
                {
                    Comando.Parameters.Add(ConexaoDao.getInstance().Provedor.Parametro("@cartao", cartao));
                }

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

        /// <summary>
        /// Empties the whole Cartao table.
        /// </summary>
        public override bool Excluir()
        {
            String sql = "DELETE FROM Cartao ";
            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql, ConexaoDao.getInstance().ConexaoEscrita()))
            {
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

        /// <summary>
        /// Performs no update and always reports success; cards are only added or deleted.
        /// </summary>
        public override bool Atualizar(Object objeto)
        {
            return true;
        }

        /// <summary>
        /// The integer device code is concatenated into the SQL text; for example, 7 gives "...
        /// WHERE codigoDispositivo = 7". Any failure, including a null read connection, is logged
        /// and an empty list is returned, so callers cannot tell an error from a device with no
        /// cards.
        /// </summary>
        public List<CartaoAcesso> Listar(int dispositivo)
        {
            List<CartaoAcesso> lista = new List<CartaoAcesso>();
            CartaoAcesso cartao = null;
            String sql = "SELECT  Codigo,Cartao, codigoDispositivo FROM Cartao WHERE codigoDispositivo = "+dispositivo;
            try
            {
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                using (DbDataReader reader = Comando.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        cartao = new CartaoAcesso();
                        cartao.cartao = ValidarNulo(reader, "Cartao");
                        cartao.dispositivo = ValidaInteiro(reader, "CodigoDispositivo");
                        cartao.Codigo = ValidaInteiro(reader, "Codigo");

                        lista.Add(cartao);
                    }
                    return lista;
                }

            }
            catch (Exception e)
            {
                GravaLogException(e);
                return new List<CartaoAcesso>();
            }
        }


        /// <summary>
        /// Unlike the filtered overload, this one does not log. It passes any exception on to the
        /// caller.
        /// </summary>
        public List<CartaoAcesso> Listar()
        {
            List<CartaoAcesso> lista = new List<CartaoAcesso>();
            CartaoAcesso cartao = null;
            String sql = "SELECT  Codigo,Cartao, codigoDispositivo FROM Cartao ";
            try
            {
                SqlCommand cmd = new SqlCommand();
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                using (DbDataReader reader = Comando.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        cartao = new CartaoAcesso();
                        cartao.cartao = ValidarNulo(reader, "Cartao");
                        cartao.dispositivo = ValidaInteiro(reader, "CodigoDispositivo");
                        cartao.Codigo = ValidaInteiro(reader, "Codigo");

                        lista.Add(cartao);
                    }
                    return lista;
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }

         

        /// <summary>
        /// Single quotes in the card number are doubled before the number is placed in the literal;
        /// for example, O'Neil becomes 'O''Neil'. Adicionar treats a true result from ExecutaSQL as
        /// "already stored".
        /// </summary>
        private Boolean VerificarCartaoExiste(CartaoAcesso cartao)
        {
            String sql = "SELECT Codigo FROM Cartao  " +
                " WHERE Cartao = '" + (cartao.cartao == null ? null : cartao.cartao.Replace("'", "''")) + "'" +
                " AND CodigoDispositivo = "+cartao.dispositivo.ToString();
            return ExecutaSQL(sql);
        }

        /// <summary>
        /// Replaces a device's full card list. Each card becomes a fragment such as " 3, '1234'"
        /// for device 3 and card 1234, and MontarInserirCartao turns the fragments into one or more
        /// INSERT statements. Execution stops at the first failing statement and returns false;
        /// statements already executed are not undone here.
        /// </summary>
        public bool Adicionar(int dispositivo, List<Cartao> cartoes)
        {
            List<String> sqls = new List<String>();
            foreach (Cartao card in cartoes)
            {
                sqls.Add(" " + dispositivo + ", '" + card.NumeroCartao.ToString() + "'");
            }
            // Runs before any insert so the device ends up holding only the new list; its result
            // is not checked.
            this.Excluir(dispositivo);

            foreach (String execSql in ConexaoDao.getInstance().Provedor.MontarInserirCartao(sqls))
            {
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(execSql, ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    try
                    {
                        Comando.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        GravaLogException(ex);
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
