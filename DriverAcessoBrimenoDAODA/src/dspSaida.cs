/*
 * Saves, updates, deletes and lists output device rows in the DispositivoSaida table for a list of
 * Dispositivo objects. getInstance hands out one shared dspSaida, and every command runs on the
 * write connection from ConexaoDao. Adicionar checks each output device's Codigo and then either
 * inserts a new row or calls Atualizar. Insert and update share CarregarParametros for three
 * fields, and each caller adds @Codigo itself. Listar reads the rows back for one manager code.
 */
using System.Collections.Generic;
using Tallania.Entidades;
using System.Text;
using System.Data.Common;
using System;

namespace DriverAcessoBrimeno.DAO.DA
{

    public class dspSaida : AcessoBanco
    {
        /// <summary>
        /// Shared instance, created on the first getInstance call and returned by every later call.
        /// </summary>
        private static dspSaida dsp;

        public static dspSaida getInstance()
        {
            if (dsp == null)
            {
                dsp = new dspSaida();
            }
            return dsp;
        }

        #region Acesso Banco
        /// <summary>
        /// Expects a List&lt;Dispositivo&gt;. Only items that are DispositivoSaida are written, so
        /// items of any other Dispositivo type are skipped without a log entry.
        /// </summary>
        public override bool Adicionar(object objeto)
        {
            List<Dispositivo> listaDispositivos = (List<Dispositivo>)objeto;
            // A failed insert or update of a single device is logged and true is still returned, so
            // the result does not show whether every device was saved.
            try
            {
                // The transaction is started once, before any row of the list is written.
                IniciarTransacao();

                foreach (Dispositivo itemDS in listaDispositivos)
                {
                    if (itemDS is DispositivoSaida)
                    {

                        DispositivoSaida dsp = (DispositivoSaida)itemDS;

                        // If the existence check reports no row for this DeveciId, a row is
                        // inserted. Otherwise Atualizar runs, and its false result is not looked
                        // at here.
                        if (!VerificarDispositivoExiste(dsp.DeveciId))
                        {
                            StringBuilder Monta = MonstarInsert();

                            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(Monta.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                            {
                                // @Codigo comes from DeveciId. CarregarParametros then adds the
                                // other three values named in MonstarInsert.
                                Comando.Parameters.Add(ValidaInteiro("@Codigo", dsp.DeveciId));
                                CarregarParametros(dsp, Comando);

                                try
                                {
                                    Comando.ExecuteNonQuery();
                                }
                                catch (Exception e)
                                {
                                    GravaLogException(e);
                                }
                            }
                        }
                        else
                            Atualizar(dsp);

                    }

                }
            }
            catch (Exception e)
            {
                // The outer catch handles failures outside the per-row insert, such as objeto not
                // being a List<Dispositivo>, and only then does the method return false.
                GravaLogException(e);
                return false;
            }


            return true;
        }

        private static StringBuilder MonstarInsert()
        {
            StringBuilder InserDispositivoE = new StringBuilder();

            InserDispositivoE.Append(" INSERT INTO DispositivoSaida ");
            InserDispositivoE.Append(" (Codigo ,Descricao, CodigoDispositivo ,Ligado");
            InserDispositivoE.Append(" )");
            InserDispositivoE.Append(" VALUES");
            InserDispositivoE.Append(" (@Codigo ,@Descricao, @CodigoDispositivo ,@Ligado)");
            return InserDispositivoE;

        }
        #region Parametros

        private void CarregarParametros(DispositivoSaida dsp, DbCommand Comando)
        {
            Comando.Parameters.Add(ValidaString("@Descricao", dsp.Descricao, 45));
            Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", dsp.CodigoGerenciador));
            Comando.Parameters.Add(ValidaInteiro("@Ligado", dsp.ValorDefault));

        }
        #endregion
        /// <summary>
        /// Deletes the row whose Codigo equals codigo, with the number written straight into the
        /// SQL text. It returns true whenever the command runs, even if no row matched, because the
        /// affected-row count is ignored.
        /// </summary>
        public override bool Excluir(int codigo)
        {
            StringBuilder ExcluirDis = new StringBuilder();
            ExcluirDis.Append("DELETE FROM DispositivoSaida ");
            ExcluirDis.Append(" WHERE CODIGO = " + codigo);
            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(ExcluirDis.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                try
                {
                    Comando.ExecuteNonQuery();
                    return true;
                }
                catch (Exception e)
                {
                    GravaLogException(e);
                    return false;
                }
            }

        }

        /// <summary>
        /// Removes every row of DispositivoSaida. A transaction is started first, inside this
        /// method.
        /// </summary>
        public override bool Excluir()
        {
            IniciarTransacao();
            StringBuilder ExcluirTipoSolenoide = new StringBuilder();
            ExcluirTipoSolenoide.Append("DELETE FROM DispositivoSaida  ");
            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(ExcluirTipoSolenoide.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                try
                {
                    Comando.ExecuteNonQuery();
                    return true;
                }
                catch (Exception e)
                {
                    GravaLogException(e);
                    return false;
                }
            }


        }

        /// <summary>
        /// Throws InvalidCastException before any try block if objeto is not a DispositivoSaida. It
        /// updates the row matched by DeveciId and returns true even when no row has that code.
        /// </summary>
        public override bool Atualizar(object objeto)
        {

            DispositivoSaida dsp = (DispositivoSaida)objeto;
            StringBuilder AtualizarTipoTipoSolenoide = new StringBuilder();
            AtualizarTipoTipoSolenoide.Append(" UPDATE DispositivoSaida  ");
            AtualizarTipoTipoSolenoide.Append(" SET ");
            AtualizarTipoTipoSolenoide.Append(" CodigoDispositivo = @CodigoDispositivo");
            AtualizarTipoTipoSolenoide.Append(" ,Descricao = @Descricao");
            AtualizarTipoTipoSolenoide.Append(" ,Ligado = @Ligado");
            AtualizarTipoTipoSolenoide.Append(" WHERE Codigo = @Codigo");

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(AtualizarTipoTipoSolenoide.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {

                CarregarParametros(dsp, Comando);
                Comando.Parameters.Add(ValidaInteiro("@Codigo", dsp.DeveciId));
                try
                {
                    Comando.ExecuteNonQuery();
                    return true;
                }
                catch (Exception e)
                {
                    GravaLogException(e);
                    return false;
                }
            }
        }

        /// <summary>
        /// The DeviceID is joined into the SELECT text. Whether a row exists is decided by whatever
        /// ExecutaSQL returns.
        /// </summary>
        private bool VerificarDispositivoExiste(int DeviceID)
        {
            string sql = "SELECT * FROM DispositivoSaida  WHERE codigo = "+DeviceID;
            return ExecutaSQL(sql);
        }
        #endregion

        /// <summary>
        /// Returns every row whose CodigoDispositivo equals dispositivo. For example, passing 3
        /// yields one DispositivoSaida per row with CodigoDispositivo 3, or an empty list when
        /// there are none.
        /// </summary>
        public List<DispositivoSaida> Listar(int dispositivo)
        {
            StringBuilder buscaRegistro = new StringBuilder();
            DispositivoSaida InfotipoSolenoide = new DispositivoSaida();
            List<DispositivoSaida> InfotipoSolenoides = new List<DispositivoSaida>();
            // The provider supplies an array with room for one parameter, and slot 0 is filled
            // below with @dispositivo.
            DbParameter[] Parametro = ConexaoDao.getInstance().Provedor.Parametro(1);
            try
            {
                buscaRegistro.Append(" SELECT Codigo ,Descricao ,CodigoDispositivo ");
                buscaRegistro.Append(" ,Ligado ");

                buscaRegistro.Append(" FROM DispositivoSaida ");
                buscaRegistro.Append(" WHERE CodigoDispositivo= @dispositivo");
                Parametro[0] = ValidaInteiro("@dispositivo", dispositivo);
                // The query runs on the write connection, like the other commands in this class.
                using (DbCommand ExecutarBusca = ConexaoDao.getInstance().Provedor.Comando(buscaRegistro.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    ExecutarBusca.Parameters.AddRange(Parametro);

                    using (DbDataReader Execlist = ExecutarBusca.ExecuteReader())
                    {
                        while (Execlist.Read())
                        {
                            // A new object is made for each row, so each list entry is a separate
                            // instance and not one shared object.
                            InfotipoSolenoide = new DispositivoSaida();
                            InfotipoSolenoide.DeveciId = ValidaInteiro(Execlist, "Codigo");
                            InfotipoSolenoide.Descricao = ValidarNulo(Execlist, "Descricao");
                            InfotipoSolenoide.CodigoGerenciador = ValidaInteiro(Execlist, "CodigoDispositivo");
                            // Ligado is read back through Validabyte, while on write it is sent
                            // through ValidaInteiro.
                            InfotipoSolenoide.ValorDefault = Validabyte(Execlist, "Ligado");

                            InfotipoSolenoides.Add(InfotipoSolenoide);
                        }
                    }
                }
            }
            catch (Exception Erro)
            {
                // On any error the stack trace goes to the console, and the rows read so far are
                // still returned, possibly none.
                Console.WriteLine(Erro.StackTrace);
            }
            return InfotipoSolenoides;
        }

    }
}
