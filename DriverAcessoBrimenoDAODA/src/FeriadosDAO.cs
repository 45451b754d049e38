/*
 * Stores and reads holiday dates per device in the Feriado table, through one shared instance
 * handed out by getInstance. Adicionar first runs a parameterized existence query on the read
 * connection. It inserts on the write connection only when no row with the same device and date
 * exists. Excluir(int) removes every date of a device, and CarregarFeriados returns them as a
 * list. Errors while executing the insert or delete are logged through GravaLogException and
 * reported as false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DriverAcessoBrimeno.DAO.Entidade;
using System.Data;
using System.Data.Common;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class FeriadosDAO : AcessoBanco
    {
        /// <summary>
        /// Shared instance, created on the first getInstance call and reused afterwards.
        /// </summary>
        private static FeriadosDAO feriado;

        public static FeriadosDAO getInstance()
        {
            if (feriado == null)
            {
                feriado = new FeriadosDAO();
            }

            return feriado;
        }

        /// <summary>
        /// objeto must be a Feriado; the cast runs outside any try, so another type throws
        /// InvalidCastException to the caller. Returns false both for an already stored device/date
        /// pair and for a failed insert, so false alone does not tell which case happened.
        /// </summary>
        public override bool Adicionar(object objeto)
        {
            Feriado f = (Feriado)objeto;

            if (!VerificarFeriadoExiste(f))
            {
                StringBuilder SQL = new StringBuilder();

                SQL.Append("INSERT INTO Feriado (Dispositivo, Data )");
                SQL.Append("VALUES(@Dispositivo,@Data)");

                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {

                    Comando.Parameters.Add(ValidaData("@Data", f.Data));
                    Comando.Parameters.Add(ValidaInteiro("@Dispositivo", f.Dispositivo));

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
                return false;
            }
        }

        /// <summary>
        /// True when the query returns at least one row; only the first row is read. Exceptions
        /// from this query are not caught here, so they reach the caller of Adicionar.
        /// </summary>
        private bool VerificarFeriadoExiste(Feriado feriado)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("SELECT * FROM Feriado   WHERE Dispositivo = @Dispositivo ");
            SQL.Append(" AND Data = @Data ");

            DbParameter[] _p_Consultar = ConexaoDao.getInstance().Provedor.Parametro(2);
            _p_Consultar[0] = ValidaData("@Data", feriado.Data);
            _p_Consultar[1] = ValidaInteiro("@Dispositivo", feriado.Dispositivo);
   

            using (DbCommand comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
            {
                comando.Parameters.AddRange(_p_Consultar);

                using (DbDataReader _Dr = comando.ExecuteReader())
                {
                    return _Dr.Read();
                }
            }
        }

        /// <summary>
        /// Removes all holiday rows of the given device, not a single date. Returns true even when
        /// no row matched, since ExecuteNonQuery reports zero affected rows without throwing.
        /// </summary>
        public override bool Excluir(int dispositivo)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("DELETE FROM Feriado  WHERE Dispositivo = ");
            SQL.Append("@Dispositivo");

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                Comando.Parameters.Add(ConexaoDao.getInstance().Provedor.Parametro("@Dispositivo", dispositivo));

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

        public override bool Excluir()
        {
            return false;
        }

        public override bool Atualizar(object objeto)
        {
            return false;
        }

        /// <summary>
        /// Builds one Feriado per matching row; a device with no holidays yields an empty list.
        /// Query errors are not caught and reach the caller.
        /// </summary>
        public List<Feriado> CarregarFeriados(int dispositivo)
        {
            List<Feriado> feriados = new List<Feriado>();
            Feriado feriado = new Feriado();
            

            StringBuilder SQL = new StringBuilder();
            SQL.Append("SELECT * FROM Feriado   WHERE Dispositivo = @Dispositivo ");
            

            DbParameter[] ListaParametros = ConexaoDao.getInstance().Provedor.Parametro(1);
            ListaParametros[0] = ValidaInteiro("@Dispositivo", dispositivo);

            using (DbCommand command = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
            {
                command.Parameters.AddRange(ListaParametros);

                using (DbDataReader DR = command.ExecuteReader())
                {
                    
                    while (DR.Read())
                    {
                        // A fresh object per row keeps the list entries distinct; the one created
                        // before the query is never added.
                        feriado = new Feriado();

                        // Data is read directly with GetDateTime, which throws on a database null,
                        // while Dispositivo goes through ValidaInteiro.
                        feriado.Data = DR.GetDateTime(DR.GetOrdinal("Data"));
                        feriado.Dispositivo = ValidaInteiro(DR, "Dispositivo");

                        feriados.Add(feriado);
                    }

                }
            }
            return feriados;

        }
    }
}
