/*
 * Gathers the driver's shared names and codes as public constants and nested enums: registry entry
 * names, reader technology codes, device response and request bytes, size constants, and enums for
 * device settings, messages and access results. It holds no state and no behavior. Every use is a
 * compile-time constant copied into the caller. Several enums take their values from the byte
 * constants above them, so an enum member and the matching raw byte compare equal after a cast,
 * and changing one constant shifts both.
 */
using System;
using System.Runtime;
using System.ComponentModel;



namespace DriverAcessoBrimeno.DAO.Entidade
{
    /// <summary>
    /// Only constants and nested types are declared, so the class is used through its name, as in
    /// Constantes.RESPOSTA_SUCESSO, and never needs an instance.
    /// </summary>
    public class Constantes
    {
        #region Chaves do Registro

        /// <summary>
        /// Each string here is the name of a stored setting, not its value; renaming one makes
        /// every caller look up a different entry, and settings saved under the old name are no
        /// longer found.
        /// </summary>
        public const string REGISTRO_SISTEMA                   =  "DriverAcessoBrimeno";
        public const string REGISTRO_TIPO_BANCO                =  "TipoBanco";
        public const string REGISTRO_BANCO                     =  "Banco_de_dados_Nome";
        public const string REGISTRO_SERVIDOR_BANCO            =  "Banco_De_dados_Servidor";
        public const string REGISTRO_SENHA                     =  "Banco_de_dados_Usuario_Senha";
        public const string REGISTRO_USUARIO                   =  "Banco_de_dados_Usuario_Nome";
        public const string REGISTRO_AUTENTICACAO              =  "Banco_de_dados_Autenticacao_Windows";
        public const string REGISTRO_CERTIFICADO               =  "Senior_Certificado";
        public const string REGISTRO_DRIVER                    =  "Senior_Driver";
        public const string REGISTRO_SERVIDOR_SENIOR           =  "Senior_Servidor";
        public const string REGISTRO_PORTA_SENIOR              =  "Senior_Porta";
        public const string REGISTRO_UM_TEMPLATE_INNERACESSO   =  "Inner_um_template_InnerAcesso";
        public const string REGISTRO_PORTA_COMUNICACAO_INNER   =  "Inner_Porta_Comunicacao";
        public const string REGISTRO_PORTA_Banco               =  "Porta_Banco";
        public const string REGISTRO_LOG_SENIOR                =  "GravarLogSenior";
        public const string REGISTRO_LOG_INNER                 =  "GravarLogINNER";
        public const string REGISTRO_LOG_Geral                 =  "GravarLogGeral";
        public const string REGISTRO_CAMINHO_BANCO             =  "CaminhoBanco";
        /// <summary>
        /// Belongs to the registry names although it lacks the REGISTRO_ prefix, so a search on
        /// that prefix misses it.
        /// </summary>
        public const string TEMPO_RESPOSTA                     =  "Tempo_Resposta_Senior";
        public const string REGISTRO_TLM                       = "INNER_TLM";

        #endregion

        #region Configuração/Acionamento do leitor Senior

        /// <summary>
        /// The four reader codes equal TecnologiaLeitor.Barras, Proximidade, Smart and Biometria (1
        /// to 4), so casting one to that enum gives the matching member; TecnologiaLeitor.Teclado
        /// (5) has no constant here.
        /// </summary>
        public const Int32 LEITOR_SENIOR_BARRAS        = 1;
        public const Int32 LEITOR_SENIOR_PROXIMIDADE   = 2;
        public const Int32 LEITOR_SENIOR_SMART         = 3;
        public const Int32 LEITOR_SENIOR_BIOMETRICO    = 4;

        #endregion

        #region Byte Biometrico

        /// <summary>
        /// Não Valida a biometria
        /// </summary>
        public const Byte TIPO_VALIDACAO_BIO_NENHUM = 0;
        /// <summary>
        /// Valida somente uma Biometria
        /// </summary>
        public const Byte TIPO_VALIDACAO_BIO_UM_PARA_UM = 1;
        /// <summary>
        /// Valida até 50.000 Biometras.
        /// </summary>
        public const Byte TIPO_VALIDACAO_BIO_UM_PARA_MUITOS = 2;

        #endregion

        #region Padrão de comunicação Senior - INNER ACESSO

        /// <summary>
        /// Padrão de formatação da data a ser enviada para o Sr_Driver
        /// </summary>
        public const String PADRAODATASTRING = "yyyyMMddHHmmss";

        /// <summary>
        /// Onlione são a quantidade de segundos que durará o processo online.
        /// </summary>
        public const Byte MODO_COMUNICACAO_ONLINE = 2;
        public const Byte TEMPO_MUDANCA_ON_OFF = 10;

        /// <summary>
        /// Response bytes from the device. Numbering has gaps at 8, 10 to 12, 15, 20, 27 to 250 and
        /// 255, so a received byte in a gap matches no constant here; RESPOSTA_PROCESSANDO also
        /// supplies MsgType.R00_00_ACK.
        /// </summary>
        public const Byte RESPOSTA_PROCESSANDO = 0;
        public const Byte RESPOSTA_SUCESSO = 1;
        public const Byte RESPOSTA_FALHA_COMANDO = 2;
        public const Byte RESPOSTA_NAO_ESTA_MODO_MASTER = 3;
        public const Byte RESPOSTA_JA_CADASTRADO = 4;
        public const Byte RESPOSTA_NAO_CADASTRADO = 5;
        public const Byte RESPOSTA_BASE_CHEIA = 6;
        public const Byte RESPOSTA_TIMEOUT = 7;
        public const Byte RESPOSTA_PARAMETRO_INVALIDO = 9;
        public const Byte RESPOSTA_COMANDO_ANTERIOR_CANCELADO = 13;
        public const Byte RESPOSTA_SEGUNDO_DEDO_DIFERENTE = 14;
        public const Byte RESPOSTA_COMANDO_CANCELADO = 16;
        public const Byte RESPOSTA_TEMPLATE_MUITO_GRANDE = 17;
        public const Byte RESPOSTA_TIMEOUT_IDENTIFICACAO_INCOMPLETA = 18;
        public const Byte RESPOSTA_TEMPLATE_VAZIO = 19;
        public const Byte RESPOSTA_TEMPLATE_COM_TAMANHO_INCORRETO = 21;
        public const Byte RESPOSTA_TEMPLATE_INVALIDO = 22;
        public const Byte RESPOSTA_TEMPLATE_COM_FALHA = 23;
        public const Byte RESPOSTA_COMANDO_NAO_SUPORTADO = 24;
        public const Byte RESPOSTA_EM_MODO_AUTO_IDENTIFICACAO = 25;
        public const Byte RESPOSTA_SEQUENCIA_INVALIDA = 26;
        /// <summary>
        /// The top four codes, 251 to 254, back RespostaBIO's RequisicaoDesconhecida,
        /// RequisicaoInvalida, ErroComunicacao and ErroComunicacao254.
        /// </summary>
        public const Byte RESPOSTA_REQUISICAO_DESCONHECIDA = 251;
        public const Byte RESPOSTA_REQUISICAO_INVALIDA = 252;
        public const Byte RESPOSTA_PLACA_FIM_TRAVADA = 253;
        public const Byte RESPOSTA_PLACA_FIM_NAO_RESPONDE = 254;

        //Requisições para leitor Biometrico
        public const Byte REQUISICAO_TEMPLATE_USUARIO = 20;
        /// <summary>
        /// Request codes share their numbers with response codes: 21 here is also
        /// RESPOSTA_TEMPLATE_COM_TAMANHO_INCORRETO, so the same number means different things
        /// depending on which group it is read as.
        /// </summary>
        public const Byte REQUISICAO_EXCLUIR_TEMPLATE_USUARIO = 21;

        /// <summary>
        /// A size, unrelated to RESPOSTA_TEMPLATE_MUITO_GRANDE and POSICAO_CURSOR_TECLADO even
        /// though all three equal 17.
        /// </summary>
        public const Byte TAMANHO_REQUISICAO_BIO = 17;

        // Template de tamanho dinamico
        public const Int32 TAMANHO_TEMPLATE_NAO_EMULADO_UM_USUARIO = 472;
        /// <summary>
        /// The two-person size is not twice the one-person size (2 × 472 = 944, not 876), so
        /// neither constant can be derived from the other.
        /// </summary>
        public const Int32 TAMANHO_TEMPLATE_NAO_EMULADO_DOIS_USUARIOS= 876;


        /// <summary>
        /// These are Byte constants, so each must stay at or below 255 or the declaration fails to
        /// compile.
        /// </summary>
        public const Byte TAMANHO_VERSAO_FIRMWARE = 7;
        public const Byte TAMANHO_STATUS_SENSORES = 3;
        public const Byte TAMANHO_QUANTIDADE_BILHETES = 2;
        public const Byte TEMPO_TECLADO = 15;
        public const Byte POSICAO_CURSOR_TECLADO = 17;

        //Padrao Brimeno
        public const Int32 BRIMENO_TOT_DIGITOS = 14;
        /// <summary>
        /// Both positions are below BRIMENO_TOT_DIGITOS (14), and the first-digit position (13) is
        /// larger than the second (4); BRIMENO_TOT_DIG_MATRICULA counts 5 digits.
        /// </summary>
        public const Int32 BRIMENO_POS_PRIMEIRO_DIG_MATRICULA = 13;
        public const Int32 BRIMENO_POS_SEGUNDO_DIG_MATRICULA = 4;
        public const Int32 BRIMENO_TOT_DIG_MATRICULA = 5;  

        /// <summary>
        /// Values run from 0 to 4 with no gaps; DESATIVADO is 0, so default(Operacao) is
        /// DESATIVADO.
        /// </summary>
        public enum Operacao : int
        {
            DESATIVADO = 0,
            SOMENTE_ENTRADA = 1,
            SOMENTE_SAIDA = 2,
            ENTRADA_E_SAIDA = 3,
            ENTRADA_E_SAIDA_INVERTIDAS = 4
        }

        /// <summary>
        /// Direcao and SentidoControle have the same member names and values, so an int cast
        /// between them keeps the meaning; TipoPessoaAutorizada numbers its directions differently,
        /// with 0 as entry.
        /// </summary>
        public enum Direcao : int
        {
            AmbosSentidos = 0,
            SomenteEntrada = 1,
            SomenteSaida = 2,
        }

        public enum SentidoControle : int
        {
            AmbosSentidos = 0,
            SomenteEntrada = 1,
            SomenteSaida = 2,
        }

        public enum RevistaAleatoria : int
        {
            NAO_REVISTAR = 0,
            REVISTAR = 1,
            SORTEAR = 2
        }

        public enum ListaAcesso : int
        {
            NaoUtilizaLista = 0,
            //Usado para liberar para quem esta na lista.
            Branca = 1,
            //Quem esta na lista é negado o acesso.
            Negra = 2,
        }

        public enum Complemento : int
        {
            SAIDA = 0,
            ENTRADA = 1,
            CONFIRMA = (int)'#',
            ANULA = (int)'*',
            PRESENCA = (int)'%',
            FUNCAO = (int)'A',
            ENTRADA_TECLADO = (int)'B',
            SAIDA_TECLADO = (int)'C',
            TODOS_DIGITOS_TECLADO = 255
        }

        /// <summary>
        /// Declared without an explicit base type, so the underlying type is int like the others;
        /// EntradaTeclado and SaidaTeclado are Entrada and Saida plus 100, and no value coincides
        /// with a Complemento value.
        /// </summary>
        public enum ComplementoOffLine
        {
            Entrada = 10,
            Saida = 11,
            EntradaTeclado = 110,
            SaidaTeclado = 111,
            EntradaNegada = 12,
            SaidaNegada = 13,			
        }

        /// <summary>
        /// Values skip 11 and 14 to 17; casting one of those to Origem does not throw but yields a
        /// value with no name.
        /// </summary>
        public enum Origem : int
        {

            TECLADO = 1,
            LEITOR1 = 2,
            LEITOR2 = 3,
            CATRACA = 4,
            FIM_ACIONAMENTO = 5,
            GIRO_CATRACA = 6,
            URNA = 7,
            EVT_SENSOR1 = 8,
            EVT_SENSOR2 = 9,
            EVT_SENSOR3 = 10,
            SENSOR_BIO = 12,
            Requisicao_Bio = 13,
            TEMPLATE_DISPONIVEL = 18,
            FALHA_VER_BIO = 19,

        }

        /// <summary>
        /// Uses the same keys, 0 to 2, as DispositivoInner.getSolicitaSenha, so passing a member's
        /// int value there returns its text.
        /// </summary>
        public enum SolicitarSenha : int
        {
            NAO_SOLICITAR = 0,
            SEMPRE_SOLICITAR = 1,
            SOLICITAR_SE_PREENCHIDA = 2
        }

        /// <summary>
        /// Values 0 to 9 match the keys DispositivoInner.getTipoAcionamento uses, so passing a
        /// member's int value returns its description.
        /// </summary>
        public enum Acionamento : int
        {
            Desabilitado = 0,
            AcionaRegistrarUmaEntradaOuSaida = 1,
            AcionaRegistrarEntrada = 2,
            AcionaRegistrarSaida = 3,
            AcionaSirene = 4,
            AcionaRevista = 5,
            AcionaCatracaSaidaLiberada = 6,
            AcionaCatracaEntradaLiberada = 7,
            AcionaCatracaLiberadaDoisSentidos = 8,
            AcionaCatracaDoisSentidos = 9
        }

        /// <summary>
        /// Covers 0 to 3; DispositivoInner.getListaAcionarReles also knows 4 and 5, which have no
        /// member here.
        /// </summary>
        public enum AcionarRele : int
        {
            Nenhum = 0,
            UmUnicoLeitorLigacaoLeitor1 = 1,
            UmUnicoLeitorLigacaoLeitor2 = 2,
            DoisLeitores = 3
        }

        /// <summary>
        /// Starts at 1 with no zero member, so default(TipoEquipamento) is an unnamed 0;
        /// DispositivoInner adds a fourth text at key 4 with no matching member.
        /// </summary>
        public enum TipoEquipamento : int
        {
            Coletor = 1,
            Catraca = 2,
            Torniquete = 3
        }

        /// <summary>
        /// Values match the keys of DispositivoInner.getPadraoCartao, whose fallback for unknown
        /// codes is LIVRE's text.
        /// </summary>
        public enum PadraoCartao : int
        {
            BRIMENO = 0,
            LIVRE = 1,
        }

        public enum TipoCartaoSenior : int
        {
            Liberado = 0,
            Bloqueado = 1,
        }
        
        /// <summary>
        /// MODO_ON_LINE is 1 while the byte MODO_COMUNICACAO_ONLINE is 2, so the two are not
        /// interchangeable by cast.
        /// </summary>
        public enum modoComunicacao : int
        {
            MODO_OFF_LINE = 0,
            MODO_ON_LINE = 1,
        }

        /// <summary>
        /// Starts at 1, so a zero value of this type has no name.
        /// </summary>
        public enum ConfigAutomaticas : int
        {
            NORMAL = 1,
            EMERGENCIA = 2,
            BLOQUEADO = 3
        }

        public enum Opcao : int
        {
            NAO = 0,
            SIM = 1
        }

        public enum TipoConexao : int
        {
            SERIAL_RS232_485            = 0,
            TCP_IP_COM_PORTA_VARIAVEL   = 1,
            TCP_IP_COM_PORTA_FIXA       = 2,
            MODEM                       = 3,
            //TOP_PENDRIVE nao esta disponivel para este produto
            TOP_PENDRIVE                = 4
        }

        /// <summary>
        /// Covers 0 to 9; DispositivoInner.getFormatoCartao has texts for 0 to 11, so keys 10 and
        /// 11 exist only there.
        /// </summary>
        public enum FormatoCartao : int
        {
            CodigoBarras        = 0,
            Wiegand             = 1,
            WiegandFaciliteCode = 2,
            HIDAbatrackII       = 3,
            MotorolaAbatrackII  = 4,
            SmartCardAbatrack   = 5,
            AcuraAbatrack       = 6,
            TopProx             = 7,
            SmartCard           = 8,
            Magnetico           = 9,
        }

        /// <summary>
        /// Contiguous from 0 to 19, with no gaps or repeats.
        /// </summary>
        public enum IdentificacaoPropriedades
        {
            Tipo_Equipamento = 0,
            Numero_Inner = 1,
            Sentido = 2,
            Cartao_Master = 3,
            Formato_Cartao = 4,
            Padrao_Cartao = 5,
            Percentual_Revista = 6,
            Quantidade_Digitos = 7,
            Aciona_Rele = 8,
            Solicitar_Senha = 9,
            Tempo_Aguarda_Senha = 10,
            Acionamento1 = 11,
            Acionamento2 = 12,
            Tempo_Acionamento1 = 13,
            Tempo_Acionamento2 = 14,
            Tempo_Torniquete = 15,
            UmaDigitalPorPessoa = 16,
            FUNCOES     = 17,
            AGUARDA_FUNCAO = 18,
            Negar_Acesso_Revista = 19
        }

        /// <summary>
        /// Barras to Biometria equal LEITOR_SENIOR_BARRAS to LEITOR_SENIOR_BIOMETRICO; Nenhum (0)
        /// and Teclado (5) have no constant.
        /// </summary>
        public enum TecnologiaLeitor
        {
            Nenhum = 0,
            Barras = 1,
            Proximidade = 2,
            Smart = 3,
            Biometria  = 4,
            Teclado   = 5
        }

        //Base de respostas do fabricante.
        public enum RespostaBIO : int
        {
            /// <summary>
            /// Each member takes its number from a RESPOSTA_ constant, so a response byte cast to
            /// RespostaBIO names the same code; bytes 0, 13, 16 to 19, 21 and 23 to 26 have
            /// constants but no member here.
            /// </summary>
            SUCESSO = Constantes.RESPOSTA_SUCESSO,
            FALHA = Constantes.RESPOSTA_FALHA_COMANDO,
            ModoMaster = Constantes.RESPOSTA_NAO_ESTA_MODO_MASTER,
            UsuarioJaCadastrado = Constantes.RESPOSTA_JA_CADASTRADO,
            UsuarioNaoCadastrado = Constantes.RESPOSTA_NAO_CADASTRADO,
            FimCheia = Constantes.RESPOSTA_BASE_CHEIA,
            TimeoutCOmunicacao = Constantes.RESPOSTA_TIMEOUT,
            ParametroInvalido = Constantes.RESPOSTA_PARAMETRO_INVALIDO,
            SegundoDedoDiferentePrimeiro = Constantes.RESPOSTA_SEGUNDO_DEDO_DIFERENTE,
            TemplateInvalido = Constantes.RESPOSTA_TEMPLATE_INVALIDO,
            RequisicaoDesconhecida = Constantes.RESPOSTA_REQUISICAO_DESCONHECIDA,
            RequisicaoInvalida = Constantes.RESPOSTA_REQUISICAO_INVALIDA,
            ErroComunicacao = Constantes.RESPOSTA_PLACA_FIM_TRAVADA,
            ErroComunicacao254 = Constantes.RESPOSTA_PLACA_FIM_NAO_RESPONDE
        }

        public enum TipoValidacaoBioMetrica : int
        {
            /// <summary>
            /// Values 0, 1 and 2 come from the TIPO_VALIDACAO_BIO_ byte constants, so the enum and
            /// the byte stay in step if a constant changes.
            /// </summary>
            Nenhum = Constantes.TIPO_VALIDACAO_BIO_NENHUM,
            Verificacao = Constantes.TIPO_VALIDACAO_BIO_UM_PARA_UM,
            Identificacao = Constantes.TIPO_VALIDACAO_BIO_UM_PARA_MUITOS
        }

        public enum ConfigTemplate
        {
            /// <summary>
            /// The DefaultValue attribute only attaches text that can be read through reflection;
            /// it does not change NENHUM's value of 0.
            /// </summary>
            [DefaultValue("Nenhuma Informação")]
            NENHUM = 0,
            COLETA_TEMPLATES = 1,
            ENVIAR_TEMPLATES = 2,
            EXCLUIR_TEMPLATES = 3,
            EXCLUIR_TODOS_TEMPLATES = 4,
            LISTANDO_TEMPLATES = 5
        }

        public enum Sentido
        {
            Direita = 0,
            Esquerda = 1
        }

        /// <summary>
        /// Shares the numbers 1 to 13 and 16 with TipoPessoa, with no member for 14 or 15, and adds
        /// Nenhum as 0, which TipoPessoa lacks.
        /// </summary>
        public enum DescricaoTipoPessoa : int
        {
            Nenhum = 0,
            Colaborador = 1,
            Terceiro = 2,
            Parceiro = 3,
            Visitante = 4,
            OutraUnidade = 5,
            Provisorio = 6,
            ResponsavelDeAluno = 7,
            CrachaMestre = 8,
            Paciente = 9,
            Estudante = 10,
            AcompanhanteDePaciente = 11,
            AutorizacaoDeEntrada = 12,
            Candidato = 13,
            Outros = 16
        }

        public enum AlteracoesSenior
        {
            //Apenas notifica os eventos que fizeram alteração em algum dispositivo.
            EventoAtualizacoes = 0,
            //Notifica o evento do relógio que foi alterado.
            EventoAtualizaRelogio = 1,
            //Solicita o relógio do dispositivo.
            SolicitaDataHora = 2,
            //Evento de Liberação de acesso por dispositivo.
            EventoLiberaAcesso = 3,
            //Lista os cartões atualizados ou deletados de um dispositivo.
            EventoListaCartoes = 4,
            //Notifica o evento para excluir todos os templates do dispositivo.
            EventoExcluirTodosTemplates = 5,
            //Notifica o evento para excluir templates da lista enviada.
            EventoExcluirTemplate = 6,
            //Notifica o evento para iniciar uma coleta de templates.
            EventoColetarTemplates = 7,
            //Notifica o evento para finalizar a coleta de templates.
            EventoColetaOff = 8,
            //Notifica o evento para enviar templates para os dispositivos.
            EventoEnviarTemplate = 9
        }

        /// <summary>
        /// Starts at 1, so a zero value names no database type.
        /// </summary>
        public enum Tipo_Banco
        {
            Oracle = 1,
            SqlServer = 2,
            Mysql = 3
        }

        /// <summary>
        /// SAIDA 0 and ENTRADA 1 are the same numbers as Complemento.SAIDA and Complemento.ENTRADA.
        /// </summary>
        public enum AccessEventDirection
        {
            SAIDA = 0,
            ENTRADA = 1
        }

        public enum EventosFuncionamento 
        {
            Iniciado = 1,
            Online = 2,
            OffLine = 3
        }

        public enum FuncaoDefaultLeitoresProximidade
        {
            RegistraSemprecomoEntrada = 10,
            RegistraempreComoSaida = 11,
            LiberaCatracaDoisSentidos = 12
        }

        /// <summary>
        /// Values are neither contiguous nor in order (48 comes before 47, and 44 follows them),
        /// and numbers such as 11 and 14 have no member, so a cast can yield an unnamed value.
        /// </summary>
        public enum SubRetornoSenior : int
        {
            Permitido = 1,
            NegadoPorLocalNaoPermitido = 2,
            NegadoPelaSituacao = 3,
            NegadoValidade = 4,
            NegadoNivelIncorreto = 5,
            NegadoAfastamento = 6,
            NegadoFaltaCreditos = 7,
            NegadoFaixaHoraria = 8,
            DesistenciaAcesso = 9,
            LiberacaoIncondicionalCrachaMestre = 10,
            NegadoFaixaHorariaPermissao = 12,
            NegadoTipoPessoa = 13,
            Permitido_Burla = 15,
            NegadoCrachaNaoEncontrado = 17,
            NegadoSaidaTipoPessoa = 22,
            NegadoIntervaloAlmoco = 24,
            NegadoBloqueadoFalta = 25,
            NegadoInterjoranda = 32,
            PermitidoAcompanhadoAutorizador = 34,
            PermitidoAutorizador = 35,
            NegadoAcompanhadoAutorizador = 36,
            NegadoAutorizadorIncorreto = 37,
            NegadoAguardandoProximaValidacaoAutorizador = 38,
            NegadoSenhaInvalida = 40,
            DesistenciaAcessoRevista = 48,
            PermitidoComRevistaAleatoria = 47,
            NegadoPermanencia = 44,
            NegadoAntidupla = 45,
            NegadoForaFaixaCredito = 46,
            NegadoFilialBloqueada = 51,
            NegadoIdentificadorBloqueado = 52,
            NegadoViaCrachaInvalido = 53
        }

        //Base de respostas P1 do fabricante.
        public enum MsgType
        {
            /// <summary>
            /// Each value is the two numbers of the member name written together without leading
            /// zeros, as M01_02 gives 12, M05_03 gives 53 and M05_12 gives 512; no two values are
            /// equal, so each maps to one name.
            /// </summary>
            R01_01_Request_Authentication = 11,
            M01_02_Request_Device_Data = 12,
            M01_03_Notify_Device_Started = 13,
            M01_04_Notify_Device_Status = 14,
            M01_05_Request_Communication_Channel = 15,
            M02_01_Notify_Access_Event = 21,
            M02_03_Access_Validation_Timeout = 23,
            M03_01_Notify_Device_Alarmed = 31,
            M03_02_Notify_Device_Tie_Defect = 32,
            M04_01_Device_Date_Time = 41,
            M04_05_Device_configuration = 45,
            M04_06_Is_Driver_Alive = 46,
            M05_01_Set_Device_TimeZone_Permission_List = 51,
            M05_03_Set_Device_Card_List = 53,
            M05_06_Delete_Device_Card_List = 56,
            M05_12_InsertUpdate_Person = 512,
            M05_13_InsertUpdate_Permission = 513,
            M05_39_InsertUpdate_PasswordList = 539,
            M05_40_Delete_PasswordList = 540,
            M05_33_Update_Delete_Device = 533,
            M06_01_Device_Status = 61,
            M06_02_Lock_Device = 62,
            M06_03_Unlock_Device = 63,
            M06_04_Activate_Emergency = 64,
            M06_05_Deactivate_Emergency = 65,
            M06_09_Collect_Events = 69,

            /// <summary>
            /// R00_00_ACK takes RESPOSTA_PROCESSANDO (0), so changing that constant also changes
            /// the ACK code.
            /// </summary>
            R00_00_ACK = Constantes.RESPOSTA_PROCESSANDO,
            R00_01_NACK = 1,   // Nack General
            R00_02_Unsupported_Protocol_Version = 2,
            R00_03_Not_Authenticated = 3,
            R00_04_Device_Data_Response = 4,
            R00_06_Undeveloped_Command = 6,
            R00_07_Driver_Alive_Response = 7,
            R02_02_Access_Validation_Response = 22,
            R04_04_Date_Time_Response = 44,
            R05_10_Person_List_Response = 510,
            R05_11_Permission_List_Response = 511,

            M05_36_Insert_Update_Person_Biometry = 536,
            M05_37_Delete_Person_Biometry = 537
        }

        public enum TipoPessoa : int
        {
            Empregado           = 1,
            Terceiro            = 2,
            Parceiro            = 3,
            Visitante           = 4,
            OutraUnidade        = 5,
            Provisorio          = 6,
            ResponsavelDeAluno  = 7,
            CrachaMestre        = 8,
            Pacientes           = 9,
            Alunos              = 10,
            AcompanhanteDePaciente = 11,
            AutorizacaoDeEntrada = 12,
            Candidato            = 13,
            Outros = 16
        }

        /// <summary>
        /// Value 2 has no member, so casting it yields an unnamed value.
        /// </summary>
        public enum VersaoAltaFirmwareBio : int
        {
            BioUrna = 1,
            BioNet = 3,
            BioAcesso4x = 4,
            BioAcesso5x = 5
        }

        public enum VersaoBaixaFirmwareBio : int
        {
            BioUrna500 = 11,
            BioNet1000 = 0
        }

        public enum ModeloBio : int
        {
            /// <summary>
            /// Members are not in numeric order; FIM_INDEFINIDA is 0, so default(ModeloBio) is
            /// FIM_INDEFINIDA.
            /// </summary>
            FIM10_Light     = 1,
            FIM01           = 4,
            FIM2030         = 51,
            FIM2040         = 52,
            FIM3030_Light   = 48,
            FIM3040_Light   = 64,
            FIM5060         = 80,
            FIM5260         = 82,
            FIM5360_Light   = 83,
            FIM4060         = 96,

            FIM_INDEFINIDA  = 0
        }

        public enum FLiberaAcesso
        {
            /// <summary>
            /// Values run from 0 to 9 with no gaps; Nenhum is 0 and therefore the default of an
            /// unset field of this type.
            /// </summary>
            Nenhum = 0,
            AGUARDANDO_RESPOSTA = 1,
            ACESSO_LIBERADO = 2,
            ACESSO_NEGADO = 3,
            TIMEOUT = 4,
            AGUARDAR_AUTORIZADOR = 5,
            ACESSO_LIBERADO_POR_AUTORIZADOR = 6,
            TEMPO_ESGOTADO_AUTORIZADOR = 7,
            AGUARDAR_SENHA =8,
            AGUARDAR_RESPOSTA_NOTIFICACAO = 9
        }

        #endregion
    }
}
