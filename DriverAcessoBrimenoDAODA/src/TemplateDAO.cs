/*
 * Maintains rows of the Template table, keyed by device code, card and TecnologiaBio, plus a
 * mirror TemplateBackup table, through one shared instance from getInstance. Adicionar checks for
 * an existing device and card row and then either inserts or hands off to Atualizar.
 * InserirTemplateLote inserts a list one command at a time. All three end by calling
 * removerTemplatesDuplicados, which keeps only the highest Codigo for each key. Card numbers pass
 * through RetornaNumeroLong before they are written or compared. The ListarTemplates overloads
 * that return TemplateEnvio decode the stored template text into byte arrays with
 * ConverterTemplateBase.
 */
using DriverAcessoBrimeno.DAO.Entidade;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class TemplateDAO : AcessoBanco
    {
        /// <summary>
        /// Shared instance, created on the first getInstance call and returned by every later one.
        /// </summary>
        private static TemplateDAO template;

        public static TemplateDAO getInstance()
        {
            if (template == null)
            {
                template = new TemplateDAO();
            }
            return template;
        }

        /// <summary>
        /// Each template gets its own command with no enclosing transaction. A failed row is logged
        /// and skipped, the rest still run, and the rows already inserted stay. A null list throws
        /// at the Count check, which nothing here catches.
        /// </summary>
        public void InserirTemplateLote(List<Template> lista)
        {
            if (lista.Count > 0)
            {
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                StringBuilder insert = new StringBuilder();
                insert.Append(" INSERT INTO Template  ");
                insert.Append(" (CodigoDispositivo ");
                insert.Append(" ,Cartao");
                insert.Append(" ,Enviado");
                insert.Append(" ,Template1");
                insert.Append(" ,Template2");
                insert.Append(" ,TecnologiaBio)");
                insert.Append(" VALUES");
                insert.Append("  (@CodigoDispositivo");
                insert.Append(" ,@Cartao");
                insert.Append(" ,@Enviado");
                insert.Append(" ,@Template1");
                insert.Append(" ,@Template2");
                insert.Append(" ,@TecnologiaBio)");
                // The SQL text is built once and reused for every command in the loop.
                string comandoInsert = insert.ToString();

                int total = 0;
                foreach (Template template in lista)
                {
                    using (DbCommand cm = ConexaoDao.getInstance().Provedor.Comando(comandoInsert, ConexaoDao.getInstance().ConexaoEscrita()))
                    {
                        cm.Parameters.Add(ValidaInteiro("@CodigoDispositivo", template.Dispositivo));
                        // The card is stored after RetornaNumeroLong, the same form Adicionar and
                        // Atualizar store.
                        cm.Parameters.Add(ValidaString("@Cartao", RetornaNumeroLong(template.Cartao).ToString(), 16));
                        // Enviado is always written as 0 here, whatever the template carries.
                        // Adicionar instead binds template.Enviado through CarregarParametros.
                        cm.Parameters.Add(ValidaInteiro("@Enviado", 0));
                        cm.Parameters.Add(ValidaString("@Template1", template.template1, 1004));
                        cm.Parameters.Add(ValidaString("@Template2", template.template2, 1004));
                        cm.Parameters.Add(ValidaInteiro("@TecnologiaBio", template.TecnologiaBio));
                        try
                        {
                            cm.ExecuteNonQuery();
                        }
                        catch (Exception err)
                        {
                            GravaLogException(err);
                        }
                    }
                    // The counter includes failed inserts, so the pauses are spaced by attempts,
                    // not by successful rows.
                    total++;
                    // Pauses 5 ms after every hundredth row. A list of 250 pauses twice, adding
                    // about 10 ms in total.
                    if (total % 100 == 0)
                    {
                        Thread.Sleep(5);
                    }
                }
                stopWatch.Stop();
                // The timing covers only the insert loop, not the cleanup below. Going past 5000
                // ms is only written to the log through a new Exception object, which is not
                // thrown and does not change the result.
                if (stopWatch.ElapsedMilliseconds > 5000)
                {
                    GravaLogException(new Exception("Passamos de 5s para gravar registros"));
                }
            }
            // This call sits outside the Count check, so duplicates are also cleaned when the list
            // is empty.
            removerTemplatesDuplicados();
        }

        /// <summary>
        /// Existence is checked on device and card only, not TecnologiaBio. When a row already
        /// exists, Atualizar runs and performs its own cleanup, so cleanup then happens twice.
        /// There is no catch here, so a failed cast propagates to the caller after the finally
        /// block has run cleanup.
        /// </summary>
        public override bool Adicionar(object objeto)
        {
            try
            {
                Template template = (Template)objeto;

                StringBuilder insert = new StringBuilder();
                if (!VerificarTemplateExiste(template.Dispositivo, template.Cartao))
                {
                    insert.Append(" INSERT INTO Template  ");
                    insert.Append(" (CodigoDispositivo ");
                    insert.Append(" ,Cartao");
                    insert.Append(" ,Enviado");
                    insert.Append(" ,Template1");
                    insert.Append(" ,Template2");
                    insert.Append(" ,TecnologiaBio)");
                    insert.Append(" VALUES");
                    insert.Append("  (@CodigoDispositivo");
                    insert.Append(" ,@Cartao");
                    insert.Append(" ,@Enviado");
                    insert.Append(" ,@Template1");
                    insert.Append(" ,@Template2");
                    insert.Append(" ,@TecnologiaBio)");

                    using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(insert.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                    {
                        // @CodigoDispositivo is added here, and CarregarParametros supplies the
                        // other five placeholders.
                        Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", template.Dispositivo));
                        CarregarParametros(template, Comando);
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
                else
                {
                    return Atualizar(template);
                }
            }
            finally
            {
                removerTemplatesDuplicados();
            }
        }

        /// <summary>
        /// Follows the same insert-or-update pattern as Adicionar, but against TemplateBackup, and
        /// it also stamps DataOcorrencia with the local time. It runs no duplicate cleanup. The
        /// cast is outside any try, so a wrong argument type throws to the caller.
        /// </summary>
        public bool AdicionarBackup(object objeto)
        {
            Template template = (Template)objeto;

            StringBuilder insert = new StringBuilder();
            if (!VerificarTemplateExisteBackup(template.Dispositivo, template.Cartao))
            {
                insert.Append(" INSERT INTO TemplateBackup ( ");
                insert.Append(" DataOcorrencia ");
                insert.Append(" , CodigoDispositivo ");
                insert.Append(" ,Cartao");
                insert.Append(" ,Enviado");
                insert.Append(" ,Template1");
                insert.Append(" ,Template2");
                insert.Append(" ,TecnologiaBio)");
                insert.Append(" VALUES (");
                insert.Append("  @DataOcorrencia");
                insert.Append(" ,@CodigoDispositivo");
                insert.Append(" ,@Cartao");
                insert.Append(" ,@Enviado");
                insert.Append(" ,@Template1");
                insert.Append(" ,@Template2");
                insert.Append(" ,@TecnologiaBio)");

                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(insert.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", template.Dispositivo));
                    Comando.Parameters.Add(ValidaData("@DataOcorrencia", System.DateTime.Now));
                    CarregarParametros(template, Comando);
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
            else
            {
                return AtualizarBackup(template);
            }
        }

        /// <summary>
        /// COUNT(*) always yields one row, so the return inside the loop runs on the first read.
        /// The final false is reached only when the query fails or, unexpectedly, returns no row.
        /// </summary>
        public bool ExistemTemplates(int dispositivo, int tecnologiaBio)
        {
            StringBuilder sqlConsulta = new StringBuilder();
            sqlConsulta.Append("SELECT count(*) FROM Template  ");
            sqlConsulta.Append(" WHERE CodigoDispositivo = " + dispositivo);
            sqlConsulta.Append(" AND tecnologiaBio = " + tecnologiaBio);
            try
            {
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sqlConsulta.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                using (DbDataReader reader = Comando.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        return reader.GetInt32(0) > 0;
                    }
                }
            }
            catch (Exception err)
            {
                GravaLogException(err);
            }
            return false;
        }

        /// <summary>
        /// The first subquery collects the highest codigo of each key group that has several rows.
        /// The second collects the codigo of each single-row group, since a group always holds at
        /// least one row. Any row in neither set is deleted. For example, device 5, card A and
        /// technology 1 with codigos 3, 8 and 12 loses 3 and 8 and keeps 12. Errors are logged, not
        /// returned, and the delete runs on the ConexaoLeitura connection.
        /// </summary>
        public void removerTemplatesDuplicados()
        {
            StringBuilder delete = new StringBuilder();
            delete.Append("Delete from Template where Codigo not in (Select max(codigo) from Template ");
            delete.Append(" group by Cartao, CodigoDispositivo, TecnologiaBio having count(*) > 1) ");
            delete.Append(" and not codigo in (Select max(codigo) from Template ");
            delete.Append(" group by Cartao, CodigoDispositivo, TecnologiaBio having count(*) <= 1)");

            try
            {
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(delete.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    Comando.ExecuteNonQuery();
                }
            }
            catch (Exception err)
            {
                GravaLogException(err);
            }
        }

        private void CarregarParametros(Template template, DbCommand Comando)
        {
            Comando.Parameters.Add(ValidaString("@Cartao", (RetornaNumeroLong(template.Cartao).ToString()), 16));
            Comando.Parameters.Add(ValidaString("@Template1", template.template1, 1004));
            Comando.Parameters.Add(ValidaString("@Template2", template.template2, 1004));
            Comando.Parameters.Add(ValidaBIT("@Enviado", template.Enviado));
            Comando.Parameters.Add(ValidaInteiro("@TecnologiaBio", template.TecnologiaBio));
        }

        /// <summary>
        /// Compares the argument with CodigoDispositivo, so this removes every template of one
        /// device.
        /// </summary>
        public override bool Excluir(int codigo)
        {
            StringBuilder delete = new StringBuilder();
            delete.Append("DELETE FROM Template  ");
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
        /// There is no WHERE clause, so every template row is deleted.
        /// </summary>
        public override bool Excluir()
        {
            StringBuilder delete = new StringBuilder();
            delete.Append("DELETE FROM Template  ");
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
        /// Updates every row for the device and card, whatever their current TecnologiaBio, and
        /// sets them all to the new TecnologiaBio. Such rows may then share one key, and the
        /// cleanup in finally keeps only the highest Codigo among them. It returns true even when
        /// no row matched.
        /// </summary>
        public override bool Atualizar(object objeto)
        {
            try
            {
                Template template = (Template)objeto;
                StringBuilder update = new StringBuilder();
                update.Append("    UPDATE Template  ");
                update.Append("    SET Template1 = @Template1");
                update.Append("    ,Template2 = @Template2");
                update.Append("    ,Enviado = @Enviado");
                update.Append("    ,TecnologiaBio = @TecnologiaBio");
                update.Append("    WHERE CodigoDispositivo = @CodigoDispositivo");
                update.Append("    AND Cartao = @Cartao");
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(update.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    CarregarParametros(template, Comando);
                    Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", template.Dispositivo));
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
            finally
            {
                removerTemplatesDuplicados();
            }
        }

        /// <summary>
        /// Updates TemplateBackup by device and card and refreshes DataOcorrencia to the local
        /// time. Unlike Atualizar, it runs no duplicate cleanup.
        /// </summary>
        public bool AtualizarBackup(object objeto)
        {
            Template template = (Template)objeto;
            StringBuilder update = new StringBuilder();
            update.Append("    UPDATE TemplateBackup  ");
            update.Append("    SET Template1 = @Template1");
            update.Append("    ,Template2 = @Template2");
            update.Append("    ,Enviado = @Enviado");
            update.Append("    ,TecnologiaBio = @TecnologiaBio");
            update.Append("    ,DataOcorrencia = @DataOcorrencia");
            update.Append("    WHERE CodigoDispositivo = @CodigoDispositivo");
            update.Append("    AND Cartao = @Cartao");
            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(update.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                CarregarParametros(template, Comando);
                Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", template.Dispositivo));
                Comando.Parameters.Add(ValidaData("@DataOcorrencia", System.DateTime.Now));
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
        /// The card is normalized with RetornaNumeroLong, the same way the insert normalizes it, so
        /// the comparison matches the stored form. The query goes to ExecutaSQL, and its result is
        /// returned as the existence answer.
        /// </summary>
        private bool VerificarTemplateExiste(int dispositivo, string cartao)
        {
            StringBuilder sqlConsulta = new StringBuilder();
            sqlConsulta.Append("SELECT CodigoDispositivo FROM Template  ");
            sqlConsulta.Append(" WHERE CodigoDispositivo = " + dispositivo);
            sqlConsulta.Append(" AND Cartao = " + "'" + (RetornaNumeroLong(cartao).ToString()) + "'");
            return ExecutaSQL(sqlConsulta.ToString());
        }

        private bool VerificarTemplateExisteBackup(int dispositivo, string cartao)
        {
            StringBuilder sqlConsulta = new StringBuilder();
            sqlConsulta.Append("SELECT CodigoDispositivo FROM TemplateBackup  ");
            sqlConsulta.Append(" WHERE CodigoDispositivo = " + dispositivo);
            sqlConsulta.Append(" AND Cartao = " + "'" + (RetornaNumeroLong(cartao).ToString()) + "'");
            return ExecutaSQL(sqlConsulta.ToString());
        }

        /// <summary>
        /// Reads the text as pairs of base-16 digits, one byte per pair, so "0AFF" becomes {10,
        /// 255} and an empty string becomes an empty array. An odd length makes the last Substring
        /// call run past the end and throw. A non-hex pair throws a format error.
        /// </summary>
        private byte[] ConverterTemplateBase(string templateBase)
        {
            int i = 0;
            byte[] tmp = new byte[templateBase.Length / 2];
            for (int p = 0; p < templateBase.Length; p = p + 2)
            {
                tmp[i] = Convert.ToByte(Convert.ToUInt32(templateBase.Substring(p, 2), 16));
                i = i + 1;
            }
            return tmp;
        }

        /// <summary>
        /// Convert.ToByte turns the bool into 1 or 0 for the Enviado filter. Each row adds two
        /// decoded arrays to Templates, first Template1 and then Template2. Pessoa is always empty.
        /// An error mid-read is logged, and the rows read so far are returned.
        /// </summary>
        public List<TemplateEnvio> ListarTemplates(int dispositivo, bool enviado, int tecnologiaBio)
        {
            List<TemplateEnvio> lista = new List<TemplateEnvio>();
            TemplateEnvio template = null;
            StringBuilder sqlConsulta = new StringBuilder();
            sqlConsulta.Append("SELECT * FROM Template  ");
            sqlConsulta.Append(" WHERE CodigoDispositivo = " + dispositivo);
            sqlConsulta.Append(" AND Enviado = " + Convert.ToByte(enviado));
            sqlConsulta.Append(" AND tecnologiaBio = " + tecnologiaBio);
            try
            {
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sqlConsulta.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                using (DbDataReader reader = Comando.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        template = new TemplateEnvio();
                        template.Pessoa = "";
                        template.Cartao = ValidarNulo(reader, "Cartao");
                        template.dispositivo = ValidaInteiro(reader, "CodigoDispositivo");
                        template.TecnologiaBio = Validabyte(reader, "TecnologiaBio");
                        template.Templates.Add(ConverterTemplateBase(ValidarNulo(reader, "Template1")));
                        template.Templates.Add(ConverterTemplateBase(ValidarNulo(reader, "Template2")));
                        lista.Add(template);
                    }
                }
            }
            catch (Exception err)
            {
                GravaLogException(err);
            }
            return lista;
        }

        /// <summary>
        /// The card is bound exactly as passed, without RetornaNumeroLong, so it matches only when
        /// the argument equals the stored text. The template columns are returned as raw strings
        /// and are not decoded.
        /// </summary>
        public List<Template> ListarTemplates(string cartao)
        {
            List<Template> lista = new List<Template>();
            Template template = null;
            StringBuilder sqlConsulta = new StringBuilder();
            sqlConsulta.Append("SELECT * FROM Template  ");
            sqlConsulta.Append(" WHERE Cartao = @Cartao");
            try
            {
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sqlConsulta.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    Comando.Parameters.Add(ValidaString("@Cartao", cartao, 16));
                    using (DbDataReader reader = Comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            template = new Template();
                            template.Dispositivo = ValidaInteiro(reader, "CodigoDispositivo");
                            template.Cartao = ValidarNulo(reader, "Cartao");
                            template.template1 = ValidarNulo(reader, "Template1");
                            template.template2 = ValidarNulo(reader, "Template2");
                            template.TecnologiaBio = ValidaInteiro(reader, "TecnologiaBio");
                            lista.Add(template);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                GravaLogException(err);
            }
            return lista;
        }

        /// <summary>
        /// Same as the overload above, but without the Enviado filter, so rows that were sent and
        /// rows that were not are both returned.
        /// </summary>
        public List<TemplateEnvio> ListarTemplates(int dispositivo, int tecnologiaBio)
        {
            List<TemplateEnvio> lista = new List<TemplateEnvio>();
            TemplateEnvio template = null;
            StringBuilder sqlConsulta = new StringBuilder();
            sqlConsulta.Append("SELECT * FROM Template  ");
            sqlConsulta.Append(" WHERE CodigoDispositivo = " + dispositivo);
            sqlConsulta.Append(" AND tecnologiaBio = " + tecnologiaBio);
            try
            {
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sqlConsulta.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                using (DbDataReader reader = Comando.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        template = new TemplateEnvio();
                        template.Pessoa = "";
                        template.Cartao = ValidarNulo(reader, "Cartao");
                        template.dispositivo = ValidaInteiro(reader, "CodigoDispositivo");
                        template.TecnologiaBio = Validabyte(reader, "TecnologiaBio");
                        template.Templates.Add(ConverterTemplateBase(ValidarNulo(reader, "Template1")));
                        template.Templates.Add(ConverterTemplateBase(ValidarNulo(reader, "Template2")));
                        lista.Add(template);
                    }
                }
            }
            catch (Exception err)
            {
                GravaLogException(err);
            }
            return lista;
        }

        /// <summary>
        /// Returns the device's cards in the cartao table that have no Template row for that
        /// device. If the device has no template rows at all, the list is empty rather than holding
        /// every card. For example, with cards 100, 200 and 300 and templates only for 200, it
        /// returns 100 and 300.
        /// </summary>
        public List<string> CartoesPessoasSemDigitais(int dispositivo)
        {
            List<string> cartoes = new List<string>();
            StringBuilder sql = new StringBuilder();
            if (VerificarTemTemplate(dispositivo))
            {
                sql.Append("SELECT cartao FROM cartao  ");
                sql.Append(" WHERE cartao NOT IN ");
                sql.Append("    (SELECT cartao FROM Template ");
                sql.Append("     WHERE CodigoDispositivo = " + dispositivo + " )");
                sql.Append(" AND CodigoDispositivo = " + dispositivo);

                try
                {
                    using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                    using (DbDataReader reader = Comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            cartoes.Add(ValidarNulo(reader, "Cartao"));
                        }
                    }
                }
                catch (Exception err)
                {
                    GravaLogException(err);
                }
            }
            return cartoes;

        }

        /// <summary>
        /// When validaEnviado is true, only rows already marked Enviado = 1 are deleted. The card
        /// is normalized the same way the insert normalizes it. It returns true even if nothing
        /// matched.
        /// </summary>
        public bool Excluir(int dispositivo, string cartao, int tecnologia, bool validaEnviado)
        {
            StringBuilder delete = new StringBuilder();
            delete.Append("DELETE FROM Template ");
            delete.Append(" WHERE CodigoDispositivo = " + dispositivo);
            delete.Append(" AND cartao = " + "'" + RetornaNumeroLong(cartao).ToString() + "'");
            if (validaEnviado)
            {
                delete.Append(" AND Enviado = 1");
            }
            delete.Append(" AND TecnologiaBio = " + tecnologia);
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
        /// Asks ExecutaSQL whether the device has at least one Template row, and returns that
        /// result unchanged.
        /// </summary>
        private bool VerificarTemTemplate(int dispositivo)
        {
            StringBuilder sqlConsulta = new StringBuilder();
            sqlConsulta.Append("SELECT cartao FROM Template  ");
            sqlConsulta.Append(" WHERE CodigoDispositivo = " + dispositivo);
            return ExecutaSQL(sqlConsulta.ToString());
        }
    }
}
