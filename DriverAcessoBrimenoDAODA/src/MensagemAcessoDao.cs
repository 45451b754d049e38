/*
 * Stores access messages per device and event in MensagemAcesso. Adicionar walks a list of
 * messages. It inserts each one whose device exists in Dispositivo and has no row yet for that
 * device and event. Any other message goes to Atualizar, which checks the device again and updates
 * the row matching device and event. A failure for one message is logged and the loop moves on, so
 * Adicionar reports success regardless. The two Excluir overloads delete one device's messages or
 * the whole table, logging failures and returning false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Tallania.Entidades;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class MensagemAcessoDao : AcessoBanco
    {
        #region Singleton

        /// <summary>
        /// Created on the first getInstance call and reused afterwards.
        /// </summary>
        private static MensagemAcessoDao mensagem;

        public static MensagemAcessoDao getInstance()
        {
            if (mensagem == null)
            {
                mensagem = new MensagemAcessoDao();
            }

            return mensagem;
        }

        #endregion
        public override bool Adicionar(object objeto)
        {
            // The argument must be a List<MensagemAcesso>; anything else throws an
            // InvalidCastException before any database work.
            List<MensagemAcesso> mensagens = (List<MensagemAcesso>)objeto;

            IniciarTransacao();

            foreach (MensagemAcesso mensagem in mensagens)
            {
                try
                {
                    // A message whose device is missing also reaches the else branch. Atualizar
                    // then logs the missing device and returns false, and that result is ignored
                    // here.
                    if (VerificarDispositivoExiste(mensagem.CodigoDispositivo) == true  && 
                        VerificarMensagemDispositivoExiste(mensagem.CodigoDispositivo, mensagem.Evento) == false)
                    {
                        StringBuilder strSql = MontarInsert();

                        using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(strSql.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                        {
                            // CarregarParametros adds the other four parameters, so this one is
                            // added separately to complete the set MontarInsert names.
                            Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", mensagem.CodigoDispositivo));
                            CarregarParametros(mensagem, Comando);
                            Comando.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        Atualizar(mensagem);
                    }
                }
                catch (Exception ex)
                {
                    // Errors, including a null Mensagem failing in CarregarParametros, are logged
                    // per message so the remaining messages are still processed.
                    GravaLogException(ex);
                }
            }


            // Reports true even when every message failed.
            return true;
        }

        private static StringBuilder MontarInsert()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("INSERT INTO MensagemAcesso  ");
            strSql.Append("    (CodigoDispositivo");
            strSql.Append("    ,Mensagem");
            strSql.Append("    ,ExibeDataHora");
            strSql.Append("    ,ExibeCartao");
            strSql.Append("    ,Evento)");
            strSql.Append("VALUES");
            strSql.Append("    (@CodigoDispositivo");
            strSql.Append("    ,@Mensagem");
            strSql.Append("    ,@ExibeDataHora");
            strSql.Append("    ,@ExibeCartao");
            strSql.Append("    ,@Evento)");
            return strSql;
        }

        private void CarregarParametros(MensagemAcesso mensagem, DbCommand Comando)
        {
            // The text is padded with spaces, then cut, to exactly 32 characters. For example, a
            // 9-character message gets 23 trailing spaces, and a 40-character one keeps only its
            // first 32.
            Comando.Parameters.Add(ValidaString("@Mensagem", mensagem.Mensagem.PadRight(32, ' ').Substring(0, 32), 32));
            Comando.Parameters.Add(ValidaBIT("@ExibeDataHora", mensagem.ExibeDataHora));
            Comando.Parameters.Add(ValidaBIT("@ExibeCartao", mensagem.ExibeCartao));
            // @Evento serves as a value in the insert and as part of the row key in the update.
            Comando.Parameters.Add(ValidaInteiro("@Evento", mensagem.Evento));
        }

        /// <summary>
        /// Removes every message of the device given by codigo.
        /// </summary>
        public override bool Excluir(int codigo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("DELETE FROM MensagemAcesso  ");
            strSql.Append(" WHERE CodigoDispositivo = " + codigo);

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(strSql.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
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
        /// Without a WHERE clause, this empties MensagemAcesso.
        /// </summary>
        public override bool Excluir()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("DELETE FROM MensagemAcesso  ");

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(strSql.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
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

        public override bool Atualizar(object objeto)
        {
            MensagemAcesso mensagem = ((MensagemAcesso)objeto);

            // Only updates when the device is registered; otherwise nothing is written.
            if (VerificarDispositivoExiste(mensagem.CodigoDispositivo) == true)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append(" UPDATE MensagemAcesso ");
                strSql.Append(" SET Mensagem = @Mensagem");
                strSql.Append(" ,ExibeDataHora = @ExibeDataHora ");
                strSql.Append(" ,ExibeCartao = @ExibeCartao      ");
                // Only the text and the two flags change; device and event pick the row. If no row
                // matches, zero rows are affected and the method still returns true.
                strSql.Append(" WHERE CodigoDispositivo = @CodigoDispositivo AND Evento = @Evento ");


                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(strSql.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    // Runs outside the try, so a null Mensagem throws to the caller instead of
                    // being logged.
                    CarregarParametros(mensagem, Comando);
                    Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", mensagem.CodigoDispositivo));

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
            else
            {
                // The exception is built only to be logged, never thrown; the caller just gets
                // false.
                Exception ex = new Exception("O dispositivo " + mensagem.CodigoDispositivo + " não existe, por tanto as mensagens não serão gravadas.");
                GravaLogException(ex);
                return false;
            }
        }

        /// <summary>
        /// True when the device already has a message for this event, which makes Adicionar update
        /// instead of insert.
        /// </summary>
        private bool VerificarMensagemDispositivoExiste(int dispositivo,  int evento)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT CodigoDispositivo FROM MensagemAcesso ");
            strSql.Append(" WHERE CodigoDispositivo = " + dispositivo);
            strSql.Append(" AND EVENTO = " + evento);
            return ExecutaSQL(strSql.ToString());
        }

        /// <summary>
        /// Looks the device up in the Dispositivo table, not in MensagemAcesso.
        /// </summary>
        private bool VerificarDispositivoExiste(int dispositivo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT Codigo FROM Dispositivo ");
            strSql.Append(" WHERE Codigo = " + dispositivo);
            return ExecutaSQL(strSql.ToString());
        }
    }
}
