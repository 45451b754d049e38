/*
 * Links the Senior concentrator, reached through a DriverCliente, with the Inner devices held by
 * Maquina. IniciarComunicacao waits until the Senior port answers, clears the stored device
 * tables, attaches one handler per incoming message type and connects with a certificate read from
 * disk. The device list that arrives after authentication then rebuilds the Inners. Most handlers
 * queue their payload to the thread pool, find the Inner by device id or by pending message
 * number, update its state or its EventoAtualizacoes list, and answer with an ack or a nack.
 * Outgoing requests stamp a shared rolling message number on the Inner so that replies can be
 * matched, and sends are serialized on balanceLock.
 */
namespace DriverAcessoService.Acesso {
	using DriverAcessoService.Acesso.Entidades;
	using static DriverAcessoService.Acesso.Estados.Enumeradores;
	using DriverAcessoService.LOG;
	using System;
	using System.Linq;
	using System.Windows.Forms;
	using Tallania.DriverCliente;
	using Tallania.DriverCliente.Envio;
	using Tallania.Entidades;
	using Tallania.Evento;

	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Threading;
	using DriverAcessoBrimeno.DAO.DA;
	using DriverAcessoBrimeno.DAO.Entidade;

	/// <summary>
	/// Each instance holds its own connection flag, message counter and driver. getInstance hands
	/// out one lazily created shared instance, but the constructor stays public. The static
	/// TratarNack reaches the driver only through getInstance, so it always acts on that shared
	/// instance.
	/// </summary>
	public class Senior {
		public static readonly object balanceLockBio = new object();

		/// <summary>
		/// Becomes true only when TratarInserirDsp has finished loading a full device list.
		/// NotificarEvento, RequisitarAcesso and the two access notifications send nothing while it
		/// is false. TratarInserirDsp writes this field directly, so its changes bypass the
		/// Conectado setter and do not touch dataDesconectado.
		/// </summary>
		private bool conectado;
		/// <summary>
		/// Guards every pairing of driver.MsgEnvioSenior with driver.EnviarPacote, and guards
		/// changes to numeroMensagem, because handlers run on thread-pool threads and would
		/// otherwise overwrite each other's pending message before it goes out. It is a Monitor
		/// lock and therefore re-entrant, so Processou and EnviarNack can be called from code that
		/// already holds it, as TratarRespostaAcesso and TratarExcluirDsp do.
		/// </summary>
		private readonly object balanceLock = new object();

		/// <summary>
		/// número da mensagem geral
		/// </summary>
		private byte numeroMensagem = 2;

		/// <summary>
		/// Static, so it is shared by every Senior instance. TratarExcluirDsp and
		/// TratarAtualizarDSP take it only after balanceLock, always in that order, and release it
		/// in a finally block.
		/// </summary>
		private static Mutex mut = new Mutex();

		/// <summary>
		/// Conexão com a concentradora senior
		/// </summary>
		private DriverCliente driver = new DriverCliente("DriverAcessoBrimeno");

		/// <summary>
		/// SolicitarDataHora sends through this property on the shared instance rather than through
		/// the field.
		/// </summary>
		public DriverCliente Driver {
			get { return driver; }
			set { driver = value; }
		}

		/// <summary>
		///  data em que a senior foi desconectada
		/// </summary>
		private DateTime dataDesconectado = DateTime.Now;

		BackgroundWorker bwR2_02 = new BackgroundWorker();

		#region PROPRIEDADES DA SENIOR

		public DateTime DataDesconectado {
			get { return dataDesconectado; }
			set { dataDesconectado = value; }
		}

		bool estaProcessandoConexao;

		/// <summary>
		/// Set from the result of driver.Conectar in IniciarComunicacao. It is cleared once
		/// TratarInserirDsp has loaded the device list, and by both disconnect handlers.
		/// </summary>
		public bool processandoConexao {
			get { return estaProcessandoConexao; }
			set { estaProcessandoConexao = value; }
		}

		/// <summary>
		/// Only a false value stamps dataDesconectado. Setting it to true leaves the last
		/// disconnection time in place.
		/// </summary>
		public bool Conectado {
			get { return conectado; }
			set {
				conectado = value;
				if (!value) {
					dataDesconectado = DateTime.Now;
				}
			}
		}

		#endregion PROPRIEDADES DA SENIOR

		private static Senior senior;

		/// <summary>
		/// Creates the instance on first use and returns that same object on every later call.
		/// </summary>
		public static Senior getInstance() {
			if (senior == null) {
				senior = new Senior();
			}
			return senior;
		}

		/// <summary>
		/// When the registry has no database server, default values are written for the database,
		/// the authentication flag, the driver id, the certificate path and the Senior address and
		/// port. Gravar then persists them, so IniciarComunicacao finds values to read. If a server
		/// is already set, nothing is changed.
		/// </summary>
		public Senior() {
			if (Registro.getInstance().ServidorBanco == null || Registro.getInstance().ServidorBanco == "") {
				Registro.getInstance().ServidorBanco = "Localhost\\sqlexpress";
				Registro.getInstance().Banco = "DriverAcesso";
				Registro.getInstance().Autenticacao = true;
				Registro.getInstance().Driver = "123";
				Registro.getInstance().CaminhoCertificado = "D:\\TPD.CER";
				Registro.getInstance().PortaSenior = "61000";
				Registro.getInstance().ServidorSenior = "127.0.0.1";
				Registro.getInstance().Gravar();
			}
		}

		/// <summary>
		/// Iniciar a comunicação com a Senior
		/// </summary>
		public void IniciarComunicacao() {
			try {
				// A fresh client is needed because driver_OnDesconectado leaves the field null
				// after detaching its handlers.
				driver = new DriverCliente("DriverAcessoBrimeno");
				Log.GetInstance().GravarLogGeral(string.Format("Serviço iniciado | {0} {1}", Application.ProductName, Application.ProductVersion));
				// TestarServidorSenior loops until a TCP connect succeeds and returns only true,
				// so this branch runs whenever the call returns, and the thread is held here while
				// the Senior is down.
				if (TestarServidorSenior(Registro.getInstance().ServidorSenior, Convert.ToInt32(Registro.getInstance().PortaSenior))) {
					// Stored devices, access messages, authorized person types and readers are
					// wiped first. After authentication, driver_AutenticadoR01_01 requests the
					// devices and TratarInserirDsp reloads these tables from the list that
					// arrives.
					ExcluirDadosDispositivo();
					// Handlers are attached before Conectar so that messages arriving while the
					// connection and authentication are under way reach them.
					iniciarEventos();
					// A connection that failed (no server, no certificate) leaves it false, so the
					// control loop tries again.
					processandoConexao = driver.Conectar(Registro.getInstance().ServidorSenior, Convert.ToInt32(Registro.getInstance().PortaSenior), Convert.ToInt16(Registro.getInstance().Driver), getCertificado(Registro.getInstance().CaminhoCertificado));
					string logConexao = string.Format("Início da comunicação");
					Log.GetInstance().GravarLogGeral(logConexao);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// Teste para verificar se o servidor esta no ar antes de solicitar a conexão
		/// </summary>
		/// <param name="ip">ip da Senior</param>
		/// <param name="porta">porta da Senior</param>
		private bool TestarServidorSenior(string ip, int porta) {
			// data starts at DateTime.MinValue, so the first probe runs at once. After each
			// failure data is set to now, and the next probe waits until more than 15 seconds have
			// passed. For example, a failure at 10:00:00 gives the next attempt near 10:00:15.1.
			// Meanwhile the loop pumps DoEvents every 100 ms. Math.Abs also lets a backward clock
			// change of more than 15 seconds trigger a new probe early.
			bool conectou = false;
			DateTime data = new DateTime();
			do {
				if (Math.Abs(DateTime.Now.Subtract(data).TotalSeconds) > 15) {
					conectou = TestarServidor(ip, porta, ref data);
					if (!conectou) {
						data = DateTime.Now;
						// Each failed probe adds one notification and one log entry, so a long
						// outage produces about one pair every 15 seconds.
						NotificarTesteServidor(ip, porta);
					}
				}
				Application.DoEvents();
				Thread.Sleep(100);
			} while (!conectou);
			return conectou;
		}

		/// <summary>
		/// Writes the failure both to the notification table, with device 0, and to the exception
		/// log.
		/// </summary>
		private void NotificarTesteServidor(string ip, int porta) {
			string conteudo = string.Format("Não foi possível conectar-se a Concentradora Senior IP {0} e porta {1}", ip, porta);
			NotificacaoDAO.getInstance().Adicionar(new DriverAcessoBrimeno.DAO.Entidade.Notificacao(0, conteudo));
			Log.GetInstance().GravaLogException(0, conteudo);
		}

		/// <summary>
		/// testar se o driver da senior esta escutando na porta
		/// </summary>
		/// <param name="ip">IP da Senior</param>
		/// <param name="porta">Porta da Senior</param>
		private bool TestarServidor(string ip, int porta, ref DateTime data) {
			// The TcpClient is opened only to see whether the port accepts a connection, and the
			// using block closes it before the real DriverCliente connects. Any exception, such as
			// a refused connection or a bad host, yields false. The ref date is not changed here.
			try {
				using (System.Net.Sockets.TcpClient tcp = new System.Net.Sockets.TcpClient()) {
					tcp.Client.Connect(ip, porta);
					return tcp.Connected;
				}
			} catch (Exception) {
			}
			return false;
		}

		/// <summary>
		/// Every incoming message type the driver handles gets exactly one handler here.
		/// finalizarEventos removes the same set, so a handler added or renamed here must also
		/// change there, or a stale subscription will keep the old driver alive.
		/// </summary>
		private void iniciarEventos() {
			driver.OnAckR00_00 += new EventHandler<Ack>(driver_OnAckR00_00);
			driver.OnNackR00_01 += new EventHandler<Nack>(driver_OnNackR00_01);
			driver.OnAutenticadoSucessoR01_01 += new EventHandler<AutenticadoSucesso>(driver_AutenticadoR01_01);
			driver.OnAliveM04_06 += new EventHandler<Alive>(driver_AliveM04_06);
			driver.OnSocketDesconectado += new EventHandler<SocketDesconectado>(driver_OnSocketDesconectado);
			driver.OnCarregarDispositivoR00_04 += new EventHandler<InserirDispositivo>(driver_OnInserirDispositivoR00_04);
			driver.OnExluirDispositivoM05_33 += new EventHandler<ExcluirDispositivo>(driver_OnExluirDispositivoM05_33);
			driver.OnAtualizarDispositivoM05_33 += new EventHandler<AtualizarDispositivo>(driver_OnAtualizarDispositivoM05_33);
			driver.OnRetornoAcessoR02_02 += new EventHandler<RetornoAcesso>(driver_OnRetornoAcessoR02_02);
			driver.OnRespostaDataHoraR04_04 += new EventHandler<RespostaDataHora>(driver_OnRespostaDataHoraR04_04);
			driver.OnRespostaReqBioR05_16 += new EventHandler<RespostaReqBio>(driver_OnRespostaReqBioR05_16);
			driver.OnAtivarEmergenciaM06_04 += new EventHandler<AtivaEmergencia>(driver_OnAtivarEmergenciaM06_04);
			driver.OnAtualizaEmpregadoM05_31 += new EventHandler<AtualizaEmpregado>(driver_OnAtualizaEmpregadoM05_31);
			driver.OnAtualizaListaCartoesEmpregadoM05_32 += new EventHandler<AtualizaListaCartoesEmpregado>(driver_OnAtualizaListaCartoesEmpregadoM05_32);
			driver.OnAtualizaTecnologiaBioM05_34 += new EventHandler<AtualizaTecnologiaBio>(driver_OnAtualizaTecnologiaBioM05_34);
			driver.OnBloqueiaDispositivoM06_02 += new EventHandler<BloqueiaDispositivo>(driver_OnBloqueiaDispositivoM06_02);
			driver.OnColetaBioM06_17 += new EventHandler<ColetaBio>(driver_OnColetaBioM06_17);
			driver.OnColetaEventosM06_09 += new EventHandler<ColetaEventos>(driver_OnColetaEventosM06_09);
			driver.OnComandoDesconhecidoR00_06 += new EventHandler<ComandoDesconhecido>(driver_OnComandoDesconhecidoR00_06);
			driver.OnDeletarCartoesM05_06 += new EventHandler<DeletarCartoes>(driver_OnDeletarCartoesM05_06);
			driver.OnDeleteBiometriaM05_37 += new EventHandler<DeleteBiometria>(driver_OnDeleteBiometriaM05_37);
			driver.OnDeleteEmpresaM05_35 += new EventHandler<DeleteEmpresa>(driver_OnDeleteEmpresaM05_35);
			driver.OnDeleteListaSenhasM05_40 += new EventHandler<DeleteListaSenhas>(driver_OnDeleteListaSenhas05_40);
			driver.OnDesativaEmergenciaM06_05 += new EventHandler<DesativaEmergencia>(driver_OnDesativaEmergenciaM06_05);
			driver.OnDesconectado += new EventHandler<DesconectadoTentandoConectar>(driver_OnDesconectado);
			driver.OnInsereEmpresaM05_35 += new EventHandler<InsereEmpresa>(driver_OnInsereEmpresaM05_35);
			driver.OnInserirBiometriaM05_36 += new EventHandler<InserirBiometria>(driver_OnInserirBiometriaM05_36);
			driver.OnHabilitarSaidaM06_06 += new EventHandler<HabilitaSaida>(driver_OnLiberaAcessoM06_06);
			driver.OnDesabilitarSaidaM06_07 += new EventHandler<DesabilitarSaida>(driver_OnDesabilitarSaidaM06_07);
			driver.OnStatusSaidaM06_08 += new EventHandler<StatusSaida>(driver_OnStatusSaidaM06_08);
			driver.OnListarFeriadosM05_02 += new EventHandler<ListaFeriados>(driver_OnListarFeriadosM05_02);
			driver.OnDeleteFeriadosM05_05 += new EventHandler<ExcluirFeriados>(driver_OnDeleteFeriadosM05_05);
			driver.OnListarCartoesM05_03 += new EventHandler<ListarCartoes>(driver_OnListarCartoesM05_03);
			driver.OnListaSenhasPessoasM05_39 += new EventHandler<ListaSenhasPessoas>(driver_OnListaSenhasPessoasM05_39);
			driver.OnSolicitaDataHoraM04_01 += new EventHandler<SolicitaDataHora>(driver_OnSolicitaDataHoraM04_01);
			driver.OnSolicitaStatusM06_01 += new EventHandler<SolicitaStatus>(driver_OnSolicitaStatusM06_01);
			driver.OnStatusListaCartaoM05_09 += new EventHandler<StatusListaCartao>(driver_OnStatusListaCartaoM05_09);
			driver.OnTimeoutAutorizadorM02_03 += new EventHandler<TimeoutAutorizador>(driver_OnTimeoutAutorizadorM02_03);
			driver.OnDesbloqueiaDispositivoM06_03 += new EventHandler<DesbloqueiaDispositivo>(driver_OnDesbloqueiaDispositivoM06_03);
			driver.OnEnviaListaPermissoesM05_01 += new EventHandler<EnviaListaPermissoes>(driver_OnEnviaListaPermissoesM05_01);
			driver.OnDeletarListaPermissoesHorariosM05_04 += new EventHandler<DeletarListaPermissoesHorarios>(driver_OnDeletarListaPermissoesHorariosM05_04);
		}

		/// <summary>
		/// Removal works with new delegate objects because delegates compare equal when they share
		/// the same target and method. Any exception during removal is ignored. It is called only
		/// from driver_OnDesconectado, just before the driver is dropped.
		/// </summary>
		private void finalizarEventos() {
			try {
				driver.OnAckR00_00 -= new EventHandler<Ack>(driver_OnAckR00_00);
				driver.OnNackR00_01 -= new EventHandler<Nack>(driver_OnNackR00_01);
				driver.OnAutenticadoSucessoR01_01 -= new EventHandler<AutenticadoSucesso>(driver_AutenticadoR01_01);
				driver.OnAliveM04_06 -= new EventHandler<Alive>(driver_AliveM04_06);
				driver.OnSocketDesconectado -= new EventHandler<SocketDesconectado>(driver_OnSocketDesconectado);
				driver.OnCarregarDispositivoR00_04 -= new EventHandler<InserirDispositivo>(driver_OnInserirDispositivoR00_04);
				driver.OnExluirDispositivoM05_33 -= new EventHandler<ExcluirDispositivo>(driver_OnExluirDispositivoM05_33);
				driver.OnAtualizarDispositivoM05_33 -= new EventHandler<AtualizarDispositivo>(driver_OnAtualizarDispositivoM05_33);
				driver.OnRetornoAcessoR02_02 -= new EventHandler<RetornoAcesso>(driver_OnRetornoAcessoR02_02);
				driver.OnRespostaDataHoraR04_04 -= new EventHandler<RespostaDataHora>(driver_OnRespostaDataHoraR04_04);
				driver.OnRespostaReqBioR05_16 -= new EventHandler<RespostaReqBio>(driver_OnRespostaReqBioR05_16);
				driver.OnAtivarEmergenciaM06_04 -= new EventHandler<AtivaEmergencia>(driver_OnAtivarEmergenciaM06_04);
				driver.OnAtualizaEmpregadoM05_31 -= new EventHandler<AtualizaEmpregado>(driver_OnAtualizaEmpregadoM05_31);
				driver.OnAtualizaListaCartoesEmpregadoM05_32 -= new EventHandler<AtualizaListaCartoesEmpregado>(driver_OnAtualizaListaCartoesEmpregadoM05_32);
				driver.OnAtualizaTecnologiaBioM05_34 -= new EventHandler<AtualizaTecnologiaBio>(driver_OnAtualizaTecnologiaBioM05_34);
				driver.OnBloqueiaDispositivoM06_02 -= new EventHandler<BloqueiaDispositivo>(driver_OnBloqueiaDispositivoM06_02);
				driver.OnColetaBioM06_17 -= new EventHandler<ColetaBio>(driver_OnColetaBioM06_17);
				driver.OnColetaEventosM06_09 -= new EventHandler<ColetaEventos>(driver_OnColetaEventosM06_09);
				driver.OnComandoDesconhecidoR00_06 -= new EventHandler<ComandoDesconhecido>(driver_OnComandoDesconhecidoR00_06);
				driver.OnDeletarCartoesM05_06 -= new EventHandler<DeletarCartoes>(driver_OnDeletarCartoesM05_06);
				driver.OnDeleteBiometriaM05_37 -= new EventHandler<DeleteBiometria>(driver_OnDeleteBiometriaM05_37);
				driver.OnDeleteEmpresaM05_35 -= new EventHandler<DeleteEmpresa>(driver_OnDeleteEmpresaM05_35);
				driver.OnDeleteListaSenhasM05_40 -= new EventHandler<DeleteListaSenhas>(driver_OnDeleteListaSenhas05_40);
				driver.OnDesativaEmergenciaM06_05 -= new EventHandler<DesativaEmergencia>(driver_OnDesativaEmergenciaM06_05);
				driver.OnDesconectado -= new EventHandler<DesconectadoTentandoConectar>(driver_OnDesconectado);
				driver.OnInsereEmpresaM05_35 -= new EventHandler<InsereEmpresa>(driver_OnInsereEmpresaM05_35);
				driver.OnInserirBiometriaM05_36 -= new EventHandler<InserirBiometria>(driver_OnInserirBiometriaM05_36);
				driver.OnHabilitarSaidaM06_06 -= new EventHandler<HabilitaSaida>(driver_OnLiberaAcessoM06_06);
				driver.OnDesabilitarSaidaM06_07 -= new EventHandler<DesabilitarSaida>(driver_OnDesabilitarSaidaM06_07);
				driver.OnStatusSaidaM06_08 -= new EventHandler<StatusSaida>(driver_OnStatusSaidaM06_08);
				driver.OnListarFeriadosM05_02 -= new EventHandler<ListaFeriados>(driver_OnListarFeriadosM05_02);
				driver.OnDeleteFeriadosM05_05 -= new EventHandler<ExcluirFeriados>(driver_OnDeleteFeriadosM05_05);
				driver.OnListarCartoesM05_03 -= new EventHandler<ListarCartoes>(driver_OnListarCartoesM05_03);
				driver.OnListaSenhasPessoasM05_39 -= new EventHandler<ListaSenhasPessoas>(driver_OnListaSenhasPessoasM05_39);
				driver.OnSolicitaDataHoraM04_01 -= new EventHandler<SolicitaDataHora>(driver_OnSolicitaDataHoraM04_01);
				driver.OnSolicitaStatusM06_01 -= new EventHandler<SolicitaStatus>(driver_OnSolicitaStatusM06_01);
				driver.OnStatusListaCartaoM05_09 -= new EventHandler<StatusListaCartao>(driver_OnStatusListaCartaoM05_09);
				driver.OnTimeoutAutorizadorM02_03 -= new EventHandler<TimeoutAutorizador>(driver_OnTimeoutAutorizadorM02_03);
				driver.OnDesbloqueiaDispositivoM06_03 -= new EventHandler<DesbloqueiaDispositivo>(driver_OnDesbloqueiaDispositivoM06_03);
				driver.OnEnviaListaPermissoesM05_01 -= new EventHandler<EnviaListaPermissoes>(driver_OnEnviaListaPermissoesM05_01);
				driver.OnDeletarListaPermissoesHorariosM05_04 -= new EventHandler<DeletarListaPermissoesHorarios>(driver_OnDeletarListaPermissoesHorariosM05_04);
			} catch (Exception) {
			}
		}

		/// <summary>
		/// This handler and the seven below answer their message type with RetornaDesconhecido, a
		/// nack with return code 1, so those commands are refused at once without touching any
		/// Inner.
		/// </summary>
		void driver_OnComandoDesconhecidoR00_06(object sender, ComandoDesconhecido e) {
			RetornaDesconhecido(e.NumeroMensagem);
		}

		void driver_OnDeletarListaPermissoesHorariosM05_04(object sender, DeletarListaPermissoesHorarios e) {
			RetornaDesconhecido(e.NumeroMensagem);
		}

		void driver_OnEnviaListaPermissoesM05_01(object sender, EnviaListaPermissoes e) {
			RetornaDesconhecido(e.NumeroMensagem);
		}

		void driver_OnStatusListaCartaoM05_09(object sender, StatusListaCartao e) {
			RetornaDesconhecido(e.NumeroMensagem);
		}

		void driver_OnDeleteEmpresaM05_35(object sender, DeleteEmpresa e) {
			RetornaDesconhecido(e.NumeroMensagem);
		}

		void driver_OnAtualizaListaCartoesEmpregadoM05_32(object sender, AtualizaListaCartoesEmpregado e) {
			RetornaDesconhecido(e.NumeroMensagem);
		}

		void driver_OnAtualizaEmpregadoM05_31(object sender, AtualizaEmpregado e) {
			RetornaDesconhecido(e.NumeroMensagem);
		}

		void driver_OnInsereEmpresaM05_35(object sender, InsereEmpresa e) {
			RetornaDesconhecido(e.NumeroMensagem);
		}

		/// <summary>
		/// The event thread pauses for 1 ms and then returns. The reply to M06_08 is built on a
		/// thread-pool thread by ResponderStatusSaida. Most handlers further down follow the same
		/// pattern.
		/// </summary>
		void driver_OnStatusSaidaM06_08(object sender, StatusSaida e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(ResponderStatusSaida), e);
		}

		/// <summary>
		/// M06_07, disable output, is handled by TratarDesbloqueio on the thread pool.
		/// </summary>
		void driver_OnDesabilitarSaidaM06_07(object sender, DesabilitarSaida e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarDesbloqueio), e);
		}

		/// <summary>
		/// This handler runs on the driver's event thread, without queuing. All stored holidays for
		/// the device are removed, then the Inner's in-memory list is reloaded from the DAO.
		/// RequisitarAcesso reads that list to set the holiday flag. An unknown or disconnected
		/// Inner gets a nack with return code 0.
		/// </summary>
		void driver_OnDeleteFeriadosM05_05(object sender, ExcluirFeriados e) {
			AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivos);
			if (innerAtual != null && innerAtual.Conectado) {
                FeriadosDAO.getInstance().Excluir(e.Dispositivos);
                innerAtual.Feriados = FeriadosDAO.getInstance().CarregarFeriados(innerAtual.Dispositivo);
				Processou(e.NumeroMensagem);
			} else {
				EnviarNack(0, "Dispositivo Off-line", e.NumeroMensagem);
			}
		}

		/// <summary>
		/// Each received holiday is stored with its time removed, so it compares equal to the
		/// date-only value built in RequisitarAcesso. Holidays already stored are not cleared
		/// first. The Inner's list is then reloaded from the DAO, so it holds both old and new
		/// entries, and the reply is an ack.
		/// </summary>
		void driver_OnListarFeriadosM05_02(object sender, ListaFeriados e) {
			AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
			if (innerAtual != null && innerAtual.Conectado) {
				foreach (var item in e.Feriado) {
					DriverAcessoBrimeno.DAO.Entidade.Feriado feriado = new DriverAcessoBrimeno.DAO.Entidade.Feriado() { Dispositivo = e.Dispositivo, Data = new DateTime(item.Data.Year, item.Data.Month, item.Data.Day) };
					DriverAcessoBrimeno.DAO.DA.FeriadosDAO.getInstance().Adicionar(feriado);
				}
				innerAtual.Feriados = DriverAcessoBrimeno.DAO.DA.FeriadosDAO.getInstance().CarregarFeriados(innerAtual.Dispositivo);
				Processou(e.NumeroMensagem);
			} else {
				EnviarNack(0, "Dispositivo Off-line", e.NumeroMensagem);
			}
		}

		/// <summary>
		/// obter o certificado para login na Senior
		/// </summary>
		/// <param name="caminho">caminho da pasta do arquivo</param>
		public byte[] getCertificado(string caminho) {
			// The whole file is read as text and turned into bytes with ASCIIEncoding, which
			// replaces any character outside ASCII with '?'. If reading fails, the exception
			// message is written as a device-0 notification and null is returned, and that null is
			// passed straight to Conectar by the callers.
			try {
				System.IO.StreamReader leitor = new System.IO.StreamReader(caminho);
				string certificado = leitor.ReadToEnd();
				leitor.Close();
				System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
				return encoding.GetBytes(certificado);
			} catch (Exception ex) {
				DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(0, ex.Message);
				NotificacaoDAO.getInstance().Adicionar(notificacao);
				return null;
			}
		}

		/// <summary>
		/// Returns false instead of throwing, after logging, so TratarInserirDsp can retry. A
		/// failure part way through leaves the tables that were cleared before it empty.
		/// </summary>
		private Boolean ExcluirDadosDispositivo() {
			try {
				DispositivoDao.getInstance().Excluir();
				MensagemAcessoDao.getInstance().Excluir();
				TipoPessoaAutorizadaDao.getInstance().Excluir();
				LeitorDao.getInstance().Excluir();
				return true;
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
				return false;
			}
		}

		/// <summary>
		/// Retornar mensagem confirmando que o driver executou o comando
		/// </summary>
		/// <param name="numero">número da mensagen</param>
		private void Processou(byte numero) {
			// M00_00 echoes the Senior's own message number. That number comes from the incoming
			// message, not from numeroMensagem.
			M00_00Ack ack;
			lock (balanceLock) {
				ack = new M00_00Ack(numero);
				driver.MsgEnvioSenior = ack;
				driver.EnviarPacote();
			}
		}

		/// <summary>
		/// Responder o complemento que o driver recebeu o comando e ja executou
		/// </summary>
		/// <param name="numero">número da mensagem</param>
		private void Recebeu(byte numero) {
			// R00_03 tells the Senior that the command was accepted before long work starts.
			// TratarColetaEventos sends it first and sends Processou when it finishes.
			lock (balanceLock) {
				driver.MsgEnvioSenior = new R00_03RecebidaAceita(numero);
				driver.EnviarPacote();
			}
		}

		/// <summary>
		/// Enviar mensagem de erro comunicando erro no driver
		/// </summary>
		private void EnviarNack(byte retorno, string descricao, byte numero) {
			// Return code 0 is used for an unknown or disconnected Inner and for a missing output
			// configuration. Return code 1 is used for unsupported messages. The description text
			// travels with the nack.
			M00_01Nack nack;
			lock (balanceLock) {
				Thread.BeginCriticalRegion();
				nack = new M00_01Nack(retorno, numero, descricao);
				driver.MsgEnvioSenior = nack;
				driver.EnviarPacote();
				Thread.EndCriticalRegion();
			}
		}

		/// <summary>
		/// Envio da mensagem para o display
		/// </summary>
		private void TratarMensagemDisplay(int subRetorno, string mensagemAcessoLiberado, AbstractInner innerAtual) {
			// Text sent by the Senior wins when it is not null and Utils.SomenteLetras leaves
			// something of it. Otherwise the Inner's configured message whose Evento equals the
			// sub-return is used, and if none matches the display text becomes empty. Both kinds
			// of text pass through RemoverAcentos and then StringDisplay32 before display.
			if (mensagemAcessoLiberado != null && Utils.SomenteLetras(mensagemAcessoLiberado) != "") {
				innerAtual.AcessoAtual.Mensagem = Utils.StringDisplay32(Utils.RemoverAcentos(mensagemAcessoLiberado));
			} else {
				MensagemAcesso mensagem = innerAtual.Mensagens.Find(a => a.Evento == subRetorno);
				if (mensagem != null) {
					innerAtual.AcessoAtual.Mensagem = Utils.StringDisplay32(Utils.RemoverAcentos(mensagem.Mensagem));
				} else {
					innerAtual.AcessoAtual.Mensagem = "";
				}
			}
		}

		/// <summary>
		/// Notificar que a mensagem passada foi entendida e não é do sistema
		/// </summary>
		private void RetornaDesconhecido(byte numero) {
			// Every unsupported message type ends here, with return code 1 and a fixed
			// description.
			Thread.BeginCriticalRegion();
			EnviarNack(1, "Mensagem incorreta", numero);
			Thread.EndCriticalRegion();
		}

		/// <summary>
		/// Adicionar o cartão em que o template não existe mais na Senior para excluir os mesmos quando houver localiza-los
		/// </summary>
		private void AdicionarTemplateExclusao(AbstractInner innerAtual, TemplateEnvio template) {
			innerAtual.Templates.CartoesExclusao.Add(template.Cartao);
			TemplateExclusao templatesExclusao = new TemplateExclusao() { Cartao = template.Cartao, Dispositivo = innerAtual.Dispositivo };
			TemplateExclusaoDao.getInstance().Adicionar(templatesExclusao);
		}

		/// <summary>
		/// sobrecarga utilizada quando entrada do tipo entradaEvento
		/// </summary>
		public void NotificarEvento(AbstractInner innerAtual, byte evento) {
			// Sends M03_04 with the current time in UTC, online set to 1 and the given event type.
			// Nothing happens while the Senior is not connected. The number used is left in the
			// Inner's MsgNumber, just as for the other outgoing requests.
			if (conectado) {
				lock (balanceLock) {
					Thread.BeginCriticalRegion();
					DefinirNumeroMensagem(innerAtual);
					NotificaEvento notificaEvento = new NotificaEvento();
					notificaEvento.Data = DateTime.Now.ToUniversalTime();
					notificaEvento.Dispositivo = innerAtual.Dispositivo;
					notificaEvento.Gmt = innerAtual.Gmt;
					notificaEvento.Online = 1;
					notificaEvento.TipoEvento = evento;
					driver.MsgEnvioSenior = new M03_04NotificaEvento(numeroMensagem, notificaEvento);
					driver.EnviarPacote();
					string logMensagem = string.Format("Número da mensagem {0} Msg Inner Notificou Evento M03_04 Inner {1}  ", innerAtual.MsgNumber, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
					Thread.EndCriticalRegion();
				}
			}
		}

		/// <summary>
		/// gerenciar número que é passado na mensagem de texto
		/// </summary>
		private void DefinirNumeroMensagem(AbstractInner innerAtual) {
			// The byte wraps from 255 to 0, and 0 is skipped, giving 254, 255, 1, 2. The reply
			// handlers reset MsgNumber to 0 to mean "nothing pending", so no live request ever
			// shares that value. The counter is shared by all Inners, so a number is only unique
			// among the last 255 requests, and every caller holds balanceLock while incrementing
			// it.
			numeroMensagem++;
			if (numeroMensagem == 0) {
				numeroMensagem = 1;
			}
			innerAtual.MsgNumber = numeroMensagem;
		}

		/// <summary>
		/// Solicitar e gravar data e hora do leitor equipamento Inner
		/// </summary>
		public void SolicitarDataHora(AbstractInner innerAtual) {
			// Sends M04_04 numbered for this Inner. The R04_04 reply is matched by that number in
			// TratarRespostaDataHora, which then moves the Inner to its next state.
			lock (balanceLock) {
				Thread.BeginCriticalRegion();
				DefinirNumeroMensagem(innerAtual);
				getInstance().Driver.MsgEnvioSenior = new M04_04SolicitaDataHora(innerAtual.MsgNumber);
				getInstance().Driver.EnviarPacote();
				string logMensagem = string.Format("Número da mensagem {0} Msg Inner Solicitar Data-Hora M04_04 Inner {1}  ", innerAtual.MsgNumber, innerAtual.IP);
				Log.GetInstance().GravarLogGeral(logMensagem);
				Thread.EndCriticalRegion();
			}
		}

		/// <summary>
		/// solicitar acesso ao equipamento Inner
		/// </summary>
		public void RequisitarAcesso(AbstractInner innerAtual) {
			// The request is built and sent only when the Senior is connected and the access has a
			// current reader. A card that Convert.ToInt64 cannot parse throws, and the exception
			// is logged with the device and stack trace, so nothing is sent.
			string logMensagem = "";
			try {
				if (conectado) {
					lock (balanceLock) {
						Thread.BeginCriticalRegion();
						if (innerAtual.AcessoAtual.LeitorAtual != null) {
							RequisicaoAcesso requisicao;
							DateTime DataAtual;
							DefinirNumeroMensagem(innerAtual);
							requisicao = new RequisicaoAcesso();
							requisicao.Cartao = Convert.ToInt64(innerAtual.AcessoAtual.Cartao);
							// Local access time is moved to the Senior's reference by subtracting
							// the Gmt offset in minutes. For example, 08:00 with Gmt -180 becomes
							// 11:00. TratarRespostaDataHora applies the opposite shift.
							requisicao.Data = innerAtual.AcessoAtual.DataAcesso.AddMinutes(-innerAtual.Gmt);
							DataAtual = new DateTime(requisicao.Data.Year, requisicao.Data.Month, requisicao.Data.Day);
							// The flag is 1 when any stored holiday equals the date part of the
							// shifted time, otherwise 0. The date used is the shifted one, so near
							// midnight it can be a different day from the local date.
							requisicao.Feriado = Convert.ToByte((innerAtual.Feriados.Find(a => a.Data == DataAtual) == null) ? 0 : 1);
							requisicao.Gmt = innerAtual.Gmt;
							requisicao.Leitor = innerAtual.AcessoAtual.LeitorAtual.DeveciId;
							requisicao.Pessoa = "";
							driver.MsgEnvioSenior = new M02_02RequisicaoAcesso(innerAtual.MsgNumber, requisicao);
							bool enviouPacote = driver.EnviarPacote();
							// When the packet cannot be sent, the Inner is put straight into
							// AguardaLiberacao with status TIMEOUT. A later R02_02 with this
							// number then finds no match, because TratarRespostaAcesso only
							// accepts Inners still in AGUARDANDO_RESPOSTA.
							if (!enviouPacote) {
								innerAtual.ProximoEstado = Estados.AguardaLiberacao.getInstance();
								innerAtual.EstadoAtual = Estados.AguardaLiberacao.getInstance();
								innerAtual.AguardaMensagem = DateTime.Now;
								innerAtual.AcessoAtual.EstatusLiberacao = FLiberaAcesso.TIMEOUT;
								logMensagem = string.Format("Não foi possível requisitar o acesso msg {0} com o cartão {1} para o inner {2}", innerAtual.MsgNumber, requisicao.Cartao, innerAtual.IP);
								Log.GetInstance().GravaLogException(new Exception(logMensagem));
							} else {
								GravarRequisicao(innerAtual, requisicao);
								logMensagem = string.Format("Requisição de acesso msg {0} com o cartão {1} para o inner {2}", innerAtual.MsgNumber, requisicao.Cartao, innerAtual.IP);
								Log.GetInstance().GravarLogGeral(logMensagem);
								Log.GetInstance().GravarLogInner(innerAtual, "Requisitou acesso com o cartão " + requisicao.Cartao, false);
							}
						}
						Thread.EndCriticalRegion();
					}
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.StackTrace);
			}
		}

		/// <summary>
		/// Records that the Senior did not answer the current access. The card, the reader and the
		/// message number come from the Inner's current access, and the direction is stored as "0".
		/// </summary>
		public void GravarTenteNovamente(AbstractInner innerAtual) {
			DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao;
			notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao();
			notificacao.Cartao = innerAtual.AcessoAtual.Cartao.ToString();
			notificacao.CodigoDispositivo = innerAtual.Dispositivo;
			notificacao.Conteudo = "Sem reposta da Senior tente novamente - Mensagem: " + innerAtual.MsgNumber;
			notificacao.DataNotificacao = DateTime.Now;
			notificacao.LeitorID = innerAtual.AcessoAtual.LeitorAtual.DeveciId;
			notificacao.Direcao = "0";
			NotificacaoDAO.getInstance().Adicionar(notificacao);
		}

		/// <summary>
		/// Records the sent request in the notification table, using the local access time rather
		/// than the time shifted for the Senior.
		/// </summary>
		private static void GravarRequisicao(AbstractInner innerAtual, RequisicaoAcesso requisicao) {
			DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao;
			notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao();
			notificacao.Cartao = requisicao.Cartao.ToString();
			notificacao.CodigoDispositivo = innerAtual.Dispositivo;
			notificacao.Conteudo = "Solicitou acesso a Senior - Mensagem: " + innerAtual.MsgNumber;
			notificacao.DataNotificacao = innerAtual.AcessoAtual.DataAcesso;
			notificacao.LeitorID = requisicao.Leitor;
			notificacao.Direcao = "0";
			NotificacaoDAO.getInstance().Adicionar(notificacao);
		}

		/// <summary>
		/// Sends M02_01 with online set to 1, and only while connected. NegadoLeitorIncorreto is
		/// reported as NegadoSaidaTipoPessoa. The Inner itself fills in direction and level. Funcao
		/// is first set to 0 and then replaced by the selected function.
		/// </summary>
		public void NotificaAcessoOnLine(AbstractInner innerAtual) {
			if (conectado) {
				lock (balanceLock) {
					Thread.BeginCriticalRegion();
					NotificacaoAcesso notificacaoAcesso;
					DefinirNumeroMensagem(innerAtual);
					notificacaoAcesso = new NotificacaoAcesso();
					notificacaoAcesso.AtualizaCartao = (byte)0;
					notificacaoAcesso.Data = innerAtual.AcessoAtual.DataAcesso.AddMinutes(-innerAtual.Gmt);
					notificacaoAcesso.Funcao = 0;
					notificacaoAcesso.Gmt = innerAtual.Gmt;
					notificacaoAcesso.Leitor = innerAtual.AcessoAtual.LeitorAtual.DeveciId;
					notificacaoAcesso.Online = 1;
					if (innerAtual.AcessoAtual.RetornoAcesso == Estados.Enumeradores.SubRetornoSenior.NegadoLeitorIncorreto) {
						innerAtual.AcessoAtual.RetornoAcesso = Estados.Enumeradores.SubRetornoSenior.NegadoSaidaTipoPessoa;
					}

					notificacaoAcesso.TipoEvento = Convert.ToByte(innerAtual.AcessoAtual.RetornoAcesso);

					innerAtual.ValidaDirecaoOnline(notificacaoAcesso);
					innerAtual.ValidarNivel(notificacaoAcesso);
					notificacaoAcesso.Funcao = innerAtual.AcessoAtual.FuncaoSelecionada;
					// After a reply of NegadoAguardandoProximaValidacaoAutorizador, the first card
					// and its credit range are kept in DependenteAutorizador. That stored card is
					// reported once here, and the flag is cleared so the next notification uses
					// the current card again.
					if (innerAtual.DependenteAutorizador.Aguardando) {
						notificacaoAcesso.Cartao = Convert.ToInt64(innerAtual.DependenteAutorizador.Cartao);
						notificacaoAcesso.FaixaCredito = innerAtual.DependenteAutorizador.FaixaCreditoAcesso;
						innerAtual.DependenteAutorizador.Aguardando = false;
					} else {
						notificacaoAcesso.Cartao = Convert.ToInt64(innerAtual.AcessoAtual.Cartao);
						notificacaoAcesso.FaixaCredito = innerAtual.AcessoAtual.FaixaCreditoAcesso;
					}
					driver.MsgEnvioSenior = new M02_01NotificaAcesso(innerAtual.MsgNumber, notificacaoAcesso);
					// When GravaNotificacoes is on, the raw message bytes are stored before the
					// send and whatever its result. TratarColetaEventos later resends exactly
					// these bytes for a requested period.
					if (Registro.getInstance().GravaNotificacoes) {
						NotificacaoEventoDao.getInstance().Adicionar(new DriverAcessoBrimeno.DAO.Entidade.NotificacaoEvento() { DataOcorrencia = innerAtual.AcessoAtual.DataAcesso, Evento = driver.MsgEnvioSenior.GetArrayBytes(), Dispositivo = innerAtual.Dispositivo });
					}
					// A notification row is written only when the send succeeds. A failure is
					// logged with the card number.
					if (driver.EnviarPacote()) {
						GravarNotificacaoBase(innerAtual, notificacaoAcesso);
					} else {
						Log.GetInstance().GravaLogException(new Exception("Notificação inválida - cartão " + notificacaoAcesso.Cartao));
					}
					Thread.EndCriticalRegion();
				}
			}
		}

		/// <summary>
		/// When Origem is 20, the stored text is the full-urn message, Origem is reset to 0 and the
		/// log line is filled in. In any other case the general log receives an empty string.
		/// </summary>
		private void GravarNotificacaoBase(AbstractInner innerAtual, NotificacaoAcesso notificacao) {
			string descricao = "";
			if (innerAtual.AcessoAtual.Origem == 20) {
				descricao = string.Format("Notificação de acesso {0} com o cartão {1} para o inner {2}", innerAtual.MsgNumber, notificacao.Cartao, innerAtual.IP);
				GravarNotificacao(innerAtual, notificacao, "Urna cheia! Por favor, esvazie a urna para que a saída pela catraca seja liberada.");
				innerAtual.AcessoAtual.Origem = 0;
			} else {
				GravarNotificacao(innerAtual, notificacao, "Notificou em modo online o acesso para a Concentradora Senior " + ((notificacao.Funcao != 0) ? " - Com Função " + notificacao.Funcao : ""));
			}
			Log.GetInstance().GravarLogGeral(descricao);
		}

		/// <summary>
		/// Direcao 1 is stored as "E". Any other value, including 0, is stored as "S".
		/// </summary>
		private void GravarNotificacao(AbstractInner innerAtual, NotificacaoAcesso notificacao, string conteudo) {
			DriverAcessoBrimeno.DAO.Entidade.Notificacao generica = new DriverAcessoBrimeno.DAO.Entidade.Notificacao();
			generica.Cartao = notificacao.Cartao.ToString();
			generica.CodigoDispositivo = innerAtual.Dispositivo;
			generica.Conteudo = conteudo;
			generica.DataNotificacao = innerAtual.AcessoAtual.DataAcesso;
			generica.LeitorID = notificacao.Leitor;
			generica.Retorno = (int)notificacao.TipoEvento;
			generica.Direcao = notificacao.Direcao == 1 ? "E" : "S";
			NotificacaoDAO.getInstance().Adicionar(generica);
		}

		/// <summary>
		/// AguardandoNotificacao is set before sending. It is cleared when TratarAck sees an ack
		/// with this number, when TratarNack handles a nack for it, or here if an exception occurs.
		/// Unlike the online path, the notification row is written whatever EnviarPacote returns.
		/// </summary>
		public void NotificaAcessoOffLine(AbstractInner innerAtual) {
			try {
				if (conectado) {
					NotificacaoAcesso notificacaoAcesso;
					lock (balanceLock) {
						Thread.BeginCriticalRegion();
						notificacaoAcesso = new NotificacaoAcesso();
						innerAtual.AguardandoNotificacao = true;
						notificacaoAcesso.AtualizaCartao = (byte)0;
						notificacaoAcesso.Data = innerAtual.AcessoAtual.DataAcesso.AddMinutes(-innerAtual.Gmt);
						notificacaoAcesso.Funcao = 0;
						notificacaoAcesso.Gmt = innerAtual.Gmt;
						notificacaoAcesso.Leitor = innerAtual.AcessoAtual.LeitorAtual.DeveciId;
						notificacaoAcesso.Online = 0;
						notificacaoAcesso.Funcao = innerAtual.AcessoAtual.FuncaoSelecionada;
						notificacaoAcesso.TipoEvento = Convert.ToByte(innerAtual.AcessoAtual.RetornoAcesso);

						// A reader with direction 0 lets the Inner decide. Otherwise reader
						// direction 2 gives 0 and any other value gives 1.
						if (innerAtual.AcessoAtual.LeitorAtual.Direcao == 0) {
							innerAtual.ValidaDirecaoOffline(notificacaoAcesso);
						} else {

							notificacaoAcesso.Direcao = Convert.ToByte(innerAtual.AcessoAtual.LeitorAtual.Direcao == 2 ? 0 : 1);
						}

						// The level is set only for permitted accesses. Direction 1 takes the
						// reader's ProximoNivel, and direction 0 takes NivelAnterior.
						if (innerAtual.AcessoAtual.RetornoAcesso == SubRetornoSenior.Permitido) {
							notificacaoAcesso.Nivel = notificacaoAcesso.Direcao == 1 ? Convert.ToByte(innerAtual.AcessoAtual.LeitorAtual.ProximoNivel) : Convert.ToByte(innerAtual.AcessoAtual.LeitorAtual.NivelAnterior);
						}
						notificacaoAcesso.Cartao = Convert.ToInt64(innerAtual.AcessoAtual.Cartao);
						// The credit range is always sent as 255 in offline notifications. The
						// online path copies it from the access.
						notificacaoAcesso.FaixaCredito = 255;
						DefinirNumeroMensagem(innerAtual);

						driver.MsgEnvioSenior = new M02_01NotificaAcesso(innerAtual.MsgNumber, notificacaoAcesso);
						if (Registro.getInstance().GravaNotificacoes) {
							NotificacaoEventoDao.getInstance().Adicionar(new DriverAcessoBrimeno.DAO.Entidade.NotificacaoEvento() { DataOcorrencia = innerAtual.AcessoAtual.DataAcesso, Evento = driver.MsgEnvioSenior.GetArrayBytes(), Dispositivo = innerAtual.Dispositivo });
						}
						driver.EnviarPacote(); GravarNotificacao(innerAtual, notificacaoAcesso, "Notificou em modo offline o acesso para a Concentradora Senior " + ((notificacaoAcesso.Funcao != 0) ? " - Com Função " + notificacaoAcesso.Funcao : ""));
						string logMensagem = string.Format("Número da mensagem {0} Msg Inner Notificou acesso off-line M02_01 Inner {1}  ", innerAtual.MsgNumber, innerAtual.IP);
						Log.GetInstance().GravarLogGeral(logMensagem);
						Thread.EndCriticalRegion();
					}
				}
			} catch (Exception) {
				innerAtual.AguardandoNotificacao = false;
			}
		}

		/// <summary>
		/// enviar envio de templates para o equipamento
		/// </summary>
		/// <param name="innerAtual"></param>
		public void EnviarTemplate(AbstractInner innerAtual) {
			try {
				lock (balanceLock) {
					Thread.BeginCriticalRegion();
					int quantidadeTemplatesComparar = 0;
					DefinirNumeroMensagem(innerAtual);
					CadastroBio cadastroBio = new CadastroBio();
					cadastroBio.Cartao = Convert.ToInt64(innerAtual.Templates.Templates[0].Cartao);
					cadastroBio.Pessoa = "";
					cadastroBio.TecnologiaBio = innerAtual.TecnologiaBio;
					if (innerAtual.UmaDigitalPorPessoa) {
						quantidadeTemplatesComparar = 1;
					} else {
						quantidadeTemplatesComparar = innerAtual.Templates.Templates[0].Templates.Count;
					}
					byte[] template;
					for (int i = 0; i < quantidadeTemplatesComparar; i++) {
						template = innerAtual.Templates.Templates[0].Templates[i];
						innerAtual.Firmware.ModeloBio.ConverterSenior(ref template);
						cadastroBio.Biometria.Add(new Biometria() { Template = template });
					}
					// A backup row marked Enviado is stored and a notification written before the
					// send. The entry is then removed from the queue, so a failed EnviarPacote
					// does not put it back.
					var objTemplateBkp = new DriverAcessoBrimeno.DAO.Entidade.Template();
					objTemplateBkp.Cartao = innerAtual.Templates.Templates[0].Cartao;
					objTemplateBkp.CarregarTemplates(innerAtual.Templates.Templates[0].Templates);
					objTemplateBkp.Dispositivo = innerAtual.Dispositivo;
					objTemplateBkp.Enviado = true;
					objTemplateBkp.TecnologiaBio = (int)innerAtual.TecnologiaBio;
                    TemplateDAO.getInstance().Adicionar(objTemplateBkp);
					GravarInformacaoEnvio(innerAtual, innerAtual.Templates.Templates[0].Cartao);

					innerAtual.Templates.Templates.RemoveAt(0);
					driver.MsgEnvioSenior = new M05_17CadastraBiometria(innerAtual.MsgNumber, cadastroBio);
					driver.EnviarPacote();
					string logMensagem = string.Format("Número da mensagem {0} Msg inner cadastrou template M05_17 Inner {1}  ", innerAtual.MsgNumber, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
					Thread.EndCriticalRegion();
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
				innerAtual.EstadoAtual = Estados.Reconectar.getInstance();
			}
		}

		/// <summary>
		/// One notification per template sent, keyed by card, with the current time.
		/// </summary>
		private void GravarInformacaoEnvio(AbstractInner innerAtual, string cartao) {
			DriverAcessoBrimeno.DAO.Entidade.Notificacao generica = new DriverAcessoBrimeno.DAO.Entidade.Notificacao();
			generica.Cartao = cartao;
			generica.CodigoDispositivo = innerAtual.Dispositivo;
			generica.Conteudo = "Template enviado para a Senior";
			generica.DataNotificacao = DateTime.Now;
			NotificacaoDAO.getInstance().Adicionar(generica);
		}

		/// <summary>
		/// Used for events that are not tied to a card, so the card is stored as "0".
		/// </summary>
		public void GravarInformacao(AbstractInner innerAtual, string mensagem) {
			DriverAcessoBrimeno.DAO.Entidade.Notificacao generica = new DriverAcessoBrimeno.DAO.Entidade.Notificacao();
			generica.Cartao = "0";
			generica.CodigoDispositivo = innerAtual.Dispositivo;
			generica.Conteudo = mensagem;
			generica.DataNotificacao = DateTime.Now;
			NotificacaoDAO.getInstance().Adicionar(generica);
		}

		/// <summary>
		/// The stored time is the access time plus the time the request took. For example, an
		/// access at 08:00:00.000 with a reply 350 ms after DataSolicitacao is stored as
		/// 08:00:00.350. Direction comes from the reader here: 1 gives "E" and any other value
		/// gives "S".
		/// </summary>
		private void GravarRespostaRequisicao(AbstractInner innerAtual) {
			double milesegundosRequisicao = DateTime.Now.Subtract(innerAtual.AcessoAtual.DataSolicitacao).TotalMilliseconds;
			DateTime dataGravarNotificacao = innerAtual.AcessoAtual.DataAcesso.AddMilliseconds(milesegundosRequisicao);
			DriverAcessoBrimeno.DAO.Entidade.Notificacao generica = new DriverAcessoBrimeno.DAO.Entidade.Notificacao();
			generica.Cartao = Convert.ToInt64(innerAtual.AcessoAtual.Cartao).ToString();
			generica.CodigoDispositivo = innerAtual.Dispositivo;
			generica.Conteudo = "Resposta de acesso da Senior";
			generica.DataNotificacao = dataGravarNotificacao;
			generica.LeitorID = innerAtual.AcessoAtual.LeitorAtual.DeveciId;
			generica.Retorno = (int)innerAtual.AcessoAtual.RetornoAcesso;
			generica.Direcao = innerAtual.AcessoAtual.LeitorAtual.Direcao == 1 ? "E" : "S";
			NotificacaoDAO.getInstance().Adicionar(generica);
		}

		/// <summary>
		/// The keep-alive reply is built on the thread pool by TratarAlive.
		/// </summary>
		void driver_AliveM04_06(object o, Alive e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarAlive), e);
		}

		/// <summary>
		/// Replies to the keep-alive with the same message number. This send takes
		/// `balanceLock`.
		/// </summary>
		private void TratarAlive(object o) {
			try {
				Alive e = (Alive)o;
				lock (balanceLock) {
					driver.MsgEnvioSenior = new R00_07DriveAlive(e.NumeroMensagem);
					driver.EnviarPacote();
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// Runs on the event thread under balanceLock. It records the authentication and asks for
		/// the device list with M01_02, whose answer reaches TratarInserirDsp. The number sent is
		/// numeroMensagem before the increment. The log line shows the number of the authentication
		/// message, not the one just sent.
		/// </summary>
		void driver_AutenticadoR01_01(object o, AutenticadoSucesso e) {
			try {
				lock (balanceLock) {
					DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(0, "Driver autenticado com sucesso.");
					NotificacaoDAO.getInstance().Adicionar(notificacao);
					driver.MsgEnvioSenior = new M01_02SolicitaDispositivos(numeroMensagem++);
					driver.EnviarPacote();
					string logMensagem = string.Format("Número da mensagem {0} Msg driver autenticado", e.NumeroMensagem);
					Log.GetInstance().GravarLogGeral(logMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// Marks the Senior and every stored device as disconnected and records the driver's
		/// message. It then blocks the event thread for 5 seconds, detaches all handlers and drops
		/// the driver, which stays null until IniciarComunicacao builds a new one.
		/// </summary>
		void driver_OnDesconectado(object sender, DesconectadoTentandoConectar e) {
			try {
				Conectado = false;
				processandoConexao = false;
                DispositivoDao.getInstance().AtualizarStatus(false);
				DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao();
				notificacao.CodigoDispositivo = 0;
				notificacao.DataNotificacao = DateTime.Now;
				notificacao.Conteudo = e.Mensagem;
				NotificacaoDAO.getInstance().Adicionar(notificacao);
				string logMensagem = string.Format("Número da mensagem {0} Msg driver desconectado", e.NumeroMensagem);
				Log.GetInstance().GravarLogGeral(logMensagem);
				Thread.Sleep(5000);
				finalizarEventos();
				driver = null;
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// Same state updates as driver_OnDesconectado, but the handlers stay attached and the
		/// driver object is kept.
		/// </summary>
		void driver_OnSocketDesconectado(object sender, SocketDesconectado e) {
			try {
				Conectado = false;
                processandoConexao = false;
                DispositivoDao.getInstance().AtualizarStatus(false);
				DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao();
				notificacao.CodigoDispositivo = 0;
				notificacao.DataNotificacao = DateTime.Now;
				notificacao.Conteudo = e.Mensagem;
				NotificacaoDAO.getInstance().Adicionar(notificacao);
				string logMensagem = string.Format("Número da mensagem {0} Msg socket do driver desconectado", e.NumeroMensagem);
				Log.GetInstance().GravarLogGeral(logMensagem);
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnNackR00_01(object sender, Nack e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarNack), e);
		}

		/// <summary>
		/// Static, so it uses the shared instance. The description text picks the case, with a
		/// case-sensitive Contains. A duplicate registration makes the driver disconnect, wait 5
		/// seconds and reconnect with the registry settings. A biometric insert or update error
		/// leads to template cleanup. Any other nack is matched to an Inner by its pending number:
		/// a waiting access request becomes TIMEOUT, a pending offline notification is released,
		/// and a notification row is written, with device 0 when no Inner matches.
		/// </summary>
		private static void TratarNack(object o) {
			try {
				Nack e = (Nack)o;
				if (e.Descricao.Contains("Driver instance already registered")) {
					getInstance().driver.Desconectar();
					Thread.Sleep(5000);
					getInstance().driver.Conectar(Registro.getInstance().ServidorSenior, Convert.ToInt32(Registro.getInstance().PortaSenior), Convert.ToInt16(Registro.getInstance().Driver), getInstance().getCertificado(Registro.getInstance().CaminhoCertificado));
				} else if (e.Descricao.Contains("insert/update biometric data")) {
					ExcluirTemplateCartaoNaoCadastradoSenior(e);
				} else {
					Log.GetInstance().GravarLogGeral("Recebeu Nack " + e.NumeroMensagem);
					AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.MsgNumber == e.NumeroMensagem);
					if (innerAtual != null) {
						if (innerAtual.AcessoAtual.EstatusLiberacao == FLiberaAcesso.AGUARDANDO_RESPOSTA) {
							innerAtual.AcessoAtual.EstatusLiberacao = FLiberaAcesso.TIMEOUT;
						}
						DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Numero, e.Descricao);
						NotificacaoDAO.getInstance().Adicionar(notificacao);
						if (innerAtual.AguardandoNotificacao) {
							innerAtual.AguardandoNotificacao = false;
						}
					} else {
						DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(0, e.Descricao);
						NotificacaoDAO.getInstance().Adicionar(notificacao);
					}
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// Exclui os templates em que na Senior o cartão não existir mais
		/// </summary>
		/// <param name="e"></param>
		private static void ExcluirTemplateCartaoNaoCadastradoSenior(Nack e) {
			// The card is the text between "and card (" and the next ')'. For example, "... and
			// card (12345)" gives "12345". Each stored template for that card is queued for
			// exclusion on its owning Inner and persisted, removed from TemplatesBase and copied
			// to the backup table. Each one also releases any pending offline notification on that
			// Inner.
			try {
				int innerInicio = e.Descricao.IndexOf("and card (") + "and card (".Length;
				int innerFim = e.Descricao.IndexOf(')', innerInicio);
				string cartao = e.Descricao.Substring(innerInicio, innerFim - innerInicio);
				List<Template> templates = TemplateDAO.getInstance().ListarTemplates(cartao);
				foreach (var template in templates) {
					AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == template.Dispositivo);
					innerAtual.Templates.CartoesExclusao.Add(template.Cartao);
					TemplateExclusao templatesExclusao = new DriverAcessoBrimeno.DAO.Entidade.TemplateExclusao() { Cartao = cartao, Dispositivo = innerAtual.Dispositivo };
					TemplateExclusaoDao.getInstance().Adicionar(templatesExclusao);
					innerAtual.Templates.TemplatesBase.RemoveAll(a => a.Cartao == cartao);
					Log.GetInstance().GravarLogGeral("Recebeu Nack " + e.NumeroMensagem + "-> Motivo: " + e.Descricao);
					TemplateDAO.getInstance().AdicionarBackup(template);
					Log.GetInstance().GravarLogGeral("Por causa do nack " + e.NumeroMensagem + "-> Serão excluídas biometrias com o cartão " + cartao + " por não existir na Senior. Existe uma tabela que guardará o backup da biometria");

					DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Numero, e.Descricao);
					NotificacaoDAO.getInstance().Adicionar(notificacao);
					if (innerAtual.AguardandoNotificacao) {
						innerAtual.AguardandoNotificacao = false;
					}
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// Unlike most handlers, the ack is processed directly on the event thread after a 1 ms
		/// pause.
		/// </summary>
		void driver_OnAckR00_00(object sender, Ack e) {
			Thread.Sleep(1);
			TratarAck(e);
		}

		/// <summary>
		/// Only an Inner with a pending offline notification under this number, and not waiting for
		/// an access reply, is released. Acks for any other command, such as the replies from
		/// Processou on the Senior side, are only logged.
		/// </summary>
		private static void TratarAck(object o) {
			try {
				Ack e = (Ack)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.MsgNumber == e.NumeroMensagem && a.AguardandoNotificacao && a.AcessoAtual.EstatusLiberacao != FLiberaAcesso.AGUARDANDO_RESPOSTA);
				if (innerAtual != null) {
					Log.GetInstance().GravarLogInner(innerAtual, "Recebeu Ack Senior " + e.NumeroMensagem, true);
					string logMensagem = string.Format("Número da mensagem {0} Msg Ack R00_00 Inner {1}  ", e.NumeroMensagem, innerAtual.Numero);
					Log.GetInstance().GravarLogGeral(logMensagem);
					innerAtual.AguardandoNotificacao = false;
				} else {
					Log.GetInstance().GravarLogGeral("Recebeu um ack, mas não existem Inners com a mensagem " + e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			} finally {
			}
		}

		void driver_OnSolicitaDataHoraM04_01(object sender, SolicitaDataHora e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarSolicitarDataHora), e);
		}

		/// <summary>
		/// Queues a clock update on the Inner and acks. For an unknown or disconnected Inner
		/// nothing is sent back, not even a nack, unlike the other handlers.
		/// </summary>
		private void TratarSolicitarDataHora(object o) {
			try {
				SolicitaDataHora e = (SolicitaDataHora)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoAtualizaRelogio);
					string logMensagem = string.Format("Número da mensagem {0} Msg Solicitação de data hora R04_01  Inner {1}  ", e.NumeroMensagem, innerAtual.Numero);
					Log.GetInstance().GravarLogGeral(logMensagem);
					Processou(e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnRespostaDataHoraR04_04(object sender, RespostaDataHora e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarRespostaDataHora), e);
		}

		/// <summary>
		/// Adds the Gmt minutes to the Senior time, which reverses the shift used in
		/// RequisitarAcesso. For example, 11:00 with Gmt -180 becomes 08:00. The Inner then moves
		/// to ProximoEstado, and MsgNumber is reset to 0 so the number cannot match a later reply.
		/// </summary>
		private static void TratarRespostaDataHora(object o) {
			try {
				RespostaDataHora e = (RespostaDataHora)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.MsgNumber == e.NumeroMensagem);
				if (innerAtual != null) {
					innerAtual.AtualizacaoDataHora = e.Data.AddMinutes(innerAtual.Gmt);
					innerAtual.EstadoAtual = innerAtual.ProximoEstado;
					innerAtual.MsgNumber = 0;
					string logMensagem = string.Format("Número da mensagem {0} Msg Resposta data hora R04_04 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnBloqueiaDispositivoM06_02(object sender, BloqueiaDispositivo e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarBloqueioDsp), e);
		}

		/// <summary>
		/// Blocking is only recorded. ConfigAutomaticas becomes BLOQUEADO and a general update
		/// event is queued for the Inner to apply, then the command is acked.
		/// </summary>
		private void TratarBloqueioDsp(object o) {
			try {
				BloqueiaDispositivo e = (BloqueiaDispositivo)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoAtualizacoes);
					innerAtual.ConfigAutomaticas = ConfigAutomaticas.BLOQUEADO; string logMensagem = string.Format("Número da mensagem {0} Msg Bloqueia Dispositivo M06_02 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
					Processou(e.NumeroMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			} finally {
			}
		}

		void driver_OnAtivarEmergenciaM06_04(object sender, AtivaEmergencia e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarEmergencia), e);
		}

		/// <summary>
		/// Like blocking, but ConfigAutomaticas becomes EMERGENCIA and a general update event is
		/// queued.
		/// </summary>
		private void TratarEmergencia(object o) {
			try {
				AtivaEmergencia e = (AtivaEmergencia)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoAtualizacoes);
					innerAtual.ConfigAutomaticas = ConfigAutomaticas.EMERGENCIA; string logMensagem = string.Format("Número da mensagem {0} Msg Emergência Dispositivo M06_04 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
					Processou(e.NumeroMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnDesativaEmergenciaM06_05(object sender, DesativaEmergencia e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(tratarDesativarEmergencia), e);
		}

		/// <summary>
		/// Sets EMERGENCIA_NORMAL and queues a general update. Here the ack is sent before the log
		/// line.
		/// </summary>
		private void tratarDesativarEmergencia(object o) {
			try {
				DesativaEmergencia e = (DesativaEmergencia)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoAtualizacoes);
					innerAtual.ConfigAutomaticas = ConfigAutomaticas.EMERGENCIA_NORMAL;
					Processou(e.NumeroMensagem);
					string logMensagem = string.Format("Número da mensagem {0} Msg Desativar Emergência Dispositivo M06_05 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			} finally {
			}
		}

		void driver_OnDesbloqueiaDispositivoM06_03(object sender, DesbloqueiaDispositivo e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarDesbloqueioDsp), e);
		}

		/// <summary>
		/// Unblocking is queued as an update event like blocking: the inner goes back to its normal
		/// configuration.
		/// </summary>
		private void TratarDesbloqueioDsp(object o) {
			try {
				DesbloqueiaDispositivo e = (DesbloqueiaDispositivo)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					innerAtual.ConfigAutomaticas = ConfigAutomaticas.NORMAL;
					innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoAtualizacoes);
					string logMensagem = string.Format("Número da mensagem {0} Msg Desbloqueia Dispositivo M06_03 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
					Processou(e.NumeroMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// Reports one status per configured output device, using its manager code cast to byte,
		/// which keeps only the low 8 bits, and its ValorDefault. AtualizarStatus_dspSaida keeps
		/// that value up to date for the first output. The R06_08 reply takes the place of an ack,
		/// and an Inner without outputs gets a nack.
		/// </summary>
		private void ResponderStatusSaida(object o) {
			try {
				StatusSaida e = (StatusSaida)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					List<Tallania.Entidades.StatusSaidaDigital> lstStatus = new List<StatusSaidaDigital>();
					foreach (Tallania.Entidades.DispositivoSaida saida in innerAtual.dspSaida) {
						lstStatus.Add(new Tallania.Entidades.StatusSaidaDigital() { Dispositivo = (byte)saida.CodigoGerenciador, Status = saida.ValorDefault });
					}
					if (lstStatus.Count > 0) {
						R06_08_Digital_Input_Status digital_Input_Status = new R06_08_Digital_Input_Status(e.NumeroMensagem, lstStatus);
						lock (balanceLock) {
							driver.MsgEnvioSenior = digital_Input_Status;
							driver.EnviarPacote();
						}
					} else {
						EnviarNack(0, "Não existem dispositivos de saída configurados para este equipamento", e.NumeroMensagem);
					}
					string logMensagem = string.Format("Número da mensagem {0} Msg Status do Dispositivo M06_08 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// Disable output (M06_07). The inner is located through its output device id, not its own
		/// device id.
		/// </summary>
		private void TratarDesbloqueio(object o) {
			try {
				DesabilitarSaida e = (DesabilitarSaida)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.dspSaida.Find(b => b.DeveciId == e.Dispositivo) != null);

				if (innerAtual != null && innerAtual.Conectado) {
					innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoDesligarRele);
					innerAtual.ConfigAutomaticas = ConfigAutomaticas.NORMAL;
					AtualizarStatus_dspSaida(innerAtual, 0);
					Processou(e.NumeroMensagem);
					string logMensagem = string.Format("Número da mensagem {0} Msg Desativar Bloqueio Dispositivo M06_07 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
					GravarInformacao(innerAtual, "Saída digital finalizada via software.");
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnLiberaAcessoM06_06(object sender, HabilitaSaida e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarLiberarAcesso), e);
		}

		/// <summary>
		/// Marks the first output as 1 and raises EventoLiberaAcesso. The ack is sent before the
		/// release event is queued, and a notification records the release.
		/// </summary>
		private void TratarLiberarAcesso(object o) {
			try {
				HabilitaSaida e = (HabilitaSaida)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.dspSaida.Find(b => b.DeveciId == e.Dispositivo) != null);

				if (innerAtual != null && innerAtual.Conectado) {
					AtualizarStatus_dspSaida(innerAtual, 1);
					innerAtual.EventoLiberaAcesso = true;
					Processou(e.NumeroMensagem);
					innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoLiberaAcesso);
					string logMensagem = string.Format("Número da mensagem {0} Msg Libera Acesso Dispositivo M06_06 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
					GravarInformacao(innerAtual, "Equipamento liberado por saída digital");
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// Only the first output device is updated, whichever output id the Senior addressed. An
		/// Inner with no outputs is left unchanged.
		/// </summary>
		public void AtualizarStatus_dspSaida(AbstractInner innerAtual, byte status) {
			if (innerAtual.dspSaida.Count() > 0) innerAtual.dspSaida[0].ValorDefault = status;
		}

		void driver_OnRetornoAcessoR02_02(object sender, RetornoAcesso e) {
			try {
				Thread.Sleep(1);
				ThreadPool.QueueUserWorkItem(new WaitCallback(TratarRespostaAcesso), e);
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// The whole reply is handled under balanceLock. An Inner matches only if its MsgNumber
		/// equals the reply's number and it is still AGUARDANDO_RESPOSTA. A reply that arrives
		/// after a TIMEOUT set by RequisitarAcesso or TratarNack therefore finds nothing and gets a
		/// nack. For a match, the display text is chosen, the reply is loaded into the current
		/// access, the response is recorded, and MsgNumber returns to 0.
		/// </summary>
		private void TratarRespostaAcesso(object o) {
			try {
				lock (balanceLock) {
					RetornoAcesso e;
					Thread.BeginCriticalRegion();
					e = (RetornoAcesso)o;
					Log.GetInstance().GravarLogGeral("Chegou Evento.. " + e.NumeroMensagem);
					AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.MsgNumber == e.NumeroMensagem && a.AcessoAtual.EstatusLiberacao == FLiberaAcesso.AGUARDANDO_RESPOSTA);
					if (innerAtual != null && innerAtual.Conectado) {
						if (innerAtual.AcessoAtual.EstatusLiberacao == FLiberaAcesso.AGUARDANDO_RESPOSTA) {
							TratarMensagemDisplay(e.Resposta.SubRetorno, e.Resposta.MensagemAcessoLiberado, innerAtual);
							innerAtual.AcessoAtual.CarregarAcesso(e, innerAtual);
							GravarRespostaRequisicao(innerAtual);
							if (e.Resposta.TipoRevistaAleatoria == 1) {
								// The random-search flag from the Senior only produces console
								// output. Whether a search denies exit depends on the Inner's own
								// Revistar below.
								Console.WriteLine("Revistar");
							}
							switch ((Estados.Enumeradores.SubRetornoSenior)e.Resposta.SubRetorno) {
								case SubRetornoSenior.Permitido:
								case Estados.Enumeradores.SubRetornoSenior.LiberacaoIncondicionalCrachaMestre:
									// Revistar runs only for an exit on an Inner set to deny for
									// searches, because && stops early. When it returns true a
									// permitted exit becomes ACESSO_NEGADO_Com_Revista.
									if (innerAtual.SentidoSaida() && innerAtual.Negar_Acesso_revista && innerAtual.Revistar())
										innerAtual.AcessoAtual.EstatusLiberacao = FLiberaAcesso.ACESSO_NEGADO_Com_Revista;
									else
										innerAtual.AcessoAtual.EstatusLiberacao = FLiberaAcesso.ACESSO_LIBERADO;
									break;
								// The access waits for an authorizer. The status becomes TIMEOUT
								// and the current card is kept in DependenteAutorizador, which
								// NotificaAcessoOnLine later reports in place of the authorizer's
								// card.
								case SubRetornoSenior.NegadoAguardandoProximaValidacaoAutorizador:
									innerAtual.AcessoAtual.EstatusLiberacao = FLiberaAcesso.TIMEOUT;
									innerAtual.DependenteAutorizador.Cartao = innerAtual.AcessoAtual.Cartao;
									innerAtual.DependenteAutorizador.Carregar(e);
									break;
								case SubRetornoSenior.PermitidoAutorizador:
									// The access is recorded as accompanied by an authorizer and
									// released with its own status.
									innerAtual.AcessoAtual.RetornoAcesso = SubRetornoSenior.PermitidoAcompanhadoAutorizador;
									innerAtual.AcessoAtual.EstatusLiberacao = FLiberaAcesso.ACESSO_LIBERADO_POR_AUTORIZADOR;
									break;
								default:
									innerAtual.AcessoAtual.EstatusLiberacao = FLiberaAcesso.ACESSO_NEGADO;
									break;
							}
							Log.GetInstance().GravarLogGeral("Evento encontrado.. Inner " + innerAtual.Numero + " msg " + e.NumeroMensagem);
						} else {
							Log.GetInstance().GravarLogGeral("Evento não encontrado.. Inner " + innerAtual.Numero + " msg " + e.NumeroMensagem);
						}
						innerAtual.MsgNumber = 0;
						Log.GetInstance().GravarLogInner(innerAtual, "Recebeu resposta da requisição, cartão " + innerAtual.AcessoAtual.Cartao, true);
					} else {
						EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
					}
					Thread.EndCriticalRegion();
				}
			} catch (Exception e) {
				Log.GetInstance().GravaLogException(e);
			}
		}

		/// <summary>
		/// Queued without the 1 ms pause used by the other handlers. TratarListaCartoes pauses
		/// instead.
		/// </summary>
		void driver_OnListarCartoesM05_03(object sender, ListarCartoes e) {
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarListaCartoes), e);
		}

		/// <summary>
		/// With Sobreescreve set to 1 and a known Inner, every stored card for the device is
		/// deleted, the in-memory list is cleared and the received list is stored as a whole. This
		/// happens even when the Inner is disconnected and the reply is a nack.
		/// </summary>
		private void TratarListaCartoes(object o) {
			try {
				ListarCartoes e = (ListarCartoes)o;

				Thread.Sleep(1);
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				bool sobreporCartao = false;
				if (e.Sobreescreve == 1 && innerAtual != null) {
					CartaoDao.getInstance().Excluir(e.Dispositivo);
					innerAtual.ListaCartoes.Clear();
					CartaoDao.getInstance().Adicionar(e.Dispositivo, e.Cartoes);
					sobreporCartao = true;
				}
				if (innerAtual != null && innerAtual.Conectado) {
					// Type 0 adds cards. A card is added only when its length fits
					// QtdDigitosCartao and it is not already listed. For example, with 8 digits
					// allowed, "123456789" is skipped. When overwriting, the database already has
					// the full list, so only memory is updated. Any other type deletes each card
					// from the database by number and leaves the in-memory list as it is.
					if (e.Tipo == 0) {
						for (int posicao = 0; posicao < e.Cartoes.Count; posicao++) {
							if (innerAtual.Configuracao.QtdDigitosCartao >= e.Cartoes[posicao].NumeroCartao.Length) {
								if (innerAtual.ListaCartoes.Find(a => a.cartao == e.Cartoes[posicao].NumeroCartao) == null) {
									CartaoAcesso cartaoAcesso = new CartaoAcesso() { cartao = e.Cartoes[posicao].NumeroCartao, dispositivo = e.Dispositivo };
									innerAtual.ListaCartoes.Add(cartaoAcesso);
									if (!sobreporCartao)
										CartaoDao.getInstance().Adicionar(cartaoAcesso);
								}
							}
						}
					} else {
						for (int i = 0; i < e.Cartoes.Count; i++) {
							CartaoDao.getInstance().Excluir(e.Cartoes[i].NumeroCartao);
						}
					}
					// An overwrite queues the full-list event, and anything else queues the
					// incremental list event.
					if (!sobreporCartao)
						innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoListaCartoes);
					else
						innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoListaCartoesCompleta);
					Processou(e.NumeroMensagem);
					string logMensagem = string.Format("Número da mensagem {0} Msg Listar Cartões Dispositivo M05_03 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnListaSenhasPessoasM05_39(object sender, ListaSenhasPessoas e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarListaSenhas), e);
		}

		/// <summary>
		/// The whole message is handed to CartaoSenhaDao to store, and the command is then acked.
		/// The log shows the device id, not an IP address.
		/// </summary>
		private void TratarListaSenhas(object o) {
			try {
				ListaSenhasPessoas e = (ListaSenhasPessoas)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					CartaoSenhaDao.getInstance().GravarLista(e);
					Processou(e.NumeroMensagem);
					string logMensagem = string.Format("Número da mensagem {0} Msg Listar Senhas Dispositivo M05_39 Inner {1}  ", e.NumeroMensagem, e.Dispositivo);
					Log.GetInstance().GravarLogGeral(logMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			} finally {
			}
		}

		void driver_OnDeleteListaSenhas05_40(object sender, DeleteListaSenhas e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarDeletarListaSenhas), e);
		}

		/// <summary>
		/// Removal is delegated to CartaoSenhaDao with the whole message, followed by an ack.
		/// </summary>
		private void TratarDeletarListaSenhas(object o) {
			try {
				DeleteListaSenhas e = (DeleteListaSenhas)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					CartaoSenhaDao.getInstance().ExcluirDaLista(e);
					Processou(e.NumeroMensagem);
					string logMensagem = string.Format("Número da mensagem {0} Msg Deletar Senhas Dispositivo M05_40 Inner {1}  ", e.NumeroMensagem, e.Dispositivo);
					Log.GetInstance().GravarLogGeral(logMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnSolicitaStatusM06_01(object sender, SolicitaStatus e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarSolicitarStatus), e);
		}

		/// <summary>
		/// Replies with R06_01 built from the firmware status and then also acks with the same
		/// number. The log text mentions release even though this is a status request.
		/// </summary>
		private void TratarSolicitarStatus(object o) {
			SolicitaStatus e = (SolicitaStatus)o;
			try {
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					lock (balanceLock) {
						driver.MsgEnvioSenior = new R06_01StatusDispositivo(e.NumeroMensagem, innerAtual.Firmware.ListarStatus());
						driver.EnviarPacote();
					}
					string logMensagem = string.Format("Número da mensagem {0} Msg Libera Acesso Dispositivo M06_01 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
					Processou(e.NumeroMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception e1) {
				Log.GetInstance().GravaLogException(e1);
			} finally {
			}
		}

		void driver_OnDeletarCartoesM05_06(object sender, DeletarCartoes e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarExcluirCartoes), e);
		}

		/// <summary>
		/// An empty card list means deleting every card of the device and resetting the Inner's
		/// list. Otherwise each card is deleted by number and the Inner's list is reloaded from the
		/// database. Both paths queue the card-list event.
		/// </summary>
		private void TratarExcluirCartoes(object o) {
			DeletarCartoes e = (DeletarCartoes)o;
			try {
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					Thread.Sleep(1);
					if (e.Cartoes.Count > 0) {
						for (int i = 0; i < e.Cartoes.Count; i++) {
							CartaoDao.getInstance().Excluir(e.Cartoes[i].NumeroCartao);
						}
						innerAtual.ListaCartoes = CartaoDao.getInstance().Listar(e.Dispositivo);
					} else {
						CartaoDao.getInstance().Excluir(e.Dispositivo);
						innerAtual.ListaCartoes = new List<CartaoAcesso>();
					}
					innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoListaCartoes);
					Processou(e.NumeroMensagem);
					string logMensagem = string.Format("Número da mensagem {0} Msg Deletar Cartões Dispositivo M05_06 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(e.Dispositivo, ex.Message + " \n" + ex.StackTrace);
			}
		}

		void driver_OnColetaEventosM06_09(object sender, ColetaEventos e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarColetaEventos), e);
		}

		/// <summary>
		/// Sends R00_03 first, then resends the raw messages stored by the notification methods for
		/// the requested period, then acks.
		/// </summary>
		private void TratarColetaEventos(object o) {
			try {
				ColetaEventos e = (ColetaEventos)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Item.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					Recebeu(e.NumeroMensagem);
					List<NotificacaoEvento> eventos = NotificacaoEventoDao.getInstance().listaEvento(e.Item.DataInicial, e.Item.DataFinal, e.Item.Dispositivo);
					foreach (var evento in eventos) {
                        // These stored bytes go out through Send, not through MsgEnvioSenior, and
                        // this loop does not take balanceLock.
                        driver.Send(evento.Evento);
					}
					string logMensagem = string.Format("Número da mensagem {0} Msg Coleta Eventos M06_09 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
					Processou(e.NumeroMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnTimeoutAutorizadorM02_03(object sender, TimeoutAutorizador e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarTimeoutAutorizado), e);
		}

		/// <summary>
		/// The Inner is found through one of its readers, because the message carries a reader id.
		/// The current access is marked TEMPO_ESGOTADO_AUTORIZADOR so that the Inner's own flow
		/// ends the wait.
		/// </summary>
		private void TratarTimeoutAutorizado(object o) {
			try {
				TimeoutAutorizador e = (TimeoutAutorizador)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Leitores.Count(b => b.DeveciId == e.Dispositivo) > 0);
				if (innerAtual != null && innerAtual.Conectado) {
					innerAtual.AcessoAtual.EstatusLiberacao = FLiberaAcesso.TEMPO_ESGOTADO_AUTORIZADOR;
					string logMensagem = string.Format("Número da mensagem {0} Msg Timeout Autorizador M02_03 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
					Log.GetInstance().GravarLogGeral(logMensagem);
					Processou(e.NumeroMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnExluirDispositivoM05_33(object sender, ExcluirDispositivo e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarExcluirDsp), e);
		}

		/// <summary>
		/// For each device id with a known Inner, the stored access messages, reader rows,
		/// authorized person types, input and output rows and the device row are deleted, and the
		/// Inner is removed from Maquina. For an id with no Inner, only person types and reader
		/// rows keyed by that id are deleted. One ack covers the whole list.
		/// </summary>
		private void TratarExcluirDsp(object o) {
			try {
				lock (balanceLock) {
					mut.WaitOne();
					try {
					ExcluirDispositivo excluirDispositivo = (ExcluirDispositivo)o;
					foreach (var item in excluirDispositivo.Dispositivos) {
						int dispositivo = item;
						AbstractInner innerAtual = Maquina.getInstance().ListInner.Find(n => n.Dispositivo == dispositivo);
						if (innerAtual != null) {
							MensagemAcessoDao.getInstance().Excluir(dispositivo);
							foreach (var item2 in innerAtual.Leitores) {
								DispositivoLeitor leitor = item2;
								TipoPessoaAutorizadaDao.getInstance().Excluir(leitor.DeveciId);
								LeitorDao.getInstance().Excluir(leitor.DeveciId);
							}
							foreach (var item2 in innerAtual.dspEntrada) {
								DispositivoEntrada entrada = item2;
                                dspEntradaDAO.getInstance().Excluir(entrada.DeveciId);
							}
							foreach (var item2 in innerAtual.dspSaida) {
								DispositivoSaida saida = item2;
                                dspSaida.getInstance().Excluir(saida.DeveciId);
							}
							foreach (Tallania.Entidades.DispositivoLeitor leitor in innerAtual.Leitores) {
								TipoPessoaAutorizadaDao.getInstance().Excluir(leitor.DeveciId);
								LeitorDao.getInstance().Excluir(leitor.DeveciId);
							}
							DispositivoDao.getInstance().Excluir(dispositivo);
							Maquina.getInstance().RemoverInner(innerAtual);
						} else {
							TipoPessoaAutorizadaDao.getInstance().Excluir(dispositivo);
							LeitorDao.getInstance().Excluir(dispositivo);
						}
						string logMensagem = string.Format("Número da mensagem {0} Msg Excluir dispositivo M05_33 Inner {1}  ", excluirDispositivo.NumeroMensagem, dispositivo);
						Log.GetInstance().GravarLogGeral(logMensagem);
					}
					Processou(excluirDispositivo.NumeroMensagem);
					} finally {
						mut.ReleaseMutex();
					}
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnAtualizarDispositivoM05_33(object sender, AtualizarDispositivo e) {
			Thread.Sleep(5);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarAtualizarDSP), e);
		}

		/// <summary>
		/// Stores the devices and then adds or refreshes each Inner together with its access
		/// messages, readers, inputs, outputs and the person types of each reader child. Unlike
		/// TratarInserirDsp, nothing is cleared first.
		/// </summary>
		private void TratarAtualizarDSP(object o) {
			try {
				lock (balanceLock) {
					mut.WaitOne();
					try {
					AtualizarDispositivo e = (AtualizarDispositivo)o;
					DispositivoDao.getInstance().Adicionar(e.ListaDispositivos);

					for (int i = 0; i < e.ListaDispositivos.Count; i++) {
						Maquina.getInstance().AdicionarAtualizarInner(e.ListaDispositivos[i]);
						MensagemAcessoDao.getInstance().Adicionar(e.ListaDispositivos[i].MessagemAcesso);
						LeitorDao.getInstance().Adicionar(e.ListaDispositivos[i].DispositivoFilho);
						dspEntradaDAO.getInstance().Adicionar(e.ListaDispositivos[i].DispositivoFilho);
						dspSaida.getInstance().Adicionar(e.ListaDispositivos[i].DispositivoFilho);
						for (int j = 0; j < e.ListaDispositivos[i].DispositivoFilho.Count; j++) {
							if (e.ListaDispositivos[i].DispositivoFilho[j] is DispositivoLeitor) {
								TipoPessoaAutorizadaDao.getInstance().Adicionar(((DispositivoLeitor)e.ListaDispositivos[i].DispositivoFilho[j]).TipoPessoa);
							}
							string logMensagem = string.Format("Número da mensagem {0} Msg Atualizar dispositivo M05_33 Inner {1}  ", e.NumeroMensagem, e.ListaDispositivos[i].DeveciId);
							Log.GetInstance().GravarLogGeral(logMensagem);
						}
					}
					Processou(e.NumeroMensagem);
					} finally {
						mut.ReleaseMutex();
					}
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnInserirDispositivoR00_04(object o, InserirDispositivo e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarInserirDsp), e);
		}

		/// <summary>
		/// Rebuilds every Inner from scratch. Notifications stop while conectado is false. The wipe
		/// is retried every second, up to 101 attempts, and loading continues even if all of them
		/// fail. The Inner list is emptied and each device is stored with its readers, inputs,
		/// outputs, person types and messages. Only at the end do conectado and processandoConexao
		/// release the rest of the driver.
		/// </summary>
		private void TratarInserirDsp(object o) {
			try {
				lock (balanceLock) {
					InserirDispositivo e = (InserirDispositivo)o;
					conectado = false;
					int tentativas = 0;
					bool excluiu = false;
					do {
						excluiu = ExcluirDadosDispositivo();
						if (!excluiu) {
							Thread.Sleep(1000);
							Log.GetInstance().GravarLogGeral("Tentando realizar a exclusão de equipamentos");
						}
					} while (!excluiu && tentativas++ < 100);
					Maquina.getInstance().LimparListaEquipamentos();
					Thread.Sleep(500);
					Log.Logs.GravarLogGeral("Recebeu " + e.ListaDispositivos.Count + " dispositivos");
					DispositivoDao.getInstance().Adicionar(e.ListaDispositivos);
					for (int i = 0; i < e.ListaDispositivos.Count; i++) {
						Maquina.getInstance().AdicionarInner(e.ListaDispositivos[i]);
						Log.Logs.GravarLogGeral("Adicionou dispositivo " + e.ListaDispositivos[i].DeveciId);
						LeitorDao.getInstance().Adicionar(e.ListaDispositivos[i].DispositivoFilho);
						dspEntradaDAO.getInstance().Adicionar(e.ListaDispositivos[i].DispositivoFilho);
						dspSaida.getInstance().Adicionar(e.ListaDispositivos[i].DispositivoFilho);
						for (int j = 0; j < e.ListaDispositivos[i].DispositivoFilho.Count; j++) {
							if (e.ListaDispositivos[i].DispositivoFilho[j] is DispositivoLeitor) {
								Log.Logs.GravarLogGeral("Adicionou Leitor " + e.ListaDispositivos[i].DispositivoFilho[j].DeveciId);
								TipoPessoaAutorizadaDao.getInstance().Adicionar(((DispositivoLeitor)e.ListaDispositivos[i].DispositivoFilho[j]).TipoPessoa);
							}
						}
						MensagemAcessoDao.getInstance().Adicionar(e.ListaDispositivos[i].MessagemAcesso);
						string logMensagem = string.Format("Número da mensagem {0} Msg Inserir dispositivo R00_04 Inner {1}  ", e.NumeroMensagem, e.ListaDispositivos[i].DeveciId);
						Log.GetInstance().GravarLogGeral(logMensagem);
					}
					conectado = true;
					processandoConexao = false;
					DriverAcessoBrimeno.DAO.Entidade.Notificacao notificao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(0, "Início da conexão com os dispositivos.");
					NotificacaoDAO.getInstance().Adicionar(notificao);
					Log.GetInstance().GravarLogGeral(Maquina.getInstance().ListInner.Count() + "-> Equipamentos adicionados com suscesso.");
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// A null technology gives false. Each entry overwrites the result, so the value returned
		/// is the one for the last template, and an empty list gives false. An exception, such as a
		/// template too short to index, returns the value reached so far.
		/// </summary>
		private bool TemplateValido(TecnologiaBioEmpregado tecnologiaBio) {
			bool templatesValidos = false;
			try {
				if (tecnologiaBio != null) {
					foreach (Biometria templates in tecnologiaBio.Biometria) {
						templatesValidos = VerificaTemplateInvalidoSenior(templates, tecnologiaBio);
					}
				}
				return templatesValidos;
			} catch (Exception) {
				return templatesValidos;
			}
		}

		/// <summary>
		/// Verifica se o template é válido para a tecnologia biométrica
		/// </summary>
		private bool VerificaTemplateInvalidoSenior(Biometria templates, TecnologiaBioEmpregado tecnologiaBio) {
			// Validity depends on the technology code. Code 1 accepts templates of at most 256
			// bytes, so a 300-byte template is rejected. Code 7 needs exactly 404 bytes with 3 in
			// the fourth byte, and code 8 needs exactly 498 bytes. Any other code is rejected.
			switch (tecnologiaBio.Tecnologia) {
				case 1:
					return templates.Template.Length <= 256;
				case 7:
					return templates.Template[3] == 3 && templates.Template.Length == 404;
				case 8:
					return templates.Template.Length == 498;
			}
			return false;
		}

		private bool VerificaTemplateInvalidoSenior(Biometria templates, int tamanhoTemplate) {
			byte[] templateTodoZerado;
			byte[] templateZero = new byte[] { 0, 0, 0, 3 };
			templateTodoZerado = templateZero;
			if (ArrayZerado(templates)) {
				return false;
			}
			return templates.Template.Length == tamanhoTemplate && (templates.Template[0] != templateTodoZerado[0] || (templates.Template[0] == templateTodoZerado[0] && templates.Template[1] == templateTodoZerado[1] && templates.Template[2] == templateTodoZerado[2] && templates.Template[3] == templateTodoZerado[3]));

		}

		private bool ArrayZerado(Biometria templates) {
			byte zero = 0;
			for (int i = 0; i < templates.Template.Length; i++) {
				if (zero != templates.Template[i]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The lock covers only the queuing, not tratarInserirBio itself.
		/// </summary>
		void driver_OnInserirBiometriaM05_36(object sender, InserirBiometria e) {
			lock (balanceLock) {
				Thread.Sleep(1);
				ThreadPool.QueueUserWorkItem(new WaitCallback(tratarInserirBio), e);
			}
		}

		/// <summary>
		/// When the Senior asks to overwrite and the firmware's VersaoAlta is at least 6, a
		/// delete-all-templates event is queued and the pending list is reset. Older firmware keeps
		/// its templates. Every card of every person gets a copy of the person's biometrics for the
		/// Inner's technology, and invalid or missing biometrics are skipped. The command is acked
		/// even for a disconnected Inner, and an unknown Inner gets no reply.
		/// </summary>
		private void tratarInserirBio(object o) {
			try {
				InserirBiometria e = (InserirBiometria)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null) {
					if (e.Sobreescreve && innerAtual.Firmware != null && innerAtual.Firmware.VersaoAlta >= 6) {
						innerAtual.processoInclusaoTemplates = true;
						innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoExcluirTodosTemplates);
						innerAtual.Templates.TemplatesEnvioBase = new List<TemplateEnvio>();
						innerAtual.AguardaGravacaoTemplate = DateTime.Now;
					}
					innerAtual.AguardaGravacaoTemplate = DateTime.Now;
					innerAtual.AguardaEnvioTemplate = DateTime.Now;
					TemplateEnvio templateEnvio = null;
					if (innerAtual != null) {
						for (int n = 0; n < e.PessoasComBio.Count; n++) {
							for (int cr = 0; cr < e.PessoasComBio[n].Cartao.Count; cr++) {
								templateEnvio = new TemplateEnvio();
								templateEnvio.Cartao = e.PessoasComBio[n].Cartao[cr];
								templateEnvio.Pessoa = "";
								TecnologiaBioEmpregado tecnologiaBio = e.PessoasComBio[n].ListaTecnologiaBioEmpregado.Find((a) => a.Tecnologia == innerAtual.TecnologiaBio);
								if (TemplateValido(tecnologiaBio)) {
									for (int m = 0; m < tecnologiaBio.Biometria.Count; m++) {
										templateEnvio.Templates.Add(tecnologiaBio.Biometria[m].Template);
									}
									GravarDuasVezesMesmoTemplate(templateEnvio);
									templateEnvio.dispositivo = e.Dispositivo;
									templateEnvio.TecnologiaBio = innerAtual.TecnologiaBio;
									// Technology 1 templates have their trailing zero bytes
									// trimmed by TratarTemplateLM before queuing.
									if (templateEnvio.TecnologiaBio == 1) {
										for (int i = 0; i < templateEnvio.Templates.Count; i++) {
											templateEnvio.Templates[i] = TratarTemplateLM(templateEnvio.Templates[i]);
										}
									}
									innerAtual.Templates.TemplatesEnvioBase.Add(templateEnvio);
									Thread.Sleep(3);
								}
							}
						}
						// Cards queued for exclusion earlier, for example by a biometric nack, get
						// their exclusion event queued here.
						if (innerAtual.Templates.CartoesExclusao.Count > 0) {
							innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoExcluirTemplate);
						}
					}
					Processou(e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			} finally {
			}
		}

		/// <summary>
		/// Only an array whose last byte is 0 changes. It is cut just after the last non-zero byte
		/// found above index 0. For example, 400 bytes with data up to index 199 become 200 bytes.
		/// If no byte after index 0 is non-zero, the length becomes 256.
		/// </summary>
		private byte[] TratarTemplateLM(byte[] template) {
			int inicio = 256;
			if (template[template.Length - 1] == 0) {
				for (int i = template.Length - 1; i > 0; i--) {
					if (template[i] != 0) {
						inicio = i + 1;
						break;
					}
				}
				Array.Resize(ref template, inicio);
			}
			return template;
		}

		private static void GravarTemplateBase(AbstractInner innerAtual, TemplateEnvio template, bool enviado) {
			DriverAcessoBrimeno.DAO.Entidade.Template objTemplateBkp = new DriverAcessoBrimeno.DAO.Entidade.Template();
			objTemplateBkp.Cartao = template.Cartao;
			objTemplateBkp.CarregarTemplates(template.Templates);
			objTemplateBkp.Dispositivo = innerAtual.Dispositivo;
			objTemplateBkp.TecnologiaBio = (int)innerAtual.TecnologiaBio;
			objTemplateBkp.Enviado = enviado;
            TemplateDAO.getInstance().Adicionar(objTemplateBkp);
		}

		/// <summary>
		/// A single template is added a second time, so the list holds two references to the same
		/// array. Lists with no templates or with more than one are left alone.
		/// </summary>
		private static void GravarDuasVezesMesmoTemplate(TemplateEnvio template) {
			try {
				if (template.Templates.Count == 1) {
					template.Templates.Add(template.Templates[0]);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnDeleteBiometriaM05_37(object sender, DeleteBiometria e) {
			Thread.Sleep(10);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarDeleteBiometria), e);
		}

		/// <summary>
		/// An empty person list clears all templates of the Inner and queues a delete-all event.
		/// Otherwise each card is queued for exclusion, persisted and removed from TemplatesBase,
		/// and one exclusion event is queued. These changes are made even for a disconnected Inner,
		/// which then gets a nack. An unknown Inner gets no reply.
		/// </summary>
		private void TratarDeleteBiometria(object o) {
			AbstractInner innerAtual = null;

			DeleteBiometria e = (DeleteBiometria)o;
			try {
				innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null) {
					if (e.Pessoas.Count == 0) {
						innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoExcluirTodosTemplates);
						innerAtual.Templates.TemplatesBase.Clear();
					} else {
						for (int posicao = 0; posicao < e.Pessoas.Count; posicao++) {
							for (int posicaoY = 0; posicaoY < e.Pessoas[posicao].Cartao.Count; posicaoY++) {
								if (e.Pessoas[posicao].Cartao.Count > 0) {
									innerAtual.Templates.CartoesExclusao.Add(e.Pessoas[posicao].Cartao[posicaoY]);
									TemplateExclusao templatesExclusao = new TemplateExclusao() { Cartao = e.Pessoas[posicao].Cartao[posicaoY], Dispositivo = innerAtual.Dispositivo };
									TemplateExclusaoDao.getInstance().Adicionar(templatesExclusao);
									innerAtual.Templates.TemplatesBase.RemoveAll(a => a.Cartao == e.Pessoas[posicao].Cartao[posicaoY]);
								}
							}
						}
						innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoExcluirTemplate);
					}
					if (innerAtual.Conectado) {
						string logMensagem = string.Format("Número da mensagem {0} Msg Deletar Biometria M05_37 Inner {1}  ", e.NumeroMensagem, innerAtual.IP);
						Log.GetInstance().GravarLogGeral(logMensagem);
						Processou(e.NumeroMensagem);
					} else {
						EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
					}
				}
			} catch (Exception ex) {
				// On failure, a summary of the message is logged before the exception itself.
				Log.GetInstance().GravaLogException(new Exception(montarExcecao(e)));
				Log.GetInstance().GravaLogException(ex);
			}
		}

		/// <summary>
		/// Builds the text from device, person count, message number and each card, and notes any
		/// person who has no card. A failure while building it is returned as text instead of being
		/// thrown.
		/// </summary>
		private string montarExcecao(DeleteBiometria e) {
			try {
				string conteudo = string.Format("Dispositivo {0} quantidade de pessoas {1} mensagem número {2}", e.Dispositivo, e.Pessoas.Count, e.NumeroMensagem);
				for (int i = 0; i < e.Pessoas.Count; i++) {
					if (e.Pessoas[i].Cartao.Count == 0) {
						conteudo = conteudo + " pessoa sem cartão - ListaTecnologiaBioEmpregado" + e.Pessoas[i].ListaTecnologiaBioEmpregado.Count;
					}
					for (int r = 0; r < e.Pessoas[i].Cartao.Count; r++) {
						conteudo = conteudo + " cartão " + e.Pessoas[i].Cartao[r];
					}
				}
				return conteudo;
			} catch (Exception ex) {
				return ex.Message + " --> Erro ao montarExcecao";
			}
		}

		void driver_OnColetaBioM06_17(object sender, ColetaBio e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarColetaBio), e);
		}

		/// <summary>
		/// Template collection is only queued as an event for the Inner and then acked.
		/// </summary>
		private void TratarColetaBio(object o) {
			try {
				ColetaBio e = (ColetaBio)o;
				AbstractInner innerAtual = Maquina.getInstance().ListInner.Find((a) => a.Dispositivo == e.Dispositivo);
				if (innerAtual != null && innerAtual.Conectado) {
					innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoColetarTemplates);
					Processou(e.NumeroMensagem);
				} else {
					EnviarNack(0, "Dispositivo off-line", e.NumeroMensagem);
				}
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnAtualizaTecnologiaBioM05_34(object sender, AtualizaTecnologiaBio e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarTecnologiaBio), e);
		}

		/// <summary>
		/// Technology updates change nothing here; the command is only acked.
		/// </summary>
		private void TratarTecnologiaBio(object o) {
			AtualizaTecnologiaBio e = (AtualizaTecnologiaBio)o;
			try {
				Processou(e.NumeroMensagem);
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}

		void driver_OnRespostaReqBioR05_16(object sender, RespostaReqBio e) {
			Thread.Sleep(1);
			ThreadPool.QueueUserWorkItem(new WaitCallback(TratarRespostaRecBio), e);
		}

		/// <summary>
		/// The biometric reply is only acked; its content is not used.
		/// </summary>
		private void TratarRespostaRecBio(object o) {
			try {
				RespostaReqBio e = (RespostaReqBio)o;
				Processou(e.NumeroMensagem);
			} catch (Exception ex) {
				Log.GetInstance().GravaLogException(ex);
			}
		}
	}
}
