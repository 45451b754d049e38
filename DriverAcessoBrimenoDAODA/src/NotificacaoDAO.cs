/*
 * Writes, deletes and reads rows of the Notificacao table on connections obtained from ConexaoDao,
 * through one shared instance returned by getInstance. Adicionar casts its argument and passes it
 * to Inserir, which takes the fixed INSERT text from MontarInsert, binds the values in
 * CarregarParametros and runs it on the write connection. The two ListarNotificacao overloads each
 * pick one of three SELECT builders and append one new Notificacao per row to a list the caller
 * supplies. Database errors go to GravaLogException and surface as a false result or a partly
 * filled list, while Atualizar always throws.
 */
using DriverAcessoBrimeno.DAO.Entidade;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class NotificacaoDAO : AcessoBanco
    {
        /// <summary>
        /// Shared instance, built on the first getInstance call and reused by every later call.
        /// </summary>
        private static NotificacaoDAO mensagem;

        private List<Notificacao> listaNotificacao = new List<Notificacao>();

        /// <summary>
        /// Builds the instance only while the static field is still null, then keeps returning that
        /// same object.
        /// </summary>
        public static NotificacaoDAO getInstance()
        {
            if (mensagem == null)
            {
                mensagem = new NotificacaoDAO();
            }
            return mensagem;
        }

        /// <summary>
        /// Returns false when the cast throws or the insert fails; Inserir logs the failure.
        /// </summary>
        public override bool Adicionar(object objeto)
        {
            try
            {
                Notificacao mensagem = (Notificacao)objeto;
                return Inserir(mensagem);
            }
            catch (Exception err)
            {
                GravaLogException(err);
                return false;
            }
        }

        /// <summary>
        /// Exceptions thrown before the inner try, while building the command or binding
        /// parameters, are not caught here and reach the catch in Adicionar. Only a failure of
        /// ExecuteNonQuery is logged here. The using block disposes the command on both the success
        /// and the failure path.
        /// </summary>
        private bool Inserir(Notificacao mensagem)
        {
            StringBuilder insert = MontarInsert();
            using (DbCommand cm = ConexaoDao.getInstance().Provedor.Comando(insert.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                // CommandTimeout is measured in seconds, so this insert may wait up to 1000 s, a
                // little under 17 minutes, before the provider abandons it.
                cm.CommandTimeout = 1000;
                CarregarParametros(mensagem, cm);
                try
                {
                    cm.ExecuteNonQuery();
                    return true;
                }
                catch (Exception err)
                {
                    GravaLogException(err);
                    return false;
                }
            }
        }

        /// <summary>
        /// No values are written into this text. Every column has a named placeholder that
        /// CarregarParametros fills, so the string is the same on every call. The leading spaces in
        /// each fragment keep the tokens apart once they are joined.
        /// </summary>
        private static StringBuilder MontarInsert()
        {
            StringBuilder insert = new StringBuilder();
            insert.Append("    INSERT INTO Notificacao  ");
            insert.Append("    (CodigoDispositivo");
            insert.Append("    ,DataNotificacao ");
            insert.Append("    ,Conteudo");
            insert.Append("    ,Cartao");
            insert.Append("    ,Retorno");
            insert.Append("    ,Direcao");
            insert.Append("    ,LeitorId)");
            insert.Append("    VALUES");
            insert.Append("    (@CodigoDispositivo");
            insert.Append("    ,@DataNotificacao ");
            insert.Append("    ,@Conteudo");
            insert.Append("    ,@Cartao");
            insert.Append("    ,@Retorno");
            insert.Append("    ,@Direcao");
            insert.Append("    ,@LeitorId)");
            return insert;
        }

        /// <summary>
        /// Adds one parameter for each placeholder in MontarInsert. The third argument given to
        /// ValidaString (250, 32 and 1) is passed as the size of that text column.
        /// </summary>
        private void CarregarParametros(Notificacao mensagem, DbCommand Comando)
        {
            Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", mensagem.CodigoDispositivo));
            Comando.Parameters.Add(ValidaData("@DataNotificacao", mensagem.DataNotificacao));
            Comando.Parameters.Add(ValidaString("@Conteudo", mensagem.Conteudo, 250));
            Comando.Parameters.Add(ValidaString("@Cartao", mensagem.Cartao, 32));
            Comando.Parameters.Add(ValidaInteiro("@Retorno", mensagem.Retorno));
            Comando.Parameters.Add(ValidaString("@Direcao", mensagem.Direcao, 1));
            Comando.Parameters.Add(ValidaSmallInt("@LeitorID", mensagem.LeitorID));
        }

        /// <summary>
        /// The argument is compared with CodigoDispositivo, not with Codigo, so this removes every
        /// notification for one device. The int is written straight into the text, so device 12
        /// gives "WHERE CodigoDispositivo = 12". It returns true even when no row matched.
        /// </summary>
        public override bool Excluir(int codigo)
        {
            StringBuilder delete = new StringBuilder();
            delete.Append("DELETE FROM Notificacao  ");
            delete.Append(" WHERE CodigoDispositivo = " + codigo);
            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(delete.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                try
                {
                    Comando.ExecuteNonQuery();
                    return true;
                }
                catch (Exception err)
                {
                    GravaLogException(err);
                    return false;
                }
            }
        }

        /// <summary>
        /// There is no WHERE clause, so this empties the whole table. It reports true on success
        /// even if the table was already empty.
        /// </summary>
        public override bool Excluir()
        {
            StringBuilder delete = new StringBuilder();
            delete.Append("DELETE FROM Notificacao  ");
            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(delete.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                try
                {
                    Comando.ExecuteNonQuery();
                    return true;
                }
                catch (Exception err)
                {
                    GravaLogException(err);
                    return false;
                }
            }
        }

        /// <summary>
        /// Always throws, so notifications are never changed through this class. Code that calls
        /// the base Atualizar on this type must expect an exception rather than false.
        /// </summary>
        public override bool Atualizar(object objeto)
        {
            throw new Exception("Não utilizo a atualização de notificação");
        }

        /// <summary>
        /// Removes notifications older than seven days, with the cutoff taken from this machine's
        /// clock. Errors are logged and swallowed.
        /// </summary>
        public void RemoverNotificacoesAntigas()
        {
            try
            {
                // A row dated exactly seven days and one second ago is removed.
                string sql = " DELETE FROM Notificacao WHERE DataNotificacao < @Data ";
                // This delete runs on the ConexaoLeitura connection, while the other deletes in
                // this class use ConexaoEscrita.
                using (DbCommand cm = ConexaoDao.getInstance().Provedor.Comando(sql, ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    // The cutoff is computed in local time at the moment of the call. Run at noon,
                    // it is noon seven days earlier, and only rows strictly before that instant
                    // are deleted.
                    cm.Parameters.Add(ValidaData("@Data", DateTime.Now.AddDays(-7)));
                    cm.ExecuteNonQuery();
                }
            }
            catch (Exception err)
            {
                GravaLogException(err);
            }
        }

        /// <summary>
        /// Appends the rows whose DataNotificacao is strictly later than data, ordered by codigo.
        /// The list is not cleared first, so entries already in it stay at the front. If an error
        /// occurs mid-read, the rows added before it remain.
        /// </summary>
        public void ListarNotificacao(DateTime data, List<Notificacao> lista)
        {
            try
            {
                Notificacao mensagem = new Notificacao();
                StringBuilder sql = MonstarSelect();
                DbParameter[] param ={
                                     ValidaData("@Data",data)
                                     };
                using (DbCommand cm = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    cm.Parameters.AddRange(param);
                    using (DbDataReader reader = cm.ExecuteReader())
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                mensagem.Codigo = ValidaInteiro(reader, "Codigo");
                                // GetDateTime reads the value directly, so a NULL DataNotificacao
                                // throws here. The catch then ends the whole read, and only the
                                // earlier rows stay in the list.
                                mensagem.DataNotificacao = reader.GetDateTime(reader.GetOrdinal("DataNotificacao"));
                                mensagem.CodigoDispositivo = ValidaInteiro(reader, "CodigoDispositivo");
                                mensagem.LeitorID = ValidaInteiro(reader, "LeitorID");
                                mensagem.Conteudo = ValidarNulo(reader, "Conteudo");
                                mensagem.Cartao = ValidarNulo(reader, "Cartao");
                                mensagem.Retorno = ValidaInteiro(reader, "Retorno");
                                mensagem.Codigo = ValidaInteiro(reader, "codigo");
                                mensagem.Direcao = ValidarNulo(reader, "Direcao");
                                lista.Add(mensagem);
                                // A fresh object is needed after each Add. Without it every list
                                // entry would be the same reference, holding the values of the
                                // last row read.
                                mensagem = new Notificacao();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GravaLogException(ex);
            }
        }

        /// <summary>
        /// A positive codigo works as a cursor, returning every row with a greater Codigo in
        /// ascending order, so 40 yields 41, 42 and so on. A value of zero or less returns only the
        /// row with the highest Codigo. Rows are appended to the caller's list, which is not
        /// cleared first.
        /// </summary>
        public void ListarNotificacao(int codigo, List<Notificacao> lista)
        {
            try
            {
                Notificacao mensagem = new Notificacao();
                StringBuilder sql = codigo > 0 ? MonstarSelectCodigo() : MonstarSelectUltimoRegistro();
                using (DbCommand cm = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    // The parameter is bound only for the query that references @Codigo; the
                    // latest-row query has no placeholder.
                    if (codigo > 0)
                    {
                        DbParameter[] param ={ ValidaInteiro("@Codigo", codigo) };
                        cm.Parameters.AddRange(param);
                    }
                    using (DbDataReader reader = cm.ExecuteReader())
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                mensagem.Codigo = ValidaInteiro(reader, "Codigo");
                                mensagem.DataNotificacao = reader.GetDateTime(reader.GetOrdinal("DataNotificacao"));
                                mensagem.CodigoDispositivo = ValidaInteiro(reader, "CodigoDispositivo");
                                mensagem.LeitorID = ValidaInteiro(reader, "LeitorID");
                                mensagem.Conteudo = ValidarNulo(reader, "Conteudo");
                                mensagem.Cartao = ValidarNulo(reader, "Cartao");
                                mensagem.Retorno = ValidaInteiro(reader, "Retorno");
                                mensagem.Codigo = ValidaInteiro(reader, "codigo");
                                mensagem.Direcao = ValidarNulo(reader, "Direcao");
                                lista.Add(mensagem);
                                mensagem = new Notificacao();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GravaLogException(ex);
            }
        }

        private static StringBuilder MonstarSelect()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" Select CodigoDispositivo ");
            sql.Append(" ,LeitorID ");
            sql.Append(" ,DataNotificacao");
            sql.Append(" ,Conteudo");
            sql.Append(" ,Cartao ");
            sql.Append(" ,Retorno ");
            sql.Append(" ,Codigo ");
            sql.Append(" ,Direcao ");
            sql.Append(" FROM Notificacao ");
            sql.Append(" WHERE DataNotificacao > @data ");
            sql.Append(" Order by codigo ");
            return sql;
        }

        /// <summary>
        /// Because the rows come back ordered by codigo, the last entry appended holds the highest
        /// Codigo that the query returned.
        /// </summary>
        private static StringBuilder MonstarSelectCodigo()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" Select CodigoDispositivo ");
            sql.Append(" ,LeitorID ");
            sql.Append(" ,DataNotificacao");
            sql.Append(" ,Conteudo");
            sql.Append(" ,Cartao ");
            sql.Append(" ,Retorno ");
            sql.Append(" ,Codigo ");
            sql.Append(" ,Direcao ");
            sql.Append(" FROM Notificacao ");
            sql.Append(" WHERE Codigo > @Codigo ");
            sql.Append(" Order by codigo ");
            return sql;
        }

        /// <summary>
        /// Returns the single row with the highest Codigo.
        /// </summary>
        private static StringBuilder MonstarSelectUltimoRegistro()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" Select CodigoDispositivo ");
            sql.Append(" ,LeitorID ");
            sql.Append(" ,DataNotificacao");
            sql.Append(" ,Conteudo");
            sql.Append(" ,Cartao ");
            sql.Append(" ,Retorno ");
            sql.Append(" ,Codigo ");
            sql.Append(" ,Direcao ");
            sql.Append(" FROM Notificacao ");
            // On an empty table MAX yields NULL, the equality is never true, and the query returns
            // no rows, so the list is left as it was.
            sql.Append(" WHERE Codigo = (SELECT MAX(Codigo) FROM Notificacao)");
            return sql;
        }

    }
}
