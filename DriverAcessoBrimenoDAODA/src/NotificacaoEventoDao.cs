/*
 * Records and queries access event notifications in the NotificaoEventosAcesso table. Adicionar
 * inserts one notification, made of its date, device and binary event value, on the write
 * connection. It logs any failure and returns false. listaEvento returns a device's notifications
 * within a date range over the read connection, and its errors reach the caller. Excluir and
 * Atualizar are not supported and throw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Tallania.Entidades;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class NotificacaoEventoDao : AcessoBanco
    {
        #region Singleton

        /// <summary>
        /// Created on the first getInstance call and reused afterwards.
        /// </summary>
        private static NotificacaoEventoDao mensagem;

        public static NotificacaoEventoDao getInstance()
        {
            if (mensagem == null)
            {
                mensagem = new NotificacaoEventoDao();
            }

            return mensagem;
        }

        #endregion

        public override bool Adicionar(object objeto)
        {
            // The argument must be a NotificacaoEvento entity, or the cast throws before any SQL
            // is built.
            NotificacaoEvento NotificacaoEvento = (DriverAcessoBrimeno.DAO.Entidade.NotificacaoEvento)objeto;

            StringBuilder strSql = new StringBuilder();
            strSql.Append(" INSERT INTO NotificaoEventosAcesso  ");
            strSql.Append(" (DataOcorrencia ");
            strSql.Append(" ,Dispositivo ");
            strSql.Append(" ,Evento)");
            strSql.Append(" VALUES");
            strSql.Append("  (@Data");
            strSql.Append("  ,@Dispositivo");
            strSql.Append(" ,@Evento)");



            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(strSql.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {

                Comando.Parameters.Add(ValidaData("@Data", NotificacaoEvento.DataOcorrencia));
                Comando.Parameters.Add(ValidaInteiro("@Dispositivo", NotificacaoEvento.Dispositivo));
                // The event is stored as a binary value, not as a number.
                Comando.Parameters.Add(ValidaBinary("@Evento", NotificacaoEvento.Evento));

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

        public List<NotificacaoEvento> listaEvento(DateTime dataInicio, DateTime dataFim, int dispositivo)
        {
            List<NotificacaoEvento> listaRetorno = new List<NotificacaoEvento>();
            StringBuilder strSql = new StringBuilder();
            // BETWEEN includes both bounds. A row stamped exactly at dataFim is returned, while
            // rows later on the same day are excluded when dataFim carries a midnight time.
            strSql.Append(" Select DataOcorrencia, Evento from NotificaoEventosAcesso Where dispositivo = @dispositivo and DataOcorrencia between @DataInicio and @DataFim ");

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(strSql.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
            {
                Comando.Parameters.Add(ValidaInteiro("@dispositivo", dispositivo));
                Comando.Parameters.Add(ValidaData("@DataInicio", dataInicio));
                Comando.Parameters.Add(ValidaData("@DataFim", dataFim));

                // Errors here are not caught, unlike in Adicionar, so they reach the caller.
                using (DbDataReader Dados = Comando.ExecuteReader())
                {
                    while (Dados.Read())
                    {
                        NotificacaoEvento NotificacaoEvento = new DriverAcessoBrimeno.DAO.Entidade.NotificacaoEvento();

                        NotificacaoEvento.DataOcorrencia = ValidarData(Dados, "DataOcorrencia");
                        NotificacaoEvento.Evento = ValidarBinary(Dados, "Evento");
                        // The device is not selected from the table; it is taken from the
                        // argument, which all returned rows share.
                        NotificacaoEvento.Dispositivo = dispositivo;

                        listaRetorno.Add(NotificacaoEvento);


                    }
                }
            }

            return listaRetorno;
        }



        /// <summary>
        /// Deletion and update of notifications are not offered; each call throws
        /// NotSupportedException.
        /// </summary>
        public override bool Excluir(int codigo)
        {
            throw new NotSupportedException();
        }

        public override bool Excluir()
        {
            throw new NotSupportedException();
        }

        public override bool Atualizar(object objeto)
        {
            throw new NotSupportedException();
        }
    }
}
