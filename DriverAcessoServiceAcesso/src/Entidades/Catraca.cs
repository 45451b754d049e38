/*
 * Models a turnstile: it loads its settings from a device-manager record, builds the controller
 * configuration bytes, and picks the release command and state chain when an access is granted.
 * CarregarCatraca fills the readers, the mounting side Sentido, the Box and Urna flags and the
 * reader values. MontaConfiguracaoEquipamento then picks the blocked, emergency or normal
 * configuration from ConfigAutomaticas, and the normal path edits the shared Configuracao object
 * in a fixed order. During an access, LiberarAcessoEquipamento sets the next state,
 * LiberarGiroEquipamento sends a release command chosen by reader direction and Sentido, and
 * DefinirEstadoMensagemAcessoLiberado chains the states that follow. The Box and Urna flags set at
 * load change reader inversion, direction remapping and card collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using RequisicaoBio = DriverAcessoService.Acesso.Estados.RequisicaoBio;
using Operacao = DriverAcessoService.Acesso.Estados.Enumeradores.Operacao;
using Acionamento = DriverAcessoService.Acesso.Estados.Enumeradores.Acionamento;
using TipoPessoa = DriverAcessoService.Acesso.Estados.Enumeradores.TipoPessoa;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoService.Acesso.Requisicao;
using Tallania.Entidades;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using static Tallania.Utils;
namespace DriverAcessoService.Acesso.Entidades
{
    /// <summary>
    /// Turnstile variant of AbstractInner: it overrides configuration, release, direction and
    /// message hooks with logic that depends on Sentido, Box and Urna.
    /// </summary>
    public class Catraca : AbstractInner
    {
        public Catraca()
        {
        }
        /// <summary>
        /// Shared by getInstance, which creates it lazily on the first call and returns the same
        /// object after that; instances built through the public constructor are separate from it.
        /// </summary>
        static Catraca item;
        /// <summary>
        /// Set in CarregarCatraca from BuscarUtilizaUrna; InverterDirecao reads this field directly
        /// instead of the Urna property.
        /// </summary>
        bool urna = false;
        /// <summary>
        /// True only when exactly two readers use a badge technology (set in CarregarCatraca), and
        /// InverterLeitores, ValidarFuncaoDefaultProximidade and ValidarDoisLeitores branch on it.
        /// </summary>
        bool box = false;
        TratadorPropriedadesExtensiveis tratador = new TratadorPropriedadesExtensiveis();
        TratadorDispositivo tratadorDispositivo = new TratadorDispositivo();
        /// <summary>
        /// Starts empty, so no person type is exempt from card collection until CarregarCatraca
        /// replaces it with the parsed reader properties.
        /// </summary>
        List<TipoPessoa> tipoPessoaNaoRecolheCartao = new List<TipoPessoa>();

        public static Catraca getInstance()
        {
            if (item == null)
            {
                item = new Catraca();
            }
            return item;
        }

        public bool Urna
        {
            get
            {
                return urna;
            }

            set
            {
                urna = value;
            }
        }

        public List<TipoPessoa> TipoPessoaNaoRecolheCartao
        {
            get
            {
                return tipoPessoaNaoRecolheCartao;
            }

            set
            {
                tipoPessoaNaoRecolheCartao = value;
            }
        }

        public bool Box
        {
            get
            {
                return box;
            }

            set
            {
                box = value;
            }
        }

        /// <summary>
        /// Always false, so this device type reports that it does not monitor access through this
        /// hook.
        /// </summary>
        public override bool MonitorarAcesso()
        {
            return false;
        }

        /// <summary>
        /// The configuration applied depends on ConfigAutomaticas, which CarregarCatraca resets to
        /// NORMAL on every load.
        /// </summary>
        public override void MontaConfiguracaoEquipamento()
        {
            TratarConfiguracao(this.ConfigAutomaticas);
        }
        /// <summary>
        /// Maps a reader's Operacao value to the value written in inverted mode, and returns the
        /// input unchanged whenever Box is true. For a non-biometric left-mounted turnstile,
        /// SOMENTE_ENTRADA becomes 2 and SOMENTE_SAIDA becomes 1, and other operations pass
        /// through. A biometric device ignores the input and returns 4 on the left and 3 on the
        /// right. A non-biometric right-mounted device returns the input unchanged.
        /// </summary>
        private byte InverterLeitores(byte ValorLeitor)
        {
            if (Box == false)
            {
                if (!Biometrico && Sentido == Sentido.Esquerda)
                {
                    switch ((Operacao)ValorLeitor)
                    {
                        case Operacao.SOMENTE_ENTRADA:
                            return 2;
                        case Operacao.SOMENTE_SAIDA:
                            return 1;
                    }
                }
                else if (Biometrico)
                {
                    if (Sentido == Sentido.Esquerda)
                    {
                        return 4;
                    }
                    else
                    {
                        return 3;
                    }
                }
            }
            return ValorLeitor;
        }
        /// <summary>
        /// Only acts when Acionamento1 is 1, with no box, no biometrics and a badge-technology
        /// reader present. It rewrites the value to 2 or 3 from that reader's direction and the
        /// mounting side. For example, a SomenteEntrada reader on a Direita turnstile gives 2, and
        /// the same reader on Esquerda gives 3. It runs first in ConfiguracaoNormal, so any later
        /// step that reads Acionamento1 sees the adjusted value.
        /// </summary>
        private void ValidarAcionamentoSomente1Leitor()
        {
            if (this.Configuracao.Acionamento1 == 1)
            {
                var leitorCracha = Leitores.Find(a => tratadorDispositivo.CarregarTecnologiasLeitorCracha().Contains(a.Tecnologia));
                if (!Box && !Biometrico)
                {
                    if (leitorCracha != null)
                    {
                        if ((leitorCracha.Direcao == (byte)Direcao.SomenteEntrada && Sentido == Sentido.Direita) ||
                            (leitorCracha.Direcao == (byte)Direcao.SomenteSaida && Sentido == Sentido.Esquerda))
                        {
                            this.Configuracao.Acionamento1 = 2;
                        }
                        else if ((leitorCracha.Direcao == (byte)Direcao.SomenteSaida && Sentido == Sentido.Direita) ||
                            (leitorCracha.Direcao == (byte)Direcao.SomenteEntrada && Sentido == Sentido.Esquerda))
                        {
                            this.Configuracao.Acionamento1 = 3;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Skipped entirely for bar-code cards. Otherwise it sets the default proximity-reader
        /// function from ValorLeitor1 and the side: ENTRADA_E_SAIDA or its inverted form gives 0xC,
        /// and SOMENTE_ENTRADA gives 0xA on Direita and 0xB on Esquerda. SOMENTE_SAIDA mirrors
        /// that, with 0xB on Direita and 0xA on Esquerda. Other operations leave the value as it
        /// was.
        /// </summary>
        private void ValidarFuncaoDefaultProximidade()
        {
            if (FormatoCartao != FormatoCartao.CodigoBarras)
            {
                // Box true with biometric firmware that is InnerAcesso fails both clauses and
                // falls to the Box branch, which sets 0xC. Box false with biometric InnerAcesso
                // firmware matches neither branch and changes nothing.
                if (((Firmware.InnerAcesso == true || Box == false) && Firmware.Biometrico == false) || (Firmware.InnerAcesso == false && Box == false))
                {
                    switch ((Operacao)this.Configuracao.ValorLeitor1)
                    {
                        case Operacao.ENTRADA_E_SAIDA:
                        case Operacao.ENTRADA_E_SAIDA_INVERTIDAS:
                            this.Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 0xC;
                            break;
                        case Operacao.SOMENTE_ENTRADA:
                            if (Sentido == Sentido.Direita)
                            {
                                this.Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 0xA;
                            }
                            else
                            {
                                this.Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 0xB;
                            }
                            break;
                        case Operacao.SOMENTE_SAIDA:
                            if (Sentido == Sentido.Direita)
                            {
                                this.Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 0xB;
                            }
                            else
                            {
                                this.Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 0xA;
                            }
                            break;
                    }
                }
                else if (Box == true)
                {
                    this.Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 0xC;
                }
            }
        }

        private void ValidarDoisLeitores()
        {
            // True only for a box using Wiegand or WiegandFaciliteCode, or using
            // WiegandSemSeparador with firmware major version below 4. For example, a box with
            // WiegandSemSeparador on VersaoAlta 3 gives true, and on VersaoAlta 4 gives false.
            bool Box2Leitores = Box == true && ((FormatoCartao == FormatoCartao.Wiegand || FormatoCartao == FormatoCartao.WiegandFaciliteCode) || (FormatoCartao == FormatoCartao.WiegandSemSeparador && Firmware.VersaoAlta < 4));

            this.Configuracao.Habilitar2Leitores(Box2Leitores, Box);
        }

        /// <summary>
        /// Order matters: the Acionamento1 adjustment runs before the normal and inverted reader
        /// setup, and the two-reader and default-function steps run after it, overriding what those
        /// calls wrote. It always returns true.
        /// </summary>
        bool ConfiguracaoNormal()
        {
            ValidarAcionamentoSomente1Leitor();
            this.Configuracao.DispositivoNormal();
            this.Configuracao.DispositivoInvertido(InverterLeitores(this.Configuracao.ValorLeitor1), InverterLeitores(this.Configuracao.ValorLeitor2));
            ValidarDoisLeitores();
            this.ValidarFuncaoDefaultProximidade();
            return true;
        }
        /// <summary>
        /// Writes only bytes 2 to 5 of Buffer100 directly and skips every step of the normal path,
        /// so all other configuration bytes keep their earlier values.
        /// </summary>
        bool ConfiguracaoEmergencia()
        {
            this.Configuracao.Buffer100[2] = 8;
            this.Configuracao.Buffer100[3] = 8;
            this.Configuracao.Buffer100[4] = 0;
            this.Configuracao.Buffer100[5] = 0;

            return true;
        }
        /// <summary>
        /// Biometric devices go through the biometric request state and get a new ModeloBio each
        /// time they come online, which discards any earlier biometric state.
        /// </summary>
        public override void ProximoEstadoOnline()
        {
            if (Biometrico)
            {
                this.ProximoEstado = RequisicaoBio.getInstance();
                EstadoBio = new Requisicao.ModeloBio();
            }
            else
            {
                this.ProximoEstado = ConfigurarEntradas.getInstance();
            }
        }
        /// <summary>
        /// Branches are tried in priority order: a pending release event opens both directions,
        /// reader 2 on an urn turnstile releases exit only, and TipoPessoa 8 opens both directions.
        /// Reader 1 then goes by the reader direction or the Complemento byte, and any other origin
        /// goes by the reader direction, with direction 0 handled by level. Combinations that match
        /// no branch send nothing and return false.
        /// </summary>
        public override bool LiberarGiroEquipamento(ref ComunicacaoInner comunicacao)
        {
            bool retorno = false;
            if (EventoLiberaAcesso == true)
            {
                retorno = LiberaGiroParaDoisSentidos(ref comunicacao);
                this.AcessoAtual.LiberouDoisSentidos = true;
            }
            else if (Urna == true && this.AcessoAtual.Origem == (int)Origem.LEITOR2)
            {
                retorno = LiberaGiroCatracaSomenteSaida(ref comunicacao);
            }
            else if (this.AcessoAtual.TipoPessoa == 8)
            {
                retorno = LiberaGiroParaDoisSentidos(ref comunicacao);
            }
            else if (this.AcessoAtual.Origem == (int)Origem.LEITOR1)
            {
                // The Complemento values 0x42 and 0x43 force entry or exit for a reader whose
                // direction does not already decide it; the direction test comes first in each
                // condition.
                if (this.AcessoAtual.LeitorAtual.Direcao == (byte)Direcao.SomenteEntrada || this.AcessoAtual.Complemento == 0x42)
                {
                    retorno = LiberaGiroCatracaSomenteEntrada(ref comunicacao);
                }
                else if (this.AcessoAtual.LeitorAtual.Direcao == (byte)Direcao.SomenteSaida || this.AcessoAtual.Complemento == 0x43)
                {
                    retorno = LiberaGiroCatracaSomenteSaida(ref comunicacao);
                }
                else if ((this.AcessoAtual.Complemento == 0x23 || this.AcessoAtual.Complemento == 0xFF))
                {
                    // For Complemento 0x23 or 0xFF the direction is unknown, so nothing is
                    // released yet. The device moves to AguardarComando, queues the keyboard
                    // configuration state, stamps AguardaEnvioComando and sends the display prompt
                    // with command code 104. Any other Complemento on reader 1 with no fixed
                    // direction returns false.
                    AguardaEnvioComando = DateTime.Now;
                    this.ProximoEstado = ConfigurarEntradasTeclado.getInstance();
                    EstadoAtual = AguardarComando.getInstance();
                    byte codigoComando = 104;
                    var mensagem = EstadoAtual.MontarMensagemPadrao("Entrada   ou         Saida!", false);
                    retorno = comunicacao.EnviarDados(IP, codigoComando, mensagem, (byte)0);
                }
            }
            else
            {
                if (this.AcessoAtual.LeitorAtual.Direcao == 0)
                {
                    retorno = LiberaGiroCatracaControlaAmbosSentidos(ref comunicacao);
                }
                else if (this.AcessoAtual.LeitorAtual.Direcao == (byte)Direcao.SomenteEntrada)
                {
                    retorno = LiberaGiroCatracaSomenteEntrada(ref comunicacao);
                }
                else if (this.AcessoAtual.LeitorAtual.Direcao == (byte)Direcao.SomenteSaida)
                {
                    retorno = LiberaGiroCatracaSomenteSaida(ref comunicacao);
                }

            }
            return retorno;
        }

        /// <summary>
        /// Firmware with major version 5 or higher gets command 0x19, and older firmware gets 0x10.
        /// LiberouDoisSentidos is set even when the send fails, and
        /// DefinirEstadoMensagemAcessoLiberado reads it to add a wait-for-turn state on firmware
        /// below 5.
        /// </summary>
        bool LiberaGiroParaDoisSentidos(ref ComunicacaoInner comunicacao)
        {
            bool retorno = false;
            if (Firmware.VersaoAlta >= 0x5)
            {
                retorno = comunicacao.EnviarDados(IP, 0x19);
            }
            else
            {
                retorno = comunicacao.EnviarDados(IP, 0x10);
            }
            this.AcessoAtual.LiberouDoisSentidos = true;
            return retorno;
        }

        /// <summary>
        /// Sends 0x18 on Esquerda and 0x17 on Direita, the mirror of the entry helper. Whether or
        /// not the send succeeds, a positive Revistar marks the access as permitted with random
        /// search and resets CountBipsRevista. The entry helper makes no Revistar check.
        /// </summary>
        bool LiberaGiroCatracaSomenteSaida(ref ComunicacaoInner comunicacao)
        {
            bool retorno = false;
            if (Sentido == Sentido.Esquerda)
            {
                retorno = comunicacao.EnviarDados(IP, 0x18);
            }
            else
            {
                retorno = comunicacao.EnviarDados(IP, 0x17);
            }
            if (Revistar())
            {
                this.AcessoAtual.RetornoAcesso = SubRetornoSenior.PermitidoComRevistaAleatoria;
                CountBipsRevista = 0;
            }
            return retorno;
        }
        bool LiberaGiroCatracaSomenteEntrada(ref ComunicacaoInner comunicacao)
        {
            bool retorno = false;
            if (Sentido == Sentido.Esquerda)
            {
                retorno = comunicacao.EnviarDados(IP, 0x17);
            }
            else
            {
                retorno = comunicacao.EnviarDados(IP, 0x18);
            }
            return retorno;
        }

        /// <summary>
        /// Used for readers with direction 0. A person at the reader's ProximoNivel gets the
        /// exit-helper commands (0x17 on Direita, 0x18 on Esquerda) plus the search check, and a
        /// person at NivelAnterior gets the entry-helper commands. If Nivel is off or the level
        /// matches neither, both directions are opened.
        /// </summary>
        bool LiberaGiroCatracaControlaAmbosSentidos(ref ComunicacaoInner comunicacao)
        {
            bool retorno = false;
            if (this.AcessoAtual.LeitorAtual.Nivel && (this.AcessoAtual.NivelPessoa == this.AcessoAtual.LeitorAtual.ProximoNivel))
            {
                if (Sentido == Sentido.Direita)
                {
                    retorno = comunicacao.EnviarDados(IP, 0x17);
                }
                else
                {
                    retorno = comunicacao.EnviarDados(IP, 0x18);
                }
                if (Revistar())
                {
                    this.AcessoAtual.RetornoAcesso = SubRetornoSenior.PermitidoComRevistaAleatoria;
                    CountBipsRevista = 0;
                }

            }
            else if (this.AcessoAtual.LeitorAtual.Nivel && (this.AcessoAtual.NivelPessoa == this.AcessoAtual.LeitorAtual.NivelAnterior))
            {
                if (Sentido == Sentido.Direita)
                {
                    retorno = comunicacao.EnviarDados(IP, 0x18);
                }
                else
                {
                    retorno = comunicacao.EnviarDados(IP, 0x17);
                }
            }
            else
            {
                retorno = LiberaGiroParaDoisSentidos(ref comunicacao);
            }
            return retorno;
        }

        /// <summary>
        /// Only chooses the next state; the command itself is sent later. It always returns true,
        /// and without an urn every access goes straight to LiberaGiro.
        /// </summary>
        public override bool LiberarAcessoEquipamento(ref ComunicacaoInner comunicacao)
        {
            if (this.Urna == true)
            {
                // The numeric TipoPessoa is cast to the enum, so a type missing from the urn
                // reader's TIPONAORECOLHECARTAO list counts as a card to collect.
                bool naoRecolheCartao = tipoPessoaNaoRecolheCartao.Contains((TipoPessoa)this.AcessoAtual.TipoPessoa);
                if (this.AcessoAtual.Origem == (int)Origem.LEITOR2)
                {
                    ValidarAcessoUrna(naoRecolheCartao);
                }
                else
                {
                    ValidarAcessoLeitoresNaoUrna(naoRecolheCartao);
                }
            }
            else
            {
                this.EstadoAtual = LiberaGiro.getInstance();
            }
            return true;
        }

        /// <summary>
        /// On an urn turnstile, an access from a non-urn reader is denied as wrong reader when the
        /// person's level equals the reader's ProximoNivel and the card would be collected, since
        /// that card must go through the urn reader. For example, NivelPessoa 2 and ProximoNivel 2
        /// for a card-collected type gives a long beep and then the denied message; an exempt type
        /// is released.
        /// </summary>
        void ValidarAcessoLeitoresNaoUrna(bool naoRecolheCartao)
        {
            if ((this.AcessoAtual.NivelPessoa == this.AcessoAtual.LeitorAtual.ProximoNivel) && !naoRecolheCartao)
            {
                this.EstadoAtual = BipLongo.getInstance();
                this.EstadoSubsequente = MensagemAcessoNegado.getInstance();
                this.AcessoAtual.RetornoAcesso = SubRetornoSenior.NegadoLeitorIncorreto;
                TratarMensagemDisplay((int)this.AcessoAtual.RetornoAcesso, " Acesso  Negado! Leitor Incorreto");
            }
            else
            {
                this.EstadoAtual = LiberaGiro.getInstance();
            }
        }

        /// <summary>
        /// Exempt types pass the urn reader as a normal release, and all other types go to the urn
        /// message state.
        /// </summary>
        void ValidarAcessoUrna(bool naoRecolheCartao)
        {
            if (naoRecolheCartao)
            {
                this.EstadoAtual = LiberaGiro.getInstance();
            }
            else
            {
                this.EstadoAtual = MensagemAcessoUrna.getInstance();
            }
        }

        /// <summary>
        /// ProximoEstado starts as BipCurto with AguardarComando as the current state. A two-way
        /// release on firmware below 5 chains to ConfigurarEntradasAguardaGiro, clears the flag and
        /// leaves AguardaGiro unset. Otherwise a random-search result keeps the short beep before
        /// MonitoraCatraca, a plain release goes straight to MonitoraCatraca, and AguardaGiro is
        /// stamped to time the turn.
        /// </summary>
        public override void DefinirEstadoMensagemAcessoLiberado()
        {
            base.ProximoEstado = BipCurto.getInstance();
            base.EstadoAtual = AguardarComando.getInstance();
            if (this.AcessoAtual.LiberouDoisSentidos == true && this.Firmware.VersaoAlta < 5)
            {
                base.EstadoSubsequente = ConfigurarEntradasAguardaGiro.getInstance();
                this.AcessoAtual.LiberouDoisSentidos = false;
            }
            else
            {
                if (this.AcessoAtual.RetornoAcesso == SubRetornoSenior.PermitidoComRevistaAleatoria)
                {
                    base.ProximoEstado = BipCurto.getInstance();
                    base.EstadoSubsequente = MonitoraCatraca.getInstance();
                }
                else
                {
                    base.ProximoEstado = MonitoraCatraca.getInstance();
                }
                base.AguardaGiro = DateTime.Now;
            }
        }

        /// <summary>
        /// Any value other than BLOQUEADO and EMERGENCIA, including NORMAL, takes the normal
        /// configuration path.
        /// </summary>
        public void TratarConfiguracao(ConfigAutomaticas configuracao)
        {
            switch(configuracao)
            {
                case ConfigAutomaticas.BLOQUEADO:
                    this.Configuracao.BloquearDispositivo();
                    break;
                case ConfigAutomaticas.EMERGENCIA:
                    ConfiguracaoEmergencia();
                    break;
                default:
                    ConfiguracaoNormal();
                    break;
            }
        }

        /// <summary>
        /// Fills this object from the manager record and returns it, and any exception is rethrown
        /// to the caller. Several steps depend on earlier ones: Sentido must be read before
        /// BuscarValorLeitor and the reader pairing use it, and DefinirFormatarCartao must set
        /// FormatoCartao before it is converted and before TiposEspeciaisCodigoBarras is derived.
        /// </summary>
        public Catraca CarregarCatraca(DispositivoGerenciador dispositivo)
        {
            try
            {

                this.Dispositivo = dispositivo.DeveciId;
                this.Numero = dispositivo.DeveciId;
                this.IP = dispositivo.Ip;
                List<byte> tecnologiasCartoes = tratadorDispositivo.CarregarTecnologiasLeitorCracha();
                this.Mensagens = dispositivo.MessagemAcesso;
                this.Descricao = dispositivo.Descricao;

                Leitores = tratador.BuscarLeitores(dispositivo);
                dspEntrada = tratador.BuscarDspEntrada(dispositivo);
                dspSaida = tratador.BuscarDspSaida(dispositivo);
                tipoPessoaNaoRecolheCartao = BuscarPessoasNaoRecolheCartao(dispositivo);
                this.StrMensagemPadrao = dispositivo.MensagemPadrao;
                this.Gmt = dispositivo.Gmt;
                this.TempoBurla = dispositivo.TempoBurla;

                // The keypad is enabled only when the device does not block it and a reader with
                // Tecnologia 5 exists.
                DispositivoLeitor leitor = Leitores.Find(a => a.Tecnologia == 5);
                this.tecladoHabilitado = !dispositivo.BloqueiaTeclado && (leitor != null);

                this.PadraoCartao = tratador.BuscarPadraoCartao(dispositivo.PropriedadesExtensiveis);
                this.Cartao_Especial = tratador.BuscarCartaoEspecial(dispositivo.PropriedadesExtensiveis);
                // Reset on every load, so a blocked or emergency mode set before a reload is
                // dropped.
                this.ConfigAutomaticas = ConfigAutomaticas.NORMAL;

                this.InicioHorarioVerao = dispositivo.InicioHorarioVerao;
                this.FimHorarioVerao = dispositivo.FimHorarioVerao;
                this.Sentido = tratador.BuscarSentido(dispositivo.PropriedadesExtensiveis);
                this.SolicitarSenha = tratador.BuscarSolicitarSenha(dispositivo.PropriedadesExtensiveis);
                this.Negar_Acesso_revista = tratador.BuscarNegarAcessoRevista(dispositivo.PropriedadesExtensiveis);
                this.TempoMSGNegarRevista = tratador.BuscarTempoNegarAcessoRevista(dispositivo.PropriedadesExtensiveis);
                this.TempoAguardaSenha = tratador.BuscarAguardaSenha(dispositivo.PropriedadesExtensiveis);

                tratadorDispositivo.CarregarDadosBiometricos(this, dispositivo);
                // Acionamento1 defaults to registering one entry or exit and Acionamento2 defaults
                // to disabled when the properties hold no value; both trigger times default to 5.
                this.Configuracao.Acionamento1 = (int)tratador.BuscarAcionamento(dispositivo.PropriedadesExtensiveis, Acionamento.AcionaRegistrarUmaEntradaOuSaida, IdentificacaoPropriedades.Acionamento1);
                this.Configuracao.Acionamento2 = (int)tratador.BuscarAcionamento(dispositivo.PropriedadesExtensiveis, Acionamento.Desabilitado, IdentificacaoPropriedades.Acionamento2);
                this.Configuracao.TempoAcionamento1 = tratador.BuscarTempoAcionamento(dispositivo.PropriedadesExtensiveis, IdentificacaoPropriedades.Tempo_Acionamento1, 5);
                this.Configuracao.TempoAcionamento2 = tratador.BuscarTempoAcionamento(dispositivo.PropriedadesExtensiveis, IdentificacaoPropriedades.Tempo_Acionamento2, 5);
                this.Configuracao.DadosOnlineDataHora = 1;
                this.Configuracao.NumDigitosVariaveisAceitos = tratador.BuscarDigitosVariaveis(dispositivo.PropriedadesExtensiveis);

                tratadorDispositivo.DefinirFormatarCartao(this, dispositivo);
                this.Configuracao.FormatoCartao = TipoLeitorApartirCartao(FormatoCartao);

                // Reader values and pairing are set only when at least one proximity, smart or
                // bar-code reader exists. A device with only biometric readers skips both branches
                // without logging, and a device with neither kind of reader logs a
                // missing-card-reader message.
                if (Leitores.Count > 0 && Leitores.FindAll(a => a.Tecnologia == (byte)TecnologiaLeitor.Proximidade || a.Tecnologia == (byte)TecnologiaLeitor.Smart || a.Tecnologia == (byte)TecnologiaLeitor.Barras).Count > 0)
                {
                    // Exactly two badge-technology readers make this a box; one or three readers
                    // leave Box false.
                    this.Box = Leitores.FindAll(a => tecnologiasCartoes.Contains(a.Tecnologia)).Count == 2;
                    this.Urna = tratadorDispositivo.BuscarUtilizaUrna(Leitores);
                    // Passes the field urna set just above, so the urn decision is taken into
                    // account in both reader values.
                    this.Configuracao.ValorLeitor1 = tratadorDispositivo.BuscarValorLeitor(Leitores, 1, Sentido, urna);
                    this.Configuracao.ValorLeitor2 = tratadorDispositivo.BuscarValorLeitor(Leitores, 2, Sentido, urna);
                    // With an urn, BuscarValorLeitor puts the urn's reader on input 2: the card readers
                    // are paired as ColetarBilhetes pairs them (reader 2 the one with the urn sensor),
                    // otherwise by the mounting side.
                    DispositivoLeitor leitor1, leitor2;
                    ColetarBilhetes.DefinirLeitores(this, Leitores.FindAll(a => tecnologiasCartoes.Contains(a.Tecnologia)), out leitor1, out leitor2);
                    this.Leitor1 = leitor1;
                    this.Leitor2 = leitor2;
                }
                else if (Leitores == null || Leitores.FindAll(a => a.Tecnologia == (byte)TecnologiaLeitor.Biometria).Count <= 0)
                {
                    Senior.getInstance().GravarInformacao(this, String.Format("O equipamento (dispositivo de código: {0})  precisa de pelo menos 1 leitor de cartão (prox, barras ou smart) cadastrado no sistema da Senior.", Numero));
                    Log.GetInstance().GravaLogException(new Exception(String.Format("O equipamento (dispositivo de código: {0}) precisa de pelo menos 1 leitor código de cartão cadastrado no sistema da Senior.", Numero)));
                }

                this.Feriados = FeriadosDAO.getInstance().CarregarFeriados(Numero);

                tratador.BuscarPercentualRevistaAleatoria(this, dispositivo.PropriedadesExtensiveis);

                VerificarPendenciasTemplates();
                this.Templates.CartoesSemDigital = TemplateDAO.getInstance().CartoesPessoasSemDigitais(Numero);

                // The DMP card format always writes 2, and every other format writes the
                // Cartao_Especial value from the properties.
                this.Configuracao.TiposEspeciaisCodigoBarras = (byte)(FormatoCartao != FormatoCartao.DMP ? this.Cartao_Especial : 2);
                this.ListaCartoes = CartaoDao.getInstance().Listar(dispositivo.DeveciId);
                
                this.Templates.TemplatesBase = TemplateDAO.getInstance().ListarTemplates(Numero, (int)TecnologiaBio);
                this.Bloco = tratador.BuscarBloco(dispositivo.PropriedadesExtensiveis);
                this.TipoChave = tratador.BuscarChave(dispositivo.PropriedadesExtensiveis);
                this.ChaveCFG = tratador.BuscarchaveAcesso(dispositivo.PropriedadesExtensiveis);

                return this;
            }
            catch (Exception e)
            {
                throw e;

            }
        }

        /// <summary>
        /// Complemento 0x01, 0x0A, 0x6E and 0x0C give Direcao 1, and every other value gives 0. The
        /// values InverterDirecao writes for Saida, SaidaTeclado and SaidaNegada (0x0A, 0x6E, 0x0C)
        /// are among those mapped to 1.
        /// </summary>
        public override void ValidaDirecaoOffline(NotificacaoAcesso notificacao)
        {
            if (this.AcessoAtual.Complemento == 0x01 || this.AcessoAtual.Complemento == 0x0A || this.AcessoAtual.Complemento == 0x6E || this.AcessoAtual.Complemento == 0x0C)
            {
                notificacao.Direcao = 0x01;
            }
            else
            {
                notificacao.Direcao = 0x00;
            }
        }

        public override void ValidaDirecaoOnline(NotificacaoAcesso notificacao)
        {
            ValidaDirecaoCatraca(notificacao);
        }

        public List<TipoPessoa> BuscarPessoasNaoRecolheCartao(DispositivoGerenciador dispositivo)
        {
            List<TipoPessoa> pessoasNaoRecolhe = new List<TipoPessoa>();

            // Only reader children (the urn reader) are searched. Several TIPONAORECOLHECARTAO
            // entries add to one list, and duplicates are kept. For example, "3,8" adds types 3
            // and 8.
            for (int j = 0; j < dispositivo.DispositivoFilho.Count; j++)
            {
                if (dispositivo.DispositivoFilho[j].Categoria == CategoriaDispositivo.LeitoraUnidadeIdentificacao)
                {
                    int i = 0;
                    while (i < dispositivo.DispositivoFilho[j].PropriedadesExtensiveis.Count)
                    {
                        // Convert.ToInt32 throws on a value that is not numeric, and the catch
                        // then skips the rest of that property's list while the loop moves to the
                        // next property. For example, "3,x,8" adds only type 3.
                        try
                        {
                            if (dispositivo.DispositivoFilho[j].PropriedadesExtensiveis[i].Identificacao.ToUpper().Equals("TIPONAORECOLHECARTAO"))
                            {
                                string[] id = dispositivo.DispositivoFilho[j].PropriedadesExtensiveis[i].Valor.Split(',');
                                for (int t = 0; t < id.Length; t++)
                                {
                                    pessoasNaoRecolhe.Add((TipoPessoa)Convert.ToInt32(id[t]));
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                        i++;
                    }
                }
            }
            return pessoasNaoRecolhe;
        }

        /// <summary>
        /// Only a left-mounted box without an urn is remapped: entry and exit complements swap to
        /// their counterparts, including the keyboard and denied variants. Complements outside the
        /// six listed cases keep their value.
        /// </summary>
        public override void InverterDirecao()
        {
            if (Sentido == Sentido.Esquerda && (box == true && urna == false))
            {
                switch ((ComplementoOffLine)this.AcessoAtual.Complemento)
                {
                    case ComplementoOffLine.Entrada:
                        this.AcessoAtual.Complemento = 0x0B;
                        break;
                    case ComplementoOffLine.EntradaTeclado:
                        this.AcessoAtual.Complemento = 0x6F;
                        break;
                    case ComplementoOffLine.Saida:
                        this.AcessoAtual.Complemento = 0x0A;
                        break;
                    case ComplementoOffLine.SaidaTeclado:
                        this.AcessoAtual.Complemento = 0x6E;
                        break;
                    case ComplementoOffLine.EntradaNegada:
                        this.AcessoAtual.Complemento = 0x0D;
                        break;
                    case ComplementoOffLine.SaidaNegada:
                        this.AcessoAtual.Complemento = 0x0C;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the 77-byte display payload: the entrance message over 0 to 31, the exit message
        /// over 32 to 63, 0xFF filler in 64 to 75, and the arrow event in byte 76.
        /// </summary>
        public override byte[] EnviarMensagensApresentacaoMudancaOnOff(string msgEntrada, string msgSaida, byte eventoSeta, bool exibeHora)
        {
            byte[] mensagens = new byte[77];
            //Configura a mensagem para CATRACA
            MontarMensagemUtilizada(msgEntrada, ref mensagens, 0, 31, exibeHora);
            MontarMensagemUtilizada(msgSaida, ref mensagens, 32, 63, exibeHora);

            for (int i = 64; i < 76; i++)
            {
                mensagens[i] = 0xFF;
            }
            mensagens[76] = eventoSeta; //evento da seta
            return mensagens;
        }

        /// <summary>
        /// Only biometric devices are changed. Master-card release and on-device biometric
        /// enrolment are turned off, and the default sensor function follows the first biometric
        /// reader's direction: 0x0A for entry, 0x0B for exit and 0xC for any other direction. It
        /// expects a biometric reader in Leitores.
        /// </summary>
        public override void DefinirFuncaoDefaultLeitorBio()
        {
            if (Biometrico)
            {
                this.Configuracao.CartaoMasterLiberaAcesso = 0x00;
                this.Configuracao.PermiteCadastramentoBioNoEquipamento = 0x00;
                switch (Leitores.Find(a => a.Tecnologia == (byte)TecnologiaLeitor.Biometria).Direcao)
                {
                    case (byte)Direcao.SomenteEntrada:
                        DefinirEntradaDefaultBio();
                        break;
                    case (byte)Direcao.SomenteSaida:
                        DefinirSaidaDefaultBio();
                        break;
                    default:
                        this.Configuracao.DefaultSensorBio = 0xC;
                        break;
                }
            }
        }

        void DefinirSaidaDefaultBio()
        {
            this.Configuracao.DefaultSensorBio = 0x0B;
        }

        void DefinirEntradaDefaultBio()
        {
            this.Configuracao.DefaultSensorBio = 0x0A;
        }

        /// <summary>
        /// A release from the output device on the exit side skips the card checks and goes
        /// directly to the release state.
        /// </summary>
        public override void LiberarAcessoDSPSaida()
        {
            this.EstadoAtual = LiberaGiro.getInstance();
        }

        /// <summary>
        /// Clears EventoLiberaAcesso, which would otherwise keep sending LiberarGiroEquipamento
        /// down its two-way branch on every later access.
        /// </summary>
        public override void FinalizarLiberacaoAcessoDSPSaida()
        {
            this.EstadoAtual = ConfigurarEntradas.getInstance();
            EventoLiberaAcesso = false;
        }
    }
}
