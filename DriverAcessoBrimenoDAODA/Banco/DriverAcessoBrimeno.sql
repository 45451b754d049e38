/* Driver Acesso Brimeno: MariaDB/MySQL schema, run by Mysql.CriarBanco (and by
   AtualizaBancoDAO.AtualizarBanco at service and monitor start). CriarBanco joins the lines
   with spaces and splits on semicolons, so: block comments only, no semicolon inside a
   literal. Every statement can run again on an existing database. The server needs
   lower_case_table_names=1: the DAOs spell table names in several cases. */
/* The name the connection window saves for a server database (FrmConexao fixes it) and the
   service's default. */
CREATE DATABASE IF NOT EXISTS DriverAcesso;
USE DriverAcesso;

/* The single settings row is inserted and kept at the current version by AtualizarBanco. */
CREATE TABLE IF NOT EXISTS Configuracao (
  Versao VARCHAR(20) NOT NULL,
  TempoEnvioTemplatesAutomatico INT NOT NULL DEFAULT 0,
  ModeloEnvioTemplate SMALLINT NOT NULL DEFAULT 0,
  ModeloEnvioLista SMALLINT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS Dispositivo (
  Codigo INT NOT NULL PRIMARY KEY,
  NumeroInner INT,
  Descricao VARCHAR(45),
  Ip VARCHAR(15),
  Driver INT,
  NumeroSerial VARCHAR(20),
  FormatoCartao INT,
  PadraoCartao INT,
  MensagemPadrao VARCHAR(32),
  Gmt INT,
  InicioHorarioVerao VARCHAR(16),
  FimHorarioVerao VARCHAR(16),
  TempoBurla INT,
  TecladoHabilitado TINYINT(1),
  QuantidadeDigitos INT,
  TipoEquipamento INT,
  Acionamento1 INT,
  Acionamento2 INT,
  TempoAcionamento1 INT,
  TempoAcionamento2 INT,
  CartaoMaster VARCHAR(16),
  DoisLeitores TINYINT(1),
  AcionarReles INT,
  SolicitarSenha INT,
  TempoAguardaSenha INT,
  TecnologiaBiometrica INT,
  Conectado TINYINT(1),
  Identificacao TINYINT(1),
  Verificacao TINYINT(1),
  SentidoCatraca INT,
  UmaDigitalPorPessoa TINYINT(1),
  Funcoes VARCHAR(20),
  AguardaFuncao INT,
  BotaoExterno INT,
  Negar_Acesso_Revista TINYINT(1),
  KEY IX_Dispositivo_Driver (Driver)
);

CREATE TABLE IF NOT EXISTS Leitor (
  Codigo INT NOT NULL PRIMARY KEY,
  Descricao VARCHAR(45),
  CodigoDispositivo INT,
  Numero INT,
  NivelAnterior INT,
  ProximoNivel INT,
  Direcao INT,
  ValidaFaixaHorariaPermissao TINYINT(1),
  ValidaFaixaHorariaPessoa TINYINT(1),
  ValidaPermissao TINYINT(1),
  ValidaAfastamento TINYINT(1),
  SituacaoCracha TINYINT(1),
  ValidacaoCracha TINYINT(1),
  ValidaNivelAcesso TINYINT(1),
  ValidaAntidupla TINYINT(1),
  ValidaInterjornada TINYINT(1),
  ValidaIntervaloAlmoco TINYINT(1),
  VerificaAutorizador INT,
  MaximoPessoasEscoltadas INT,
  Tecnologia INT,
  TempoAntidupla INT,
  IdTecnologiaBio INT,
  SensorUrna INT,
  ValidarCreditoAcesso INT,
  KEY IX_Leitor_Dispositivo (CodigoDispositivo)
);

/* Descricao holds the Constantes.DescricaoTipoPessoa name of the person type. */
CREATE TABLE IF NOT EXISTS TipoPessoaAutorizada (
  CodigoLeitor INT NOT NULL,
  Descricao VARCHAR(45),
  Direcao INT,
  KEY IX_TipoPessoaAutorizada_Leitor (CodigoLeitor)
);

CREATE TABLE IF NOT EXISTS DispositivoEntrada (
  Codigo INT NOT NULL PRIMARY KEY,
  Descricao VARCHAR(45),
  CodigoDispositivo INT,
  Ligado INT,
  Tempo INT
);

CREATE TABLE IF NOT EXISTS DispositivoSaida (
  Codigo INT NOT NULL PRIMARY KEY,
  Descricao VARCHAR(45),
  CodigoDispositivo INT,
  Ligado INT
);

CREATE TABLE IF NOT EXISTS MensagemAcesso (
  CodigoDispositivo INT NOT NULL,
  Evento INT NOT NULL,
  Mensagem VARCHAR(32),
  ExibeDataHora TINYINT(1),
  ExibeCartao TINYINT(1),
  KEY IX_MensagemAcesso_Dispositivo (CodigoDispositivo, Evento)
);

CREATE TABLE IF NOT EXISTS Cartao (
  Codigo INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  CodigoDispositivo INT,
  Cartao VARCHAR(32),
  KEY IX_Cartao_Dispositivo (CodigoDispositivo, Cartao)
);

/* Senha is the 32-character MD5 text the server sends. */
CREATE TABLE IF NOT EXISTS CartaoSenha (
  CodigoDispositivo INT NOT NULL,
  Cartao VARCHAR(32) NOT NULL,
  Senha VARCHAR(32),
  KEY IX_CartaoSenha_Dispositivo (CodigoDispositivo, Cartao)
);

CREATE TABLE IF NOT EXISTS Feriado (
  Dispositivo INT NOT NULL,
  Data DATETIME NOT NULL,
  KEY IX_Feriado_Dispositivo (Dispositivo)
);

CREATE TABLE IF NOT EXISTS Notificacao (
  Codigo INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  CodigoDispositivo INT,
  DataNotificacao DATETIME,
  Conteudo VARCHAR(250),
  Cartao VARCHAR(32),
  Retorno INT,
  Direcao CHAR(1),
  LeitorId SMALLINT,
  KEY IX_Notificacao_Data (DataNotificacao)
);

CREATE TABLE IF NOT EXISTS NotificaoEventosAcesso (
  DataOcorrencia DATETIME,
  Dispositivo INT,
  Evento BLOB,
  KEY IX_NotificaoEventosAcesso_Dispositivo (Dispositivo, DataOcorrencia)
);

CREATE TABLE IF NOT EXISTS HorarioEnvioLista (
  Codigo INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Horario VARCHAR(8)
);

CREATE TABLE IF NOT EXISTS HorarioEnvioTemplate (
  Codigo INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Horario VARCHAR(8)
);

CREATE TABLE IF NOT EXISTS RestricaoEnvioLista (
  Codigo INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Inicio VARCHAR(8),
  Fim VARCHAR(8)
);

CREATE TABLE IF NOT EXISTS RestricaoEnvioTemplate (
  Codigo INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Inicio VARCHAR(8),
  Fim VARCHAR(8)
);

/* Template1 and Template2 hold the two fingers as hexadecimal text. */
CREATE TABLE IF NOT EXISTS Template (
  Codigo INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  CodigoDispositivo INT,
  Cartao VARCHAR(16),
  Enviado TINYINT(1),
  Template1 VARCHAR(1004),
  Template2 VARCHAR(1004),
  TecnologiaBio INT,
  KEY IX_Template_Dispositivo (CodigoDispositivo, Cartao)
);

CREATE TABLE IF NOT EXISTS TemplateBackup (
  DataOcorrencia DATETIME,
  CodigoDispositivo INT,
  Cartao VARCHAR(16),
  Enviado TINYINT(1),
  Template1 VARCHAR(1004),
  Template2 VARCHAR(1004),
  TecnologiaBio INT
);

CREATE TABLE IF NOT EXISTS TemplateExclusao (
  CodigoDispositivo INT,
  Cartao VARCHAR(16)
)
