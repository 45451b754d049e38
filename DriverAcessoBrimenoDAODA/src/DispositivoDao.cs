/*
 * Stores device settings in the DISPOSITIVO table and reads them back. Adicionar walks a list of
 * DispositivoGerenciador objects and asks VerificarDispositivoGerenciadorExiste about each one. It
 * inserts new devices and hands known ones to Atualizar, and both paths fill their columns through
 * CarregarParametros. That method derives each column from the device's extensible properties and
 * child devices, with a default for each missing setting. ListarDispositivos turns rows of one
 * driver back into DispositivoInner objects, and the AtualizarStatus overloads set the CONECTADO
 * flag. Failures are logged or printed rather than thrown, and all database access goes through
 * the shared ConexaoDao instance: the write connection for changes, the read connection for
 * listing.
 */
using DriverAcessoBrimeno.DAO.Entidade;
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Tallania.Entidades;
using static Tallania.Utils;
using Constantes = DriverAcessoBrimeno.DAO.Entidade.Constantes;

namespace DriverAcessoBrimeno.DAO.DA
{
    /// <summary>
    /// Data access for the DISPOSITIVO table, reached through getInstance rather than by
    /// construction.
    /// </summary>
    public class DispositivoDao : AcessoBanco
    {
        /// <summary>
        /// The one shared instance, created on the first call to getInstance.
        /// </summary>
        private static DispositivoDao dadosDispositivo;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static DispositivoDao getInstance()
        {
            if (dadosDispositivo == null)
            {
                dadosDispositivo = new DispositivoDao();
            }

            return dadosDispositivo;
        }

        /// <summary>
        /// Sets CONECTADO for the single row whose Codigo equals dispositivo; an error is logged
        /// and nothing is returned to the caller.
        /// </summary>
        public void AtualizarStatus(int dispositivo, bool status)
        {
            StringBuilder Str = new StringBuilder();
            Str.Append(" Update DISPOSITIVO ");
            Str.Append(" SET CONECTADO = @status");
            Str.Append(" Where Codigo = @dispositivo");

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(Str.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                Comando.Parameters.Add(ValidaBIT("@status", status));
                Comando.Parameters.Add(ValidaInteiro("@dispositivo", dispositivo));
                try
                {
                    Comando.ExecuteNonQuery();
                }
                catch (Exception Erro)
                {
                    GravaLogException(Erro);
                }
            }
        }

        /// <summary>
        /// Has no WHERE clause, so it sets CONECTADO on every row of DISPOSITIVO at once, for
        /// example marking all devices disconnected with false.
        /// </summary>
        public void AtualizarStatus(bool status)
        {
            StringBuilder Str = new StringBuilder();
            Str.Append(" Update DISPOSITIVO  ");
            Str.Append(" SET CONECTADO = @status");

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(Str.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                Comando.Parameters.Add(ValidaBIT("@status", status));
                try
                {
                    Comando.ExecuteNonQuery();
                }
                catch (Exception Erro)
                {
                    GravaLogException(Erro);
                }
            }
        }

        /// <summary>
        /// Expects a List&lt;DispositivoGerenciador&gt;, and any other object fails the cast before
        /// the try, so that exception reaches the caller. Inside the loop each device is handled on
        /// its own: a failure is logged and the loop moves on to the next device. The method
        /// returns true however many devices failed.
        /// </summary>
        public override bool Adicionar(object objeto)
        {
            List<DispositivoGerenciador> dispositivos = (List<DispositivoGerenciador>)objeto;
            try
            {
                IniciarTransacao();
                foreach (DispositivoGerenciador dispositivo in dispositivos)
                {
                    try
                    {
                    // The existence check picks the path: an unknown Codigo gets an INSERT, a
                    // known one is rewritten through Atualizar.
                    if (!VerificarDispositivoGerenciadorExiste(dispositivo.DeveciId))
                    {
                        StringBuilder Str = MonstarInstrucaoInsert();

                        using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(Str.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
                        {
                            // CarregarParametros does not add @Codigo, so the insert path adds it
                            // here before the shared parameters; Atualizar adds it after them.
                            Comando.Parameters.Add(ValidaInteiro("@Codigo", dispositivo.DeveciId));
                            CarregarParametros(dispositivo, Comando);
                            try
                            {
                                Comando.ExecuteNonQuery();
                            }
                            catch (Exception Erro)
                            {
                                // A failed INSERT is only logged, and the loop goes on with the
                                // next device.
                                GravaLogException(Erro);
                            }
                        }

                    }
                    else
                    {
                        this.Atualizar(dispositivo);
                    }
                    }
                    catch (Exception Erro)
                    {
                        // Catches failures in the existence check or in Atualizar, so one bad
                        // device does not stop the others.
                        GravaLogException(Erro);
                    }
                }
            }
            catch (Exception Erro)
            {
                GravaLogException(Erro);
            }

            return true;
        }

        /// <summary>
        /// The column list and the VALUES list must stay in the same order and count; adding a
        /// column means adding it to both, to the UPDATE in Atualizar and to CarregarParametros.
        /// </summary>
        private static StringBuilder MonstarInstrucaoInsert()
        {
            StringBuilder Str = new StringBuilder();

            Str.Append("INSERT INTO DISPOSITIVO ");
            Str.Append("           (Codigo , NumeroInner , Descricao , Ip, Driver ");
            Str.Append("           ,NumeroSerial , FormatoCartao ,PadraoCartao ");
            Str.Append("           ,MensagemPadrao ,Gmt , InicioHorarioVerao ");
            Str.Append("           ,FimHorarioVerao ,TempoBurla ,TecladoHabilitado");
            Str.Append("           ,QuantidadeDigitos ,TipoEquipamento ,Acionamento1");
            Str.Append("           ,Acionamento2 ,TempoAcionamento1 ,TempoAcionamento2");
            Str.Append("           ,CartaoMaster ,DoisLeitores ,AcionarReles");
            Str.Append("           ,SolicitarSenha ,TempoAguardaSenha ,TecnologiaBiometrica");
            Str.Append("           ,Conectado , Identificacao ,Verificacao ,SentidoCatraca, UmaDigitalPorPessoa, Funcoes, AguardaFuncao, BotaoExterno, Negar_Acesso_Revista)");
            Str.Append("           VALUES ");
            Str.Append("           (@Codigo , @NumeroInner, @Descricao");
            Str.Append("           ,@Ip, @Driver, @NumeroSerial ,@FormatoCartao ");
            Str.Append("           ,@PadraoCartao ,@MensagemPadrao ,@Gmt");
            Str.Append("           ,@InicioHorarioVerao ,@FimHorarioVerao ,@TempoBurla");
            Str.Append("           ,@TecladoHabilitado ,@QuantidadeDigitos ,@TipoEquipamento");
            Str.Append("           ,@Acionamento1 ,@Acionamento2 ,@TempoAcionamento1");
            Str.Append("           ,@TempoAcionamento2 ,@CartaoMaster ,@DoisLeitores");
            Str.Append("           ,@AcionarReles ,@SolicitarSenha ,@TempoAguardaSenha");
            Str.Append("           ,@TecnologiaBiometrica ,@Conectado ,@Identificacao");
            Str.Append("           ,@Verificacao ,@SentidoCatraca, @UmaDigitalPorPessoa, @Funcoes, @AguardaFuncao, @BotaoExterno, @Negar_Acesso_Revista)");
            return Str;
        }

        private void CarregarParametros(DispositivoGerenciador dispositivo, DbCommand Comando)
        {
            #region Carrega Dados

            // NumeroInner receives the same DeveciId that is used for Codigo.
            Comando.Parameters.Add(ValidaInteiro("@NumeroInner", dispositivo.DeveciId));
            // With no Tipo_Equipamento property the type defaults to 1.
            int tipoEquipamento = ProcurarEquipamento(dispositivo.PropriedadesExtensiveis);
            Comando.Parameters.Add(ValidaInteiro("@TipoEquipamento", tipoEquipamento));
            Comando.Parameters.Add(ValidaString("@Descricao", dispositivo.Descricao, 45));
            Comando.Parameters.Add(ValidaString("@Ip", dispositivo.Ip, 15));
            // The driver column comes from the Registro singleton, not from the device, so every
            // saved device takes the driver configured for this process.
            Comando.Parameters.Add(ValidaInteiro("@Driver", Convert.ToInt32(DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Driver)));

            Comando.Parameters.Add(ValidaString("@NumeroSerial", dispositivo.NumeroSerial, 20));

            Comando.Parameters.Add(ValidaString("@MensagemPadrao", dispositivo.MensagemPadrao, 32));
            Comando.Parameters.Add(ValidaInteiro("@GMT", (int)dispositivo.Gmt));
            // Both daylight-saving bounds are stored as 14-digit yyyyMMddHHmmss strings, which
            // CarregarDispositivos later hands to getData.
            Comando.Parameters.Add(ValidaString("@InicioHorarioVerao", dispositivo.InicioHorarioVerao.ToString("yyyyMMddHHmmss"), 16));
            Comando.Parameters.Add(ValidaString("@FimHorarioVerao", dispositivo.FimHorarioVerao.ToString("yyyyMMddHHmmss"), 16));
            int formato = ProcurarFormatoCartao(dispositivo.PropriedadesExtensiveis);
            Comando.Parameters.Add(ValidaInteiro("@FormatoCartao", formato));
            int padrao = ProcurarPadraoCartao(dispositivo.PropriedadesExtensiveis);
            Comando.Parameters.Add(ValidaInteiro("@PadraoCartao", padrao));
            Comando.Parameters.Add(ValidaInteiro("@TempoBurla", dispositivo.TempoBurla));
            // The column records whether the keypad is enabled, so it takes the negation of
            // BloqueiaTeclado: a blocked keypad stores false.
            Comando.Parameters.Add(ValidaBIT("@TecladoHabilitado", !dispositivo.BloqueiaTeclado));
            // formato is passed along, but the digit count comes only from the Quantidade_Digitos
            // property, and is 0 when that property is missing.
            int quantidade = ProcurarQuantidadeDigitos(dispositivo.PropriedadesExtensiveis, formato);
            Comando.Parameters.Add(ValidaInteiro("@QuantidadeDigitos", quantidade));
            // The defaults differ: Acionamento1 falls back to 1 and Acionamento2 to 0.
            int acionamento1 = ProcurarPropriedadeAcionamento1(dispositivo.PropriedadesExtensiveis);
            Comando.Parameters.Add(ValidaInteiro("@Acionamento1", acionamento1));
            int acionamento2 = ProcurarPropriedadeAcionamento2(dispositivo.PropriedadesExtensiveis);
            Comando.Parameters.Add(ValidaInteiro("@Acionamento2", acionamento2));
            // These lookups go through ProcurarPropriedadeExtensivel, so a value below the default
            // is replaced by it; with a default of 0, a stored "-3" becomes 0.
            int tempoAcionamento1 = ProcurarPropriedadeExtensivel(Constantes.IdentificacaoPropriedades.Tempo_Acionamento1.ToString(), dispositivo.PropriedadesExtensiveis, 0);
            Comando.Parameters.Add(ValidaInteiro("@TempoAcionamento1", tempoAcionamento1));
            int tempoAcionamento2 = ProcurarPropriedadeExtensivel(Constantes.IdentificacaoPropriedades.Tempo_Acionamento2.ToString(), dispositivo.PropriedadesExtensiveis, 0);
            Comando.Parameters.Add(ValidaInteiro("@TempoAcionamento2", tempoAcionamento2));
            // The master card number is read as a long and saved as its decimal text, so a missing
            // property is stored as "0".
            string cartaoMaster = this.ProcurarPropriedadeExtensivelCartaoMaster(Constantes.IdentificacaoPropriedades.Cartao_Master.ToString(), dispositivo.PropriedadesExtensiveis).ToString();
            Comando.Parameters.Add(ValidaString("@CartaoMaster", cartaoMaster, 16));
            // Two or more reader children make DoisLeitores true.
            bool doisLeitores = this.ProcurarDoisLeitores(dispositivo.DispositivoFilho);
            Comando.Parameters.Add(ValidaBIT("@DoisLeitores", doisLeitores));

            int acionarReles = ProcurarPropriedadeExtensivel(Constantes.IdentificacaoPropriedades.Aciona_Rele.ToString(), dispositivo.PropriedadesExtensiveis, 0);
            Comando.Parameters.Add(ValidaInteiro("@AcionarReles", acionarReles));
            int solicitarSenha = ProcurarPropriedadeExtensivel(Constantes.IdentificacaoPropriedades.Solicitar_Senha.ToString(), dispositivo.PropriedadesExtensiveis, 0);
            Comando.Parameters.Add(ValidaInteiro("@SolicitarSenha", solicitarSenha));
            // The password wait time is floored at 10: a missing property or a value such as "5"
            // both give 10, while "30" gives 30.
            int tempoAguardaSenha = ProcurarPropriedadeExtensivel(Constantes.IdentificacaoPropriedades.Tempo_Aguarda_Senha.ToString(), dispositivo.PropriedadesExtensiveis, 10);
            Comando.Parameters.Add(ValidaInteiro("@TempoAguardaSenha", tempoAguardaSenha));
            // These start values are what gets saved when no reader child meets the biometric
            // condition in ProcurarDadosBio.
            int tipoTecnologia = 0;
            bool identificacao = false;
            bool verificacao = false;
            this.ProcurarDadosBio(dispositivo.DispositivoFilho, ref tipoTecnologia, ref identificacao, ref verificacao);
            Comando.Parameters.Add(ValidaInteiro("@TecnologiaBiometrica", tipoTecnologia));
            // Every insert or update writes Conectado as false, so saving a device clears its
            // connected flag until AtualizarStatus sets it again.
            Comando.Parameters.Add(ValidaBIT("@Conectado", false));
            Comando.Parameters.Add(ValidaBIT("@Identificacao", identificacao));
            Comando.Parameters.Add(ValidaBIT("@Verificacao", verificacao));
            int sentidoCatraca = ProcurarPropriedadeExtensivel(Constantes.IdentificacaoPropriedades.Sentido.ToString(), dispositivo.PropriedadesExtensiveis, 0);
            Comando.Parameters.Add(ValidaInteiro("@SentidoCatraca", sentidoCatraca));
            // The integer lookup, floored at 0, is converted with Convert.ToBoolean, so 0 gives
            // false and any positive value gives true. This property is found by the literal name
            // rather than through Constantes.
            bool umaDigitalPorPessoa = Convert.ToBoolean(ProcurarPropriedadeExtensivel("UmaDigitalPorPessoa",
                                                                         dispositivo.PropriedadesExtensiveis, 0));
            Comando.Parameters.Add(ValidaBIT("@UmaDigitalPorPessoa", umaDigitalPorPessoa));

            // Same conversion as above: a missing or negative value gives false, while 1 or more
            // gives true.
            bool negarAcessoRevista = Convert.ToBoolean(ProcurarPropriedadeExtensivel(Constantes.IdentificacaoPropriedades.Negar_Acesso_Revista.ToString(),
                                                                         dispositivo.PropriedadesExtensiveis, 0));
            Comando.Parameters.Add(ValidaBIT("@Negar_Acesso_Revista", negarAcessoRevista));

            // Functions are kept as raw text, empty when the property is missing, and the wait
            // time defaults to 10 inside ProcurarAguardaFuncoes.
            Comando.Parameters.Add(ValidaString("@Funcoes", ProcurarFuncoes(dispositivo.PropriedadesExtensiveis), 20));
            Comando.Parameters.Add(ValidaInteiro("@AguardaFuncao", ProcurarAguardaFuncoes(dispositivo.PropriedadesExtensiveis)));

            // External button mode is derived from the output child device, as traced in
            // ProcurarDadosBotaoExterno.
            Comando.Parameters.Add(ValidaInteiro("@BotaoExterno", ProcurarDadosBotaoExterno(dispositivo.DispositivoFilho)));

            #endregion
        }

        /// <summary>
        /// Finds the property by case-insensitive name, taking the first match, and returns 1 when
        /// it is missing.
        /// </summary>
        private int ProcurarPropriedadeAcionamento1(List<PropriedadesExtensiveis> list)
        {
            PropriedadesExtensiveis propriedades =
                list.Find(delegate (PropriedadesExtensiveis a) { return a.Identificacao.ToLower() == Constantes.IdentificacaoPropriedades.Acionamento1.ToString().ToLower(); });
            if (propriedades == null)
            {
                return 1;
            }
            return RetornaNumero(propriedades.Valor);
        }

        /// <summary>
        /// Same lookup as Acionamento1, but a missing property gives 0.
        /// </summary>
        private int ProcurarPropriedadeAcionamento2(List<PropriedadesExtensiveis> list)
        {
            PropriedadesExtensiveis propriedades =
                list.Find(delegate (PropriedadesExtensiveis a) { return a.Identificacao.ToLower() == Constantes.IdentificacaoPropriedades.Acionamento2.ToString().ToLower(); });

            if (propriedades == null)
            {
                return 0;
            }
            return RetornaNumero(propriedades.Valor);
        }

        /// <summary>
        /// Looks only at reader children. Each one whose Tecnologia equals 4 overwrites all three
        /// ref values, so when several match, the last one in the list decides.
        /// </summary>
        private void ProcurarDadosBio(List<Dispositivo> list, ref int tecnologia, ref bool identificacao, ref bool verificacao)
        {
            List<Dispositivo> dados = list.FindAll(delegate (Dispositivo a) { return a.Categoria == CategoriaDispositivo.LeitoraUnidadeIdentificacao; });
            for (int i = 0; i < dados.Count; i++)
            {
                // The cast assumes that every child in this category is a DispositivoLeitor; a
                // child of another type throws here and fails the save of this device.
                if (((DispositivoLeitor)dados[i]).Tecnologia == 4)
                {
                    tecnologia = ((DispositivoLeitor)dados[i]).TecnologiaBio;
                    identificacao = true;
                    // Verification is true only when TipoValidacaoBio is exactly 1; any other
                    // value clears it.
                    if (((DispositivoLeitor)dados[i]).TipoValidacaoBio == 1) verificacao = true; else verificacao = false;
                }
            }
        }

        /// <summary>
        /// Returns 0 when there is no output child, and 3 when there is one without a SENSOR
        /// property valued "1" or "2". Otherwise it returns that 1 or 2, and the last matching
        /// property wins. Any exception, such as a failed cast, is logged and gives 0.
        /// </summary>
        private int ProcurarDadosBotaoExterno(List<Dispositivo> list)
        {
            int valor;
            try
            {
                valor = 0;
                // Find returns the first child in the output category, and only that one is
                // examined.
                DispositivoSaida dados = (DispositivoSaida)list.Find(delegate (Dispositivo a) { return a.Categoria == CategoriaDispositivo.DispositivoSaida; });
                if (dados != null)
                {
                    valor = 3;
                    foreach (PropriedadesExtensiveis propriedade in dados.PropriedadesExtensiveis)
                    {
                        if (propriedade.Identificacao.ToUpper().Equals("SENSOR"))
                        {
                            // Only the exact strings "1" and "2" are accepted, so " 1" or "3"
                            // leave the value at 3.
                            if (propriedade.Valor.Equals("1") || propriedade.Valor.Equals("2"))
                            {
                                valor = Convert.ToInt32(propriedade.Valor);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GravaLogException(ex);
                valor = 0;
            }

            return valor;
        }

        /// <summary>
        /// Counts children in the reader category; a count of 2 or more means two readers.
        /// </summary>
        private bool ProcurarDoisLeitores(List<Dispositivo> list)
        {
            List<Dispositivo> dados = list.FindAll(delegate (Dispositivo a) { return a.Categoria == CategoriaDispositivo.LeitoraUnidadeIdentificacao; });

            if (dados.Count >= 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds a property by case-insensitive name and returns its number only when it is at
        /// least padrao. Otherwise, or when the property is missing, it returns padrao. With padrao
        /// 0, "7" gives 7 and "-1" gives 0.
        /// </summary>
        private int ProcurarPropriedadeExtensivel(string propriedade, List<PropriedadesExtensiveis> list, int padrao)
        {
            PropriedadesExtensiveis propriedades =
                list.Find(delegate (PropriedadesExtensiveis a) { return a.Identificacao.ToLower() == propriedade.ToLower(); });

            if (propriedades == null)
            {
                return padrao;
            }

            // The value is parsed twice, once for the comparison and once for the result.
            if (RetornaNumero(propriedades.Valor) >= padrao)
            {
                return RetornaNumero(propriedades.Valor);
            }
            return padrao;
        }

        /// <summary>
        /// Returns the master card number as a long, or 0 when the property is missing; unlike
        /// ProcurarPropriedadeExtensivel there is no minimum.
        /// </summary>
        private long ProcurarPropriedadeExtensivelCartaoMaster(string propriedade, List<PropriedadesExtensiveis> list)
        {
            PropriedadesExtensiveis propriedades =
                list.Find(delegate (PropriedadesExtensiveis a) { return a.Identificacao.ToLower() == propriedade.ToLower(); });

            if (propriedades == null)
            {
                return 0;
            }
            return RetornaNumeroLong(propriedades.Valor);
        }

        /// <summary>
        /// Returns the Quantidade_Digitos value, or 0 when it is missing; the formatoCartao
        /// argument takes no part in the result.
        /// </summary>
        private int ProcurarQuantidadeDigitos(List<PropriedadesExtensiveis> list, int formatoCartao)
        {
            PropriedadesExtensiveis propriedades =
                list.Find(delegate (PropriedadesExtensiveis a) { return a.Identificacao.ToLower() == Constantes.IdentificacaoPropriedades.Quantidade_Digitos.ToString().ToLower(); });
            if (propriedades == null)
            {
                return 0;
            }
            return RetornaNumero(propriedades.Valor);
        }

        /// <summary>
        /// Returns the Padrao_Cartao value, or 1 when it is missing.
        /// </summary>
        private int ProcurarPadraoCartao(List<PropriedadesExtensiveis> list)
        {
            PropriedadesExtensiveis propriedades =
                list.Find(delegate (PropriedadesExtensiveis a) { return a.Identificacao.ToLower() == Constantes.IdentificacaoPropriedades.Padrao_Cartao.ToString().ToLower(); });

            if (propriedades == null)
            {
                return 1;
            }
            return RetornaNumero(propriedades.Valor);
        }

        /// <summary>
        /// Returns the Tipo_Equipamento value, or 1 when it is missing.
        /// </summary>
        private int ProcurarEquipamento(List<PropriedadesExtensiveis> list)
        {
            PropriedadesExtensiveis propriedades =
                list.Find(delegate (PropriedadesExtensiveis a) { return a.Identificacao.ToLower() == Constantes.IdentificacaoPropriedades.Tipo_Equipamento.ToString().ToLower(); });

            if (propriedades == null)
            {
                return 1;
            }
            return RetornaNumero(propriedades.Valor);
        }

        /// <summary>
        /// A missing entry or a value that Convert.ToInt32 cannot parse both fall back to
        /// CodigoBarras, so a bad setting never stops the save.
        /// </summary>
        private int ProcurarFormatoCartao(List<PropriedadesExtensiveis> listPropriedades)
        {
            try
            {
                PropriedadesExtensiveis propriedade =
                    listPropriedades.Find(delegate (PropriedadesExtensiveis a)
                    {
                        return a.Identificacao.ToLower() == Constantes.IdentificacaoPropriedades.Formato_Cartao.ToString().ToLower();
                    });

                if (propriedade != null)
                {
                    return Convert.ToInt32(propriedade.Valor.ToString());
                }
                return
                    Convert.ToInt32(Constantes.FormatoCartao.CodigoBarras);
            }
            catch (Exception)
            {
                return
                    Convert.ToInt32(Constantes.FormatoCartao.CodigoBarras);
            }
        }

        /// <summary>
        /// Returns the FUNCOES text as stored, or an empty string when it is missing or when any
        /// exception occurs during the lookup.
        /// </summary>
        private string ProcurarFuncoes(List<PropriedadesExtensiveis> listPropriedades)
        {
            try
            {
                PropriedadesExtensiveis propriedade =
                    listPropriedades.Find(delegate (PropriedadesExtensiveis a)
                    {
                        return a.Identificacao.ToLower() == Constantes.IdentificacaoPropriedades.FUNCOES.ToString().ToLower();
                    });

                if (propriedade != null)
                {
                    return propriedade.Valor.ToString();
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the AGUARDA_FUNCAO value, or 10 when it is missing. int.Parse throws on text
        /// such as "abc", and the catch turns that into 10 as well.
        /// </summary>
        private int ProcurarAguardaFuncoes(List<PropriedadesExtensiveis> listPropriedades)
        {
            try
            {
                PropriedadesExtensiveis propriedade =
                    listPropriedades.Find(delegate (PropriedadesExtensiveis a)
                    {
                        return a.Identificacao.ToLower() == Constantes.IdentificacaoPropriedades.AGUARDA_FUNCAO.ToString().ToLower();
                    });

                if (propriedade != null)
                {
                    return int.Parse(propriedade.Valor.ToString());
                }
                return 10;
            }
            catch (Exception)
            {
                return 10;
            }
        }

        /// <summary>
        /// Deletes every row of DISPOSITIVO; it returns true on success, and false after logging
        /// when the command throws.
        /// </summary>
        public override bool Excluir()
        {
            StringBuilder Str = new StringBuilder();
            Str.Append("DELETE FROM DISPOSITIVO");

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(Str.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                try
                {
                    Comando.ExecuteNonQuery();
                    return true;
                }
                catch (Exception Erro)
                {
                    GravaLogException(Erro);
                    return false;
                }
            }
        }

        /// <summary>
        /// Rewrites every column of the row matching DeveciId. It expects a DispositivoGerenciador,
        /// and other objects fail the cast before the try. It returns false only when the command
        /// throws, and an update that matches no row still returns true.
        /// </summary>
        public override bool Atualizar(object objeto)
        {
            DispositivoGerenciador dispositivo = (DispositivoGerenciador)objeto;
            StringBuilder Str = new StringBuilder();
            Str.Append(" UPDATE DISPOSITIVO ");
            Str.Append(" SET NumeroInner = @NumeroInner");
            Str.Append(" ,Descricao = @Descricao");
            Str.Append(" ,PadraoCartao = @PadraoCartao ");
            Str.Append(" ,FormatoCartao = @FormatoCartao");
            Str.Append(" ,Ip = @Ip");
            Str.Append(" ,Driver = @Driver");
            Str.Append(" ,NumeroSerial = @NumeroSerial");
            Str.Append(" ,MensagemPadrao = @MensagemPadrao");
            Str.Append(" ,Gmt = @Gmt");
            Str.Append(" ,InicioHorarioVerao = @InicioHorarioVerao");
            Str.Append(" ,FimHorarioVerao = @FimHorarioVerao");
            Str.Append(" ,TempoBurla = @TempoBurla");
            Str.Append(" ,TecladoHabilitado = @TecladoHabilitado");
            Str.Append(" ,QuantidadeDigitos = @QuantidadeDigitos");
            Str.Append(" ,TipoEquipamento = @TipoEquipamento");
            Str.Append(" ,Acionamento1 = @Acionamento1");
            Str.Append(" ,Acionamento2 = @Acionamento2");
            Str.Append(" ,TempoAcionamento1 = @TempoAcionamento1");
            Str.Append(" ,TempoAcionamento2 = @TempoAcionamento2");
            Str.Append(" ,CartaoMaster = @CartaoMaster");
            Str.Append(" ,DoisLeitores = @DoisLeitores");
            Str.Append(" ,AcionarReles = @AcionarReles");
            Str.Append(" ,SolicitarSenha = @SolicitarSenha");
            Str.Append(" ,TempoAguardaSenha = @TempoAguardaSenha");
            Str.Append(" ,TecnologiaBiometrica = @TecnologiaBiometrica");
            Str.Append(" ,Conectado = @Conectado");
            Str.Append(" ,Identificacao = @Identificacao");
            Str.Append(" ,Verificacao = @Verificacao");
            Str.Append(" ,SentidoCatraca = @SentidoCatraca");
            Str.Append(" ,UmaDigitalPorPessoa = @UmaDigitalPorPessoa");
            Str.Append(" ,Funcoes = @Funcoes");
            Str.Append(" ,AguardaFuncao = @AguardaFuncao");
            Str.Append(" ,BotaoExterno = @BotaoExterno");
            Str.Append(" ,Negar_Acesso_Revista = @Negar_Acesso_Revista");
            Str.Append(" WHERE Codigo = @Codigo");

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(Str.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                // The shared parameters go in first and @Codigo is added last, for the WHERE
                // clause.
                this.CarregarParametros(dispositivo, Comando);
                Comando.Parameters.Add(ValidaInteiro("@Codigo", dispositivo.DeveciId));
                try
                {
                    Comando.ExecuteNonQuery();
                    return true;
                }
                catch (Exception Erro)
                {
                    GravaLogException(Erro);
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds a SELECT for the given code and returns ExecutaSQL's result, which Adicionar
        /// treats as whether the device already exists.
        /// </summary>
        public bool VerificarDispositivoGerenciadorExiste(int DeviceID)
        {
            string sqlDevice = "SELECT * FROM DISPOSITIVO " +
                     "  WHERE codigo = " + DeviceID;

            return this.ExecutaSQL(sqlDevice);
        }

        /// <summary>
        /// Deletes the rows whose CODIGO equals codigo; it returns true on success, and false after
        /// logging when the command throws.
        /// </summary>
        public override bool Excluir(int codigo)
        {
            StringBuilder Str = new StringBuilder();
            Str.Append("DELETE FROM DISPOSITIVO  ");
            Str.Append(" WHERE CODIGO = " + codigo);

            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(Str.ToString(), ConexaoDao.getInstance().ConexaoEscrita()))
            {
                try
                {
                    Comando.ExecuteNonQuery();
                    return true;
                }
                catch (Exception Erro)
                {
                    GravaLogException(Erro);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the devices of one driver, ordered by Descricao. It returns null when the reader
        /// is null or any step throws, in which case only the message is printed to the console. An
        /// empty list means the query ran but found no rows.
        /// </summary>
        public List<DispositivoInner> ListarDispositivos(int Driver)
        {
            try
            {
                StringBuilder Str = new StringBuilder();

                Str.Append(" SELECT Codigo ,NumeroInner, Descricao,PadraoCartao, Driver ");
                Str.Append(" ,FormatoCartao,Ip,NumeroSerial ");
                Str.Append(" ,MensagemPadrao,Gmt,InicioHorarioVerao");
                Str.Append(" ,FimHorarioVerao,TempoBurla,TecladoHabilitado");
                Str.Append(" ,QuantidadeDigitos,TipoEquipamento,Acionamento1");
                Str.Append(" ,Acionamento2,TempoAcionamento1,TempoAcionamento2");
                Str.Append(" ,CartaoMaster,DoisLeitores,AcionarReles");
                Str.Append(" ,SolicitarSenha,TempoAguardaSenha,TecnologiaBiometrica");
                Str.Append(" ,Conectado,Identificacao,Verificacao");
                Str.Append(" ,SentidoCatraca, UmaDigitalPorPessoa,Funcoes, AguardaFuncao, BotaoExterno, Negar_Acesso_Revista ");
                Str.Append(" FROM Dispositivo ");
                Str.Append(" WHERE DRIVER = @DRIVER order by Descricao");
                // The provider builds an array with room for one parameter, and slot 0 holds the
                // driver filter.
                DbParameter[] parameters = ConexaoDao.getInstance().Provedor.Parametro(1);
                parameters[0] = ValidaInteiro("@DRIVER", Driver);

                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(Str.ToString(), ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    Comando.Parameters.AddRange(parameters);
                    using (DbDataReader dataReader = Comando.ExecuteReader())
                    {
                        // Returning inside the using blocks still disposes the reader and the
                        // command before the caller gets the list.
                        if (dataReader != null)
                        {
                            return CarregarDispositivos(dataReader);
                        }
                    }
                }
            }
            catch (Exception Erro)
            {
                System.Console.WriteLine(Erro.Message);
            }

            return null;
        }

        /// <summary>
        /// Maps each row to a DispositivoInner. Enum-like columns go through the object's get
        /// helpers, and the stored date strings go through getData. If any row throws, the whole
        /// list is dropped and null is returned.
        /// </summary>
        private List<DispositivoInner> CarregarDispositivos(DbDataReader dataReader)
        {
            try
            {
                List<DispositivoInner> listaInner = new List<DispositivoInner>();
                // A fresh object is created after each Add, so every list entry is a separate
                // instance; dropping that line would make all entries point to the last row.
                DispositivoInner inner = new DispositivoInner();

                while (dataReader.Read())
                {
                    inner.Codigo = ValidaInteiro(dataReader, "Codigo");
                    inner.NumeroInner = ValidaInteiro(dataReader, "NumeroInner");
                    inner.Descricao = ValidarNulo(dataReader, "Descricao");
                    inner.Driver = ValidaInteiro(dataReader, "Driver").ToString();
                    inner.PadraoCartao = inner.getPadraoCartao(ValidaInteiro(dataReader, "PadraoCartao"));
                    inner.FormatoCartao = inner.getFormatoCartao(ValidaInteiro(dataReader, "FormatoCartao"));
                    inner.Ip = ValidarNulo(dataReader, "IP");
                    inner.NumeroSerial = ValidarNulo(dataReader, "NumeroSerial");
                    inner.MensagemPadrao = ValidarNulo(dataReader, "MensagemPadrao");
                    inner.GMT = ValidaInteiro(dataReader, "GMT");
                    inner.InicioHorarioVerao = inner.getData(ValidarNulo(dataReader, "InicioHorarioVerao"));
                    inner.FimHorarioVerao = inner.getData(ValidarNulo(dataReader, "FimHorarioVerao"));
                    inner.TempoBurla = ValidaInteiro(dataReader, "TempoBurla");
                    inner.HabilitaTeclado = ValidaBool(dataReader, "TecladoHabilitado");
                    inner.QuantidadeDigitos = ValidaInteiro(dataReader, "QuantidadeDigitos");
                    inner.TipoEquipamento = inner.getTipoEquipamento(ValidaInteiro(dataReader, "TipoEquipamento"));
                    inner.Acionamento1 = inner.getTipoAcionamento(ValidaInteiro(dataReader, "Acionamento1"));
                    inner.Acionamento2 = inner.getTipoAcionamento(ValidaInteiro(dataReader, "Acionamento2"));
                    inner.TempoAcionamento1 = ValidaInteiro(dataReader, "TempoAcionamento1");
                    inner.TempoAcionamento2 = ValidaInteiro(dataReader, "TempoAcionamento2");
                    inner.Negar_Acesso_Revista = ValidaBool(dataReader, "Negar_Acesso_Revista");
                    inner.CartaoMaster = ValidarNulo(dataReader, "CartaoMaster");
                    inner.DoisLeitores = ValidaBool(dataReader, "DoisLeitores");
                    inner.AcionarReles = inner.getListaAcionarReles(ValidaInteiro(dataReader, "AcionarReles"));
                    inner.SolicitarSenha = inner.getSolicitaSenha(ValidaInteiro(dataReader, "SolicitarSenha"));
                    inner.TempoAguardaSenha = ValidaInteiro(dataReader, "TempoAguardaSenha");
                    inner.Conectado = ValidaBool(dataReader, "Conectado");
                    inner.IdentificacaoBio = ValidaBool(dataReader, "Identificacao");
                    inner.VerificacaoBio = ValidaBool(dataReader, "Verificacao");
                    inner.UmaDigitalPorPessoa = ValidaBool(dataReader, "UmaDigitalPorPessoa");
                    inner.Invertida = ValidaInteiro(dataReader, "SentidoCatraca");
                    inner.UmaDigitalPorPessoa = ValidaBool(dataReader, "UmaDigitalPorPessoa");
                    inner.TecnologiaBio = ValidaInteiro(dataReader, "TecnologiaBiometrica");
                    inner.Funcoes = ValidarNulo(dataReader, "Funcoes");
                    inner.TempoAguardaFuncao = ValidaInteiro(dataReader, "AguardaFuncao");
                    inner.BotaoExterno = ValidaInteiro(dataReader, "BotaoExterno");
                    listaInner.Add(inner);
                    inner = new DispositivoInner();
                }
                return listaInner;
            }
            catch (Exception erro)
            {
                // Only the message is printed; the caller cannot tell a failed read from a missing
                // reader, since both give null.
                System.Console.WriteLine(erro.Message);
            }
            return null;
        }
    }
}
