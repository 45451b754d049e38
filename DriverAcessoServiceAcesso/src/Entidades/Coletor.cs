/*
 * Configures and drives one Coletor device through the state machine it inherits from
 * AbstractInner. CarregarColetor fills the instance from a DispositivoGerenciador record: its
 * extensible properties, readers, templates, holidays and cards. MontaConfiguracaoEquipamento then
 * turns the readers, Sentido, AcionarReles and ConfigAutomaticas into relay and reader settings on
 * Configuracao. At run time the state methods mostly assign EstadoAtual, ProximoEstado,
 * EstadoSubsequente and ProximoEstadoRele, and LiberarAcessoEquipamento also sends the release
 * command. The direction methods map the current access's Complemento or reader direction onto the
 * 1/0 notification direction, mirrored when Sentido is Esquerda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using DriverAcessoService.LOG;
using Tallania.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using RequisicaoBio = DriverAcessoService.Acesso.Estados.RequisicaoBio;
using Acionamento = DriverAcessoService.Acesso.Estados.Enumeradores.Acionamento;
using DriverAcessoService.Acesso.Requisicao;

namespace DriverAcessoService.Acesso.Entidades
{
    public class Coletor : AbstractInner
    {
        /// <summary>
        /// Values written into NotificacaoAcesso.Direcao by both ValidaDirecao methods: 1 for
        /// entry, 0 for exit.
        /// </summary>
        private const byte DIRECAO_NOTIFICACAO_ENTRADA = 1;
        private const byte DIRECAO_NOTIFICACAO_SAIDA = 0;

        /// <summary>
        /// Backing field for getInstance, which creates an instance lazily on the first call. The
        /// public constructor still allows separate instances, and CarregarColetor fills whichever
        /// instance it is called on.
        /// </summary>
        private static Coletor item;
        /// <summary>
        /// Per-instance helpers. tratador serves the Buscar* lookups on the device record and its
        /// extensible properties; tratadorDispositivo serves reader values, reader directions, and
        /// biometric and card-format loading.
        /// </summary>
        private TratadorPropriedadesExtensiveis tratador = new TratadorPropriedadesExtensiveis();
        private TratadorDispositivo tratadorDispositivo = new TratadorDispositivo();

        public Coletor()
        {
        }

        public static Coletor getInstance()
        {
            if (item == null) item = new Coletor();
            return item;
        }

        /// <summary>
        /// Always returns false for this device type.
        /// </summary>
        public override bool MonitorarAcesso()
        {
            return false;
        }

        /// <summary>
        /// Builds the relay and reader configuration from the loaded state, so it runs after
        /// CarregarColetor has set Leitores, Sentido, AcionarReles, BotaoExterno and the
        /// ValorLeitor values. DefinirValores runs first so that any reader whose lookup yields
        /// DESATIVADO is already marked before the two-reader check at the end.
        /// </summary>
        public override void MontaConfiguracaoEquipamento()
        {
            DefinirValores();

            // EMERGENCIA overrides both relays to register entry and exit and zeroes Buffer100
            // bytes 4 and 5. BLOQUEADO delegates to BloquearDispositivo. Any other mode goes
            // through DispositivoNormal and the AcionarReles mapping.
            if (this.ConfigAutomaticas == ConfigAutomaticas.EMERGENCIA)
            {
                Configuracao.Acionamento1 = (int)Acionamento.AcionaRegistrarEntrada;
                Configuracao.Acionamento2 = (int)Acionamento.AcionaRegistrarSaida;
                Configuracao.Buffer100[4] = 0;
                Configuracao.Buffer100[5] = 0;
            }
            else if (this.ConfigAutomaticas == ConfigAutomaticas.BLOQUEADO)
            {
                Configuracao.BloquearDispositivo();
            }
            else
            {
                Configuracao.DispositivoNormal();

                // BotaoExterno comes from ProcurarDadosBotaoExterno. Only the value 2 selects
                // ACIONARELE2; 0 (no exit device), 1 and 3 (exit device without a SENSOR 1/2
                // property) all select ACIONARELE1.
                if (this.BotaoExterno == 2)
                    Configuracao.ConfigPCIAcionamentos = (int)ConfigPCIAcionamentos.ACIONARELE2;
                else
                    Configuracao.ConfigPCIAcionamentos = (int)ConfigPCIAcionamentos.ACIONARELE1;

                // Maps the relay mode onto the two Acionamento slots. Single-reader modes enable
                // only their own slot, DoisLeitores enables both for either direction, and any
                // unrecognised mode disables both.
                switch (this.AcionarReles)
                {
                    case AcionarRele.UmUnicoLeitorLigacaoLeitor1:
                        Configuracao.Acionamento1 = (int)Acionamento.AcionaRegistrarUmaEntradaOuSaida;
                        Configuracao.Acionamento2 = (int)Acionamento.Desabilitado;
                        break;
                    case AcionarRele.UmUnicoLeitorLigacaoLeitor2:
                        Configuracao.Acionamento1 = (int)Acionamento.Desabilitado;
                        Configuracao.Acionamento2 = (int)Acionamento.AcionaRegistrarUmaEntradaOuSaida;
                        break;
                    case AcionarRele.DoisLeitores:
                        Configuracao.Acionamento1 = (int)Acionamento.AcionaRegistrarUmaEntradaOuSaida;
                        Configuracao.Acionamento2 = (int)Acionamento.AcionaRegistrarUmaEntradaOuSaida;
                        break;
                    case AcionarRele.DoisLeitoresConformeSentido:
                        // Direita gives slot 1 entry and slot 2 exit. Otherwise the roles swap,
                        // but slot 2 is written only when reader 2 is active; with reader 2
                        // DESATIVADO, Acionamento2 keeps whatever value it held before this call.
                        if (this.Sentido == Sentido.Direita)
                        {
                            Configuracao.Acionamento1 = (int)Acionamento.AcionaRegistrarEntrada;
                            Configuracao.Acionamento2 = (int)Acionamento.AcionaRegistrarSaida;
                        }
                        else
                        {
                            Configuracao.Acionamento1 = (int)Acionamento.AcionaRegistrarSaida;
                            if (Configuracao.ValorLeitor2 != (int)Operacao.DESATIVADO)
                                Configuracao.Acionamento2 = (int)Acionamento.AcionaRegistrarEntrada;
                        }
                        break;
                    default:
                        Configuracao.Acionamento1 = (int)Acionamento.Desabilitado;
                        Configuracao.Acionamento2 = (int)Acionamento.Desabilitado;
                        break;
                }
            }

            // Runs in every mode, including EMERGENCIA and BLOQUEADO. tecnologiaDeferent is true
            // for the two Wiegand formats, and dois_leitores needs both ValorLeitor values
            // non-zero, so a reader 2 value of 0 makes it false.
            bool tecnologiaDeferent = FormatoCartao == FormatoCartao.Wiegand || FormatoCartao == FormatoCartao.WiegandFaciliteCode;
            bool dois_leitores = Configuracao.ValorLeitor1 != 0 && Configuracao.ValorLeitor2 != 0;
            Configuracao.Habilitar2Leitores(tecnologiaDeferent, dois_leitores);
            

            // Barcode devices keep their existing default reader function; all other formats
            // derive it from reader 1.
            if (FormatoCartao != FormatoCartao.CodigoBarras)
            {
                this.DefinirFuncaoDefaultLeitor();
            }

        }

        /// <summary>
        /// Sets the default function of the proximity readers from reader 1's operation only.
        /// ENTRADA_E_SAIDA and its inverted form open both ways. Single-direction values map to
        /// always-entry or always-exit, mirrored when Sentido is not Direita; for example,
        /// SOMENTE_ENTRADA on the other side registers as exit. Any other operation, such as
        /// DESATIVADO, leaves the previous setting untouched.
        /// </summary>
        private void DefinirFuncaoDefaultLeitor()
        {

            Operacao retorno;
            retorno = (Operacao)tratadorDispositivo.BuscarValorLeitor(Leitores, 1, Sentido, false);
            switch (retorno)
            {
                case Operacao.ENTRADA_E_SAIDA:
                case Operacao.ENTRADA_E_SAIDA_INVERTIDAS:
                    Configuracao.DefinirFuncaoDefaultLeitoresProximidade = (int)FuncaoDefaultLeitoresProximidade.LiberaCatracaDoisSentidos;
                    break;
                case Operacao.SOMENTE_ENTRADA:
                    if (this.Sentido == Sentido.Direita)
                    {
                        Configuracao.DefinirFuncaoDefaultLeitoresProximidade = (int)FuncaoDefaultLeitoresProximidade.RegistraSemprecomoEntrada;
                    }
                    else
                    {
                        Configuracao.DefinirFuncaoDefaultLeitoresProximidade = (int)FuncaoDefaultLeitoresProximidade.RegistraempreComoSaida;
                    }
                    break;
                case Operacao.SOMENTE_SAIDA:
                    if (this.Sentido == Sentido.Direita)
                    {
                        Configuracao.DefinirFuncaoDefaultLeitoresProximidade = (int)FuncaoDefaultLeitoresProximidade.RegistraempreComoSaida;
                    }
                    else
                    {
                        Configuracao.DefinirFuncaoDefaultLeitoresProximidade = (int)FuncaoDefaultLeitoresProximidade.RegistraSemprecomoEntrada;
                    }
                    break;
            }

        }

        /// <summary>
        /// Only ever lowers ValorLeitor1/2 to DESATIVADO when the lookup says so. An active reader
        /// keeps whatever value CarregarColetor stored, so repeated calls give the same result.
        /// </summary>
        public void DefinirValores()
        {
            DefinirLeitor1();
            DefinirLeitor2();
        }


        private void DefinirLeitor2()
        {
            if (tratadorDispositivo.BuscarValorLeitor(Leitores, 2, Sentido, false) == (int)Operacao.DESATIVADO)
            {
                Configuracao.ValorLeitor2 = Convert.ToByte(Operacao.DESATIVADO);
            }
        }

        private void DefinirLeitor1()
        {

            if (tratadorDispositivo.BuscarValorLeitor(Leitores, 1, Sentido, false) == (int)Operacao.DESATIVADO)
            {
                Configuracao.ValorLeitor1 = Convert.ToByte(Operacao.DESATIVADO);
            }
        }

        /// <summary>
        /// Chooses the states that follow going online. EMERGENCIA queues activation of relay 1,
        /// then relay 2. EMERGENCIA_NORMAL is consumed once: it switches the mode back to NORMAL
        /// and queues deactivation of both relays. Any other mode goes to the biometric request or
        /// to input configuration via DefinirProximoEstado.
        /// </summary>
        public override void ProximoEstadoOnline()
        {
            if (ConfigAutomaticas == ConfigAutomaticas.EMERGENCIA)
            {
                this.ProximoEstado = AcionarRele1.getInstance();
                this.EstadoSubsequente = AcionarRele2.getInstance();
                this.DefinirProximoEstadoRele();
            }
            else if (ConfigAutomaticas == ConfigAutomaticas.EMERGENCIA_NORMAL)
            {
                // Reset before the relay states are queued, so the next online transition takes
                // the normal path instead of disabling the relays again.
                ConfigAutomaticas = ConfigAutomaticas.NORMAL;
                this.ProximoEstado = DesabilitarRele1.getInstance();
                this.EstadoSubsequente = DesabilitarRele2.getInstance();
                this.DefinirProximoEstadoRele();
            }
            else
            {
                this.DefinirProximoEstado();
            }
        }


        /// <summary>
        /// A biometric device gets a fresh ModeloBio each time, which discards any earlier
        /// biometric request state before RequisicaoBio runs.
        /// </summary>
        private void DefinirProximoEstado()
        {
            if (this.Biometrico)
            {
                this.ProximoEstado = RequisicaoBio.getInstance();
                this.EstadoBio = new Requisicao.ModeloBio();
            }
            else
            {
                this.ProximoEstado = ConfigurarEntradas.getInstance();
            }
        }

        /// <summary>
        /// Sends 1 or 2 to the device IP according to the relay mode and returns the send result.
        /// Each case starts from AguardarComando with LigarLuzVerde queued next. DoisLeitores
        /// pushes LigarLuzVerde back to EstadoSubsequente and queues AcionarRele2 after sending 1.
        /// An unknown mode sends nothing, moves straight to LigarLuzVerde and reports success.
        /// </summary>
        public override bool LiberarAcessoEquipamento(ref ComunicacaoInner comunicacao)
        {
            bool retorno = false;
            this.EstadoAtual = AguardarComando.getInstance();
            this.ProximoEstado = LigarLuzVerde.getInstance();

            switch (this.AcionarReles)
            {
                case AcionarRele.UmUnicoLeitorLigacaoLeitor1:
                    retorno = comunicacao.EnviarDados(this.IP, 1);
                    break;
                case AcionarRele.UmUnicoLeitorLigacaoLeitor2:
                    retorno = comunicacao.EnviarDados(this.IP, 2);
                    break;
                case AcionarRele.DoisLeitores:
                    this.EstadoSubsequente = this.ProximoEstado;
                    this.ProximoEstado = AcionarRele2.getInstance();
                    retorno = comunicacao.EnviarDados(this.IP, 1);
                    break;
                case AcionarRele.DoisLeitoresConformeSentido:
                    retorno = AcionarRele2LeitoresConformeSentido(comunicacao, retorno);
                    break;
                default:
                    this.EstadoAtual = this.ProximoEstado;
                    retorno = true;
                    break;
            }

            return retorno;
        }

        /// <summary>
        /// Picks 1 or 2 from the access origin and Sentido. On the Direita side, origins 1, 2 and
        /// 12 send 1 and every other origin sends 2; on the other side the values swap. The
        /// incoming retorno is always replaced by the send result.
        /// </summary>
        private bool AcionarRele2LeitoresConformeSentido(ComunicacaoInner comunicacao, bool retorno)
        {
            if (this.Sentido == Sentido.Direita)
            {
                if (this.AcessoAtual.Origem == 2 || this.AcessoAtual.Origem == 12 || this.AcessoAtual.Origem == 1)
                {
                    retorno = comunicacao.EnviarDados(this.IP, 1);
                }
                else
                {
                    retorno = comunicacao.EnviarDados(this.IP, 2);
                }
            }
            else
            {

                if (this.AcessoAtual.Origem == 2 || this.AcessoAtual.Origem == 12 || this.AcessoAtual.Origem == 1)
                {
                    retorno = comunicacao.EnviarDados(this.IP, 2);
                }
                else
                {
                    retorno = comunicacao.EnviarDados(this.IP, 1);
                }
            }
            return retorno;
        }

        /// <summary>
        /// Always returns false for this device type.
        /// </summary>
        public override bool LiberarGiroEquipamento(ref ComunicacaoInner comunicacao)
        {
            return false;
        }

        /// <summary>
        /// Stamps AguardaMensagem with the current time, so the Utils.AGUARDA_MENSAGEM wait is
        /// measured from this call. It then queues BipCurto followed by AguardarTempoMensagem while
        /// the device sits in AguardarComando.
        /// </summary>
        public override void DefinirEstadoMensagemAcessoLiberado()
        {
            this.AguardaMensagem = DateTime.Now;
            this.EstadoSubsequente = AguardarTempoMensagem.getInstance();
            this.TempoMensagem = Utils.AGUARDA_MENSAGEM;
            this.ProximoEstado = BipCurto.getInstance();
            this.EstadoAtual = AguardarComando.getInstance();
        }



        /// <summary>
        /// Fills this instance from the device record and returns it. Order matters: Leitores is
        /// loaded before the keypad check and the reader branch, and FormatoCartao is read only
        /// after DefinirFormatarCartao(this, dispositivo) has run. Any exception is rethrown to the
        /// caller, leaving the instance partly loaded.
        /// </summary>
        public Coletor CarregarColetor(DispositivoGerenciador dispositivo)
        {

            try
            {

                this.Dispositivo = dispositivo.DeveciId;

                // Dispositivo and Numero both take DeveciId. Numero is the key for the template,
                // holiday and log lookups below.
                this.Numero = dispositivo.DeveciId;
                this.IP = dispositivo.Ip;
                this.Descricao = dispositivo.Descricao;
                this.Leitores = tratador.BuscarLeitores(dispositivo);
                this.dspEntrada = tratador.BuscarDspEntrada(dispositivo);
                this.dspSaida = tratador.BuscarDspSaida(dispositivo);


                this.Mensagens = dispositivo.MessagemAcesso;


                // Null and empty default messages both become an empty string.
                this.StrMensagemPadrao = (dispositivo.MensagemPadrao == "" || dispositivo.MensagemPadrao == null) ? "" : dispositivo.MensagemPadrao;
                this.Gmt = dispositivo.Gmt;
                this.TempoBurla = dispositivo.TempoBurla;
                #region Teclado
                // A reader with Tecnologia Nenhum counts as the keypad. The keypad is enabled only
                // when such a reader exists and the device record does not block it; Find returns
                // null when there is none.
                DispositivoLeitor leitorTeclado = Leitores.Find(l => (l.Tecnologia == (byte)TecnologiaLeitor.Nenhum));
                this.tecladoHabilitado = !dispositivo.BloqueiaTeclado && leitorTeclado != null;
                #endregion

                this.PadraoCartao = tratador.BuscarPadraoCartao(dispositivo.PropriedadesExtensiveis);
                this.Cartao_Especial = tratador.BuscarCartaoEspecial(dispositivo.PropriedadesExtensiveis);
                this.ConfigAutomaticas = ConfigAutomaticas.NORMAL;
                this.InicioHorarioVerao = dispositivo.InicioHorarioVerao;
                this.FimHorarioVerao = dispositivo.FimHorarioVerao;
                this.Sentido = tratador.BuscarSentido(dispositivo.PropriedadesExtensiveis);
                this.SolicitarSenha = tratador.BuscarSolicitarSenha(dispositivo.PropriedadesExtensiveis);

                #region Parametros Revista
                this.TempoAguardaSenha = tratador.BuscarAguardaSenha(dispositivo.PropriedadesExtensiveis);
                this.Negar_Acesso_revista = tratador.BuscarNegarAcessoRevista(dispositivo.PropriedadesExtensiveis);
                this.TempoMSGNegarRevista = tratador.BuscarTempoNegarAcessoRevista(dispositivo.PropriedadesExtensiveis);
                #endregion

                #region Biometria
                tratadorDispositivo.CarregarDadosBiometricos(this, dispositivo);
                #endregion
                #region Acionamento
                this.AcionarReles = tratador.BuscarAcionamentoRele(dispositivo.PropriedadesExtensiveis);
                // Property-driven relay settings with the given defaults: slot 1 registers one
                // entry or exit, slot 2 is disabled, and both activation times are 3.
                this.Configuracao.Acionamento1 = (int)tratador.BuscarAcionamento(dispositivo.PropriedadesExtensiveis, Acionamento.AcionaRegistrarUmaEntradaOuSaida, IdentificacaoPropriedades.Acionamento1);
                this.Configuracao.Acionamento2 = (int)tratador.BuscarAcionamento(dispositivo.PropriedadesExtensiveis, Acionamento.Desabilitado, IdentificacaoPropriedades.Acionamento2);
                this.Configuracao.TempoAcionamento1 = tratador.BuscarTempoAcionamento(dispositivo.PropriedadesExtensiveis, IdentificacaoPropriedades.Tempo_Acionamento1, 3);
                this.Configuracao.TempoAcionamento2 = tratador.BuscarTempoAcionamento(dispositivo.PropriedadesExtensiveis, IdentificacaoPropriedades.Tempo_Acionamento2, 3);
                #endregion
                this.Configuracao.DadosOnlineDataHora = 1;
                this.Configuracao.NumDigitosVariaveisAceitos = tratador.BuscarDigitosVariaveis(dispositivo.PropriedadesExtensiveis);
                tratadorDispositivo.DefinirFormatarCartao(this, dispositivo);
                this.Configuracao.FormatoCartao = TipoLeitorApartirCartao(FormatoCartao);

                #region Carrega

                // Reader values and Leitor1/Leitor2 are loaded only when at least one proximity,
                // barcode or smart reader exists. A device whose readers are all keypad falls to
                // the second branch and logs a warning. A biometric-only device or an empty reader
                // list skips both branches and keeps the previous reader values.
                if (this.Leitores.Count > 0 && this.Leitores.FindAll(a => (a.Tecnologia) == (byte)TecnologiaLeitor.Proximidade || (a.Tecnologia) == (byte)TecnologiaLeitor.Barras || (a.Tecnologia) == (byte)TecnologiaLeitor.Smart).Count > 0)
                {
                    this.Configuracao.ValorLeitor1 = tratadorDispositivo.BuscarValorLeitor(Leitores, 1, Sentido, false);
                    this.Configuracao.ValorLeitor2 = tratadorDispositivo.BuscarValorLeitor(Leitores, 2, Sentido, false);
                    this.Leitor1 = tratadorDispositivo.DefinirLeitor1(Sentido, Leitores);
                    this.Leitor2 = tratadorDispositivo.DefinirLeitor2(Sentido, Leitores);
                }
                else if (this.Leitores.Count > 0 && this.Leitores.FindAll(a => (a.Tecnologia) == (byte)TecnologiaLeitor.Biometria).Count <= 0)
                {

                    // Loading continues after the warning, which is recorded both as device
                    // information and as a logged exception.
                    Senior.getInstance().GravarInformacao(this, String.Format("O equipamento (dispositivo de código: {0})  precisa de pelo menos 1 leitor de cartão (prox, barras ou smart) cadastrado no sistema da Senior.", this.Numero));
                    Log.GetInstance().GravaLogException(new Exception(String.Format("O equipamento (dispositivo de código: {0}) precisa de pelo menos 1 leitor código de cartão cadastrado no sistema da Senior.", this.Numero)));

                }
                this.VerificarPendenciasTemplates();
                this.tratador.BuscarPercentualRevistaAleatoria(this, dispositivo.PropriedadesExtensiveis);
                this.Templates.CartoesSemDigital = TemplateDAO.getInstance().CartoesPessoasSemDigitais(this.Numero);
                this.Feriados = FeriadosDAO.getInstance().CarregarFeriados(this.Numero);
                // The DMP format forces barcode special type 2; every other format uses
                // Cartao_Especial narrowed to a byte.
                this.Configuracao.TiposEspeciaisCodigoBarras = (byte)((this.FormatoCartao == FormatoCartao.DMP ? 2 : this.Cartao_Especial));
                this.ListaCartoes = CartaoDao.getInstance().Listar(dispositivo.DeveciId);
                // Both read the first exit-category child device; see ProcurarDadosBotaoExterno
                // for the 0/1/2/3 results.
                this.BotaoExterno = this.ProcurarDadosBotaoExterno(dispositivo.DispositivoFilho);
                this.ReleBotaoExterno = this.ProcurarDadosReleBotaoExterno(dispositivo.DispositivoFilho);
                this.Templates.TemplatesBase = TemplateDAO.getInstance().ListarTemplates(Numero, (int)this.TecnologiaBio);
                this.Bloco = tratador.BuscarBloco(dispositivo.PropriedadesExtensiveis);
                this.TipoChave = tratador.BuscarChave(dispositivo.PropriedadesExtensiveis);
                this.ChaveCFG = tratador.BuscarchaveAcesso(dispositivo.PropriedadesExtensiveis);
                return this;
               
                #endregion

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Offline records: EntradaBiometria, Entrada, EntradaTeclado and EntradaNegada become
        /// entry (1). Every other Complemento, including exit codes and unknown values, becomes
        /// exit (0).
        /// </summary>
        public override void ValidaDirecaoOffline(NotificacaoAcesso notificacao)
        {

            if (this.AcessoAtual.Complemento == (int)ComplementoOffLine.EntradaBiometria
                || this.AcessoAtual.Complemento == (int)ComplementoOffLine.Entrada
                || this.AcessoAtual.Complemento == (int)ComplementoOffLine.EntradaTeclado
                || this.AcessoAtual.Complemento == (int)ComplementoOffLine.EntradaNegada)
            {
                notificacao.Direcao = DIRECAO_NOTIFICACAO_ENTRADA;
            }
            else
            {
                notificacao.Direcao = DIRECAO_NOTIFICACAO_SAIDA;
            }
        }

        /// <summary>
        /// Online records: only a reader marked SomenteSaida yields exit; AmbosSentidos and
        /// SomenteEntrada both yield entry.
        /// </summary>
        public override void ValidaDirecaoOnline(NotificacaoAcesso notificacao)
        {
            if (this.AcessoAtual.LeitorAtual.Direcao != (byte)Direcao.SomenteSaida)
            {
                notificacao.Direcao = DIRECAO_NOTIFICACAO_ENTRADA;
            }
            else
            {
                notificacao.Direcao = DIRECAO_NOTIFICACAO_SAIDA;
            }
        }


        /// <summary>
        /// Normalises the current access's Complemento in two steps whose order matters. First,
        /// with a single active reader, that reader's direction forces plain Entrada or Saida, so a
        /// keypad or denied code loses its variant. Then, on the Esquerda side, each entry code is
        /// swapped with its exit twin. Example: one SomenteEntrada reader, Sentido Esquerda,
        /// Complemento EntradaTeclado becomes Entrada, then Saida. Codes without a twin here, such
        /// as EntradaBiometria, are not swapped.
        /// </summary>
        public override void InverterDirecao()
        {
            this.CorrigirDirecaoOffLineSomenteUmLeitor(this.BuscarDirecaoSomenteUmLeitor());

            if(this.Sentido == Sentido.Esquerda)
            {
                switch ((ComplementoOffLine)this.AcessoAtual.Complemento)
                {
                    case ComplementoOffLine.Entrada:
                        this.AcessoAtual.Complemento = (int)ComplementoOffLine.Saida;
                        break;
                    case ComplementoOffLine.EntradaTeclado:
                        this.AcessoAtual.Complemento = (int)ComplementoOffLine.SaidaTeclado;
                        break;
                    case ComplementoOffLine.Saida:
                        this.AcessoAtual.Complemento = (int)ComplementoOffLine.Entrada;
                        break;
                    case ComplementoOffLine.SaidaTeclado:
                        this.AcessoAtual.Complemento = (int)ComplementoOffLine.EntradaTeclado;
                        break;
                    case ComplementoOffLine.EntradaNegada:
                        this.AcessoAtual.Complemento = (int)ComplementoOffLine.SaidaNegada;
                        break;
                    case ComplementoOffLine.SaidaNegada:
                        this.AcessoAtual.Complemento = (int)ComplementoOffLine.EntradaNegada;
                        break;

                }
            }

        }

        /// <summary>
        /// Only applies when reader 1 is active and reader 2 disabled. Keypad records prefer the
        /// keypad reader and fall back to a badge reader. Any other case gives Direcao.AmbosSentidos.
        /// </summary>
        private byte BuscarDirecaoSomenteUmLeitor()
        {
            if (this.Configuracao.ValorLeitor1 != (int)Operacao.DESATIVADO && this.Configuracao.ValorLeitor2 == (int)Operacao.DESATIVADO)
            {

                DispositivoLeitor upLeitor1 = null;
                if (this.AcessoAtual.Complemento == (int)ComplementoOffLine.EntradaTeclado || this.AcessoAtual.Complemento == (int)ComplementoOffLine.SaidaTeclado)
                {
                    // Find returns the first match, so with several candidates the earliest one in
                    // Leitores decides the direction.
                    upLeitor1 = Leitores.Find(l => (l.Tecnologia == (byte)TecnologiaLeitor.Nenhum));
                    if (upLeitor1 == null)
                    {
                        upLeitor1 = Leitores.Find(l => (tratadorDispositivo.CarregarTecnologiasLeitorCracha().Contains(l.Tecnologia)));
                    }
                }
                else
                {
                    upLeitor1 = Leitores.Find(l => (tratadorDispositivo.CarregarTecnologiasLeitorCracha().Contains(l.Tecnologia)));
                }
                if (upLeitor1 != null)
                {
                    return upLeitor1.Direcao;
                }
            }
            return (byte)Direcao.AmbosSentidos;
        }

        private void CorrigirDirecaoOffLineSomenteUmLeitor(byte direcao)
        {

            if (direcao == (byte)Direcao.SomenteEntrada)
            {
                this.AcessoAtual.Complemento = (int)ComplementoOffLine.Entrada;
            }
            else if (direcao == (byte)Direcao.SomenteSaida)
            {
                this.AcessoAtual.Complemento = (int)ComplementoOffLine.Saida;
            }

        }


        /// <summary>
        /// Builds a 77-byte display block. The entry and exit texts are chosen from the
        /// single-reader direction rather than from the arguments, so a SomenteEntrada device shows
        /// the entry label in both halves. Text goes to bytes 0–31 and 32–63, bytes 64–75 are
        /// filled with 255, and byte 76 is set to 1.
        /// </summary>
        public override byte[] EnviarMensagensApresentacaoMudancaOnOff(string msgEntrada, string msgSaida, byte eventoSeta, bool exibeHora)
        {
            byte[] buff = new byte[77];
            if (this.BuscarDirecaoSomenteUmLeitor() == (byte)Direcao.SomenteEntrada)
            {
                msgEntrada = "     Entrada";
                msgSaida = "     Entrada";
            }
            else if (this.BuscarDirecaoSomenteUmLeitor() == (byte)Direcao.SomenteSaida)
            {
                msgEntrada = "     Saida";
                msgSaida = "     Saida";
            }
            else
            {
                msgEntrada = "     Entrada";
                msgSaida = "     Saida";
            }

            this.MontarMensagemUtilizada(msgEntrada, ref buff, 0, 31, exibeHora);
            this.MontarMensagemUtilizada(msgSaida, ref buff, 32, 63, exibeHora);

            for (
              int i = 64;
              i < 76;
              i++)
            {
                buff[i] = 255;
            }
            buff[76] = 1;
            return buff;
        }

        /// <summary>
        /// Applies only to biometric devices. It sets the master-card and enrolment options, then
        /// maps the first biometric reader's direction to the sensor default; AmbosSentidos or any
        /// other value gives AmbosDesativadosBiometria.
        /// </summary>
        public override void DefinirFuncaoDefaultLeitorBio()
        {
            if (Biometrico)
            {
                this.Configuracao.CartaoMasterLiberaAcesso = (int)CartaoMasterLiberaAcesso.CartaoMasterLocalmente;
                this.Configuracao.PermiteCadastramentoBioNoEquipamento = (int)PermiteCadastramentoBioNoEquipamento.Desabilitado;
                DispositivoLeitor leitorBio = Leitores.Find(l => (l.Tecnologia == (byte)TecnologiaLeitor.Biometria));

                switch (leitorBio.Direcao)
                {
                    case (byte)Direcao.SomenteEntrada:
                        Configuracao.DefaultSensorBio = (int)FuncaoDefaultBiometria.SomenteEntradaBiometria;
                        break;
                    case (byte)Direcao.SomenteSaida:
                        Configuracao.DefaultSensorBio = (int)FuncaoDefaultBiometria.SomenteSaidaBiometria;
                        break;
                    default:
                        Configuracao.DefaultSensorBio = (int)FuncaoDefaultBiometria.AmbosDesativadosBiometria;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the exit-button setting from the first child device of exit category. It returns 0
        /// when there is no such device, 3 when one exists without a SENSOR property of 1 or 2, and
        /// otherwise that value; when several properties match, the last one wins. Any exception,
        /// such as a child of that category that is not a DispositivoSaida, is logged and yields 0.
        /// </summary>
        private int ProcurarDadosBotaoExterno(List<Dispositivo> list)
        {
            int retorno;

            try
            {
                retorno = 0;

                DispositivoSaida deviceSaida = (DispositivoSaida)(list.Find(d => (d.Categoria == Tallania.Utils.CategoriaDispositivo.DispositivoSaida)));

                if (deviceSaida != null)
                {
                    retorno = 3;
                    foreach (PropriedadesExtensiveis propriedadesExtensiveis in deviceSaida.PropriedadesExtensiveis)
                    {
                        if (propriedadesExtensiveis.Identificacao.ToUpper().Equals("SENSOR") && (propriedadesExtensiveis.Valor.Equals("1") || propriedadesExtensiveis.Valor.Equals("2")))
                        {
                            retorno = Convert.ToInt32(propriedadesExtensiveis.Valor);

                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(ex);
                retorno = 0;
            }
            return retorno;

        }
        /// <summary>
        /// Same search for a RELE property: 1 or 2 when found (last match wins). Otherwise it
        /// returns 0, including when no exit device exists or an exception is logged.
        /// </summary>
        private int ProcurarDadosReleBotaoExterno(List<Dispositivo> list)
        {
            int retorno;

            try
            {
                retorno = 0;

                DispositivoSaida deviceSaida = (DispositivoSaida)(list.Find(d => (d.Categoria == Tallania.Utils.CategoriaDispositivo.DispositivoSaida)));

                if (deviceSaida != null)
                {
                    foreach (PropriedadesExtensiveis propriedadesExtensiveis in deviceSaida.PropriedadesExtensiveis)
                    {
                        if (propriedadesExtensiveis.Identificacao.ToUpper().Equals("RELE") && (propriedadesExtensiveis.Valor.Equals("1") || propriedadesExtensiveis.Valor.Equals("2")))
                        {
                            retorno = Convert.ToInt32(propriedadesExtensiveis.Valor);

                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(ex);
                retorno = 0;
            }
            return retorno;

        }
        /// <summary>
        /// Holds the relays for a DSP exit release. Single-reader modes hold only their own relay
        /// before LigarLuzVerde. Every other mode holds relay 1, then relay 2, and queues
        /// LigarLuzVerde through ProximoEstadoRele.
        /// </summary>
        public override void LiberarAcessoDSPSaida()
        {
            switch (this.AcionarReles)
            {
                case AcionarRele.UmUnicoLeitorLigacaoLeitor1:
                    this.EstadoAtual = ManterRele1Acionado.getInstance();
                    this.EstadoSubsequente = LigarLuzVerde.getInstance();
                    break;
                case AcionarRele.UmUnicoLeitorLigacaoLeitor2:
                    this.EstadoAtual = ManterRele2Acionado.getInstance();
                    this.EstadoSubsequente = LigarLuzVerde.getInstance();
                    break;
                default:
                    this.EstadoAtual = ManterRele1Acionado.getInstance();
                    this.EstadoSubsequente = ManterRele2Acionado.getInstance();
                    this.ProximoEstadoRele = LigarLuzVerde.getInstance();
                    break;
            }
        }

        /// <summary>
        /// Ends that release by disabling both relays, returning to ConfigurarEntradas and clearing
        /// EventoLiberaAcesso.
        /// </summary>
        public override void FinalizarLiberacaoAcessoDSPSaida()
        {
            this.EstadoAtual = DesabilitarRele1.getInstance();
            this.EstadoSubsequente = DesabilitarRele2.getInstance();
            this.ProximoEstadoRele = ConfigurarEntradas.getInstance();
            this.EventoLiberaAcesso = false;
        }
    }
}
