/*
 * Persists input devices in the DispositivoEntrada table, keyed by DeveciId, with
 * CodigoGerenciador stored as the parent device code. Adicionar takes a mixed list of Dispositivo,
 * keeps only the DispositivoEntrada items and upserts each one. The upsert checks existence by
 * code, then either runs the insert built by MonstarInsert or calls Atualizar; CarregarParametros
 * fills both statements. Listar reads back the inputs of one parent device. Errors are logged and
 * mostly reported as false, while Listar writes the stack trace to the console and returns what it
 * gathered.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Tallania.Entidades;
using DriverAcessoBrimeno.DAO.Entidade;
using System.Text;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class dspEntradaDAO : AcessoBanco
    {
        /// <summary>
        /// Shared instance, created lazily by getInstance.
        /// </summary>
        private static  dspEntradaDAO dsp;

        public static dspEntradaDAO getInstance()
        {
            if (dsp == null)
            {
                dsp = new dspEntradaDAO();
            }
            return (dspEntradaDAO)dsp;
        }

        public override bool Adicionar(Object objeto)
        {
            // The cast sits outside the try, so anything other than a List<Dispositivo> throws to
            // the caller instead of returning false.
            List<Dispositivo> dispositivos = (List<Dispositivo>)objeto;
            try
            {
                // Per-row insert errors are logged and the loop continues; any other error is
                // logged by the outer catch and the result is false.
                this.IniciarTransacao();

                foreach (Dispositivo e in dispositivos)
                {
                    // Items of any other Dispositivo type are skipped silently.
                    if (e is DispositivoEntrada)
                    {
                        DispositivoEntrada dsp = (DispositivoEntrada)e;
                        // Upsert by DeveciId: an existing code is updated, a new one inserted.
                        if(!VerificarDispositivoExiste(dsp.DeveciId)){
                            StringBuilder StrSQL = MonstarInsert();
                            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(StrSQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                            {
                                // The row's key is set explicitly from the device, not generated
                                // by the database.
                                Comando.Parameters.Add(ValidaInteiro("@Codigo", dsp.DeveciId));
                                this.CarregarParametros(dsp, Comando);
                                try
                                {
                                    Comando.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                { GravaLogException(ex); }
                            }
                        }else{
                            this.Atualizar(dsp);
                        }
                    }
                } 
            }
            catch (Exception ex)
            {
                GravaLogException(ex);
                return false;
            }
            return true;
        }


        private static System.Text.StringBuilder MonstarInsert()
        {
            StringBuilder StrSQL = new StringBuilder();
            StrSQL.Append(" INSERT INTO DispositivoEntrada ");
            StrSQL.Append(" (Codigo ,Descricao, CodigoDispositivo ,Ligado");
            StrSQL.Append(" ,Tempo)");
            StrSQL.Append(" VALUES");
            StrSQL.Append(" (@Codigo ,@Descricao, @CodigoDispositivo ,@Ligado ,@Tempo)");
            return StrSQL;
        }

        /// <summary>
        /// Shared by the insert and the update. ValorDefault is written as an integer into Ligado,
        /// and Listar reads it back with Validabyte.
        /// </summary>
        private void CarregarParametros(DispositivoEntrada dsp, DbCommand Comando)
        {
            Comando.Parameters.Add(ValidaString("@Descricao", dsp.Descricao, 45));
            Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", dsp.CodigoGerenciador));
            Comando.Parameters.Add(this.ValidaInteiro("@Ligado", (Int32)dsp.ValorDefault));
            Comando.Parameters.Add(ValidaInteiro("@Tempo", dsp.Delay));            
        }

        /// <summary>
        /// Deletes one input by its code, concatenated as an integer; it returns true even when no
        /// row matched.
        /// </summary>
        public override bool Excluir(int codigo)
        {
            StringBuilder StrSQL = new StringBuilder();
            StrSQL.Append("DELETE FROM DispositivoEntrada ");
            StrSQL.Append(" WHERE CODIGO = " + codigo);

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(StrSQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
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
        /// Deletes every input of every device, after starting a transaction with IniciarTransacao
        /// as Adicionar does.
        /// </summary>
        public override bool Excluir()
        {
            this.IniciarTransacao();
            StringBuilder StrSQL = new StringBuilder();
            StrSQL.Append("DELETE FROM DispositivoEntrada  ");
            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(StrSQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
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
        /// Atualiza o Dispositivo de Entrada (Brimeno_Device) no banco
        /// </summary>
        /// <param name="objeto"></param>
        /// <returns>Caso a excessao tenha sido lançada, Retorna false (indicando erro na gravação)</returns>
        public override bool Atualizar(Object objeto)
        {
            DispositivoEntrada dsp = (DispositivoEntrada)objeto;
            StringBuilder StrSQL = new StringBuilder();
            StrSQL.Append(" UPDATE DispositivoEntrada  ");
            StrSQL.Append(" SET ");
            StrSQL.Append(" CodigoDispositivo = @CodigoDispositivo");
            StrSQL.Append(" ,Descricao = @Descricao");
            StrSQL.Append(" ,Ligado = @Ligado");
            StrSQL.Append(" ,Tempo = @Tempo");
            StrSQL.Append(" WHERE Codigo = @Codigo");
            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(StrSQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                this.CarregarParametros(dsp, Comando);
                // Added last, after the SET values, matching the position of @Codigo at the end of
                // the WHERE clause.
                Comando.Parameters.Add(ValidaInteiro("@Codigo", dsp.DeveciId));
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
        /// ExecutaSQL's result for this lookup decides between insert and update in Adicionar.
        /// </summary>
        private Boolean VerificarDispositivoExiste(Int32 DeviceID)
        {
            String sSQL = "SELECT * FROM DispositivoEntrada " +
                " WHERE codigo = " + DeviceID;
            return ExecutaSQL(sSQL);
        }
 
        /// <summary>
        /// Filters on the parent device code (CodigoDispositivo), not on the input's own code. The
        /// provider supplies a one-slot parameter array, which is filled with the typed parameter.
        /// </summary>
        public List<DispositivoEntrada> Listar(Int32 dispositivo)
        {
            StringBuilder sql = new StringBuilder();
            DispositivoEntrada dsp = new DispositivoEntrada();
            List<DispositivoEntrada> Entradas = new List<DispositivoEntrada>();
            DbParameter[] parametros = ConexaoDao.getInstance().Provedor.Parametro(1);


            try
            {
                sql.Append(" SELECT Codigo ,Descricao ,CodigoDispositivo ");
                sql.Append(" ,Ligado, Tempo ");
                sql.Append(" FROM DispositivoEntrada ");
                sql.Append(" WHERE CodigoDispositivo= @dispositivo");

                parametros[0] = ValidaInteiro("@dispositivo", dispositivo);
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {

                    Comando.Parameters.AddRange(parametros);

                    using (DbDataReader reader = Comando.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            // Each row gets a new object; the one created before the loop is never
                            // added.
                            dsp = new DispositivoEntrada();
                            dsp.DeveciId = ValidaInteiro(reader, "Codigo");
                            dsp.Descricao = ValidarNulo(reader, "Descricao");
                            dsp.CodigoGerenciador = ValidaInteiro(reader, "CodigoDispositivo");
                            dsp.ValorDefault = Validabyte(reader, "Ligado");
                            dsp.Delay = ValidaInteiro(reader, "Tempo");
                            Entradas.Add(dsp);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Errors go only to the console, not to GravaLogException, and the inputs read
                // before the failure are still returned.
                Console.WriteLine(e.StackTrace);
            }
            return Entradas;
        }

    }
}
