/*
 * Drives a turnstile controller as an AbstractInner device. CarregarTorniquete fills reader,
 * relay, card, biometric, timing and template settings from a DispositivoGerenciador record, and
 * MontaConfiguracaoEquipamento turns them into the Configuracao for the hardware. When access is
 * granted, LiberarGiroEquipamento picks which relay to pulse from the reader's direction, the
 * relay mode and the person and reader levels, and records the released side in SensorLiberado.
 * MonitorarAcessoInnerNet then watches the first two bytes of Pacote: a sensor changing to zero
 * stamps Complemento (0 or 1) and notifies the passage, while a timeout reports a withdrawal.
 * ValidaDirecaoOnline and ValidaDirecaoOffline combine Sentido, Complemento and SensorLiberado
 * into the notification's direction, and every step advances the shared state machine by assigning
 * singleton states to EstadoAtual, ProximoEstado and EstadoSubsequente.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallania.Entidades;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoService.LOG;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using RequisicaoBio = DriverAcessoService.Acesso.Estados.RequisicaoBio;
using Acionamento = DriverAcessoService.Acesso.Estados.Enumeradores.Acionamento;
using DriverAcessoService.Acesso.Requisicao;

namespace DriverAcessoService.Acesso.Entidades
{
    /// <summary>
    /// Keeps the last seen sensor bytes and the release timestamps between calls; inherited members
    /// such as Pacote, AcessoAtual, Configuracao and the Estado properties carry the rest of the
    /// per-access state.
    /// </summary>
    public class Torniquete : AbstractInner
    {
        #region "Atributos"
        /// <summary>
        /// Backing field for getInstance, created on the first call and reused afterwards.
        /// </summary>
        private static Torniquete item;
        /// <summary>
        /// Seconds allowed after LiberarAcessoEquipamento before MonitorarAcessoInnerNet reports a
        /// withdrawal while a sensor is still nonzero; loaded from the Tempo_Acionamento1 property
        /// with default 10.
        /// </summary>
        private int aguardaTorniquete;
        /// <summary>
        /// Stamped by LiberarAcessoEquipamento; it is the start point for the aguardaTorniquete
        /// timeout.
        /// </summary>
        private DateTime toniqueteLiberado;
        /// <summary>
        /// sensor1 and sensor2 hold the last bytes read from Pacote so that only changes trigger
        /// handling; sensorLiberado records side 1 or 2 of the last release and feeds
        /// ValidaDirecaoTorniquete.
        /// </summary>
        private byte sensor1, sensor2, sensor3, sensorLiberado;
        private TratadorPropriedadesExtensiveis tratador = new TratadorPropriedadesExtensiveis();
        private TratadorDispositivo tratadorDispositivo = new TratadorDispositivo();

        #endregion

        #region "Construtor"

        public Torniquete()
        {
        }

        /// <summary>
        /// Lazily creates one shared instance. The public constructor still allows separate
        /// instances, and CarregarTorniquete fills whichever instance it is called on.
        /// </summary>
        public static Torniquete getInstance()
        {
            if(item == null)
            {
                item = new Torniquete();
            }

            return item;
        }
        #endregion

        #region "Metodos Get e Set"
        public int AguardaTorniquete
        {
            get { return this.aguardaTorniquete;}
            set { this.aguardaTorniquete= value;}
        }

        public DateTime ToniqueteLiberado
        {
            get { return this.toniqueteLiberado;}
            set { this.toniqueteLiberado= value;}
        }

        public byte Sensor1
        {
            get { return this.sensor1;}
            set { this.sensor1= value;}
        }

        public byte Sensor2
        {
            get { return this.sensor2;}
            set { this.sensor2= value;}
        }

        public byte Sensor3
        {
            get { return this.sensor3;}
            set { this.sensor3= value;}
        }

        public byte SensorLiberado
        {
            get { return this.sensorLiberado;}
            set { this.sensorLiberado= value;}
        }
        #endregion

        #region "Metodos Publicos"

        /// <summary>
        /// Maps Sentido to reader roles: Direita makes reader 1 entry-only and reader 2 exit-only,
        /// and any other Sentido swaps them.
        /// </summary>
        public void DefinirValores()
        {
            if(this.Sentido == Sentido.Direita)
            {
                this.Configuracao.ValorLeitor1 = Convert.ToByte(Operacao.SOMENTE_ENTRADA);
                this.Configuracao.ValorLeitor2 = Convert.ToByte(Operacao.SOMENTE_SAIDA);
            }
            else
            {
                this.Configuracao.ValorLeitor1 = Convert.ToByte(Operacao.SOMENTE_SAIDA);
                this.Configuracao.ValorLeitor2 = Convert.ToByte(Operacao.SOMENTE_ENTRADA);
            }
        }

        #endregion

        #region "Metodos De Interface"
        /// <summary>
        /// Delegates to the InnerNet sensor monitor, which returns true on every path.
        /// </summary>
        public override bool MonitorarAcesso()
        {
            
            return this.MonitorarAcessoInnerNet();
        }

        #endregion

        #region "Metodos Privados"
        /// <summary>
        /// Compares the sensor bytes of the current packet with the stored ones, reports a finished
        /// passage or a timeout through NotificarAcesso, and otherwise keeps the device in
        /// MonitoraTorniquete.
        /// </summary>
        private bool MonitorarAcessoInnerNet()
        {
            // Bytes 0 and 1 of the packet carry the two sensors that drive the decisions below.
            byte s1 = Pacote[0];
            byte s2 = Pacote[1];
            byte s3 = Pacote[2];
            bool retorno = true;

            // Defaults to staying in monitoring; the branches below overwrite it only when a
            // passage or timeout is reported.
            this.EstadoAtual = MonitoraTorniquete.getInstance();
            
            // When sensor 1 changes to zero, the helper notifies and returns false, and this
            // method returns at once without storing s1, so the timeout checks below are skipped.
            // Any other change is simply recorded.
            if(this.Sensor1 != s1)
            {
                if(!this.MonitoraTorniqueteSensor1(s1))
                {
                    return true;
                }

                this.Sensor1 = s1;
            }

            // Same handling for sensor 2: a change to zero ends the call early, and any other
            // change is stored.
            if (this.Sensor2 != s2)
            {
                // Set before the handler runs, so a nonzero change leaves MonitoraTorniquete as
                // the subsequent state; a change to zero overwrites it with
                // AguardaRespostaNotificacao.
                this.EstadoSubsequente = MonitoraTorniquete.getInstance();
                
                if (!this.MonitoraTorniqueteSensor2(s2))
                {
                    return true;
                }

                this.Sensor2 = s2;
            }

            // Both can be zero here only if they were already zero before this packet, since a
            // change to zero returned above; DefinirEstadoMensagemAcessoLiberado zeroes both and
            // stamps AguardaGiro.
            if (s1 == 0 && s2 == 0)
            {
                // Example: AguardaGiro stamped at 10:00:00. A packet at 10:00:02 gives 2 s and
                // keeps monitoring, while one at 10:00:03 gives 3 s and reports the access.
                // Math.Abs makes a backward clock step count the same way.
                if (Math.Abs(DateTime.Now.Subtract(this.AguardaGiro).TotalSeconds) >= 3)
                {
                    this.NotificarAcesso(Estados.Enumeradores.modoComunicacao.MODO_ON_LINE);
                    this.EstadoAtual = AguardaRespostaNotificacao.getInstance();
                }
                else
                {
                    this.EstadoAtual = MonitoraTorniquete.getInstance();
                }
            }
            else
            {
                // With either sensor nonzero, the wait is measured from toniqueteLiberado against
                // aguardaTorniquete. With the default of 10, a sensor still nonzero 10.5 s after
                // release reports a withdrawal, and one at exactly 10 s does not.
                if (Math.Abs(DateTime.Now.Subtract(this.toniqueteLiberado).TotalSeconds) > this.aguardaTorniquete)
                {
                    Log.GetInstance().GravarLogInner(this, "Não girou o torniquete ", true);

                    // A pass approved with random search becomes DesistenciaAcessoRevista; every
                    // other result becomes plain DesistenciaAcesso.
                    if(this.AcessoAtual.RetornoAcesso == SubRetornoSenior.PermitidoComRevistaAleatoria)
                    {
                        this.AcessoAtual.RetornoAcesso = SubRetornoSenior.DesistenciaAcessoRevista;
                    }
                    else 
                    {
                        this.AcessoAtual.RetornoAcesso = SubRetornoSenior.DesistenciaAcesso;
                    }

                    this.NotificarAcesso(Estados.Enumeradores.modoComunicacao.MODO_ON_LINE);
                    this.EstadoAtual = AguardaRespostaNotificacao.getInstance();   
                }
            }

            return retorno;
        }
        
        /// <summary>
        /// A nonzero value returns true so the caller stores it. Zero notifies, moves all three
        /// state slots to AguardaRespostaNotificacao and returns false so the caller stops
        /// processing this packet.
        /// </summary>
        private bool MonitoraTorniqueteSensor2(byte s2)
        {
            bool retorno = false;
            retorno = true;

            if (s2 ==0)
            {
                // Complemento 1 marks a passage ended by sensor 2. ValidaDirecaoOffline and
                // ValidaDirecaoTorniquete read this value to choose the direction, so it is set
                // before the notification.
                this.AcessoAtual.Complemento = 1;
                this.NotificarAcesso(Estados.Enumeradores.modoComunicacao.MODO_ON_LINE);
                this.EstadoSubsequente = AguardaRespostaNotificacao.getInstance();
                this.EstadoAtual = AguardaRespostaNotificacao.getInstance();
                this.ProximoEstado = AguardaRespostaNotificacao.getInstance();
                retorno = false;
            }

            return retorno;
        }

        /// <summary>
        /// Works like the sensor 2 handler but sets Complemento 0, and it leaves EstadoSubsequente
        /// unchanged.
        /// </summary>
        private bool MonitoraTorniqueteSensor1(byte s1)
        {
            bool retorno = true;

            if (s1 == 0)
            {
                // Complemento 0 is not among the values ValidaDirecaoOffline and
                // ValidaDirecaoTorniquete test, so it selects the opposite direction from a sensor
                // 2 finish.
                this.AcessoAtual.Complemento = 0;
                this.NotificarAcesso(Estados.Enumeradores.modoComunicacao.MODO_ON_LINE);
                this.EstadoAtual = AguardaRespostaNotificacao.getInstance();
                this.ProximoEstado = AguardaRespostaNotificacao.getInstance();
                retorno = false;
            }

            return retorno;
        }

        /// <summary>
        /// Builds the hardware configuration in two parts. It first sets relays by automatic mode
        /// and firmware version, and then it sets the reader enabling and proximity defaults, which
        /// run in every mode.
        /// </summary>
        public override void MontaConfiguracaoEquipamento()
        {

            // Emergency uses relay codes 2 and 3 and clears bytes 4 and 5 of Buffer100; the normal
            // and blocked branches are skipped.
            if (this.ConfigAutomaticas == ConfigAutomaticas.EMERGENCIA)
            {
                this.Configuracao.Acionamento1 = 2;
                this.Configuracao.Acionamento2 = 3;
                this.Configuracao.Buffer100[4] = 0;
                this.Configuracao.Buffer100[5] = 0;
            }
            else if (this.ConfigAutomaticas == ConfigAutomaticas.BLOQUEADO)
            {                
                this.Configuracao.BloquearDispositivo();
            }
            else
            {

                // Firmware below major version 5 gets fixed relay codes 2 and 3 with pulse times
                // of 1 and does not call DispositivoNormal.
                if (this.Firmware.VersaoAlta < 5)
                {
                    this.Configuracao.Acionamento1 = 2;
                    this.Configuracao.Acionamento2 = 3;
                    this.Configuracao.TempoAcionamento1 = 1;
                    this.Configuracao.TempoAcionamento2 = 1;
                }
                else
                {
                    // Level-controlling relay modes use code 8 for the first relay. Other modes
                    // keep the Acionamento1 and Acionamento2 values loaded by CarregarTorniquete.
                    if ((this.AcionarReles == AcionarRele.TorniqueteUmLeitorControlaNivel) || (this.AcionarReles == AcionarRele.Torniquete6))
                    {
                        this.Configuracao.Acionamento1 = 8;
                        this.Configuracao.Acionamento2 = 3;
                    }

                    // For Esquerda, reader values 1 and 2 are exchanged and any other value is
                    // left as it is. The swap acts on the values already stored, so running this
                    // twice without reloading restores the originals.
                    if (this.Sentido == Sentido.Esquerda)
                    {
                        switch (this.Configuracao.ValorLeitor1)
                        {
                            case 1:
                                {
                                    this.Configuracao.ValorLeitor1 = 2;
                                    break;
                                }
                            case 2:
                                {
                                    this.Configuracao.ValorLeitor1 = 1;
                                    break;
                                }
                        }

                        switch (this.Configuracao.ValorLeitor2)
                        {
                            case 1:
                                {
                                    this.Configuracao.ValorLeitor2 = 2;
                                    break;
                                }
                            case 2:
                                {
                                    this.Configuracao.ValorLeitor2 = 1;
                                    break;
                                }
                        }
                    }
                    this.Configuracao.DispositivoNormal();
                }
            }

            // Wiegand formats enable both readers; every other format passes false as the first
            // flag.
            if (this.FormatoCartao == FormatoCartao.Wiegand || this.FormatoCartao == FormatoCartao.WiegandFaciliteCode)
            {
                this.Configuracao.Habilitar2Leitores(true, true);
            }
            else
            {
                this.Configuracao.Habilitar2Leitores(false, true);
            }

            // Every format except bar code gets default proximity function 10.
            if (this.FormatoCartao != FormatoCartao.CodigoBarras)
            {
                this.Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 10;
            }
        }
        
        /// <summary>
        /// Emergency queues relay 1 and then relay 2, and DefinirProximoEstadoRele continues the
        /// chain. Otherwise biometric devices go to the biometric request with a new ModeloBio, and
        /// all other devices go to ConfigurarEntradas.
        /// </summary>
        public override void ProximoEstadoOnline()
        {
            if (this.ConfigAutomaticas == ConfigAutomaticas.EMERGENCIA)
            {
                this.ProximoEstado = AcionarRele1.getInstance();
                this.EstadoSubsequente = AcionarRele2.getInstance();
                this.DefinirProximoEstadoRele();
            }
            else
            {
                if (this.Biometrico == true)
                {
                    this.ProximoEstado = RequisicaoBio.getInstance();
                    // A new ModeloBio on each call, so EstadoBio starts without state from an
                    // earlier request.
                    this.EstadoBio = new Requisicao.ModeloBio();
                }
                else
                {
                    this.ProximoEstado = ConfigurarEntradas.getInstance();
                }
            }
        }

        /// <summary>
        /// Moves to LiberaGiro and stamps toniqueteLiberado, which starts the aguardaTorniquete
        /// countdown checked in MonitorarAcessoInnerNet. It returns true without sending anything.
        /// </summary>
        public override bool LiberarAcessoEquipamento(ref ComunicacaoInner comunicacao)
        {
            bool retorno = true;
            this.EstadoAtual = LiberaGiro.getInstance();
            this.toniqueteLiberado = System.DateTime.Now;
            return retorno;
        }

        /// <summary>
        /// Sends the relay pulse for a granted access. The number passed to EnviarDados is the
        /// relay, 1 or 2, and SensorLiberado stores 1 or 2 for ValidaDirecaoTorniquete.
        /// </summary>
        public override bool LiberarGiroEquipamento(ref ComunicacaoInner comunicacao)
        {
            try
            {
                bool retorno = false;

                // When EventoLiberaAcesso is set, relay 1 fires now and relay 2 follows through
                // AcionarRele2 before the green light. FinalizarLiberacaoAcessoDSPSaida clears the
                // flag.
                if (this.EventoLiberaAcesso == true)
                {
                    this.EstadoAtual = AguardarComando.getInstance();
                    this.ProximoEstado = AcionarRele2.getInstance();
                    this.EstadoSubsequente = LigarLuzVerde.getInstance();
                    this.SensorLiberado = 1;
                    retorno = comunicacao.EnviarDados(this.IP, 1);
                }
                else
                {
                    if (this.AcionarReles == AcionarRele.TorniqueteUmLeitorControlaNivel)
                    {
                        retorno = this.LiberarDoisReles(ref comunicacao);
                    }
                    else if (this.AcionarReles == AcionarRele.Torniquete6)
                    {
                        retorno = this.LiberarDoisReles6(ref comunicacao);
                    }
                    else
                    {  
                        // Reader direction 0 goes through the level logic of LiberarDoisReles.
                        // Direction 1 pulses relay 1 and records side 1, and any other direction
                        // pulses relay 2 and records side 2.
                        if (this.AcessoAtual.LeitorAtual.Direcao == 0)
                        {
                            retorno = this.LiberarDoisReles(ref comunicacao);
                        }
                        else
                        {
                            this.EstadoAtual = AguardarComando.getInstance();
                            this.ProximoEstado = LigarLuzVerde.getInstance();
                            // Within this method, only this branch restarts AguardaGiro; the
                            // release-event and level-based paths leave it unchanged.
                            this.AguardaGiro = System.DateTime.Now;

                            if (this.AcessoAtual.LeitorAtual.Direcao == 1)
                            {
                                this.SensorLiberado = 1;
                                retorno = comunicacao.EnviarDados(this.IP, 1);
                            }
                            else
                            {
                                this.SensorLiberado = 2;
                                retorno = comunicacao.EnviarDados(this.IP, 2);
                            }
                        }
                    }
                }

                return retorno;
            }
            catch (Exception e)
            {
                Log.GetInstance().GravaLogException(e);
                // A failure moves the device to Reconectar and reports false, so the state machine
                // does not stay in the release flow.
                EstadoAtual = Reconectar.getInstance();
                return false;
            }
        }

        /// <summary>
        /// Prepares the wait for rotation after the granted message. A short beep comes next, and
        /// both stored sensors are zeroed so that the next nonzero packet counts as a change.
        /// AguardaGiro is restarted for the 3-second check, and the firmware decides which monitor
        /// runs.
        /// </summary>
        public override void DefinirEstadoMensagemAcessoLiberado()
        {
            this.ProximoEstado = BipCurto.getInstance();
            this.EstadoAtual = AguardarComando.getInstance();
            this.Sensor1 = 0;
            this.Sensor2 = 0;
            this.AguardaGiro = System.DateTime.Now;
            this.DefinirFormaDeMonitoramento();
        }

        /// <summary>
        /// Firmware major version 5 and above is watched by MonitoraCatraca and older firmware by
        /// MonitoraTorniquete, the same version split used in MontaConfiguracaoEquipamento.
        /// </summary>
        private void DefinirFormaDeMonitoramento()
        {
            if (this.Firmware.VersaoAlta >= 5)
            {
                this.EstadoSubsequente = MonitoraCatraca.getInstance();
            }
            else
            {
                this.EstadoSubsequente = MonitoraTorniquete.getInstance();
            }
        }

        #endregion

        #region "Metodos Load dispositivo"

        /// <summary>
        /// Fills this instance from a device record and returns it. Sentido is read before the
        /// reader values and Leitor1 and Leitor2 are derived from it, and DefinirFormatarCartao
        /// sets FormatoCartao before that value is used for the card format and the bar-code
        /// special types. Exceptions are rethrown to the caller.
        /// </summary>
        public Torniquete CarregarTorniquete(DispositivoGerenciador dispositivo)
        {
            try
            {
                // The device id serves as both Dispositivo and Numero. Numero keys the template,
                // holiday and error-message lookups below.
                this.Dispositivo = dispositivo.DeveciId;
                this.Numero = dispositivo.DeveciId;
                this.IP = dispositivo.Ip;
                this.Descricao = dispositivo.Descricao;
                this.Leitores = this.tratador.BuscarLeitores(dispositivo);
                this.dspEntrada = this.tratador.BuscarDspEntrada(dispositivo);
                this.dspSaida = this.tratador.BuscarDspSaida(dispositivo);
                this.Mensagens = dispositivo.MessagemAcesso;
                this.StrMensagemPadrao = dispositivo.MensagemPadrao;
                this.Gmt = dispositivo.Gmt;
                this.TempoBurla = dispositivo.TempoBurla;
                // The keypad is enabled only when the device does not block it and a reader with
                // Tecnologia 5 is registered.
                DispositivoLeitor cartaoLeitor = this.Leitores.Find(delegate(DispositivoLeitor a) { return a.Tecnologia == 5; });

                this.tecladoHabilitado = !dispositivo.BloqueiaTeclado && cartaoLeitor != null;
                
                this.PadraoCartao = this.tratador.BuscarPadraoCartao(dispositivo.PropriedadesExtensiveis);
                this.Cartao_Especial = this.tratador.BuscarCartaoEspecial(dispositivo.PropriedadesExtensiveis);                
                // Each load resets automatic configuration to NORMAL, which drops any emergency or
                // blocked mode.
                this.ConfigAutomaticas = ConfigAutomaticas.NORMAL;
                this.InicioHorarioVerao = dispositivo.InicioHorarioVerao;
                this.FimHorarioVerao = dispositivo.FimHorarioVerao;
                this.Sentido = this.tratador.BuscarSentido(dispositivo.PropriedadesExtensiveis);
                this.SolicitarSenha = this.tratador.BuscarSolicitarSenha(dispositivo.PropriedadesExtensiveis);
                this.Negar_Acesso_revista = this.tratador.BuscarNegarAcessoRevista(dispositivo.PropriedadesExtensiveis);
                this.TempoMSGNegarRevista = this.tratador.BuscarTempoNegarAcessoRevista(dispositivo.PropriedadesExtensiveis);
                this.TempoAguardaSenha = this.tratador.BuscarAguardaSenha(dispositivo.PropriedadesExtensiveis);
                this.tratadorDispositivo.CarregarDadosBiometricos(this, dispositivo);
                this.Configuracao.Acionamento1 = (int)this.tratador.BuscarAcionamento(dispositivo.PropriedadesExtensiveis, Acionamento.AcionaRegistrarEntrada, IdentificacaoPropriedades.Acionamento1);
                this.Configuracao.Acionamento2 = (int)this.tratador.BuscarAcionamento(dispositivo.PropriedadesExtensiveis, Acionamento.AcionaRegistrarSaida, IdentificacaoPropriedades.Acionamento2);
                this.Configuracao.TempoAcionamento1 = this.tratador.BuscarTempoAcionamento(dispositivo.PropriedadesExtensiveis, IdentificacaoPropriedades.Tempo_Acionamento1, 10);
                // The second relay's pulse time is fixed at 1 instead of being read from
                // properties.
                this.Configuracao.TempoAcionamento2 = 1;
                this.Configuracao.DadosOnlineDataHora = 1;
                this.AcionarReles = this.tratador.BuscarAcionamentoRele(dispositivo.PropriedadesExtensiveis);       
                this.Configuracao.NumDigitosVariaveisAceitos = this.tratador.BuscarDigitosVariaveis(dispositivo.PropriedadesExtensiveis);
                this.tratadorDispositivo.DefinirFormatarCartao(this, dispositivo);
                this.Configuracao.FormatoCartao = this.TipoLeitorApartirCartao(this.FormatoCartao);                
               
                // Reader values and Leitor1 and Leitor2 are derived only when at least one reader
                // of Tecnologia 1, 2 or 3 exists. DefinirLeitor1 depends on that, because it
                // indexes the first match.
                if ((this.Leitores.Count > 0) && (this.Leitores.FindAll(delegate(DispositivoLeitor a){return(a.Tecnologia == 1 || a.Tecnologia == 2)|| a.Tecnologia == 3;}).Count > 0))
                {
                    this.Configuracao.ValorLeitor1 = tratadorDispositivo.BuscarValorLeitor(Leitores, 1, this.Sentido,false);
                    this.Configuracao.ValorLeitor2 = tratadorDispositivo.BuscarValorLeitor(Leitores, 2, this.Sentido,false);                                  
                    this.Leitor1 = DefinirLeitor1(this.Sentido, Leitores);
                    this.Leitor2 = DefinirLeitor2(this.Sentido, Leitores);
                }
                else if((Leitores == null) || (Leitores.FindAll(delegate(DispositivoLeitor a){return(a.Tecnologia == 4);}).Count <= 0))
                {
                    // Reached when no reader of Tecnologia 1 to 3 exists and none of Tecnologia 4
                    // either. The problem is reported through GravarInformacao and logged, and
                    // loading then continues.
                    Senior.getInstance().GravarInformacao(this, string.Format("O equipamento (dispositivo de código: {0})  precisa de pelo menos 1 leitor de cartão (prox, barras ou smart) cadastrado no sistema da Senior.", this.Numero));
                    Log.GetInstance().GravaLogException(new Exception(String.Format("O equipamento (dispositivo de código: {0}) precisa de pelo menos 1 leitor código de cartão cadastrado no sistema da Senior.", this.Numero)));
                }

                this.VerificarPendenciasTemplates();
                this.tratador.BuscarPercentualRevistaAleatoria(this, dispositivo.PropriedadesExtensiveis);
                this.Templates.CartoesSemDigital = DriverAcessoBrimeno.DAO.DA.TemplateDAO.getInstance().CartoesPessoasSemDigitais(this.Numero);                
                // Reads the same Tempo_Acionamento1 property and default 10 as TempoAcionamento1;
                // here the value becomes the rotation timeout in seconds for
                // MonitorarAcessoInnerNet.
                this.aguardaTorniquete = this.tratador.BuscarTempoAcionamento(dispositivo.PropriedadesExtensiveis, IdentificacaoPropriedades.Tempo_Acionamento1, 10);                
                this.Feriados = FeriadosDAO.getInstance().CarregarFeriados(this.Numero);
                // DMP cards force special bar-code type 2; every other format uses
                // Cartao_Especial.
                this.Configuracao.TiposEspeciaisCodigoBarras = (this.FormatoCartao == FormatoCartao.DMP) ? (byte)2: (byte)this.Cartao_Especial;
                this.ListaCartoes = DriverAcessoBrimeno.DAO.DA.CartaoDao.getInstance().Listar(dispositivo.DeveciId);                
                this.Templates.TemplatesBase = DriverAcessoBrimeno.DAO.DA.TemplateDAO.getInstance().ListarTemplates(this.Numero, (int)this.TecnologiaBio);                
                this.Bloco = this.tratador.BuscarBloco(dispositivo.PropriedadesExtensiveis);
                this.TipoChave = this.tratador.BuscarChave(dispositivo.PropriedadesExtensiveis);
                this.ChaveCFG = this.tratador.BuscarchaveAcesso(dispositivo.PropriedadesExtensiveis);               
                
                return this;
            }
            catch (Exception e)
            {
                throw e;
            }
        }        
  
        /// <summary>
        /// Among readers of Tecnologia 1 to 3, exactly two gives the one with the higher ReaderId,
        /// which is the second in list order on a tie. Any other count gives null.
        /// </summary>
        private DispositivoLeitor DefinirLeitor2(Sentido sentido, List<DispositivoLeitor> leitoresCracha)
        {
            leitoresCracha = leitoresCracha.FindAll(delegate(DispositivoLeitor a) { return (a.Tecnologia == 1 || a.Tecnologia == 2) || a.Tecnologia == 3; });

            if (leitoresCracha.Count == 2)
            {
                if (leitoresCracha[0].ReaderId > leitoresCracha[1].ReaderId)
                return leitoresCracha[0];
                else
                    return leitoresCracha[1];

            }
            return null;
        }

        /// <summary>
        /// With exactly two readers of Tecnologia 1 to 3, this gives the lower ReaderId, or the
        /// first on a tie; ReaderIds 7 and 3 give 3 here and 7 in DefinirLeitor2. With one, or
        /// three or more, it gives the first match in list order. Zero matches throw on the index.
        /// </summary>
        private DispositivoLeitor DefinirLeitor1(Sentido sentido, List<DispositivoLeitor> leitoresCracha)
        {            
            leitoresCracha = leitoresCracha.FindAll(delegate(DispositivoLeitor a) { return(a.Tecnologia == 1 || a.Tecnologia == 2)|| a.Tecnologia == 3; });

            if (leitoresCracha.Count == 2)
            {
                if (leitoresCracha[0].ReaderId > leitoresCracha[1].ReaderId)
                    return leitoresCracha[1];
                else
                    return leitoresCracha[0];
            }

            return leitoresCracha[0];
        }

        #endregion  

        #region "Metodos de Entrada e Saida"

        /// <summary>
        /// Offline direction comes from Complemento alone. Values 1, 10, 110 and 12 give direction
        /// 1 for Esquerda and 0 for any other Sentido, and every other value, including the 0 set
        /// by sensor 1, gives the opposite.
        /// </summary>
        public override void ValidaDirecaoOffline(NotificacaoAcesso notificacao)
        {
            if(this.Sentido == Sentido.Esquerda)
            {
                if ((this.AcessoAtual.Complemento == 1) || (this.AcessoAtual.Complemento == 10) || (this.AcessoAtual.Complemento == 110) || (this.AcessoAtual.Complemento == 12))
                {
                    notificacao.Direcao = 1;
                }
                else
                {
                    notificacao.Direcao = 0;
                }
            }
            else
            {
                if ((this.AcessoAtual.Complemento == 1) || (this.AcessoAtual.Complemento == 10) || (this.AcessoAtual.Complemento == 110) || (this.AcessoAtual.Complemento == 12))
                {
                    notificacao.Direcao = 0;
                }
                else
                {
                    notificacao.Direcao = 1;
                }
            }
        }

        /// <summary>
        /// Online direction comes from the reader. 0 defers to the sensor-based
        /// ValidaDirecaoTorniquete, 2 gives 0, and every other value gives 1.
        /// </summary>
        public override void ValidaDirecaoOnline(NotificacaoAcesso notificacao)
        {
            if (this.AcessoAtual.LeitorAtual.Direcao == 0)
            {
                ValidaDirecaoTorniquete(notificacao);
            }
            else if (this.AcessoAtual.LeitorAtual.Direcao != 2)
            {
                notificacao.Direcao = 1;
            }
            else
            {
                notificacao.Direcao = 0;
            }
        }

        /// <summary>
        /// Has no body, so inversion requests change nothing for this device.
        /// </summary>
        public override void InverterDirecao()
        {
        }
        #endregion

        #region "Metodos de Apresentacao de Mensagem"
        /// <summary>
        /// Builds the 77-byte presentation payload. The entry text goes into the range 0 to 31 and
        /// the exit text into 32 to 63, bytes 64 through 75 are filled with 255, and the arrow
        /// event goes in the last byte, 76.
        /// </summary>
        public override byte[] EnviarMensagensApresentacaoMudancaOnOff(string msgEntrada, string msgSaida, byte eventoSeta,bool exibeHora)
        {
            byte[] buffer = new byte[77];
            this.MontarMensagemUtilizada(msgEntrada, ref buffer,0,31,exibeHora);
            this.MontarMensagemUtilizada(msgSaida, ref buffer, 32, 63,exibeHora);

            for (int i = 64; i < 76; i++)
            {
                buffer[i] = 255;
            }

            buffer[76] = eventoSeta;
            return buffer;

        }

        #endregion

        #region "Metodos De Biometria"

        /// <summary>
        /// For biometric devices, this disables master-card release and on-device enrollment and
        /// sets the sensor default from the direction of the Tecnologia 4 reader: 1 gives 10, 2
        /// gives 11, anything else 12. Such a reader must be registered, or biometria is null at
        /// the switch.
        /// </summary>
        public override void DefinirFuncaoDefaultLeitorBio()
        {
            if (this.Biometrico == true)
            {
                this.Configuracao.CartaoMasterLiberaAcesso = 0;
                this.Configuracao.PermiteCadastramentoBioNoEquipamento = 0;
                DispositivoLeitor biometria = this.Leitores.Find(delegate(DispositivoLeitor a) { return a.Tecnologia == 4; });

                switch (biometria.Direcao)
                {
                    case 1:
                        {
                            this.Configuracao.DefaultSensorBio = 10;
                            break;
                        }
                    case 2:
                        {
                            this.Configuracao.DefaultSensorBio = 11;
                            break;
                        }
                    default:
                        {
                            this.Configuracao.DefaultSensorBio = 12;
                            break;
                        }
                }
            }
        }

        #endregion

        #region "Metodos Acessorios Liberar Giro"
        /// <summary>
        /// Relay choice for the Torniquete6 mode. With Nivel set, a person at ProximoNivel gets
        /// relay 1 and side 2 on Direita, or relay 2 and side 1 otherwise, and a person at
        /// NivelAnterior gets relay 2 and side 1 on Direita, or relay 1 and side 2 otherwise.
        /// Without a match, relay 1 fires now and relay 2 follows through AcionarRele2.
        /// </summary>
        public bool LiberarDoisReles6(ref ComunicacaoInner comunicacao)
        {
            bool retorno = false;
            
            Log.Logs.GravarLogInner(this, string.Format("Controla Nivel {0} -> Nivel da pessoa {1} -> Nível Origem {2} nível destino {3} ", this.AcessoAtual.LeitorAtual.Nivel.ToString(), this.AcessoAtual.NivelPessoa, this.AcessoAtual.LeitorAtual.NivelAnterior, this.AcessoAtual.LeitorAtual.ProximoNivel), false);

            // Nivel must be true as well; a matching person level alone does not select this
            // branch.
            if (this.AcessoAtual.LeitorAtual.Nivel == true && this.AcessoAtual.NivelPessoa == this.AcessoAtual.LeitorAtual.ProximoNivel)
            {
                this.EstadoAtual = AguardarComando.getInstance();
                this.ProximoEstado = LigarLuzVerde.getInstance();

                if (this.Sentido == Sentido.Direita)
                {
                    Log.Logs.GravarLogInner(this, " Liberou Rele 1 -> Vai para nível origem", false);
                    this.SensorLiberado = 2;
                    retorno = comunicacao.EnviarDados(this.IP, 1);
                }
                else
                {
                    Log.Logs.GravarLogInner(this, " Liberou Rele 2 -> Vai para nível origem", false);
                    this.SensorLiberado = 1;
                    retorno = comunicacao.EnviarDados(this.IP, 2);
                }
            }
            else
            {
                if (this.AcessoAtual.LeitorAtual.Nivel == true && this.AcessoAtual.NivelPessoa == this.AcessoAtual.LeitorAtual.NivelAnterior)
                {
                    this.EstadoAtual = AguardarComando.getInstance();
                    this.ProximoEstado = LigarLuzVerde.getInstance();

                    if (this.Sentido == Sentido.Direita)
                    {
                        this.SensorLiberado = 1;
                        Log.Logs.GravarLogInner(this, " Liberou Rele 2 - Vai para nível Destino ", false);
                        retorno = comunicacao.EnviarDados(this.IP, 2);
                    }
                    else
                    {
                        this.SensorLiberado = 2;
                        Log.Logs.GravarLogInner(this, " Liberou Rele 1 - Vai para nível Destino ", false);
                        retorno = comunicacao.EnviarDados(this.IP, 1);
                    }
                }
                else
                {
                    this.EstadoAtual = AguardarComando.getInstance();
                    this.ProximoEstado = AcionarRele2.getInstance();
                    this.EstadoSubsequente = LigarLuzVerde.getInstance();
                    this.SensorLiberado = 1;
                    retorno = comunicacao.EnviarDados(IP, 1);
                }
            }

            return retorno;

        }

        /// <summary>
        /// Chooses the relay from the reader's direction; used for TorniqueteUmLeitorControlaNivel
        /// and for direction 0 in the default mode. With direction 0 and Nivel set, a person at
        /// ProximoNivel goes through LiberarSaida and one at NivelAnterior through LiberarEntrada.
        /// Direction 1 always uses LiberarEntrada, and any other direction uses LiberarSaida.
        /// </summary>
        public bool LiberarDoisReles(ref ComunicacaoInner comunicacao)
        {
            bool retorno = false;

            Log.Logs.GravarLogInner(this, string.Format("Controla Nivel {0} -> Nivel da pessoa {1} -> Nível Origem {2} nível destino {3} ", this.AcessoAtual.LeitorAtual.Nivel.ToString(), this.AcessoAtual.NivelPessoa, this.AcessoAtual.LeitorAtual.NivelAnterior, this.AcessoAtual.LeitorAtual.ProximoNivel), false);

            if (this.AcessoAtual.LeitorAtual.Direcao == 0)
            {
                if (this.AcessoAtual.LeitorAtual.Nivel == true && this.AcessoAtual.NivelPessoa == this.AcessoAtual.LeitorAtual.ProximoNivel)
                {
                    retorno = this.LiberarSaida(comunicacao, retorno);
                }
                else
                {                    
                    if (this.AcessoAtual.LeitorAtual.Nivel == true && this.AcessoAtual.NivelPessoa == this.AcessoAtual.LeitorAtual.NivelAnterior)
                    {
                        retorno = this.LiberarEntrada(comunicacao, retorno);
                    }
                    else
                    {
                        //Nao tem nivel no leitor, libera o giro e logo em seguida do rele 2
                        Log.Logs.GravarLogInner(this, "Liberou os dois reles ", false);
                        this.EstadoAtual = AguardarComando.getInstance();
                        this.ProximoEstado = AcionarRele2.getInstance();
                        this.EstadoSubsequente = LigarLuzVerde.getInstance();
                        this.SensorLiberado = 1;
                        retorno = comunicacao.EnviarDados(IP, 1);
                    }
                }
            }
            else if (this.AcessoAtual.LeitorAtual.Direcao == 1)
            {
                //Entrada                
                retorno = this.LiberarEntrada(comunicacao, retorno);

            }
            else
            {
                //Saida
                retorno = this.LiberarSaida(comunicacao, retorno);
            }
           
            return retorno;
        }

        /// <summary>
        /// Entry release: Direita pulses relay 1 and records side 1, and any other Sentido pulses
        /// relay 2 and records side 2. The incoming retorno is replaced by the send result.
        /// </summary>
        private bool LiberarEntrada(ComunicacaoInner comunicacao, bool retorno)
        {
            this.EstadoAtual = AguardarComando.getInstance();
            this.ProximoEstado = LigarLuzVerde.getInstance();

            if (this.Sentido == Sentido.Direita)
            {
                Log.Logs.GravarLogInner(this, "Liberou rele 1 -> Vai para Nível Origem", false);
                this.SensorLiberado = 1;
                retorno = comunicacao.EnviarDados(IP, 1);
            }
            else
            {
                Log.Logs.GravarLogInner(this, "Liberou rele 2 -> Vai para Nível  Destimo", false);
                this.SensorLiberado = 2;
                retorno = comunicacao.EnviarDados(IP, 2);
            }
            return retorno;
        }

        /// <summary>
        /// Exit release: Direita pulses relay 2 and any other Sentido relay 1. In this method and
        /// in LiberarEntrada, the recorded side depends only on Sentido: 1 for Direita and 2
        /// otherwise.
        /// </summary>
        private bool LiberarSaida(ComunicacaoInner comunicacao, bool retorno)
        {
            this.EstadoAtual = AguardarComando.getInstance();
            this.ProximoEstado = LigarLuzVerde.getInstance();

            if (this.Sentido == Sentido.Direita)
            {
                Log.Logs.GravarLogInner(this, "Liberou rele 2 -> Vai para Nível Origem", false);
                this.SensorLiberado = 1;
                retorno = comunicacao.EnviarDados(IP, 2);
            }
            else
            {
                Log.Logs.GravarLogInner(this, "Liberou rele 1 -> Vai para Nível  Origem", false);
                this.SensorLiberado = 2;
                retorno = comunicacao.EnviarDados(IP, 1);
            }
            return retorno;
        }

        /// <summary>
        /// Combines Sentido, Complemento and SensorLiberado. Complemento 1, 10 or 110 selects the
        /// first mapping; 12 is not in this set, unlike the offline check. Example: Direita with
        /// Complemento 1 and SensorLiberado 1 gives 1, the same case with SensorLiberado 2 gives 0,
        /// and Esquerda reverses each result.
        /// </summary>
        private void ValidaDirecaoTorniquete(NotificacaoAcesso notificacao) //Esta função vai ser utilizada apenas pelo torniquete
        {
            if(this.Sentido == Sentido.Direita)
            {
                if ((this.AcessoAtual.Complemento == 1) || (this.AcessoAtual.Complemento == 10) || (this.AcessoAtual.Complemento == 110))
                {
                    // Comparing the text of SensorLiberado with "1" is the same test as
                    // SensorLiberado == 1, so 0 and 2 both take the other result.
                    notificacao.Direcao = Convert.ToByte(this.SensorLiberado.ToString().Equals("1") ? 1 : 0);
                }
                else
                {
                    notificacao.Direcao = Convert.ToByte(this.SensorLiberado.ToString().Equals("1") ? 0 : 1);
                }
            }
            else
            {
                if ((this.AcessoAtual.Complemento == 1) || (this.AcessoAtual.Complemento == 10) || (this.AcessoAtual.Complemento == 110))
                {
                    notificacao.Direcao = Convert.ToByte(this.SensorLiberado.ToString().Equals("1") ? 0 : 1);
                }
                else
                {
                    notificacao.Direcao = Convert.ToByte(this.SensorLiberado.ToString().Equals("1") ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// A DSP exit release goes straight to LiberaGiro without stamping toniqueteLiberado,
        /// unlike LiberarAcessoEquipamento.
        /// </summary>
        public override void LiberarAcessoDSPSaida()
        {
            this.EstadoAtual = LiberaGiro.getInstance();
        }

        /// <summary>
        /// Returns to ConfigurarEntradas and clears EventoLiberaAcesso, so the next
        /// LiberarGiroEquipamento takes the reader and relay-mode path instead of the release-event
        /// path.
        /// </summary>
        public override void FinalizarLiberacaoAcessoDSPSaida()
        {
            this.EstadoAtual = ConfigurarEntradas.getInstance();
            this.EventoLiberaAcesso = false;
        }
        #endregion
    }
}
