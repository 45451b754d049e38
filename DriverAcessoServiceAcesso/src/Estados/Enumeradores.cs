/*
 * Collects the byte codes and enumerations shared by the access-device driver: command bytes sent
 * to or read from the terminal, result codes of the biometric module, fixed reply lengths, and
 * enums for configuration, events and server messages. Every member is a compile-time constant or
 * a nested enum, so the class holds no state and callers read Enumeradores.X or
 * Enumeradores.Enum.Member directly. Numbers are unique only inside one group. The same byte can
 * name different things in different groups, so a value has to be read against the group its
 * context expects.
 */
using System.ComponentModel;

namespace DriverAcessoService.Acesso.Estados
{
    public class Enumeradores
    {
        /// <summary>
        /// Byte 0x02 here is the same number as CMD_ACIONAR_RELE2 below, so a bare 0x02 means
        /// either one depending on where it is used.
        /// </summary>
        public const byte MODO_COMUNICACAO_ONLINE = 0x02;

        #region COMANDOS    

        /// <summary>
        /// Commands 0x01 to 0x1C are single-byte actions on relays, buzzer, lights and turnstile.
        /// Numbers such as 0x03, 0x0B to 0x0D and 0x11 to 0x16 have no name here.
        /// </summary>
        public const byte CMD_ACIONAR_RELE1 = 0x01;
        public const byte CMD_ACIONAR_RELE2 = 0x02;
        public const byte CMD_MANTER_RELE1_ACIONADO = 0x04;
        public const byte CMD_MANTER_RELE2_ACIONADO = 0x05;
        public const byte CMD_DESABILITAR_RELE1 = 0x06;
        public const byte CMD_DESABILITAR_RELE2 = 0x07;
        public const byte CMD_ACIONAR_BIP_CURTO = 0x08;
        public const byte CMD_ACIONAR_BIP_LONGO = 0x09;
        public const byte CMD_INNER_PRONTO = 0x0A;
        public const byte CMD_LIGAR_LUZ_VERDE = 0x0E;
        public const byte CMD_DESLIGAR_LUZ_VERDE = 0x0F;
        public const byte CMD_LIBERA_CATRACA_DOIS_SENTIDOS = 0x10;
        public const byte CMD_LIBERA_CATRACA_SENTIDO1 = 0x17;
        public const byte CMD_LIBERA_CATRACA_SENTIDO2 = 0x18;
        public const byte CMD_LIBERA_CATRACA_DOIS_SENTIDOS5x = 0x19;
        public const byte CMD_PING_ONLINE = 0x1A;
        public const byte CMD_LIGAR_LUZ_VERMELHA = 0x1B;
        public const byte CMD_DESLIGAR_LUZ_VERMELHA = 0x1C;

        /// <summary>
        /// From 0x64 upward the codes head larger blocks: configuration, messages, access lists,
        /// schedules and biometric users.
        /// </summary>
        public const byte CMD_CONFIGURACAO = 0x64;
        public const byte CMD_MENSAGEM_PADRAO = 0x68;
        public const byte CMD_MENSAGENS_PADRAO_ONOFF = 0x6A;
        public const byte CMD_FORMAS_ENTRADA = 0x6B;
        public const byte CMD_SINALIZACAO_SONORA = 0x6C;
        public const byte CMD_ENVIAR_LISTA_ACESSO = 0x6E;
        public const byte CMD_CONFIGURACAO_MUDANCA_ON_OFF = 0x72;
        public const byte CMD_ENVIAR_LISTA_ACESSO_VARIAVEL = 0x73; // Buffer Inteligente
        public const byte CMD_ENVIAR_HORARIOS_SEGUNDOS = 0x75;

        /// <summary>
        /// 0x83 and 0x89 are listed with the other biometric codes even though their numbers fall
        /// after 0x81. Code refers to these constants by name, so the order has no effect.
        /// </summary>
        public const byte CMD_REQUISICAO_BIO = 0x78;
        public const byte CMD_INCLUIR_USUARIO_BIO = 0x79;
        public const byte CMD_INCLUIR_USUARIO_BIO_NAO_EMULADO = 0x83;
        public const byte CMD_USUARIO_SEM_DIGITAIS250 = 0x7C;
        public const byte CMD_REQUISICAO_PROTOCOLO_PQRS = 0x7D;
        public const byte CMD_USUARIO_SEM_DIGITAIS1000 = 0x89;
        public const byte CMD_USUARIO_SEM_DIGITAIS = 0x81;
        public const byte CMD_MENSAGENS_APRESENTACAO_EVENTOS_MUDANCA = 0x86;
        public const byte CMD_ENVIAR_LISTA_INNER_ACESSSO = 0x88;

        public const byte CMD_ENVIAR_Arquivo_TLM = 0x97;

        /// <summary>
        /// Codes 0xD0 and above carry RECEBER or STATUS names, for data read back from the
        /// terminal.
        /// </summary>
        public const byte CMD_STATUS_SENSOR = 0xD0;
        public const byte CMD_RECEBER_HORARIOS_SEGUNDOS = 0xD9;
        public const byte CMD_RECEBER_QUANTIDADE_BILHETES_OFF = 0xEB;

        public const byte CMD_RECEBER_FIRMWARE = 0xFA;

        public const byte CMD_RECEBER_REQUISICAO_BIO = 0xDC;
        public const byte CMD_RECEBER_REQUISICAO_BIO_Nova = 0xF0;
        public const byte CMD_RECEBER_TEMPLATE_USUARIOS_BIO = 0xDD;
        public const byte CMD_RECEBER_TEMPLATE_USUARIOS_BIO_NAO_EMULADO = 0xE7;
        public const byte CMD_RECEBER_LISTA_USUARIOS_BIO = 0xDE;

        /// <summary>
        /// ACK shares 0x06 with CMD_DESABILITAR_RELE1, so a bare 0x06 means either, depending on
        /// which one the current step expects.
        /// </summary>
        public const byte ACK = 0x06;

        /// <summary>
        /// Decimal 101 and 102 (0x65 and 0x66) fall between CMD_CONFIGURACAO (0x64) and
        /// CMD_MENSAGEM_PADRAO (0x68) without clashing with either.
        /// </summary>
        public const byte HorarioLiberado = 101;
        public const byte HorarioNegado = 102;

        #endregion COMANDOS

        #region RESPOSTAS

        /// <summary>
        /// Result codes run from 0 to 26. The numbers 8, 10 to 12, 15 and 20 are unnamed.
        /// RespostaBIO below repeats several of them as an enum: for example, 14 is
        /// RESPOSTA_SEGUNDO_DEDO_DIFERENTE here and RespostaBIO.SegundoDedoDiferentePrimeiro (0x0E)
        /// there.
        /// </summary>
        public const byte RESPOSTA_PROCESSANDO = 0;
        public const byte RESPOSTA_SUCESSO = 1;
        public const byte RESPOSTA_FALHA_COMANDO = 2;
        public const byte RESPOSTA_NAO_ESTA_MODO_MASTER = 3;
        public const byte RESPOSTA_JA_CADASTRADO = 4;
        public const byte RESPOSTA_NAO_CADASTRADO = 5;
        public const byte RESPOSTA_BASE_CHEIA = 6;

        public const byte RESPOSTA_TIMEOUT = 7;

        public const byte RESPOSTA_PARAMETRO_INVALIDO = 9;
        public const byte RESPOSTA_COMANDO_ANTERIOR_CANCELADO = 13;
        public const byte RESPOSTA_SEGUNDO_DEDO_DIFERENTE = 14;
        public const byte RESPOSTA_COMANDO_CANCELADO = 16;
        public const byte RESPOSTA_TEMPLATE_MUITO_GRANDE = 17;
        public const byte RESPOSTA_TIMEOUT_IDENTIFICACAO_INCOMPLETA = 18;
        public const byte RESPOSTA_TEMPLATE_VAZIO = 19;
        public const byte RESPOSTA_TEMPLATE_COM_TAMANHO_INCORRETO = 21;
        public const byte RESPOSTA_TEMPLATE_INVALIDO = 22;
        public const byte RESPOSTA_TEMPLATE_COM_FALHA = 23;
        public const byte RESPOSTA_COMANDO_NAO_SUPORTADO = 24;
        public const byte RESPOSTA_EM_MODO_AUTO_IDENTIFICACAO = 25;
        public const byte RESPOSTA_SEQUENCIA_INVALIDA = 26;

        /// <summary>
        /// Codes 251 to 254 sit at the top of the byte range, apart from the module's 0 to 26.
        /// RespostaBIO repeats them from RequisicaoDesconhecida to ErroComunicacao254.
        /// </summary>
        public const byte RESPOSTA_REQUISICAO_DESCONHECIDA = 251;
        public const byte RESPOSTA_REQUISICAO_INVALIDA = 252;
        public const byte RESPOSTA_PLACA_FIM_TRAVADA = 253;
        public const byte RESPOSTA_PLACA_FIM_NAO_RESPONDE = 254;

        #endregion RESPOSTAS

        /// <summary>
        /// The two request lengths differ by one byte: TAMANHO_REQUISICAO_BIO is 0x11 (17) and the
        /// _NOVA variant is 0x12 (18).
        /// </summary>
        public const byte REQUISICAO_TEMPLATE_USUARIO = 0x14;
        public const byte REQUISICAO_EXCLUIR_TEMPLATE_USUARIO = 0x15;
        public const byte TAMANHO_REQUISICAO_BIO = 0x11;
        public const byte TAMANHO_REQUISICAO_BIO_NOVA = 0x12;

        /// <summary>
        /// Lengths in bytes of a non-emulated template block for one user and for two users. 876 is
        /// not twice 472, so the second size can't be derived from the first. FIM4 reads two
        /// 404-byte templates ending at byte 836, which fits inside 876.
        /// </summary>
        public const int TAMANHO_TEMPLATE_NAO_EMULADO_UM_USUARIO = 472;
        public const int TAMANHO_TEMPLATE_NAO_EMULADO_DOIS_USUARIOS = 876;
        /// <summary>
        /// Fixed reply lengths. The 2-byte ticket count is the exact length
        /// TratarQuantidadeBilhetes accepts before converting; any other length takes its
        /// validation path.
        /// </summary>
        public const byte TAMANHO_VERSAO_FIRMWARE = 8;
        public const byte TAMANHO_STATUS_SENSORES = 3;
        public const byte TAMANHO_QUANTIDADE_BILHETES = 2;

        #region OUTROS

        //Tempo em segundos de espera da digitação do teclado para ir para o estado de retorno
        public const byte TEMPO_TECLADO = 15;
        public const byte POSICAO_CURSOR_TECLADO = 17;

        #endregion OUTROS
        /// <summary>
        /// Cartao_TLM is 1 and Cartao_DMP is 2, the reverse of TipoCartao below (DMP = 1, TLM = 2).
        /// Convert between the two by name, not by casting.
        /// </summary>
        public const byte Cartao_TLM = 0x1;
        public const byte Cartao_DMP = 0x2;
        public const int BRIMENO_TOT_DIGITOS = 14;
        public const int BRIMENO_POS_PRIMEIRO_DIG_MATRICULA = 13;
        public const int BRIMENO_POS_SEGUNDO_DIG_MATRICULA = 4;
        public const int BRIMENO_TOT_DIG_MATRICULA = 5;

        /// <summary>
        /// MODO_ON_LINE is 1 here, while the byte MODO_COMUNICACAO_ONLINE above is 2, so this enum
        /// and that constant are not interchangeable.
        /// </summary>
        public enum modoComunicacao { MODO_OFF_LINE = 0, MODO_ON_LINE = 1 }

        public enum TipoConexao
        {
            SERIAL_RS232_485 = 0,
            TCP_IP_COM_PORTA_VARIAVEL = 1,
            TCP_IP_COM_PORTA_FIXA = 2,
            MODEM = 3,
            TOP_PENDRIVE = 4
        }

        /// <summary>
        /// This enum has no member with value 0, so default(EventosFuncionamento), as in an unset
        /// field, holds an unnamed value whose ToString is "0". The same holds for TipoEquipamento,
        /// TipoPessoa, ConfigAutomaticas, ComplementoOffLine, Origem, RespostaBIO,
        /// VersaoAltaFirmwareBio, TecnologiaBio, SubRetornoSenior, TipoCartao,
        /// ConfigPCIAcionamentos and both FuncaoDefault enums.
        /// </summary>
        public enum EventosFuncionamento
        {
            Iniciado = 1,
            Online = 2,
            OffLine = 3
        }

        /// <summary>
        /// Uses the same numbers as SentidoControle (0, 1, 2), so a cast between the two keeps the
        /// meaning.
        /// </summary>
        public enum Direcao
        {
            AmbosSentidos =0,
            SomenteEntrada = 1,
            SomenteSaida = 2
        }

        /// <summary>
        /// Values 1 and 2 match Direcao's SomenteEntrada and SomenteSaida. However, 0 means
        /// DESATIVADO here and AmbosSentidos there, and both directions is 3 here.
        /// </summary>
        public enum Operacao
        {
            DESATIVADO = 0,
            SOMENTE_ENTRADA = 1,
            SOMENTE_SAIDA = 2,
            ENTRADA_E_SAIDA = 3,
            ENTRADA_E_SAIDA_INVERTIDAS = 4,
            ENTRADA_INVERTIDA = 5,
            SAIDA_INVERTIDA = 6
        }

        public enum TipoEquipamento
        {
            Coletor = 1,
            Catraca = 2,
            Torniquete = 3
        }

        public enum PadraoCartao
        {
            BRIMENO = 0,
            LIVRE = 1
        }

        public enum Opcao { NAO = 0, SIM = 1 };

        /// <summary>
        /// Formats run 0 to 13 with no gap, and the numbering is not the one used by TipoStrippers.
        /// For example, Wiegand is 1 in both, but SmartCardSerial is 13 here and SMARTCARD_SERIAL
        /// is 4 there.
        /// </summary>
        public enum FormatoCartao
        {
            CodigoBarras = 0,
            Wiegand = 1,
            WiegandFaciliteCode = 2,
            HIDAbatrackII = 3,
            MotorolaAbatrackII = 4,
            SmartCardAbatrack = 5,
            AcuraAbatrack = 6,
            TopProx = 7,
            SmartCard = 8,
            DMP = 9,
            BarrasSerial = 10,
            WiegandSemSeparador = 11,
            SmartCardSerialCFG = 12,
            SmartCardSerial = 13
        }

        /// <summary>
        /// The first three values are written in hex and EMERGENCIA_NORMAL as plain 4, one more
        /// than BLOQUEADO.
        /// </summary>
        public enum ConfigAutomaticas { NORMAL = 0x01, EMERGENCIA = 0x02, BLOQUEADO = 0x03, EMERGENCIA_NORMAL = 4 }

        /// <summary>
        /// [DefaultValue] is metadata only. It leaves NENHUM at 0 and is seen only by code that
        /// reads the attribute through reflection.
        /// </summary>
        public enum ConfigRecebidas
        {
            [DefaultValue("Nenhuma Informação")]
            NENHUM = 0x00,
            COLETA_TEMPLATES = 0x01,
            ENVIAR_TEMPLATES = 0x02,
            EXCLUIR_TEMPLATES = 0x03,
            EXCLUIR_TODOS_TEMPLATES = 0x04,
            LISTANDO_TEMPLATES = 0x05,
            ENVIANDO_LISTA_OFF = 0x06
        }

        public enum TecnologiaLeitor
        {
            Nenhum = 0,
            Barras = 1,
            Proximidade = 2,
            Smart = 3,
            Biometria = 4,
            Teclado = 5
        }

        /// <summary>
        /// TipoPessoa and DescricaoTipoPessoa share the numbers 1 to 13 and 16; 14 and 15 are
        /// unnamed in both. Only DescricaoTipoPessoa adds Nenhum = 0, and some names differ: for
        /// example, 10 is Alunos here and Estudante there.
        /// </summary>
        public enum TipoPessoa
        {
            Empregado = 1,
            Terceiro = 2,
            Parceiro = 3,
            Visitante = 4,
            OutraUnidade = 5,
            Provisorio = 6,
            ResponsavelDeAluno = 7,
            CrachaMestre = 8,
            Pacientes = 9,
            Alunos = 10,
            AcompanhanteDePaciente = 11,
            AutorizacaoDeEntrada = 12,
            Candidato = 13,
            Outros = 16
        }

        public enum Complemento
        {
            SAIDA = 0x00,
            ENTRADA = 0x01,
            CONFIRMA = 0x23,//'#',
            ANULA = 0x2A,//'*',
            PRESENCA = 0x25,//'%',
            FUNCAO = 0x41,//'A',
            ENTRADA_TECLADO = 0x42,//'B',
            SAIDA_TECLADO = 0x43,//'C',
            TODOS_DIGITOS_TECLADO = 255
        }

        /// <summary>
        /// Off-line complements use different numbers from Complemento. For example, entry is 0x0A
        /// here and 0x01 there, while 0x01 here means EntradaBiometria.
        /// </summary>
        public enum ComplementoOffLine
        {
            Entrada = 0x0A,
            Saida = 0x0B,
            EntradaTeclado = 0x6E,
            SaidaTeclado = 0x6F,
            EntradaNegada = 0x0C,
            SaidaNegada = 0x0D,
            EntradaBiometria = 0x01
        }

        /// <summary>
        /// Members run without gaps from 0 to 25, 26 in all. The ": int" base is the default for
        /// enums and changes nothing.
        /// </summary>
        public enum IdentificacaoPropriedades : int
        {
            Numero_Inner = 0,
            Tipo_Equipamento = 1,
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
            Tempo_Aguarda_Torniquete = 15,
            UmaDigitalPorPessoa = 16,
            Digitos_Variaveis = 17,
            Cartao_Especial = 18,
            FUNCOES = 19,
            AGUARDA_FUNCAO = 20,
            Negar_Acesso_revista = 21,
            TempoMSG_Neg_Revista = 22,
            ChaveTLM = 23,
            BlocoTLM = 24,
            ChaveAcessoTLM = 25,
        }

        public enum Acionamento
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

        public enum AcionarRele
        {
            Nenhum = 0,
            UmUnicoLeitorLigacaoLeitor1 = 1,
            UmUnicoLeitorLigacaoLeitor2 = 2,
            DoisLeitores = 3,
            DoisLeitoresConformeSentido = 4,
            TorniqueteUmLeitorControlaNivel = 5,
            Torniquete6 = 6
        }

        public enum SolicitarSenha
        {
            NAO_SOLICITAR = 0,
            SEMPRE_SOLICITAR = 1,
            SOLICITAR_SE_PREENCHIDA = 2
        }

        public enum RevistaAleatoria
        {
            NAO_REVISTAR = 0,
            REVISTAR = 1,
            SORTEAR = 2
        }

        public enum TipoCartaoSenior
        {
            Liberado = 0,
            Bloqueado = 1
        }

        public enum SentidoControle
        {
            AmbosSentidos = 0,
            SomenteEntrada = 1,
            SomenteSaida = 2
        }

        public enum TipoValidacaoBioMetrica
        {
            Nenhum = 0,
            Verificacao = 1,
            Identificacao = 2
        }

        public enum Sentido
        {
            Direita = 0,
            Esquerda = 1
        }

        /// <summary>
        /// Values skip 0x0E to 0x11, and those numbers have no name.
        /// </summary>
        public enum Origem
        {
            TECLADO = 0x01,
            LEITOR1 = 0x02,
            LEITOR2 = 0x03,
            CATRACA = 0x04,
            FIM_ACIONAMENTO = 0x05,
            GIRO_CATRACA = 0x06,
            URNA = 0x07,
            EVT_SENSOR1 = 0x08,
            EVT_SENSOR2 = 0x09,
            EVT_SENSOR3 = 0x0A,
            ENTRADA_AUXILIAR = 0x0B,

            SENSOR_BIO = 0x0C,
            Requisicao_Bio = 0x0D,

            TEMPLATE_DISPONIVEL = 0x12,
            FALHA_VER_BIO = 0x13,
            URNA_CHEIA = 0x14
        }

        public enum ListaAcesso
        {
            NaoUtilizaLista = 0,
            Branca = 1,
            Negra = 2
        }

        /// <summary>
        /// A named subset of the RESPOSTA_ bytes with identical numbers, e.g. TemplateInvalido 0x16
        /// = 22 = RESPOSTA_TEMPLATE_INVALIDO. Codes such as 0 and 13 have no member here, so
        /// casting those bytes gives an unnamed value.
        /// </summary>
        public enum RespostaBIO
        {
            SUCESSO = 0x01,
            FALHA = 0x02,
            ModoMaster = 0x03,
            UsuarioJaCadastrado = 0x04,
            UsuarioNaoCadastrado = 0x05,
            FimCheia = 0x06,
            TimeoutCOmunicacao = 0x07,
            ParametroInvalido = 0x09,
            SegundoDedoDiferentePrimeiro = 0x0E,
            TemplateInvalido = 0x16,

            RequisicaoDesconhecida = 251,
            RequisicaoInvalida = 252,
            ErroComunicacao = 253,
            ErroComunicacao254 = 254
        }

        public enum VersaoAltaFirmwareBio
        {
            BioUrna = 0x1,
            BioNet = 0x03,
            BioAcesso4x = 0x04,
            BioAcesso5x = 0x05
        }

        public enum VersaoBaixaFirmwareBio
        {
            BioUrna500 = 0x0B,
            BioNet1000 = 0x00
        }

        /// <summary>
        /// Members are listed out of numeric order (0x33 and 0x34 before 0x30). FIM_INDEFINIDA is
        /// 0, so it is also default(ModeloBio) for any unset value.
        /// </summary>
        public enum ModeloBio
        {
            FIM10_Light = 0x1,
            FIM01 = 0x4,
            FIM2030 = 0x33,
            FIM2040 = 0x34,
            FIM3030_Light = 0x30,
            FIM3040_Light = 0x40,
            FIM5060 = 0x50,
            FIM5260 = 0x52,
            FIM5360_Light = 0x53,
            FIM4060 = 0x60,
            FIM_INDEFINIDA = 0x00
        }

        public enum TecnologiaBio
        {
            LM = 0x1,
            LFD = 0x7,
            LC = 0x8
        }

        /// <summary>
        /// Declared out of numeric order (48 before 47 before 44) and with many gaps. A code with
        /// no member, e.g. 11, still casts, but its ToString is just the number.
        /// </summary>
        public enum SubRetornoSenior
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
            NegadoViaCrachaInvalido = 53,
            NegadoLeitorIncorreto = 152,
            PermitidoAguardandoSenha = 153
        }

        public enum AlteracoesSenior
        {
            EventoAtualizacoes = 0,
            EventoAtualizaRelogio = 1,
            SolicitaDataHora = 2,
            EventoLiberaAcesso = 3,
            EventoListaCartoes = 4,
            EventoExcluirTodosTemplates = 5,
            EventoExcluirTemplate = 6,
            EventoColetarTemplates = 7,
            EventoColetaOff = 8,
            EventoEnviarTemplate = 9,
            EventoDesligarRele = 10,
            EventoListaCartoesCompleta = 11

        }

        public enum DescricaoTipoPessoa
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

        public enum AccessEventDirection
        {
            SAIDA = 0,
            ENTRADA = 1
        };

        /// <summary>
        /// States run from 0 to 12 without gaps, written partly in hex (4, 5, 7) and partly in
        /// decimal. Nenhum = 0 is also the value of an unset field.
        /// </summary>
        public enum FLiberaAcesso
        {
            Nenhum = 0,
            AGUARDANDO_RESPOSTA = 1,
            ACESSO_LIBERADO = 2,
            ACESSO_NEGADO = 3,
            TIMEOUT = 0x4,
            AGUARDAR_AUTORIZADOR = 0x5,
            ACESSO_LIBERADO_POR_AUTORIZADOR = 0x6,
            TEMPO_ESGOTADO_AUTORIZADOR = 0x07,
            AGUARDAR_SENHA = 8,
            AGUARDAR_RESPOSTA_NOTIFICACAO = 9,
            AGUARDANDO_FUNCAO = 10,
            AGUARDANDO_ACESSO_FUNCAO = 11,
            ACESSO_NEGADO_Com_Revista = 12
        }


        /// <summary>
        /// 10, 11 and 12 are the same numbers FuncaoDefaultBiometria uses, one set for proximity
        /// readers and one for the biometric sensor.
        /// </summary>
        public enum FuncaoDefaultLeitoresProximidade
        {
            RegistraSemprecomoEntrada = 10,
            RegistraempreComoSaida = 11,
            LiberaCatracaDoisSentidos = 12
        }

        public enum TipoCartao
        {
            DMP = 1,
            TLM = 2
        }

        /// <summary>
        /// Reader type byte of the configuration block (Configuracao.FormatoCartao). Wiegand
        /// without separator is 3, as MontaConfiguracaoInner writes it below firmware 4.
        /// </summary>
        public enum TipoStrippers
        {
            CODEBAR = 0,
            WIEGAND = 1,
            WIEGAND_BITS = 2,
            TERCEIRIZADO = 3,
            SMARTCARD_SERIAL = 4,
            CODEBAR_SERIAL = 5
        }

        /// <summary>
        /// Relay driven by the external button (Configuracao.ConfigPCIAcionamentos).
        /// </summary>
        public enum ConfigPCIAcionamentos { ACIONARELE1 = 1, ACIONARELE2 = 2 }

        /// <summary>
        /// 0 as the other terminals write it in DefinirFuncaoDefaultLeitorBio.
        /// </summary>
        public enum CartaoMasterLiberaAcesso { CartaoMasterLocalmente = 0 }

        /// <summary>
        /// Only 0 is named, so any other number cast to this enum has no name.
        /// </summary>
        public enum PermiteCadastramentoBioNoEquipamento { Desabilitado = 0 }

        /// <summary>
        /// Default function of the biometric sensor (Configuracao.DefaultSensorBio): 10, 11 and 12
        /// as the other terminals write them.
        /// </summary>
        public enum FuncaoDefaultBiometria
        {
            SomenteEntradaBiometria = 10,
            SomenteSaidaBiometria = 11,
            AmbosDesativadosBiometria = 12
        }

        /// <summary>
        /// Event of a message from the device list: 0 ties it to no access result, so it is shown
        /// as free text.
        /// </summary>
        public enum EventosContraAcessoEnum { MENSAGEM_LIVRE = 0 }

        /// <summary>
        /// Each value follows the two numbers in its name. Below 0x100 it is group × 10 + item,
        /// e.g. M04_05 = 4 × 10 + 5 = 45 = 0x2D. From 0x1FE upward it is group × 100 + item, e.g.
        /// M05_39 = 539 = 0x21B. Values above 255 need more than one byte, and R00_00_ACK = 0 is
        /// default(MsgType), so an unset field reads as an ACK.
        /// </summary>
        public enum MsgType
        {
            R01_01_Request_Authentication = 0x0B,
            M01_02_Request_Device_Data = 0x0C,
            M01_03_Notify_Device_Started = 0x0D,
            M01_04_Notify_Device_Status = 0x0E,
            M01_05_Request_Communication_Channel = 0x0F,
            M02_01_Notify_Access_Event = 0x15,
            M02_03_Access_Validation_Timeout = 0x17,
            M03_01_Notify_Device_Alarmed = 0x1F,
            M03_02_Notify_Device_Tie_Defect = 0x20,
            M04_01_Device_Date_Time = 0x29,
            M04_05_Device_configuration = 0x2D,
            M04_06_Is_Driver_Alive = 0x2E,
            M05_01_Set_Device_TimeZone_Permission_List = 0x33,
            M05_03_Set_Device_Card_List = 0x35,
            M05_06_Delete_Device_Card_List = 0x38,
            M05_12_InsertUpdate_Person = 0x200,
            M05_13_InsertUpdate_Permission = 0x201,
            M05_39_InsertUpdate_PasswordList = 0x21B,
            M05_40_Delete_PasswordList = 0x21C,
            M05_33_Update_Delete_Device = 0x215,
            M06_01_Device_Status = 0x3D,
            M06_02_Lock_Device = 0x3E,
            M06_03_Unlock_Device = 0x3F,
            M06_04_Activate_Emergency = 0x40,
            M06_05_Deactivate_Emergency = 0x41,
            M06_09_Collect_Events = 0x45,
            /// <summary>
            /// The R00 replies use 0 to 7, leaving 5 unnamed.
            /// </summary>
            R00_00_ACK = 0x00,
            R00_01_NACK = 0x01,
            R00_02_Unsupported_Protocol_Version = 0x02,
            R00_03_Not_Authenticated = 0x03,
            R00_04_Device_Data_Response = 0x04,
            R00_06_Undeveloped_Command = 0x06,
            R00_07_Driver_Alive_Response = 0x07,
            R02_02_Access_Validation_Response = 0x16,
            R04_04_Date_Time_Response = 0x2C,
            R05_10_Person_List_Response = 0x1FE,
            R05_11_Permission_List_Response = 0x1FF,
            /// <summary>
            /// Placed after the responses, although 0x218 and 0x219 continue the group-5 range
            /// after M05_33 (0x215).
            /// </summary>
            M05_36_Insert_Update_Person_Biometry =0x218,
            M05_37_Delete_Person_Biometry = 0x219
        }
    }
}
