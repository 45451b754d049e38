/*
 * Persists card-reader configuration in the Leitor table and reads it back together with each
 * reader's authorized person types from TipoPessoaAutorizada. Adicionar takes a list of devices
 * and keeps only DispositivoLeitor entries whose managing device is registered. It inserts or
 * updates each one by its DeveciId. MonstarInsert and CarregarParametros supply the insert text
 * and the 23 column parameters shared by insert and update. Listar loads all readers of a managing
 * device, then fills each one's PessoasAutorizadas through one ListarPessoas query per reader, and
 * ListarPessoas locks on the shared instance handed out by getInstance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Tallania.Entidades;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class LeitorDao : AcessoBanco
    {
        /// <summary>
        /// Shared instance, created on the first getInstance call and reused afterwards.
        /// </summary>
        private static LeitorDao leitor;

        public static LeitorDao getInstance()
        {
            if (leitor == null)
            {
                leitor = new LeitorDao();
            }

            return leitor;
        }

        /// <summary>
        /// objeto must be a List of Dispositivo; the cast runs before the try, so any other
        /// argument throws InvalidCastException to the caller instead of returning false. The first
        /// failing update or insert makes the method return false, and later devices in the list
        /// are not processed.
        /// </summary>
        public override bool Adicionar(object objeto)
        {

            // A new DispositivoDao is created per call and used only for the manager existence
            // check.
            DispositivoDao dispositivoDao = new DispositivoDao();

            List<Dispositivo> listaDispositivos = (List<Dispositivo>)objeto;
            try
            {

                IniciarTransacao();

                foreach (Dispositivo dispositivo in listaDispositivos)
                {

                    // Entries of other Dispositivo subtypes are skipped without being saved or
                    // logged.
                    if (dispositivo is DispositivoLeitor)
                    {
                        // VerificaGerenciadorExiste
                        if (dispositivoDao.VerificarDispositivoGerenciadorExiste(dispositivo.CodigoGerenciador))
                        {

                            DispositivoLeitor leitor = (DispositivoLeitor)dispositivo;

                            // A reader is identified by DeveciId, stored in the Codigo column; an
                            // existing code leads to an update instead of a second insert.
                            if (!VerificarDispositivoLeitorExiste(leitor.DeveciId))
                            {

                                StringBuilder SQL = MonstarInsert();

                                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                                {
                                    // @Codigo is added here because CarregarParametros adds every
                                    // other placeholder of MonstarInsert but not this one.
                                    Comando.Parameters.Add(ValidaInteiro("@Codigo", leitor.DeveciId));

                                    CarregarParametros(leitor, Comando);

                                    try
                                    {
                                        Comando.ExecuteNonQuery();
                                    }

                                    catch (Exception ex)
                                    {
                                        // An insert failure is logged and rethrown, so the save
                                        // stops and reports failure.
                                        GravaLogException(ex);
                                        throw;
                                
                                    }

                                }
                            }
                            else
                            {
                                // Atualizar logs its own exception and returns false; returning
                                // here ends the loop, so the remaining devices are left untouched.
                                if (!this.Atualizar(leitor))
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            // The missing manager is only logged, not thrown, so the loop goes on
                            // and the method can still return true.
                            GravaLogException(new Exception("O dispotivo " + dispositivo.CodigoGerenciador + " não está cadatrado no banco de dados"));
                        }
                    }

                }
                
            }
            catch (Exception ex)
            {
                // Catches the rethrown insert failure as well as any exception from the existence
                // checks, logs it again and returns false.
                GravaLogException(ex);
                return false;
            }


            // True when no save failed; devices whose manager is not registered are only logged
            // and skipped.
            return true;
        }

        /// <summary>
        /// The column list and the VALUES list are in the same order, 24 entries each. Each @ name
        /// needs a parameter of the same name on the command. Adding a column means changing both
        /// lists, CarregarParametros, the UPDATE in Atualizar and the SELECT in Listar together.
        /// </summary>
        private static StringBuilder MonstarInsert()
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append(" INSERT INTO Leitor ");
            SQL.Append(" (Codigo ,Descricao, CodigoDispositivo ,Numero");
            SQL.Append(" ,NivelAnterior ,ProximoNivel ,Direcao");
            SQL.Append(" ,ValidaFaixaHorariaPermissao ,ValidaFaixaHorariaPessoa ,ValidaPermissao");
            SQL.Append(" ,ValidaAfastamento ,SituacaoCracha ,ValidacaoCracha");
            SQL.Append(" ,ValidaNivelAcesso ,ValidaAntidupla ,ValidaInterjornada");
            SQL.Append(" ,ValidaIntervaloAlmoco ,VerificaAutorizador ,MaximoPessoasEscoltadas");
            SQL.Append(" ,Tecnologia ,TempoAntidupla ,IdTecnologiaBio,SensorUrna, ValidarCreditoAcesso)");
            SQL.Append(" VALUES");
            SQL.Append(" (@Codigo ,@Descricao, @CodigoDispositivo ,@Numero ,@NivelAnterior");
            SQL.Append(" ,@ProximoNivel ,@Direcao ,@ValidaFaixaHorariaPermissao");
            SQL.Append(" ,@ValidaFaixaHorariaPessoa ,@ValidaPermissao ,@ValidaAfastamento");
            SQL.Append(" ,@SituacaoCracha ,@ValidacaoCracha ,@ValidaNivelAcesso");
            SQL.Append(" ,@ValidaAntidupla ,@ValidaInterjornada ,@ValidaIntervaloAlmoco");
            SQL.Append(" ,@VerificaAutorizador ,@MaximoPessoasEscoltadas");
            SQL.Append(" ,@Tecnologia,@TempoAntidupla , @IdTecnologiaBio, @SensorUrna, @ValidarCreditoAcesso)");

            return SQL;
        }

        private void CarregarParametros(DispositivoLeitor leitor, DbCommand Comando)
        {
            Comando.Parameters.Add(ValidaString("@Descricao", leitor.Descricao, 45));
            Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", leitor.CodigoGerenciador));
            // ReaderId fills the Numero column, while DeveciId is the Codigo key added by the
            // callers.
            Comando.Parameters.Add(ValidaInteiro("@Numero", (int)leitor.ReaderId));
            Comando.Parameters.Add(ValidaInteiro("@NivelAnterior", (int)leitor.NivelAnterior));
            Comando.Parameters.Add(ValidaInteiro("@ProximoNivel", (int)leitor.ProximoNivel));
            Comando.Parameters.Add(ValidaInteiro("@Direcao", (int)leitor.Direcao));
            Comando.Parameters.Add(ValidaBIT("@ValidaFaixaHorariaPermissao", leitor.FaixaHorariaPermissao));
            Comando.Parameters.Add(ValidaBIT("@ValidaFaixaHorariaPessoa", leitor.FaixaHorariaPessoa));
            Comando.Parameters.Add(ValidaBIT("@ValidaPermissao", leitor.Permissao));
            Comando.Parameters.Add(ValidaBIT("@ValidaAfastamento", leitor.Afastamento));
            Comando.Parameters.Add(ValidaBIT("@SituacaoCracha", leitor.SituacaoCracha));
            Comando.Parameters.Add(ValidaBIT("@ValidacaoCracha", leitor.ValidadeCracha));
            Comando.Parameters.Add(ValidaBIT("@ValidaNivelAcesso", leitor.Nivel));
            Comando.Parameters.Add(ValidaBIT("@ValidaAntidupla", leitor.AntiDupla));
            Comando.Parameters.Add(ValidaBIT("@ValidaInterjornada", leitor.InterJornada));
            Comando.Parameters.Add(ValidaBIT("@ValidaIntervaloAlmoco", leitor.IntervaloAlmoco));
            Comando.Parameters.Add(ValidaInteiro("@VerificaAutorizador", (int)leitor.VerificaAutorizador));
            Comando.Parameters.Add(ValidaInteiro("@MaximoPessoasEscoltadas", (int)leitor.MaximoPessoasEscoltadas));
            Comando.Parameters.Add(ValidaInteiro("@Tecnologia", (int)leitor.Tecnologia));
            // TempoAntidupla and SensorUrna are passed without a cast, unlike the neighbouring
            // values.
            Comando.Parameters.Add(ValidaInteiro("@TempoAntidupla", leitor.TempoAntidupla));
            Comando.Parameters.Add(ValidaInteiro("@IdTecnologiaBio", (int)leitor.TecnologiaBio));
            Comando.Parameters.Add(ValidaInteiro("@SensorUrna", leitor.SensorUrna));
            Comando.Parameters.Add(ValidaInteiro("@ValidarCreditoAcesso", (int)leitor.ValidaCreditoAcesso));

        }

        /// <summary>
        /// Deletes the reader whose Codigo equals the argument, which is appended to the SQL text
        /// as an integer. Returns true even if no row matched; a database error is logged and gives
        /// false.
        /// </summary>
        public override bool Excluir(int codigo)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("DELETE FROM Leitor ");
            SQL.Append(" WHERE CODIGO = " + codigo);

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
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
        /// Removes every row of Leitor after calling IniciarTransacao; an error is logged and gives
        /// false.
        /// </summary>
        public override bool Excluir()
        {
            IniciarTransacao();
            StringBuilder SQL = new StringBuilder();
            SQL.Append("DELETE FROM Leitor  ");

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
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
        /// objeto must be a DispositivoLeitor. Rewrites all 23 data columns of the row whose Codigo
        /// equals DeveciId. A code with no matching row still returns true, because ExecuteNonQuery
        /// does not throw on zero affected rows.
        /// </summary>
        public override bool Atualizar(object objeto)
        {
            DispositivoLeitor leitor = (DispositivoLeitor)objeto;
            StringBuilder SQL = new StringBuilder();
            SQL.Append(" UPDATE Leitor  ");
            SQL.Append(" SET ");
            SQL.Append(" CodigoDispositivo = @CodigoDispositivo");
            SQL.Append(" ,Descricao = @Descricao");
            SQL.Append(" ,Numero = @Numero");
            SQL.Append(" ,NivelAnterior = @NivelAnterior");
            SQL.Append(" ,ProximoNivel = @ProximoNivel");
            SQL.Append(" ,Direcao = @Direcao");
            SQL.Append(" ,ValidaFaixaHorariaPermissao = @ValidaFaixaHorariaPermissao");
            SQL.Append(" ,ValidaFaixaHorariaPessoa = @ValidaFaixaHorariaPessoa");
            SQL.Append(" ,ValidaPermissao = @ValidaPermissao");
            SQL.Append(" ,ValidaAfastamento = @ValidaAfastamento");
            SQL.Append(" ,SituacaoCracha = @SituacaoCracha");
            SQL.Append(" ,ValidacaoCracha = @ValidacaoCracha");
            SQL.Append(" ,ValidaNivelAcesso = @ValidaNivelAcesso");
            SQL.Append(" ,ValidaAntidupla = @ValidaAntidupla");
            SQL.Append(" ,ValidaInterjornada = @ValidaInterjornada");
            SQL.Append(" ,ValidaIntervaloAlmoco = @ValidaIntervaloAlmoco");
            SQL.Append(" ,VerificaAutorizador = @VerificaAutorizador");
            SQL.Append(" ,MaximoPessoasEscoltadas = @MaximoPessoasEscoltadas");
            SQL.Append(" ,Tecnologia = @Tecnologia");
            SQL.Append(" ,TempoAntidupla = @TempoAntidupla");
            SQL.Append(" ,IdTecnologiaBio = @IdTecnologiaBio");
            SQL.Append(" ,SensorUrna = @SensorUrna");
            SQL.Append(" ,ValidarCreditoAcesso = @ValidarCreditoAcesso");
            SQL.Append(" WHERE Codigo = @Codigo");


            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                CarregarParametros(leitor, Comando);

                // Added after CarregarParametros because the WHERE placeholder is the only one
                // that method leaves out.
                Comando.Parameters.Add(ValidaInteiro("@Codigo", leitor.DeveciId));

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
        /// Returns the result of ExecutaSQL for a lookup by code, with the id appended to the text
        /// as an integer; Adicionar treats true as meaning the row already exists.
        /// </summary>
        public bool VerificarDispositivoLeitorExiste(int DeviceID)
        {

            string SQL = "SELECT * FROM Leitor  WHERE codigo = " + DeviceID;

            return ExecutaSQL(SQL);
        }

        /// <summary>
        /// Reads the readers whose CodigoDispositivo equals the argument and returns an empty list
        /// when none match.
        /// </summary>
        public List<Leitor> Listar(int dispositivo)
        {
            StringBuilder SQL = new StringBuilder();

            Leitor leitor = new Leitor();
            List<Leitor> leitores = new List<Leitor>();

            DbParameter[] ListaParametros = ConexaoDao.getInstance().Provedor.Parametro(1);

            try
            {
                SQL.Append(" SELECT Codigo ,Descricao ,CodigoDispositivo ");

                SQL.Append(" ,Numero, NivelAnterior ,ProximoNivel ");
                SQL.Append(" ,Direcao ,ValidaFaixaHorariaPermissao ,ValidaFaixaHorariaPessoa ");
                SQL.Append(" ,ValidaPermissao, ValidaAfastamento ,SituacaoCracha");
                SQL.Append(" ,ValidacaoCracha ,ValidaNivelAcesso,ValidaAntidupla");
                SQL.Append(" ,ValidaInterjornada,ValidaIntervaloAlmoco,VerificaAutorizador");
                // Every column selected here is read by name below and written by MonstarInsert
                // and Atualizar, so a renamed column must change in all of these places.
                SQL.Append(" ,MaximoPessoasEscoltadas,Tecnologia,TempoAntidupla,IdTecnologiaBio,SensorUrna,ValidarCreditoAcesso");
                SQL.Append(" FROM Leitor ");
                SQL.Append(" WHERE CodigoDispositivo= @dispositivo");

                ListaParametros[0] = ValidaInteiro("@dispositivo", dispositivo);

                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                {
                    Comando.Parameters.AddRange(ListaParametros);

                    using (DbDataReader DR = Comando.ExecuteReader())
                    {
                        while (DR.Read())
                        {
                            // A new Leitor per row keeps the list entries separate; the one
                            // created before the try is never added.
                            leitor = new Leitor();

                            leitor.Codigo = ValidaInteiro(DR, "Codigo");
                            leitor.Descricao = ValidarNulo(DR, "Descricao");
                            leitor.Dispositivo = ValidaInteiro(DR, "CodigoDispositivo");
                            leitor.Numero = ValidaInteiro(DR, "Numero");
                            leitor.NivelAnterior = ValidaInteiro(DR, "NivelAnterior");
                            leitor.ProximoNivel = ValidaInteiro(DR, "ProximoNivel");
                            // Direcao, VerificaAutorizador, Tecnologia and ValidarCreditoAcesso
                            // are stored as integers and turned back into the entity's own values
                            // by its methods ValorDirecao, ValorValidaAutorizador, TipoLeitor and
                            // ValorCredito.
                            leitor.Direcao = leitor.ValorDirecao(ValidaInteiro(DR, "Direcao"));
                            leitor.ValidaFaixaHorariaPermissao = ValidaBool(DR, "ValidaFaixaHorariaPermissao");
                            leitor.ValidaFaixaHorariaPessoa = ValidaBool(DR, "ValidaFaixaHorariaPessoa");
                            leitor.ValidaPermissao = ValidaBool(DR, "ValidaPermissao");
                            leitor.ValidaAfastamento = ValidaBool(DR, "ValidaAfastamento");
                            leitor.ValidaSituacaoCracha = ValidaBool(DR, "SituacaoCracha");
                            leitor.ValidaValidacaoCracha = ValidaBool(DR, "ValidacaoCracha");
                            leitor.ValidaNivelAcesso = ValidaBool(DR, "ValidaNivelAcesso");
                            leitor.ValidaAntidupla = ValidaBool(DR, "ValidaAntidupla");
                            leitor.ValidaInterJornada = ValidaBool(DR, "ValidaInterjornada");
                            leitor.ValidaIntervaloDeAlmoco = ValidaBool(DR, "ValidaIntervaloAlmoco");
                            leitor.ValidaAutorizador = leitor.ValorValidaAutorizador(ValidaInteiro(DR, "VerificaAutorizador"));
                            leitor.MaximoPessoasEscoltadas = ValidaInteiro(DR, "MaximoPessoasEscoltadas");
                            leitor.Tecnologia = leitor.TipoLeitor(ValidaInteiro(DR, "Tecnologia"));
                            leitor.TempoAntidupla = ValidaInteiro(DR, "TempoAntidupla");
                            leitor.IdTecnologiaBio = ValidaInteiro(DR, "IdTecnologiaBio");
                            leitor.SensorUrna = ValidaInteiro(DR, "SensorUrna");
                            leitor.ValidaCreditoAcesso = leitor.ValorCredito(ValidaInteiro(DR, "ValidarCreditoAcesso"));

                            leitores.Add(leitor);
                        }
                    }


                    // Runs after the data reader's using block has closed it and issues one
                    // TipoPessoaAutorizada query per reader found; for example, 3 readers cost 1 +
                    // 3 = 4 queries in total.
                    CarregarListaPessoas(leitores);

                }

            }
            catch (Exception ex)
            {
                // Errors are written to the console and passed on to the caller.
                Console.WriteLine(ex.StackTrace);
                throw;
            }

            return leitores;
        }

        /// <summary>
        /// Appends to, rather than replaces, each reader's PessoasAutorizadas, looked up by the
        /// reader's Codigo.
        /// </summary>
        private void CarregarListaPessoas(List<Leitor> lista)
        {

            for (int i = 0; i < lista.Count; i++)
            {
                lista[i].PessoasAutorizadas.AddRange(ListarPessoas(lista[i].Codigo));
            }
        }

        /// <summary>
        /// The argument is compared with CodigoLeitor, so it is a reader code; CarregarListaPessoas
        /// passes each Leitor's Codigo. lock(this) on the shared getInstance object lets only one
        /// thread at a time run this query on that instance.
        /// </summary>
        public List<TipoPessoaAutorizada> ListarPessoas(int dispositivo)
        {
            lock (this)
            {

                StringBuilder SQL = new StringBuilder();

                TipoPessoaAutorizada pessoa = new TipoPessoaAutorizada();
                List<TipoPessoaAutorizada> pessoas = new List<TipoPessoaAutorizada>();


                DbParameter[] ListaParametros = ConexaoDao.getInstance().Provedor.Parametro(1);

                try
                {
                    SQL.Append(" SELECT Descricao, Direcao  ");
                    SQL.Append(" FROM TipoPessoaAutorizada ");
                    SQL.Append(" WHERE CodigoLeitor = @Leitor");

                    ListaParametros[0] = ValidaInteiro("@Leitor", dispositivo);

                    using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(SQL.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                    {
                        Comando.Parameters.AddRange(ListaParametros);

                        using (DbDataReader DR = Comando.ExecuteReader())
                        {

                            while (DR.Read())
                            {
                                // Direcao is turned from the stored integer into the entity's
                                // value through its ValidaDirecao method.
                                pessoa.Direção = pessoa.ValidaDirecao(ValidaInteiro(DR, "Direcao"));

                                // Maps known stored identifiers to display text, for example
                                // "ResponsavelDeAluno" becomes "Responsável de aluno"; any other
                                // value goes to default and is kept as read.
                                switch (ValidarNulo(DR, "Descricao"))
                                {
                                    case "OutraUnidade":
                                        {
                                            pessoa.Tipo = "Outra Unidade";
                                            break;
                                        }
                                    case "ResponsavelDeAluno":
                                        {
                                            pessoa.Tipo = "Responsável de aluno";
                                            break;
                                        }
                                    case "CrachaMestre":
                                        {
                                            pessoa.Tipo = "Crachá mestre";
                                            break;
                                        }
                                    case "AcompanhanteDePaciente":
                                        {
                                            pessoa.Tipo = "Acompanhante de paciente";
                                            break;
                                        }
                                    case "AutorizacaoDeEntrada":
                                        {
                                            pessoa.Tipo = "Autorização de entrada";
                                            break;
                                        }
                                    default:
                                        {
                                            // Reads the column again through ValidarNulo instead
                                            // of reusing the switch value.
                                            pessoa.Tipo = ValidarNulo(DR, "Descricao");
                                            break;
                                        }
                                }

                                pessoas.Add(pessoa);
                                // The object is replaced after being added, so the next row does
                                // not overwrite the entry already in the list.
                                pessoa = new TipoPessoaAutorizada();
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are written to the console and passed on to the caller.
                    Console.WriteLine(ex.StackTrace);
                    throw;
                }

                return pessoas;
            }
        }
    }
}
