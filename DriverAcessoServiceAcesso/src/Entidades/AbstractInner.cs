/*
 * Holds the state and configuration of one Inner access device and supplies the logic that its
 * concrete subclasses share, while they implement the device-specific protocol steps. The
 * constructor sets every state-machine slot to a starting singleton state and creates the
 * collections and helpers. After that, the driver's loop reads and writes the `Aguarda*`
 * timestamps and the `Estado*` slots to move the device through its states. Helper methods build
 * access notifications (direction, level, random search), fill display buffers and queue
 * template-update events in `EventoAtualizacoes`, which are handed to `Senior` for online or
 * offline reporting.
 */
using System;
using System.Collections.Generic;
using DriverAcessoService.Acesso.Estados;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using RequisicaoBio = DriverAcessoService.Acesso.Estados.RequisicaoBio;
using DriverAcessoService.Acesso.Requisicao;
using DriverAcessoBrimeno.DAO.Entidade;
using Tallania.Entidades;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Entidades
{
    /// <summary>
    /// Abstracão dos equipamentos Inner
    /// </summary>
    public abstract class AbstractInner
    {
        #region Propriedades
        private int numero { get; set; }
        private string strmensagemPadrao { get; set; }
        private short gmt { get; set; }

        private byte msgNumber;
        private AbstractEstados estadoAtual;
        private AcionarRele acionarReles;
        private AbstractRequisicaoBio estadoBio;
        private TratadorPropriedadesExtensiveis tratador = new TratadorPropriedadesExtensiveis();
        /// <summary>
        /// Shared by all devices and guarded by a lock in `PessoaEscolhida`, because
        /// `System.Random` is not thread-safe when several device threads draw numbers at the same
        /// time.
        /// </summary>
        private static readonly Random sorteioRevista = new Random();
        public bool EnviarListaCompleta { get; set; }
        public bool processoInclusaoTemplates { get; set; }
        public TratadorDispositivo TratarDispositivo { get; set; }
        /// <summary>
        /// Setting a non-zero number also points this device's `InfoLog` at a per-device log file.
        /// Zero only stores the value, so the log path keeps its previous setting.
        /// </summary>
        public int Numero
        {
            get
            {
                return numero;
            }
            set
            {
                numero = value;
                if (numero != 0)
                {
                    InfoLog.DefinirCaminhoArquivoLog(numero);
                }

            }
        }
        public string IP { get; set; }
        public bool ListaEnviar { get; set; }
        public int Dispositivo { get; set; }
        public string Descricao { get; set; }
        public int TipoEquipamento { get; set; }
        public bool Negar_Acesso_revista { get; set; }

        private int tempoMSGNegarRevista = 10;
        /// <summary>
        /// The getter and the setter both apply the 5..50 range, and any value outside it becomes
        /// 10. For example, setting 3 stores 10, while setting 50 keeps 50.
        /// </summary>
        public int TempoMSGNegarRevista
        {
            get
            {
                if (tempoMSGNegarRevista < 5 || tempoMSGNegarRevista > 50) return 10;
                else return tempoMSGNegarRevista;
            }
            set
            {
                if (value < 5 || value > 50) tempoMSGNegarRevista = 10;
                else tempoMSGNegarRevista = value;
            }
        }

        /// <summary>
        /// A null, empty or whitespace-only message falls back to "Passe o cartao". The stored
        /// value is returned untrimmed when it has content.
        /// </summary>
        public string StrMensagemPadrao
        {
            get
            {
                if (strmensagemPadrao == null || strmensagemPadrao.Trim() == "")
                {
                    return "Passe o cartao";
                }
                else
                {
                    return strmensagemPadrao;
                }
            }
            set
            {
                strmensagemPadrao = value;
            }
        }
        public DateTime InicioColetaBilhetes { get; set; }
        public DateTime TempoSolicitarRespostaBio { get; set; }
        public DateTime InicioHorarioVerao { get; set; }
        public DateTime FimHorarioVerao { get; set; }
        public DateTime UltimaReconexao { get; set; }
        public DateTime AguardaMensagem { get; set; }
        public DateTime AguardaAcessoFuncao { get; set; }
        public DateTime AguardaPingOnLine { get; set; }
        public DateTime AguardaEnvioTemplate { get; set; }
        public DateTime AguardaGravacaoTemplate { get; set; }
        public DateTime AguardaVerificacaoEnvioTemplate { get; set; }
        public DateTime AguardaColeta { get; set; }
        public DateTime AguardaEnvioComando { get; set; }
        public DateTime AguardaTempoBilhete { get; set; }
        public DateTime AguardaTempoRespostaNotificacao { get; set; }
        public DateTime AguardaReconectar { get; set; }
        public DateTime AguardaRespostaSenior { get; set; }
        public DateTime AguardaSenha { get; set; }
        public DateTime AtualizacaoDataHora { get; set; }
        public DateTime AguardaTemplate { get; set; }
        public TimeSpan UltimoEnvioTemplateProgramado { get; set; }
        public TimeSpan UltimoEnvioListaOFF { get; set; }
        public DateTime AguardaBip { get; set; }
        public LogInner InfoLog { get; set; }
        public DispositivoLeitor Leitor1 { get; set; }
        public DispositivoLeitor Leitor2 { get; set; }
        public int BotaoExterno { get; set; }
        public int ReleBotaoExterno { get; set; }
        public DateTime AguardaGiro { get; set; }
        /// <summary>
        /// Starts from the `Utils.AGUARDA_MENSAGEM` default and is exposed through `TempoMensagem`.
        /// </summary>
        float tempoMensagem = Utils.AGUARDA_MENSAGEM;
        /// <summary>
        /// During the daylight-saving window, with both ends inclusive and compared against the
        /// local clock, the getter adds 60 to the stored offset. For example, a stored -180 reads
        /// as -120 inside the window. The setter always stores the base value, so the adjustment is
        /// never applied twice.
        /// </summary>
        public short Gmt
        {
            get
            {
                if (DateTime.Now >= InicioHorarioVerao && DateTime.Now <= FimHorarioVerao)
                {
                    return Convert.ToInt16(gmt + 60);
                }
                else
                {
                    return gmt;
                }
            }
            set
            {
                gmt = value;
            }
        }
        public SolicitarSenha SolicitarSenha { get; set; }
        public byte PadraoCartao { get; set; }
        public byte Cartao_Especial { get; set; }
        public int TentativasEnvioComando { get; set; }
        public int CountBipsRevista { get; set; }
        public int TempoAguardaSenha { get; set; }
        public int TempoAguardaAcessoFuncao { get; set; }
        public bool EventoLiberaAcesso { get; set; }
        public bool AguardandoNotificacao { get; set; }
        public bool EnviarListaConfiguracao { get; set; }
        public byte MsgNumber
        {
            get
            {
                return msgNumber;
            }
            set
            {
                msgNumber = value;
            }
        }
        public string Funcao { get; set; }
        /// <summary>
        /// Holds the driver's current state-machine step. It starts as the `SolicitaDataHora`
        /// singleton.
        /// </summary>
        public AbstractEstados EstadoAtual
        {
            get
            {
                return estadoAtual;
            }
            set
            {
                try
                {
                    estadoAtual = value;
                }
                catch (Exception)
                {
                }
            }
        }
        public AcionarRele AcionarReles
        {
            get
            {
                return acionarReles;
            }
            set
            {
                acionarReles = value;
            }
        }
        public AbstractEstados ProximoEstado { get; set; }
        public AbstractEstados ProximoEstadoRele { get; set; }
        public AbstractEstados EstadoAnterior { get; set; }
        public AbstractEstados EstadoSubsequente { get; set; }

        public AbstractEstados EstadoSubsequentePingOnLine { get; set; }

        public FormatoCartao FormatoCartao { get; set; }
        public int TempoBurla { get; set; }
        public byte[] Pacote { get; set; }
        public bool Biometrico { get; set; }
        public bool Identificacao { get; set; }
        public bool UmaDigitalPorPessoa { get; set; }
        public bool Verificacao { get; set; }
        public byte TecnologiaBio { get; set; }
        public DependenteAutorizador DependenteAutorizador { get; set; }
        public Configuracao Configuracao { get; set; }
        public AcessoAtual AcessoAtual { get; set; }
        public Firmware Firmware { get; set; }
        public List<Bilhete> Bilhetes { get; set; }
        public List<Bilhete> BilhetesOff { get; set; }
        public List<BilheteBio> BilhetesBio { get; set; }
        public List<Feriado> Feriados { get; set; }
        public List<CartaoAcesso> ListaCartoes { get; set; }
        public List<MensagemAcesso> Mensagens { get; set; }
        public List<DispositivoLeitor> Leitores { get; set; }
        public List<DispositivoEntrada> dspEntrada { get; set; }
        public List<DispositivoSaida> dspSaida { get; set; }
        public ManutencaoTemplate Templates { get; set; }
        public ConfigAutomaticas ConfigAutomaticas { get; set; }
        public ConfigRecebidas ConfigAutomaticasTemplates { get; set; }
        public List<AlteracoesSenior> EventoAtualizacoes = new List<AlteracoesSenior>();
        public byte[] ChaveCFG { get; set; }
        public byte TipoChave { get; set; }
        public byte Bloco { get; set; }
        public bool Conectado { get; set; }
        /// <summary>
        /// Each assignment writes the new bio state's type name to this device's log before it is
        /// stored. A value must therefore be supplied, because its type is read.
        /// </summary>
        public AbstractRequisicaoBio EstadoBio
        {
            get
            {
                return estadoBio;
            }
            set
            {
                Log.GetInstance().GravarLogInner(this, value.GetType().Name.ToString(), false);
                estadoBio = value;
            }
        }
        public int TentativasBio { get; set; }
        public int QuantidadeTemplates { get; set; }
        public int QuantidadeBilhetesOff { get; set; }
        public bool tecladoHabilitado { get; set; }
        public byte[] PacoteListaOffLine { get; set; }
        public float TempoMensagem
        {
            get
            {
                return tempoMensagem;
            }
            set
            {
                tempoMensagem = value;
            }
        }
        public int PosicaoListaAcesso { get; set; }
        public Sentido Sentido { get; set; }
        public int qtdBiometrias { get; set; }
        #endregion
        #region Instanciar Classes
        public AbstractInner()
        {
            InicializarPropriedades();
        }


        /// <summary>
        /// Instancia todas propriedades
        /// </summary>
        private void InicializarPropriedades()
        {
            // All four main state slots start at the date/time request step, so a new device first
            // synchronises its clock. `EstadoSubsequente` instead starts at the firmware request.
            EstadoAtual = SolicitaDataHora.getInstance();
            ProximoEstado = SolicitaDataHora.getInstance();
            ProximoEstadoRele = SolicitaDataHora.getInstance();
            EstadoAnterior = SolicitaDataHora.getInstance();

            EstadoSubsequente = SolicitarFirmware.getInstance();
            EstadoSubsequentePingOnLine = SolicitaDataHora.getInstance();
            // These template and ping timers start at construction time, so timeouts measured from
            // them count from when the device object was created.
            AguardaPingOnLine = DateTime.Now;
            AguardaEnvioTemplate = DateTime.Now;
            AguardaVerificacaoEnvioTemplate = DateTime.Now;
            AguardaGravacaoTemplate = DateTime.Now;

            Configuracao = new Configuracao();
            Firmware = new Firmware();

            Bilhetes = new List<Bilhete>();
            BilhetesOff = new List<Bilhete>();
            BilhetesBio = new List<BilheteBio>();

            Feriados = new List<Feriado>();

            AcessoAtual = new AcessoAtual();
            DependenteAutorizador = new DependenteAutorizador();

            ListaCartoes = new List<CartaoAcesso>();

            Templates = new ManutencaoTemplate();
            // Starts at 2 templates.
            QuantidadeTemplates = 2;

            EventoAtualizacoes = new List<AlteracoesSenior>();

            AguardaTemplate = DateTime.Now;
            TratarDispositivo = new TratadorDispositivo();
            InfoLog = new LogInner();

            dspEntrada = new List<DispositivoEntrada>();
            dspSaida = new List<DispositivoSaida>();
            // Defaults of 1 for both block and key type, plus a six-byte key buffer, are used
            // until the configuration replaces them.
            Bloco = 1;
            TipoChave = 1;
            ChaveCFG = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        }
        #endregion

        #region Método Abstratos
        public abstract bool MonitorarAcesso();
        public abstract void MontaConfiguracaoEquipamento();

        public abstract void ProximoEstadoOnline();
        public abstract bool LiberarAcessoEquipamento(ref ComunicacaoInner comunicacao);
        public abstract bool LiberarGiroEquipamento(ref ComunicacaoInner comunicacao);

        public abstract void DefinirEstadoMensagemAcessoLiberado();
        public abstract void ValidaDirecaoOffline(NotificacaoAcesso notificacao);
        public abstract void ValidaDirecaoOnline(NotificacaoAcesso notificacao);
        public abstract void DefinirFuncaoDefaultLeitorBio();
        public abstract void InverterDirecao();
        public abstract byte[] EnviarMensagensApresentacaoMudancaOnOff(string msgEntrada, string msgSaida, byte eventoSeta, bool exibeHora);
        public abstract void LiberarAcessoDSPSaida();
        public abstract void FinalizarLiberacaoAcessoDSPSaida();
        #endregion

        #region Métodos
        /// <summary>
        /// Verifica os templates pendentes de envio e de exclusão
        /// </summary>
        public void VerificarPendenciasTemplates()
        {
            // Replaces both pending lists with fresh database reads for this device number and
            // biometric technology. An event is queued only when its list is non-empty. Because
            // `Add` does not check for an entry that is already there, repeated calls queue the
            // same event again.
            Templates.TemplatesEnvio = TemplateDAO.getInstance().ListarTemplates(Numero, false, (int)TecnologiaBio);

            if (Templates.TemplatesEnvio.Count > 0)
            {
                EventoAtualizacoes.Add(AlteracoesSenior.EventoEnviarTemplate);
            }
            Templates.CartoesExclusao = TemplateExclusaoDao.getInstance().ListarCartoes(Numero);

            if (Templates.CartoesExclusao.Count > 0)
            {
                EventoAtualizacoes.Add(AlteracoesSenior.EventoExcluirTemplate);
            }
        }
       
        /// <summary>
        /// A search happens only when the configured random-search percentage is above zero and
        /// `PessoaEscolhida` selects the person. So a forced `REVISTAR` is ignored when the
        /// percentage is 0.
        /// </summary>
        public bool Revistar()
        {

            if (Configuracao.RevistaAleatoria > 0 && PessoaEscolhida())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Treats the access as an exit when the reader only allows exit (direction 2) or when the
        /// complement code is 67. A reader with direction 0 and level control also counts as an
        /// exit when the person's level already equals the reader's next level. Any exception, such
        /// as a missing current reader, is reported as "not an exit".
        /// </summary>
        public bool SentidoSaida()
        {
            try
            {


                if (AcessoAtual.LeitorAtual.Direcao == 2 || AcessoAtual.Complemento == 67)
                {
                    return true;
                }
                if (AcessoAtual.LeitorAtual.Direcao == 0 && AcessoAtual.LeitorAtual.Nivel == true)
                {
                    if (AcessoAtual.NivelPessoa == AcessoAtual.LeitorAtual.ProximoNivel)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// `REVISTAR` always selects the person. `SORTEAR` draws x from 0..99 and selects when x
        /// &lt;= the percentage. With a percentage of 10, x values 0 through 10 qualify, which is
        /// 11 of 100 outcomes. Any other revista mode never selects.
        /// </summary>
        public bool PessoaEscolhida()
        {
            if (AcessoAtual.Revista == RevistaAleatoria.REVISTAR)
            {
                return true;
            }
            if (AcessoAtual.Revista == RevistaAleatoria.SORTEAR)
            {
                int x;
                lock (sorteioRevista)
                {
                    x = sorteioRevista.Next(100);
                }
                if (x <= Configuracao.RevistaAleatoria)
                {
                    return true;
                }
            }
            return false;
        }

        public override string ToString()
        {
            return Numero + " " + Descricao;
        }

        public void TratarMensagemDisplay(int subRetorno, string mensagemPadrao)
        {
            // Uses the first configured message whose event equals the sub-return code, and
            // otherwise the given default. `Mensagens` is not created by the constructor, so it
            // must be assigned before this is called.
            MensagemAcesso m = Mensagens.Find(a => a.Evento == subRetorno);

            if (m != null)
            {
                AcessoAtual.Mensagem = m.Mensagem;
            }
            else
            {
                AcessoAtual.Mensagem = mensagemPadrao;
            }
        }

        /// <summary>
        /// Writes into `msg` from `inicio` through `fim` inclusive, and the buffer must be long
        /// enough for that range. When date/time is shown, `msg[inicio]` gets the 254 marker,
        /// positions inicio+1..inicio+16 get spaces, and the text then starts at inicio+16. For
        /// example, with inicio=0 and fim=31 the text fills bytes 16..31. Text shorter than the
        /// range is padded with spaces (32), and longer text is cut off at `fim`.
        /// </summary>
        public void MontarMensagemUtilizada(string msgEntrada, ref byte[] msg, int inicio, int fim, bool exibeDataHora)
        {
            if (exibeDataHora)
            {
                int tamDataHora = inicio + 16;
                msg[inicio] = 254;

                for (int i = inicio + 1; i <= tamDataHora; i++)
                {
                    msg[i] = 32;
                }
                inicio = inicio + 16;
            }

            char[] nomeEntrada = msgEntrada.ToString().ToCharArray();

            int cont = 0;

            for (int i = inicio; i <= fim; i++)
            {
                // Each char is converted to a single byte, so only characters with codes 0..255
                // fit. Others make `Convert.ToByte` throw.
                msg[i] = Convert.ToByte(nomeEntrada.Length > cont ? nomeEntrada[cont] : 32);
                cont++;
            }

        }

        /// <summary>
        /// Biometric devices route the relay step into the biometric request state and start a new
        /// `ModeloBio` sub-state, which is logged by the `EstadoBio` setter. Other devices go
        /// straight to input configuration.
        /// </summary>
        public void DefinirProximoEstadoRele()
        {
            if (Biometrico)
            {
                ProximoEstadoRele = RequisicaoBio.getInstance();
                EstadoBio = new Requisicao.ModeloBio();
            }
            else
            {
                ProximoEstadoRele = ConfigurarEntradas.getInstance();
            }
        }

        /// <summary>
        /// Complement codes 1, 10 and 110 form one group, and every other code forms the other.
        /// Their meaning swaps with the turnstile orientation. With `Direita`, complement 10 gives
        /// direction 0 and complement 5 gives 1. With any other orientation, complement 10 gives 1
        /// and complement 5 gives 0.
        /// </summary>
        public void ValidaDirecaoCatraca(NotificacaoAcesso notificacao)
        {
            if (Sentido == Sentido.Direita)
            {
                if (AcessoAtual.Complemento == 1 || AcessoAtual.Complemento == 10 || AcessoAtual.Complemento == 110)
                {
                    notificacao.Direcao = 0;
                }
                else
                {
                    notificacao.Direcao = 1;
                }
            }
            else
            {
                if (AcessoAtual.Complemento == 1 || AcessoAtual.Complemento == 10 || AcessoAtual.Complemento == 110)
                {
                    notificacao.Direcao = 1;
                }
                else
                {
                    notificacao.Direcao = 0;
                }
            }
        }
        /// <summary>
        /// In online mode, a normal access records when the notification was sent and sets
        /// `AguardandoNotificacao`, so the caller can time out waiting for the reply. An access
        /// that follows a release through a digital output does not notify. It clears
        /// `EventoLiberaAcesso`, records whether the person gave up or passed, and resets the
        /// output status to 0. In offline mode the access is stored locally, and `AguardaMensagem`
        /// restarts the display timer. Every path logs the current message number.
        /// </summary>
        public void NotificarAcesso(modoComunicacao modo)
        {

            if (modo == modoComunicacao.MODO_ON_LINE)
            {
                if (!EventoLiberaAcesso)
                {
                    AguardaTempoRespostaNotificacao = DateTime.Now;
                    AguardandoNotificacao = true;
                    Senior.getInstance().NotificaAcessoOnLine(this);

                }
                else
                {
                    EventoLiberaAcesso = false;

                    if (AcessoAtual.RetornoAcesso == SubRetornoSenior.DesistenciaAcesso)
                        Senior.getInstance().GravarInformacao(this, "Desistência de acesso, após a liberação por saída digital");
                    else
                        Senior.getInstance().GravarInformacao(this, "Acesso realizado, após a liberação por saída digital");

                    Senior.getInstance().AtualizarStatus_dspSaida(this, 0);
                }
            }
            else
            {
                AguardaMensagem = DateTime.Now;
                Senior.getInstance().NotificaAcessoOffLine(this);
            }

            Log.Logs.GravarLogInner(this, "Enviou notificacao " + MsgNumber, false);
        }

        /// <summary>
        /// Entry-only readers choose the level by direction: an exit moves the person to the
        /// reader's next level, and anything else moves them back to the previous level. Every
        /// other reader type always assigns the next level. `Convert.ToByte` throws if the chosen
        /// level is outside 0..255.
        /// </summary>
        public void ValidarNivel(NotificacaoAcesso notificacao)
        {
            if (AcessoAtual.LeitorAtual.Direcao == (byte)Direcao.SomenteEntrada)
            {
                if (notificacao.Direcao == (byte)AccessEventDirection.SAIDA)
                {
                    notificacao.Nivel = Convert.ToByte(AcessoAtual.LeitorAtual.ProximoNivel);
                }
                else
                {
                    notificacao.Nivel = Convert.ToByte(AcessoAtual.LeitorAtual.NivelAnterior);
                }
            }
            else
            {
                notificacao.Nivel = Convert.ToByte(AcessoAtual.LeitorAtual.ProximoNivel);
            }
        }

        /// <summary>
        /// Several card formats share one reader type: bar code and DMP both map to serial bar
        /// code, and both smart-card formats map to serial smart card. Any format not listed falls
        /// through to Wiegand bits.
        /// </summary>
        public byte TipoLeitorApartirCartao(FormatoCartao formato)
        {
            switch (formato)
            {
                case FormatoCartao.CodigoBarras: return (byte)TipoStrippers.CODEBAR_SERIAL;
                case FormatoCartao.DMP: return (byte)TipoStrippers.CODEBAR_SERIAL;
                case FormatoCartao.Wiegand: return (byte)TipoStrippers.WIEGAND;
                case FormatoCartao.WiegandFaciliteCode: return (byte)TipoStrippers.WIEGAND;
                case FormatoCartao.BarrasSerial: return (byte)TipoStrippers.CODEBAR;
                case FormatoCartao.WiegandSemSeparador: return (byte)TipoStrippers.TERCEIRIZADO;
                case FormatoCartao.SmartCardSerialCFG: return (byte)TipoStrippers.SMARTCARD_SERIAL;
                case FormatoCartao.SmartCardSerial: return (byte)TipoStrippers.SMARTCARD_SERIAL;
                default: return (byte)TipoStrippers.WIEGAND_BITS;
            }
        }

        #endregion

    }
}
