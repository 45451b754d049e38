/*
 * Sets up and drives a single-card-reader access device. Person types listed as not collecting the
 * card go straight to LiberaGiro, and every other card holder goes to MensagemAcessoUrna.
 * CarregarColetor fills the object from a DispositivoGerenciador and must run first, because later
 * methods read the Leitores, Sentido, FormatoCartao and exempt type list it sets.
 * MontaConfiguracaoEquipamento and its helpers turn those values into Configuracao fields for the
 * relays and the default reader functions. The other overrides are called by the shared state
 * machine: they set EstadoAtual, ProximoEstado and EstadoSubsequente, rewrite offline direction
 * codes or build message buffers, and state classes such as DesabilitarRele1 later read
 * EstadoSubsequente to chain their steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallania.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using RequisicaoBio = DriverAcessoService.Acesso.Estados.RequisicaoBio;
using Acionamento = DriverAcessoService.Acesso.Estados.Enumeradores.Acionamento;
using TipoPessoa = DriverAcessoService.Acesso.Estados.Enumeradores.TipoPessoa;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoService.Acesso.Requisicao;
using DriverAcessoService.Acesso.Estados;

namespace DriverAcessoService.Acesso.Entidades
{
    public class ColetorUrna : AbstractInner
    {
        /// <summary>
        /// Reads single settings, such as sentido, acionamentos, bloco and chave, out of the
        /// device's PropriedadesExtensiveis during CarregarColetor.
        /// </summary>
        private TratadorPropriedadesExtensiveis tratador = new TratadorPropriedadesExtensiveis();
        /// <summary>
        /// Finds the card reader among Leitores and loads biometric and card-format data; several
        /// methods call BuscarLeitorCartao again, so Leitores must be loaded before any of them
        /// runs.
        /// </summary>
        private TratadorDispositivo tratadorDispositivo = new TratadorDispositivo();
        /// <summary>
        /// Person types that skip the urn step; CarregarColetor replaces the whole list, and an
        /// empty list sends every card access to MensagemAcessoUrna.
        /// </summary>
        private List<TipoPessoa> tipoPessoaNaoRecolheCartao = new List<TipoPessoa>();
        DateTime mensagem;
        DateTime aguardaAcionamento;

        public ColetorUrna()
        {
        }

        public List<TipoPessoa> TipoPessoaNaoRecolheCartao
        {
            get { return tipoPessoaNaoRecolheCartao; }
            set { tipoPessoaNaoRecolheCartao = value; }
        }
        
       /// <summary>
       /// Created on the first getInstance call and returned unchanged afterwards; objects made
       /// through the public constructor do not share its state.
       /// </summary>
       private static ColetorUrna item;
        public static ColetorUrna getInstance()
        {
            if (item == null)
            {
                item = new ColetorUrna();
            }
            return item;
        }

        public DateTime Mensagem
        {
            get { return mensagem; }
            set { mensagem = value; }
        }

        public DateTime AguardaAcionamento
        {
            get { return aguardaAcionamento; }
            set { aguardaAcionamento = value; }
        }

        #region Rotinas para montagem e tratamento da configuração do equipamento
        public override Boolean MonitorarAcesso()
        {
            return false;
        }

        /// <summary>
        /// Must run after CarregarColetor, because it reads Leitores, Sentido and FormatoCartao,
        /// and it replaces the Acionamento1 and Acionamento2 values loaded there in the emergency
        /// branch and, depending on Sentido, in the normal branch.
        /// </summary>
        public override void MontaConfiguracaoEquipamento()
        {
            // ValorLeitor1 is cleared and ValorLeitor2 takes the direction of the card reader
            // found in Leitores, as wired when the device is loaded.
            Configuracao.ValorLeitor1 = 0;
            Configuracao.ValorLeitor2 = tratadorDispositivo.BuscarLeitorCartao(Leitores).Direcao;

            // Emergency fixes Acionamento1 to 2 and Acionamento2 to 3 whatever the Sentido, and
            // zeroes positions 4 and 5 of Buffer100; only the normal branch below sets
            // ConfigPCIAcionamentos.
            if (this.ConfigAutomaticas == ConfigAutomaticas.EMERGENCIA)
            {
                Configuracao.Acionamento1 = 2;
                Configuracao.Acionamento2 = 3;
                Configuracao.Buffer100[4] = 0;
                Configuracao.Buffer100[5] = 0;
            }
            else if (this.ConfigAutomaticas == ConfigAutomaticas.BLOQUEADO)
            {
                Configuracao.BloquearDispositivo();
            }
            else
            {
                // DispositivoNormal runs before the specific values below, so anything it sets for
                // the acionamentos is replaced here.
                Configuracao.DispositivoNormal();

                Configuracao.ConfigPCIAcionamentos = 1;

                //Acionamentos - leitor 1
                if (Sentido == Sentido.Direita)
                {
                    // Sentido.Direita sets both acionamentos to 3; the else branch covers every
                    // other Sentido.
                    Configuracao.Acionamento1 = 3;
                    Configuracao.Acionamento2 = 3;
                }
                else
                {
                    Configuracao.Acionamento1 = 2;
                    // When the card reader's direction is 0, Acionamento2 keeps its earlier value,
                    // such as the one loaded in CarregarColetor.
                    if (Configuracao.ValorLeitor2 != 0)
                        Configuracao.Acionamento2 = 2;
                }
            }

            // Wiegand and WiegandFaciliteCode both count as Wiegand for Habilitar2Leitores.
            bool resultWiegand = (FormatoCartao == FormatoCartao.Wiegand || FormatoCartao == FormatoCartao.WiegandFaciliteCode);
            // ValorLeitor1 was cleared at the top of this method, so this is true only if one of
            // the Configuracao calls in between set it again.
            bool resultLeitor12 = (Configuracao.ValorLeitor1 != 0 && Configuracao.ValorLeitor2 != 0);

            Configuracao.Habilitar2Leitores(resultWiegand, resultLeitor12);

            // ValidarFuncaoDefaultProximidade repeats this barcode test itself, so the outer test
            // only saves the call.
            if (FormatoCartao != FormatoCartao.CodigoBarras)
            {
                //Padrao dos leitores. // Definir de acordo com o equipamento. 
                ValidarFuncaoDefaultProximidade();
            }
        }

        /// <summary>
        /// Chooses the default proximity function from the card reader's direction held in
        /// ValorLeitor2, so ValorLeitor2 must be set before this is called.
        /// </summary>
        private void ValidarFuncaoDefaultProximidade()
        {
            if (FormatoCartao != FormatoCartao.CodigoBarras)
            {
                // By operator precedence this reads (InnerAcesso && !Biometrico) || !InnerAcesso,
                // which is false only for firmware that is both InnerAcesso and Biometrico; such
                // firmware keeps its previous default.
                if (Firmware.InnerAcesso && !Firmware.Biometrico || !Firmware.InnerAcesso)
                {
                    // SOMENTE_ENTRADA gives 10 with Sentido.Direita and 11 otherwise, and
                    // SOMENTE_SAIDA gives the reverse. Both entry-and-exit cases give 12, and a
                    // value matching no case leaves the setting unchanged.
                    switch ((Operacao)Configuracao.ValorLeitor2)
                    { 
                        case Operacao.ENTRADA_E_SAIDA:
                        case Operacao.ENTRADA_E_SAIDA_INVERTIDAS:
                            Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 12;
                            break;
                        case Operacao.SOMENTE_ENTRADA:
                            if (Sentido == Sentido.Direita)
                            {
                                Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 10;
                            }
                            else
                            {
                                Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 11;
                            }
                            break;
                        case Operacao.SOMENTE_SAIDA:
                            if (Sentido == Sentido.Direita)
                            {
                                Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 11;
                            }
                            else
                            {
                                Configuracao.DefinirFuncaoDefaultLeitoresProximidade = 10;
                            }
                            break;
                    }
                }
                
            }
                
        }

        /// <summary>
        /// Needs a reader with Tecnologia 4 in Leitores whenever Biometrico is true, since Find
        /// returns null otherwise and reading Direcao then throws. Direction 1 maps to sensor
        /// default 10, 2 to 11 and any other value to 12, after master-card release and on-device
        /// enrollment are switched off.
        /// </summary>
        public override void DefinirFuncaoDefaultLeitorBio()
        {
            if (Biometrico)
            {
                Configuracao.CartaoMasterLiberaAcesso = 0;
                Configuracao.PermiteCadastramentoBioNoEquipamento = 0;
                switch (Leitores.Find(a => a.Tecnologia == 4).Direcao)
                {
                    case 1:
                        Configuracao.DefaultSensorBio = 10;
                        break;
                    case 2:
                        Configuracao.DefaultSensorBio = 11;
                        break;
                    default:
                        Configuracao.DefaultSensorBio = 12;
                        break;
                }
            }
        }
        #endregion

        public override void ProximoEstadoOnline()
        {
            // Only the two emergency settings schedule relay states, in a fixed order through
            // ProximoEstado and EstadoSubsequente; any other ConfigAutomaticas value, including
            // BLOQUEADO, goes to DefinirProximoEstado.
            if (ConfigAutomaticas == ConfigAutomaticas.EMERGENCIA)
            {
                //Religar os dois reles. Relay 1 é ligado primeiro, e não pode ser ao mesmo tempo do relay 2
                ProximoEstado = AcionarRele1.getInstance();
                EstadoSubsequente = AcionarRele2.getInstance();
                DefinirProximoEstadoRele();
            }
            else if (ConfigAutomaticas == ConfigAutomaticas.EMERGENCIA_NORMAL)
            {
                // Setting NORMAL before scheduling the relay release makes it happen once, because
                // the next online cycle falls into the else branch.
                ConfigAutomaticas = ConfigAutomaticas.NORMAL;
                //Desligar os dois relés. Relay 1 é desligado primeiro, e não pode ser ao mesmo tempo do relay 2
                ProximoEstado = DesabilitarRele1.getInstance();
                EstadoSubsequente = DesabilitarRele2.getInstance();
                DefinirProximoEstadoRele();
            }
            else
            {
                DefinirProximoEstado();
            }
        }

        private void DefinirProximoEstado()
        {
            // Biometric devices get a new ModeloBio on each call, so no earlier biometric request
            // carries over; other devices go straight to ConfigurarEntradas.
            if (Biometrico)
            {
                // Se for biométrico, validar requisição do dedo
                ProximoEstado = RequisicaoBio.getInstance();
                EstadoBio = new Requisicao.ModeloBio();
            }
            else
            {
                ProximoEstado = ConfigurarEntradas.getInstance();
            }
        }

        /// <summary>
        /// Only card accesses (Origem 3) change EstadoAtual; other origins leave it as it is, and
        /// the method returns true in every case without sending anything itself. With an exempt
        /// list of [2], a type-2 card holder goes to LiberaGiro and a type-5 holder to
        /// MensagemAcessoUrna.
        /// </summary>
        public override bool LiberarAcessoEquipamento(ref ComunicacaoInner comunicacao)
        {
            // The lookup compares by value, so duplicate entries in the exempt list make no
            // difference.
            bool result = tipoPessoaNaoRecolheCartao.Contains((TipoPessoa)AcessoAtual.TipoPessoa);
            if (AcessoAtual.Origem == 3) // Se acesso liberado por cartao
                ValidarAcessoUrna(result);

            return true;
        }

        private void ValidarAcessoUrna(bool naoRecolheCartao)
        {
            if (naoRecolheCartao)
            {
                EstadoAtual = LiberaGiro.getInstance();
            }
            else
            {
                EstadoAtual = MensagemAcessoUrna.getInstance();
            }
        }

        /// <summary>
        /// Leaves the device waiting in AguardarComando with LigarLuzVerde queued next, then sends
        /// command byte 1 and returns whether the send succeeded.
        /// </summary>
        public override Boolean LiberarGiroEquipamento(ref ComunicacaoInner comunicacao)
        {
            EstadoAtual = AguardarComando.getInstance();
            //Dados Byte para mensagens online.
            ProximoEstado = LigarLuzVerde.getInstance();

            return comunicacao.EnviarDados(IP, (byte)1);
        }

        /// <summary>
        /// EstadoAtual waits for the command's answer, BipCurto is queued next, and
        /// AguardarTempoMensagem is held in EstadoSubsequente as the step after it.
        /// </summary>
        public override void DefinirEstadoMensagemAcessoLiberado()
        {
            ProximoEstado = BipCurto.getInstance();
            EstadoAtual = AguardarComando.getInstance();
            EstadoSubsequente = AguardarTempoMensagem.getInstance();
        }

        #region Rotinas relacioandas ao direção e inversão dos leitores.
        public override void ValidaDirecaoOffline(NotificacaoAcesso notificacao)
        {
            // Complementos 1, 10, 110 and 12 report direction 1, and every other value reports 0.
            // For example, after InverterDirecao turns an Entrada into 11 for Sentido.Esquerda,
            // this method reports 0.
            if (AcessoAtual.Complemento == 1 || AcessoAtual.Complemento == 10 || AcessoAtual.Complemento == 110 || AcessoAtual.Complemento == 12)
            {
                notificacao.Direcao = 1;
            }
            else
            {
                notificacao.Direcao = 0;
            }
        }
        
    
        public override void ValidaDirecaoOnline(NotificacaoAcesso notificacao)
        {
            // Every reader direction except SomenteSaida, including readers used both ways, is
            // reported as 1.
            if (AcessoAtual.LeitorAtual.Direcao != (int)Direcao.SomenteSaida)
            {
                notificacao.Direcao = 1;
            }
            else
            {
                notificacao.Direcao = 0;
            }
        }

        /// <summary>
        /// A card reader set to a single direction forces Complemento to 10 for direction 1 or 11
        /// for direction 2, overwriting what the event carried; any other direction leaves it
        /// unchanged.
        /// </summary>
        private void CorrigirDirecaoOffLineSomenteUmLeitor(byte direcao)
        {
            if (direcao == 1)
                AcessoAtual.Complemento = 10;
            else if (direcao == 2)
                AcessoAtual.Complemento = 11;
        }

        //Apenas aqui eh invertida a direcao como um todo do dispositivo quando o mesmo esta configurado como urna. O pino 4 eh "virado", gerando o invertimento + nas regras da U90
        public override void InverterDirecao()
        {
            // The single-direction correction runs first, so the Esquerda swap below works on the
            // corrected Complemento.
            CorrigirDirecaoOffLineSomenteUmLeitor(tratadorDispositivo.BuscarLeitorCartao(Leitores).Direcao);

            // Only Sentido.Esquerda swaps codes: Entrada becomes 11 and Saida 10, EntradaTeclado
            // becomes 111 and SaidaTeclado 110, and EntradaNegada becomes 13 and SaidaNegada 12. A
            // Complemento matching no case keeps its value.
            if (Sentido == Sentido.Esquerda)
            {
                switch ((ComplementoOffLine)AcessoAtual.Complemento)
                {
                    case ComplementoOffLine.Entrada:
                        AcessoAtual.Complemento = 11;
                        break;
                    case ComplementoOffLine.EntradaTeclado:
                        AcessoAtual.Complemento = 111;
                        break;
                    case ComplementoOffLine.Saida:
                        AcessoAtual.Complemento = 10;
                        break;
                    case ComplementoOffLine.SaidaTeclado:
                        AcessoAtual.Complemento = 110;
                        break;
                    case ComplementoOffLine.EntradaNegada:
                        AcessoAtual.Complemento = 13;
                        break;
                    case ComplementoOffLine.SaidaNegada:
                        AcessoAtual.Complemento = 12;
                        break;
                }
            }
        }
        #endregion

        #region Envio das mensagens apresentação e mudança de estado
        /// <summary>
        /// The caller's msgEntrada and msgSaida are replaced by fixed padded texts chosen from the
        /// card reader's direction. Entry-only shows Entrada on both lines, exit-only shows Saida
        /// on both, and anything else shows Entrada and then Saida.
        /// </summary>
        public override byte[] EnviarMensagensApresentacaoMudancaOnOff(String msgEntrada, String msgSaida, byte eventoSeta, bool exibeHora)
        {
            // In the 77 bytes, MontarMensagemUtilizada receives the ranges 0 to 31 for the entry
            // text and 32 to 63 for the exit text. Bytes 64 to 75 are filled with 0xFF and byte 76
            // is set to 1.
            Byte[] byteSend = new Byte[77];

            if (tratadorDispositivo.BuscarLeitorCartao(Leitores).Direcao == (int)Direcao.SomenteEntrada)
            {
                msgEntrada = "     Entrada";
                msgSaida = "     Entrada";
            }
            else if (tratadorDispositivo.BuscarLeitorCartao(Leitores).Direcao == (int)Direcao.SomenteSaida)
            {
                msgEntrada = "     Saida";
                msgSaida = "     Saida";
            }
            else
            {
                msgEntrada = "     Entrada";
                msgSaida = "     Saida";
            }

            MontarMensagemUtilizada(msgEntrada, ref byteSend, 0, 31, exibeHora);
            MontarMensagemUtilizada(msgSaida, ref byteSend, 32, 63, exibeHora);
            //FIM - Mensagens

            //DualBacklight
            for (int i = 64; i < 76; i++)
            {
                byteSend[i] = 0xFF;
            }

            //byte seta - byte 77
            byteSend[76] = 1;

            return byteSend;
        }
        #endregion

        #region Metodo de carregamento dos dados do equipamento
        /// <summary>
        /// Must be called before the configuration and direction methods, because it sets the
        /// Leitores, Sentido, FormatoCartao and exempt type list they read. Inside, Leitores is
        /// loaded before the keyboard and reader checks, and the card format before the reader
        /// direction block.
        /// </summary>
        public ColetorUrna CarregarColetor(DispositivoGerenciador dispositivo)
        {
            List<byte> tecnologias;
            DispositivoLeitor leitor3;
            try
            {
                Dispositivo = dispositivo.DeveciId;
                this.Numero = dispositivo.DeveciId;
                IP = dispositivo.Ip;
                tecnologias = tratadorDispositivo.CarregarTecnologiasLeitorCracha();
                Mensagens = dispositivo.MessagemAcesso;

                Descricao = dispositivo.Descricao;
                Leitores = tratador.BuscarLeitores(dispositivo);
                dspEntrada = tratador.BuscarDspEntrada(dispositivo);
                dspSaida = tratador.BuscarDspSaida(dispositivo);
                tipoPessoaNaoRecolheCartao = BuscarPessoasNaoRecolheCartao(dispositivo);
                StrMensagemPadrao = dispositivo.MensagemPadrao;
                Gmt = dispositivo.Gmt;
                TempoBurla = dispositivo.TempoBurla;

                leitor3 = Leitores.Find(a => a.Tecnologia == 5);
                // The keyboard counts as enabled only when the device does not block it and a
                // reader with Tecnologia 5 exists.
                tecladoHabilitado = !dispositivo.BloqueiaTeclado && leitor3 != null;
                PadraoCartao = tratador.BuscarPadraoCartao(dispositivo.PropriedadesExtensiveis);
                Cartao_Especial = tratador.BuscarCartaoEspecial(dispositivo.PropriedadesExtensiveis);
                ConfigAutomaticas = DriverAcessoService.Acesso.Estados.Enumeradores.ConfigAutomaticas.NORMAL;
                InicioHorarioVerao = dispositivo.InicioHorarioVerao;
                FimHorarioVerao = dispositivo.FimHorarioVerao;
                Sentido = tratador.BuscarSentido(dispositivo.PropriedadesExtensiveis);
                SolicitarSenha = tratador.BuscarSolicitarSenha(dispositivo.PropriedadesExtensiveis);
                Negar_Acesso_revista = tratador.BuscarNegarAcessoRevista(dispositivo.PropriedadesExtensiveis);
                TempoMSGNegarRevista = tratador.BuscarTempoNegarAcessoRevista(dispositivo.PropriedadesExtensiveis);
                TempoAguardaSenha = tratador.BuscarAguardaSenha(dispositivo.PropriedadesExtensiveis);
                tratadorDispositivo.CarregarDadosBiometricos(this, dispositivo);

                // These acionamento values are only starting points; MontaConfiguracaoEquipamento
                // replaces them in emergency and, depending on Sentido, in the normal setup.
                Configuracao.Acionamento1 = (int)tratador.BuscarAcionamento(dispositivo.PropriedadesExtensiveis, Acionamento.AcionaRegistrarUmaEntradaOuSaida, IdentificacaoPropriedades.Acionamento1);
                Configuracao.Acionamento2 = (int)tratador.BuscarAcionamento(dispositivo.PropriedadesExtensiveis, Acionamento.Desabilitado, IdentificacaoPropriedades.Acionamento2);
                Configuracao.TempoAcionamento1 = tratador.BuscarTempoAcionamento(dispositivo.PropriedadesExtensiveis, IdentificacaoPropriedades.Tempo_Acionamento1, 5);
                Configuracao.TempoAcionamento2 = tratador.BuscarTempoAcionamento(dispositivo.PropriedadesExtensiveis, IdentificacaoPropriedades.Tempo_Acionamento2, 5);
                Configuracao.DadosOnlineDataHora = 1;
                Configuracao.NumDigitosVariaveisAceitos = tratador.BuscarDigitosVariaveis(dispositivo.PropriedadesExtensiveis);

                /*Metodo que carregar a formatacao do cartao. Deve ser realizado antes de buscar os leitores pois a validacao
                 para identificar o modelo Biometrico estara ativo apartir da formatacao de cartao.*/
                tratadorDispositivo.DefinirFormatarCartao(this, dispositivo);
                 // FormatoCartao, just set by DefinirFormatarCartao, is translated into the reader
                 // type kept in Configuracao.
                 Configuracao.FormatoCartao = TipoLeitorApartirCartao(FormatoCartao);

                // Atribuido direcionamento do leitor RF/PX/BR nas entradas do Inner
                if (Leitores.Count > 0 && Leitores.FindAll(a => a.Tecnologia == 1 || a.Tecnologia == 2 
                    || a.Tecnologia == 3).Count > 0)
                {
                    // A reader with Tecnologia 1, 2 or 3 is placed as reader 2 and reader 1 is
                    // left empty, matching the ValorLeitor values that
                    // MontaConfiguracaoEquipamento sets again later.
                    Configuracao.ValorLeitor1 = 0;
                    Configuracao.ValorLeitor2 = tratadorDispositivo.BuscarLeitorCartao(Leitores).Direcao;
                    Leitor1 = null;
                    Leitor2 = tratadorDispositivo.BuscarLeitorCartao(Leitores);
                }
                else if (Leitores == null ||
                        Leitores.FindAll(a => a.Tecnologia == (int)TecnologiaLeitor.Biometria).Count <= 0)
                {
                    // With neither a card reader nor a biometric reader, the problem is recorded
                    // and logged as an exception object, but nothing is thrown and loading
                    // continues.
                    Senior.getInstance().GravarInformacao(this, string.Format("O equipamento (dispositivo de código: {0})  precisa de pelo menos 1 leitor de cartão (prox, barras ou smart), ou; de biometria cadastrado no sistema da Senior.", this.Numero));
                    global::DriverAcessoService.LOG.Log.GetInstance().GravaLogException(new Exception(string.Format("O equipamento (dispositivo de código: {0}) precisa de pelo menos 1 leitor código de cartão cadastrado no sistema da Senior.", this.Numero)));
                }

                /*Metodos para buscar os dados dos feriados e validar os percentuais da revista aleatoria*/
                Feriados = FeriadosDAO.getInstance().CarregarFeriados(this.Numero);
                tratador.BuscarPercentualRevistaAleatoria(this, dispositivo.PropriedadesExtensiveis);
                
                // Carregar id dos templates do sistema
                VerificarPendenciasTemplates();
                // Carregar lista de cartoes vazios
                Templates.CartoesSemDigital = TemplateDAO.getInstance().CartoesPessoasSemDigitais(Numero);
                // The DMP format forces special barcode type 2; otherwise Cartao_Especial, loaded
                // earlier from the properties, is used and truncated to a byte.
                Configuracao.TiposEspeciaisCodigoBarras = (byte)(FormatoCartao == FormatoCartao.DMP ? 2 : Cartao_Especial); 
                ListaCartoes = CartaoDao.getInstance().Listar(dispositivo.DeveciId);
                Templates.TemplatesBase = TemplateDAO.getInstance().ListarTemplates(Numero, (int)TecnologiaBio);

                Bloco = tratador.BuscarBloco(dispositivo.PropriedadesExtensiveis);
                
                TipoChave = tratador.BuscarChave(dispositivo.PropriedadesExtensiveis);
                ChaveCFG = tratador.BuscarchaveAcesso(dispositivo.PropriedadesExtensiveis);
            }
            catch (Exception ex)
            {
                // Any failure is passed on to the caller; fields assigned before it keep their new
                // values, so the object can be left partly loaded.
                throw ex;
            }
            // Returns the same object, so a caller can load and use the shared instance in one
            // expression.
            return this;
        }

        /// <summary>
        /// Reads comma-separated person type numbers from the TIPONAORECOLHECARTAO property of
        /// reader children (the barrier's urn reader), matched case-insensitively. A bad entry is
        /// skipped silently, together with the rest of that property; duplicates are kept.
        /// </summary>
        public List<TipoPessoa> BuscarPessoasNaoRecolheCartao(DispositivoGerenciador dispositivo)
        {
            List<TipoPessoa> lista = new List<TipoPessoa>();
            // Every child of category LeitoraUnidadeIdentificacao is read, and their lists are
            // appended in order, so two such children both contribute.
            for (int i = 0; i < dispositivo.DispositivoFilho.Count; i++)
            {
                if (dispositivo.DispositivoFilho[i].Categoria == Tallania.Utils.CategoriaDispositivo.LeitoraUnidadeIdentificacao)
                {
                    int j = 0;
                    while (j < dispositivo.DispositivoFilho[i].PropriedadesExtensiveis.Count)
                    {
                        try
                        {
                            if (dispositivo.DispositivoFilho[i].PropriedadesExtensiveis[j].Identificacao.ToUpper().Equals("TIPONAORECOLHECARTAO"))
                            {
                                String[] tiposPessoaSplit = dispositivo.DispositivoFilho[i].PropriedadesExtensiveis[j].Valor.Split(',');

                                for (int a = 0; a < tiposPessoaSplit.Length; a++)
                                {
                                    // For example, "1, 3" gives [1, 3], since Convert.ToInt32
                                    // accepts surrounding spaces. Any integer is cast, even one
                                    // with no named TipoPessoa member.
                                    lista.Add((TipoPessoa)Convert.ToInt32(tiposPessoaSplit[a]));
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        j++;
                    }
                }
            }
            return lista;
            
        }

        #endregion

        #region Metodo de comunicacao com equipamento
        /*Metodos responsaveis por realizar o acionamento da luz verde ou amarela quando na direção da saida, o validação
         apenas quando se identifica a saida, pois a entrada ja é liberada por padrão no finalizar.   */

        public override void LiberarAcessoDSPSaida()
        {
                // Relay 1 stays held while LigarLuzVerde runs next;
                // FinalizarLiberacaoAcessoDSPSaida later switches it off.
                EstadoAtual = ManterRele1Acionado.getInstance();
                ProximoEstado = LigarLuzVerde.getInstance();
        }

        /// <summary>
        /// Returns to NORMAL and switches relay 1 off first. DesabilitarRele1 then moves
        /// ConfigurarEntradas from EstadoSubsequente into ProximoEstado, and since that state is
        /// not DesabilitarRele2, no relay 2 step follows.
        /// </summary>
        public override void FinalizarLiberacaoAcessoDSPSaida()
        {
            ConfigAutomaticas = DriverAcessoService.Acesso.Estados.Enumeradores.ConfigAutomaticas.NORMAL;
            //### Desligar os dois relés. Relay 1 é desligado primeiro, e não pode ser ao mesmo tempo do relay 2
            EstadoAtual = DesabilitarRele1.getInstance();
            EstadoSubsequente = ConfigurarEntradas.getInstance();

            EventoLiberaAcesso = false;
        }

        #endregion
    }
}
