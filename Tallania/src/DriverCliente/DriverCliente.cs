/*
 * Runs a TCP client session against a server that exchanges length-prefixed binary messages, and
 * turns each incoming message into a .NET event for subscribers. Conectar opens the socket and
 * sends an authentication message through EnviarPacote, which also starts the receive loop;
 * PacoteRecebido re-arms it after every successful read. Received bytes collect in bytesEmProcesso
 * and are cut into whole messages using a 4-byte length header. Each message goes to the thread
 * pool, where GerarObjetos, holding a lock, picks a handler from bytes 5 and 6, optionally
 * acknowledges the message and lets the handler run. Outgoing messages pass through a per-thread
 * MsgEnvioSenior; bytes that could not be sent are kept in pacoteEnviar and re-sent after the next
 * successful authentication.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Tallania.DriverCliente.Envio;
using Tallania.Evento;
using Tallania.Entidades;
using Tallania.DriverCliente.Recepcao;
using Tallania.LOG;


namespace Tallania.DriverCliente
{
      /// <summary>
      /// Holds one connection at a time in clienteSenior. Conectar replaces it with a new TcpClient
      /// on every call, and stores servidor, porta, driver and certificado, which EnviarPacote and
      /// ReiniciarConexao reuse to reconnect.
      /// </summary>
      public class DriverCliente

    {

          #region Membros
          /// <summary>
          /// Each event name ends with the protocol code of its message. Two pairs share a code:
          /// M05_33 for updating and deleting devices, and M05_35 for inserting and deleting
          /// companies. The Raise methods below invoke these events with null-conditional calls, so
          /// an event without subscribers is simply skipped.
          /// </summary>
          public event EventHandler<Ack> OnAckR00_00;
          public event EventHandler<Nack> OnNackR00_01;
          public event EventHandler<InserirDispositivo> OnCarregarDispositivoR00_04;
          public event EventHandler<ComandoDesconhecido> OnComandoDesconhecidoR00_06;

          public event EventHandler<AutenticadoSucesso> OnAutenticadoSucessoR01_01;
          public event EventHandler<TimeoutAutorizador> OnTimeoutAutorizadorM02_03;
          public event EventHandler<RetornoAcesso> OnRetornoAcessoR02_02;

          public event EventHandler<SolicitaDataHora> OnSolicitaDataHoraM04_01;
          public event EventHandler<Alive> OnAliveM04_06;
          public event EventHandler<RespostaDataHora> OnRespostaDataHoraR04_04;

          public event EventHandler<EnviaListaPermissoes> OnEnviaListaPermissoesM05_01;
          public event EventHandler<ListarCartoes> OnListarCartoesM05_03;
          public event EventHandler<ListaFeriados> OnListarFeriadosM05_02;
          public event EventHandler<DeletarListaPermissoesHorarios> OnDeletarListaPermissoesHorariosM05_04;
          public event EventHandler<DeletarCartoes> OnDeletarCartoesM05_06;
          public event EventHandler<StatusListaCartao> OnStatusListaCartaoM05_09;
          public event EventHandler<RespostaReqBio> OnRespostaReqBioR05_16;
          public event EventHandler<AtualizaEmpregado> OnAtualizaEmpregadoM05_31;
          public event EventHandler<AtualizaListaCartoesEmpregado> OnAtualizaListaCartoesEmpregadoM05_32;
          public event EventHandler<AtualizarDispositivo> OnAtualizarDispositivoM05_33;
          public event EventHandler<ExcluirDispositivo> OnExluirDispositivoM05_33;
          public event EventHandler<AtualizaTecnologiaBio> OnAtualizaTecnologiaBioM05_34;
          public event EventHandler<DeleteEmpresa> OnDeleteEmpresaM05_35;
          public event EventHandler<InsereEmpresa> OnInsereEmpresaM05_35;
          public event EventHandler<InserirBiometria> OnInserirBiometriaM05_36;
          public event EventHandler<DeleteBiometria> OnDeleteBiometriaM05_37;
          public event EventHandler<ExcluirFeriados> OnDeleteFeriadosM05_05;
          public event EventHandler<ListaSenhasPessoas> OnListaSenhasPessoasM05_39;
          public event EventHandler<DeleteListaSenhas> OnDeleteListaSenhasM05_40;

          public event EventHandler<SolicitaStatus> OnSolicitaStatusM06_01;
          public event EventHandler<BloqueiaDispositivo> OnBloqueiaDispositivoM06_02;
          public event EventHandler<DesbloqueiaDispositivo> OnDesbloqueiaDispositivoM06_03;
          public event EventHandler<AtivaEmergencia> OnAtivarEmergenciaM06_04;
          public event EventHandler<DesativaEmergencia> OnDesativaEmergenciaM06_05;
          public event EventHandler<HabilitaSaida> OnHabilitarSaidaM06_06;
          public event EventHandler<DesabilitarSaida> OnDesabilitarSaidaM06_07;
          public event EventHandler<StatusSaida> OnStatusSaidaM06_08;
          public event EventHandler<ColetaEventos> OnColetaEventosM06_09;
          public event EventHandler<ColetaBio> OnColetaBioM06_17;

          /// <summary>
          /// Unlike the events above, these two are invoked without a null check; their Raise
          /// methods rely on an empty catch instead.
          /// </summary>
          public event EventHandler<DesconectadoTentandoConectar> OnDesconectado;
          public event EventHandler<SocketDesconectado> OnSocketDesconectado;


          private DateTime dataAtual;

          /// <summary>
          /// Set to 60 after send or receive failures and to 0 when received bytes go through
          /// reassembly; this class only writes it.
          /// </summary>
          internal int Timeout{
              get { return timeout; }
              set { timeout = value; }
          }

          #endregion Membros
          #region Atributos

          /// <summary>
          /// Replaced on every Conectar; all sends and receives go through its Client socket.
          /// </summary>
          TcpClient clienteSenior;
          int porta;
          short driver;
          byte[] certificado;
          /// <summary>
          /// Set on a successful authentication reply and cleared by Desconectar.
          /// </summary>
          bool autenticado = false;
          AsyncCallback asyncRetorno;
          /// <summary>
          /// Kept as text and parsed into an IPAddress again on every reconnect.
          /// </summary>
          string servidor = "";
          /// <summary>
          /// Length of the message at the front of bytesEmProcesso once its header has been read;
          /// zero means the next 4 bytes still need parsing. It survives across reads, so a message
          /// split over several reads keeps its length. Conectar resets it to zero.
          /// </summary>
          int tamanhoUltimoPacote;
          int timeout;
          /// <summary>
          /// Serialized bytes waiting to be sent after authentication. EnviarPacote fills it when
          /// it finds the socket down or a send fails; EnviarPacoteArmazenado clears it once the
          /// resend writes at least one byte.
          /// </summary>
          byte[] pacoteEnviar;
          /// <summary>
          /// Received bytes not yet cut into whole messages. Only PacoteRecebido appends,
          /// TratarPacoteRecebido removes from the front, and finalizarConexao and ReiniciarConexao
          /// empty it.
          /// </summary>
          byte[] bytesEmProcesso = new byte[0];
          // One message per sending thread: the acknowledgement sent while a message is received
          // (GerarObjetos) no longer overwrites a message that another thread is sending.
          readonly ThreadLocal<MsgEnvioSenior> msgEnvioSenior = new ThreadLocal<MsgEnvioSenior>();
          /// <summary>
          /// Each thread sets this before calling EnviarPacote, which serializes, sends and then
          /// disposes it; a value set on one thread is invisible to the others.
          /// </summary>
          public MsgEnvioSenior MsgEnvioSenior
          {
              get { return msgEnvioSenior.Value; }
              set { msgEnvioSenior.Value = value; }
          }
          M01_01Autenticacao autenticacaoSenior;
          /// <summary>
          /// aguarda algum retorno do servidor
          /// </summary>
          public void AguardandoPacote()
          {
              try
              {
                  // The callback delegate is created once and reused; each receive gets a fresh
                  // PacoteTCPCliente as its buffer and state.
                  if (asyncRetorno == null)
                      asyncRetorno = new AsyncCallback(PacoteRecebido);

                  PacoteTCPCliente pacote = new PacoteTCPCliente();
                  // The socket travels as state, so PacoteRecebido ends the receive on the socket
                  // it was started on, even if Conectar has since replaced clienteSenior.
                  pacote.thisSocket = clienteSenior.Client;
                  clienteSenior.Client.BeginReceive(pacote.Dados, 0, pacote.Dados.Length, SocketFlags.None, asyncRetorno, pacote);
              }
              catch(ObjectDisposedException ex)
              {
                  // Only a disposed socket leads to a reconnect. Socket and other errors are just
                  // logged, and no receive is left pending.
                  timeout = 60;
                  LOGManager.GetInstance().GravaLogException(ex);
                  ReiniciarConexao();
              }
              catch(SocketException ex)
              {
                  timeout = 60;
                  LOGManager.GetInstance().GravaLogException(ex);
              }
              catch (Exception ex)
              {
                  timeout = 60;
                  LOGManager.GetInstance().GravaLogException(ex);
              }
          }

          /* metodo chamado quando o socket recebe uma mensagem vinda do servidor*/
          readonly object balancePacoteRecebido = new object();
          /// <summary>
          /// Completion of each receive. The lock lets only one callback at a time touch
          /// bytesEmProcesso and tamanhoUltimoPacote. A new receive is armed only at the end of a
          /// successful pass, so any exception here closes the connection and ends the receive
          /// loop.
          /// </summary>
          private void PacoteRecebido(IAsyncResult result)
          {
              try
              {
                  Monitor.Enter(balancePacoteRecebido);
                  try
                  {
                      int tamanhoAtual = 0;

                      PacoteTCPCliente pacote = (PacoteTCPCliente)result.AsyncState;
                      Socket conexao = pacote.thisSocket;

                      int intBytesRead = conexao.EndReceive(result);
                      // Zero bytes read means the server closed the connection, so the loop ends
                      // without arming another receive.
                      if (intBytesRead == 0)
                      {
                          finalizarConexao("O driver foi desconectado pelo servidor");
                          return;
                      }
                      byte[] data = pacote.Dados;
                      // Keeps only the bytes actually read; the unused tail of the receive buffer
                      // is left behind.
                      byte[] pacoteAtual = DeslocaArrayBytes(ref data, intBytesRead);

                      tamanhoAtual = bytesEmProcesso.Length;
                      // Nothing is parsed until at least 9 bytes are available, counting what is
                      // already buffered. For example, 4 buffered plus 6 new gives 10 and is
                      // parsed, while 3 plus 5 gives 8 and is only stored.
                      if (intBytesRead + tamanhoAtual >= 9)
                      {
                          // With an empty buffer, a read holding exactly one whole message is
                          // dispatched directly. A partial read, or one holding several messages,
                          // falls through to the buffer.
                          bool tratado = tamanhoAtual == 0 && TratarPacoteUnico(pacoteAtual);
                          if (!tratado)
                          {
                              timeout = 0;
                              Array.Resize(ref bytesEmProcesso, pacoteAtual.Length + tamanhoAtual);
                              Array.Copy(pacoteAtual, 0, bytesEmProcesso, tamanhoAtual, pacoteAtual.Length);
                              TratarPacoteRecebido();
                          }
                      }
                      else
                      {
                          // Leitura curta: os bytes aguardam o restante do pacote.
                          Array.Resize(ref bytesEmProcesso, pacoteAtual.Length + tamanhoAtual);
                          Array.Copy(pacoteAtual, 0, bytesEmProcesso, tamanhoAtual, pacoteAtual.Length);
                      }
                      AguardandoPacote();
                  }
                  finally
                  {
                      Monitor.Exit(balancePacoteRecebido);
                  }
              }
              catch (ObjectDisposedException)
              {
                  finalizarConexao("O driver foi desconectado - ObjectDisposedException"); 
              }
              catch (SocketException)
              {
                  finalizarConexao("O driver foi desconectado - SocketException");
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
                  finalizarConexao("O driver foi desconectado " + ex.Message);
              }
          }

          private bool TratarPacoteUnico(byte[] pacote)
          {        
              try
              {
                  if (pacote.Length > 0)
                  {
                      byte[] msgAuxiliar = pacote;
                      // Reads the first 4 bytes as a big-endian length on a little-endian host.
                      // The length counts the header itself, so 00 00 00 0C followed by 8 more
                      // bytes makes a 12-byte read that matches. msgAuxiliar still refers to the
                      // whole packet, because the call only reassigns the local pacote.
                      int tamanho = System.BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref pacote, 4), 0);
                      if (tamanho == msgAuxiliar.Length)
                      {
                          tamanhoUltimoPacote = 0;
                          ProcessarMensagem(msgAuxiliar);
                          return true;
                      }
                  }
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
                  // The rethrow reaches PacoteRecebido's catch, which closes the connection.
                  throw ex;
              }
              return false;
          }
          /*tratar bytes recebidos*/
          private void TratarPacoteRecebido()
          {
              // Cuts as many whole messages as possible off the front of bytesEmProcesso. For
              // example, 20 buffered bytes with a header of 12 dispatch one 12-byte message and
              // leave 8, which wait for the next read because the loop needs at least 9.
              try
              {
                  byte[] tamanhoMensagem = new byte[4];
                  byte[] msgAuxiliar = new byte[0];
                  do
                  {                      
                      if (tamanhoUltimoPacote == 0)
                      {
                          // A header is parsed only when none is pending. If an earlier pass
                          // stopped on an incomplete message, its stored length is reused and the
                          // header is not read again.
                          Array.Copy(bytesEmProcesso, 0, tamanhoMensagem, 0, 4);
                          Array.Reverse(tamanhoMensagem);
                          tamanhoUltimoPacote = System.BitConverter.ToInt32(tamanhoMensagem, 0);
                      }

                      if (tamanhoUltimoPacote > 0)
                      {
                          if (tamanhoUltimoPacote > bytesEmProcesso.Length)
                          {
                              // The message is not complete yet; tamanhoUltimoPacote keeps its
                              // length until more bytes arrive.
                              break;
                          }
                          // The cut includes the 4 header bytes, the same layout TratarPacoteUnico
                          // passes on.
                          msgAuxiliar = DeslocaArrayBytes(ref bytesEmProcesso, tamanhoUltimoPacote);
                          tamanhoUltimoPacote = 0;
                          ProcessarMensagem(msgAuxiliar);
                      }
                      else
                      {
                          // A zero or negative length cannot frame a message. The first byte is
                          // dropped (reverse, shrink by one, reverse) and the next 4 bytes are
                          // tried as a header.
                          Array.Reverse(bytesEmProcesso);
                          Array.Resize(ref bytesEmProcesso, bytesEmProcesso.Length - 1);
                          Array.Reverse(bytesEmProcesso);
                      }
                  } while (bytesEmProcesso.Length >= 9);
              }
              catch (Exception ex)
              {
                  // A parse error is only logged; the buffer keeps whatever was left in it.
                  LOGManager.GetInstance().GravaLogException(ex);
              }
          }

          private void ProcessarMensagem(Byte[] msg)
          {
              try
              {
                  // Queues each message on the thread pool so this receive callback returns
                  // quickly.
                  ThreadPool.QueueUserWorkItem(GerarObjetos, msg);
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
              }
          }

          readonly object balanceLock = new object();
          /// <summary>
          /// Runs the handler for one message on a thread-pool thread. balanceLock lets one handler
          /// run at a time, but this code does not fix the order in which queued messages acquire
          /// the lock.
          /// </summary>
          private void GerarObjetos(object e)
          {
              //Chamando o sleep para liberar os bytes recebidos no socket para evitar alguns problemas de leitura no TCIP
              Thread.Sleep(1);

              try
              {
                  Monitor.Enter(balanceLock);
                  try
                  {
                      Thread.BeginCriticalRegion();

                      byte[] data = (byte[])e;
                      MsgRespostaSenior respostaSenior;

                      // The handler key is the decimal text of byte 5 followed by that of byte 6:
                      // bytes 5 and 16 give "516", which is 516. A key missing from
                      // Utils.GetRespostaSenior() throws, and the catch below closes the
                      // connection.
                      if (Utils.GetRespostaSenior().ContainsKey(Convert.ToInt32(data[5].ToString() + data[6].ToString())))
                      {
                          respostaSenior = Utils.GetRespostaSenior()[Convert.ToInt32(data[5].ToString() + data[6].ToString())];
                      }
                      else
                      {
                          throw new Exception("Comando desconhecido, provavelmente houve uma perda de pacotes. " );
                      }
                      LOGManager.GetInstance().GravarLogSenior(respostaSenior.GetType().Name.ToString(), data);
                      Thread.Sleep(1);
                      if (respostaSenior.RespondeMensagemRecebida)
                      {
                          // The acknowledgement echoes byte 4 of the received message and is sent
                          // before the handler runs. It goes through this thread's own
                          // MsgEnvioSenior.
                          MsgEnvioSenior = new R00_03RecebidaAceita(data[4]);
                          EnviarPacote();
                      }

                      // The handler receives the raw bytes and this driver instance before Tratar
                      // and then FormarRetorno are called on it.
                      respostaSenior.BufferOriginal = data;
                      respostaSenior.Driver = this;

                      respostaSenior.Tratar(data);
                      respostaSenior.FormarRetorno();  
                      Thread.EndCriticalRegion();
                  }
                  finally
                  {
                      Monitor.Exit(balanceLock);
                  }
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
                  // Any failure while handling a message, including an unknown command, closes the
                  // connection.
                  finalizarConexao(" Ocorreu um erro ao receber pacotes " + ex.Message);           
              }
          }

          /// <summary>
          /// Sends the calling thread's MsgEnvioSenior. The result is Send's result, or false when
          /// ValidarMensagem rejects the bytes, or Conectar's result on the reconnect branch.
          /// </summary>
          public bool EnviarPacote()
          {
              bool retorno = false;
              byte[] data = new byte[0];
              try
              {
                  // With the socket down, the message is serialized and parked in pacoteEnviar.
                  // Conectar then installs the authentication message on this same thread and
                  // sends it through a nested EnviarPacote call.
                  if (!clienteSenior.Client.Connected)
                  {
                      pacoteEnviar = MsgEnvioSenior.Escrever();

                      // Conectar sends the login in this message's place; the packet kept above
                      // goes out once the server accepts it (RaiseR01_01Autenticado).
                      return Conectar(IPAddress.Parse(servidor).ToString(), porta, driver, certificado);
                  }
                  data = MsgEnvioSenior.Escrever();
                  if (MsgEnvioSenior.ValidarMensagem(data))
                  {
                      LOGManager.GetInstance().GravarLogSenior(MsgEnvioSenior.GetType().Name.ToString(), data);
                      retorno = Send(data);
                  }
                  // Sending the login is what starts the receive loop; PacoteRecebido re-arms
                  // every later receive.
                  if (MsgEnvioSenior is M01_01Autenticacao)
                  {
                      AguardandoPacote();
                  }
              }
              catch (ObjectDisposedException ex)
              {
                  timeout = 60;
                  LOGManager.GetInstance().GravaLogException(ex);
                  // Parks the serialized bytes for a resend after the next authentication. If the
                  // failure came before Escrever returned, data is empty and
                  // EnviarPacoteArmazenado skips it.
                  pacoteEnviar = new byte[data.Length];
                  Array.Copy(data, pacoteEnviar, data.Length);
                  finalizarConexao(ex.Message);
              }
              catch (SocketException ex)
              {
                  timeout = 60;
                  LOGManager.GetInstance().GravaLogException(ex);
                  pacoteEnviar = new byte[data.Length];
                  Array.Copy(data, pacoteEnviar, data.Length);
                  finalizarConexao(ex.Message);
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
                  pacoteEnviar = new byte[data.Length];
                  Array.Copy(data, pacoteEnviar, data.Length);
                  finalizarConexao(ex.Message);

              }
              finally
              {
                  // Disposes whatever message is current on this thread when the call ends; after
                  // the reconnect branch, that is the authentication message set by Conectar.
                  MsgEnvioSenior.Dispose();             
              }
              return retorno;
          }

          private void EnviarPacoteArmazenado()
          {
              // Resends the parked packet synchronously and clears it only when Send reports at
              // least one byte written.
              if (pacoteEnviar != null && pacoteEnviar.Length > 0 && clienteSenior.Client.Send(pacoteEnviar) > 0)
                  pacoteEnviar = null;
          }
          /// <summary>
          /// envio 
          /// </summary>
          /// <param name="ar"></param>
          private void EnvioAsyncrono(IAsyncResult ar)
          {
              try
              {
                  //Parametro passado para o callback
                  Socket s = (Socket)ar.AsyncState;
                  //pega o retorno da operação de envio
                  s.EndSend(ar);

                  dataAtual = DateTime.Now;
              }
              catch (ObjectDisposedException ex)
              { 
                  finalizarConexao(ex.Message);
              }
              catch (SocketException ex)
              {
                  finalizarConexao(ex.Message);
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
                  finalizarConexao(ex.Message);
              }
          }
          #endregion Atributos

          #region Construtores


          public DriverCliente()
          {
              // Caps the process-wide thread pool at 10 worker threads and 2800 I/O completion
              // threads, which affects everything else running in the process. The nomeSistema
              // constructor does not change the pool.
              System.Threading.ThreadPool.SetMaxThreads(10, 2800);
          }

          public DriverCliente(string nomeSistema)
          {
              // NomeSistema is set on the Utils type, not on this instance, so every driver in the
              // process shares it.
              Utils.NomeSistema = nomeSistema;
          }
          #endregion Construtores

          #region Metodos


          public bool Conectar(string servidor, int porta, short driver, byte[] certificado)
          {
              // Connects synchronously and sends the authentication message. The return value says
              // whether the socket is connected after that send, not whether the server accepted
              // the login; acceptance is reported later through RaiseR01_01Autenticado.
              try
              {
                  //Limpa o tamanho do pacote no final do receive XOR
                  tamanhoUltimoPacote = 0;
                  M01_01Autenticacao msgAutenticacao = new M01_01Autenticacao(1, (UInt16)driver, certificado);

                  // Only a literal IP address parses; a host name throws a FormatException, which
                  // the last catch logs before returning false.
                  IPAddress ip = IPAddress.Parse(servidor);
                  IPEndPoint endPoint = new IPEndPoint(ip, porta);
                  // Stored before connecting, so EnviarPacote and ReiniciarConexao can retry with
                  // the same settings even if this attempt fails.
                  this.driver = driver;
                  this.certificado = certificado;
                  this.porta = porta;
                  this.servidor = servidor;

                  clienteSenior = new TcpClient();
                  // Nagle's algorithm stays on (NoDelay false), sends and receives time out after
                  // 10 seconds, and both socket buffers are 200000 bytes.
                  clienteSenior.NoDelay = false;
                  clienteSenior.Client.SendTimeout = 10000;
                  clienteSenior.Client.ReceiveTimeout = 10000;
                  clienteSenior.Client.ReceiveBufferSize = 200000;
                  clienteSenior.Client.SendBufferSize = 200000;
                  clienteSenior.Client.NoDelay = false;
                  clienteSenior.Connect(endPoint);

                  autenticacaoSenior = msgAutenticacao;
                  MsgEnvioSenior = msgAutenticacao;
                  EnviarPacote();
                  return clienteSenior.Connected;
              }
              catch (ObjectDisposedException ex)
              {
                  finalizarConexao(ex.Message);
              }
              catch (SocketException ex)
              {
                  // 10060 is the Winsock connection-timed-out code; only in that case does the
                  // reason include the server address.
                  if (ex.ErrorCode == 10060)
                      finalizarConexao("Não foi possível conectar ao servidor " + servidor);
                  else
                      finalizarConexao("Não foi possível conectar ao servidor ");
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
              }
              return false;
          }

          public bool Desconectar()
          {
              try
              {
                  // Closes at once, with zero seconds allowed for queued data. It does not empty
                  // bytesEmProcesso.
                  clienteSenior.Client.Close(0);
                  autenticado = false;
                  return true;
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
                  return false;
              }
          }

          //Alive
          public void RaiseM0406Alive(byte numero)
          {
              Alive evento = new Alive(numero);
              OnAliveM04_06?.Invoke(this, evento);
          }

          public void RaiseR00_00Ack(byte numero)
          {
              Ack evento = new Ack(numero);
              OnAckR00_00?.Invoke(this, evento);
          }

          /// <summary>
          /// The parked packet is handed to the socket before subscribers are told of the
          /// authentication.
          /// </summary>
          public void RaiseR01_01Autenticado(byte numero, List<PropriedadesExtensiveis> propriedades)
          {
              if (!autenticado)
              {
                  autenticado = true;
              }

              EnviarPacoteArmazenado();
              AutenticadoSucesso evento = new AutenticadoSucesso(numero, propriedades);
              OnAutenticadoSucessoR01_01?.Invoke(this, evento);
          }

          public void RaiseR00_01Nack(byte numero, byte retorno, string descricao)
          {
              Nack evento = new Nack(numero, retorno, descricao);
              OnNackR00_01?.Invoke(this, evento);
          }

          public void RaiseR00_04InserirDispositivos(byte numero, List<TecnologiaBioDispositivo> tecBio, List<DispositivoGerenciador> dispositivos, List<Acionamento> listaAcionamento)
          {
              InserirDispositivo evento = new InserirDispositivo(numero, tecBio, dispositivos, listaAcionamento);
              OnCarregarDispositivoR00_04?.Invoke(this, evento);
          }

          // Excluir Dispositivos
          public void RaiseExcluirDispositivosM05_33(byte numero, List<int> dispositivos)
          {
              ExcluirDispositivo evento = new ExcluirDispositivo(numero, dispositivos);
              OnExluirDispositivoM05_33?.Invoke(this, evento);
          }

          // Atualizar Inserir Dispositivos
          public void RaiseM05_33AtualizarInserirDispositivos(byte numero, List<DispositivoGerenciador> dispositivos)
          {
              AtualizarDispositivo evento = new AtualizarDispositivo(numero, dispositivos);
              OnAtualizarDispositivoM05_33?.Invoke(this, evento);
          }

          public void RaiseM04_01SolicitaData(byte numero, int dispositivo)
          {
              SolicitaDataHora evento = new SolicitaDataHora(numero, dispositivo);
              OnSolicitaDataHoraM04_01?.Invoke(this, evento);
          }

          public void RaiseM05_03ListaCartoes(byte numero, List<Cartao> cartoes, int dispositivo, int sobreescreve, int tipo)
          {
              // The ListarCartoes constructor receives tipo before sobreescreve, the reverse of
              // this method's parameter order.
              ListarCartoes evento = new ListarCartoes(numero, cartoes, dispositivo, tipo, sobreescreve);
              OnListarCartoesM05_03?.Invoke(this, evento);
          }

          public void RaiseM05_02ListaFeriados(byte numero, List<Feriados> feriados, int dispositivo)
          {
              ListaFeriados evento = new ListaFeriados(numero, feriados , dispositivo);
              OnListarFeriadosM05_02?.Invoke(this, evento);
          }

          public void RaiseM05_06DeleteCartoes(byte numero, List<Cartao> cartoes, int dispositivo)
          {
              DeletarCartoes evento = new DeletarCartoes(numero, cartoes, dispositivo);
              OnDeletarCartoesM05_06?.Invoke(this, evento);
          }

          public void RaiseM05_09StatusLista(byte numero, int dispositivo, int tipo)
          {
              StatusListaCartao evento = new StatusListaCartao(numero, dispositivo, tipo);
              OnStatusListaCartaoM05_09?.Invoke(this, evento);
          }
                      
          public void RaiseM05_31AtualizaPessoa(byte numero, int dispositivo, Empregado empregado, int operacao)
          {
              AtualizaEmpregado evento = new AtualizaEmpregado(numero, dispositivo, empregado, operacao);
              OnAtualizaEmpregadoM05_31?.Invoke(this, evento);
          }

          public void RaiseM05_32ListaListaCartoesEmpregadoRep(byte numero, bool sobreEscreve, int dispositivo, List<Empregado> listaEmpregado)
          {
              AtualizaListaCartoesEmpregado evento = new AtualizaListaCartoesEmpregado(numero, sobreEscreve, dispositivo, listaEmpregado);
              OnAtualizaListaCartoesEmpregadoM05_32?.Invoke(this, evento);
          }

          public void RaiseM05_34AtualizaTecnologiaBio(byte Numero, AtualizacaoTecnologiaBio atualizacao)
          {
              AtualizaTecnologiaBio evento = new AtualizaTecnologiaBio(Numero, atualizacao);
              OnAtualizaTecnologiaBioM05_34?.Invoke(this, evento);
          }

          public void RaiseM05_35InsereAtualizaEmpresa(byte numero, Empresa empresa, List<int> dispositivo)
          {
              InsereEmpresa evento = new InsereEmpresa(numero, empresa, dispositivo);
              OnInsereEmpresaM05_35?.Invoke(this, evento);
          }

          public void RaiseM05_35DeleteEmpresa(byte numero, Empresa empresa, List<int> dispositivo)
          {
              DeleteEmpresa evento = new DeleteEmpresa(numero, empresa, dispositivo);
              OnDeleteEmpresaM05_35?.Invoke(this, evento);
          }

          public void RaiseM05_36AtualizaInsereBio(byte numero, bool operacao, List<PessoasCartaoBio> pessoa, int dispositivo)
          {
              // InserirBiometria receives the person list before operacao, the reverse of this
              // method's parameter order.
              InserirBiometria evento = new InserirBiometria(numero, pessoa, operacao, dispositivo);
              OnInserirBiometriaM05_36?.Invoke(this, evento);
          }

          public void RaiseM05_05DeleteFeriados(byte numero, int dispositivo)
          {
              ExcluirFeriados evento = new ExcluirFeriados(numero, dispositivo);
              OnDeleteFeriadosM05_05?.Invoke(this, evento);
          }

          public void RaiseM05_37ExcluiBiometria(byte numero, List<PessoasCartaoBio> listaPessoas,int dispositivo)
          {
              DeleteBiometria evento = new DeleteBiometria(numero, listaPessoas, dispositivo);
              OnDeleteBiometriaM05_37?.Invoke(this, evento);
          }

          public void RaiseM05_39Senhas(byte numero, List<Senhas> senhas, int dispositivo, Boolean sobreescreve)
          {
              ListaSenhasPessoas evento = new ListaSenhasPessoas(numero, senhas, dispositivo, sobreescreve);
              OnListaSenhasPessoasM05_39?.Invoke(this, evento);
          }

          public void RaiseM05_40DeleteListaSenhas(byte numero, int dispositivo, List<String> cartoes)
          {
              DeleteListaSenhas evento = new DeleteListaSenhas(numero, dispositivo, cartoes);
              OnDeleteListaSenhasM05_40?.Invoke(this, evento);
          }

          public void Raise_M05_01EnviaListaPermissoes(byte numero, List<PermissaoLeitor> listaPermissao, int dispositivo)
          {
              EnviaListaPermissoes evento = new EnviaListaPermissoes(numero, listaPermissao, dispositivo);
              OnEnviaListaPermissoesM05_01?.Invoke(this, evento);
          }

          public void Raise_M02_03TimeoutAutorizador(byte numero, int dispositivo)
          {
              TimeoutAutorizador evento = new TimeoutAutorizador(numero, dispositivo);
              OnTimeoutAutorizadorM02_03?.Invoke(this, evento);
          }

          public void Raise_M05_04DeletarListaPermissoesHorarios(byte numero, int dispositivo)
          {
              DeletarListaPermissoesHorarios evento = new DeletarListaPermissoesHorarios(numero, dispositivo);
              OnDeletarListaPermissoesHorariosM05_04?.Invoke(this, evento);
          }

          public void RaiseM06_01SolicitaStatus(byte numero, int dispositivo)
          {
              SolicitaStatus evento = new SolicitaStatus(numero, dispositivo);
              OnSolicitaStatusM06_01?.Invoke(this, evento);
          }

          public void RaiseM06_02BloqueioDipositivo(byte numero, int dispositivo)
          {
              BloqueiaDispositivo evento = new BloqueiaDispositivo(numero, dispositivo);
              OnBloqueiaDispositivoM06_02?.Invoke(this, evento);
          }

          public void RaiseM06_03DesbloqueioDipositivo(byte numero, int dispositivo)
          {
              DesbloqueiaDispositivo evento = new DesbloqueiaDispositivo(numero, dispositivo);
              OnDesbloqueiaDispositivoM06_03?.Invoke(this, evento);
          }

          public void RaiseM06_04Emergencia(byte numero, int dispositivo)
          {
              AtivaEmergencia evento = new AtivaEmergencia(numero, dispositivo);
              OnAtivarEmergenciaM06_04?.Invoke(this, evento);
          }

          public void RaiseM06_05DesativaEmergencia(byte numero, int dispositivo)
          {
              DesativaEmergencia evento = new DesativaEmergencia(numero, dispositivo);
              OnDesativaEmergenciaM06_05?.Invoke(this, evento);
          }

          public void RaiseM06_06LiberaAcesso(byte numero, int dispositivo)
          {
              HabilitaSaida evento = new HabilitaSaida(numero, dispositivo);
              OnHabilitarSaidaM06_06?.Invoke(this, evento);
          }

          public void RaiseM06_07DesabilitarSaida(byte numero, int dispositivo)
          {
              DesabilitarSaida evento = new DesabilitarSaida(numero, dispositivo);
              OnDesabilitarSaidaM06_07?.Invoke(this, evento);
          }

          public void RaiseM06_08SolicitaStatusSaida(byte numero, int dispositivo)
          {
              StatusSaida evento = new StatusSaida(numero, dispositivo);
              OnStatusSaidaM06_08?.Invoke(this, evento);
          }

          public void RaiseM06_09Coleta(byte numero, ItemColetaEventos itemColeta)
          {
              ColetaEventos evento = new ColetaEventos(numero, itemColeta);
              OnColetaEventosM06_09?.Invoke(this, evento);
          }

          public void RaiseM06_17ColetaBio(byte numero, int dispositivo)
          {
              ColetaBio evento = new ColetaBio(numero, dispositivo);
              OnColetaBioM06_17?.Invoke(this, evento);          
          }

          public void RaiseR02_02RespostaValidacaoAcesso(byte numero, RespostaAcesso respostaAcesso)
          {
              RetornoAcesso evento = new RetornoAcesso(numero, respostaAcesso);
              OnRetornoAcessoR02_02?.Invoke(this, evento);
          }

          public void RaiseR05_16RespostaRequisicaoBio(byte numero, List<PessoasBio> pessoasBio)
          {
              RespostaReqBio evento = new RespostaReqBio(numero, pessoasBio);
              OnRespostaReqBioR05_16?.Invoke(this, evento);
          }

          public void RaiseR04_04RespostaDataHora(byte numero, DateTime data)
          {
              RespostaDataHora evento = new RespostaDataHora(numero, data);
              OnRespostaDataHoraR04_04?.Invoke(this, evento);
          }

          public void RaiseR00_06ComandoDesconhecido(byte numero, byte[] comando)
          {
              ComandoDesconhecido evento = new ComandoDesconhecido(numero, comando);
              OnComandoDesconhecidoR00_06?.Invoke(this, evento);
          }

          public void Raise_Desconectado(string mensagem)
          {
              // OnDesconectado is invoked without a null check. The empty catch absorbs the
              // exception raised when there are no subscribers, as well as any exception a
              // subscriber throws.
              try
              {
                  DesconectadoTentandoConectar evento = new DesconectadoTentandoConectar(mensagem);
                  OnDesconectado(this, evento);
              }
              catch
              { }
          }

          public void Raise_SocketDesconectado(string mensagem)
          {
              try
              {
                  // Closes the socket through Desconectar before notifying, so autenticado is
                  // already cleared when subscribers run; exceptions are swallowed as in
                  // Raise_Desconectado.
                  SocketDesconectado evento = new SocketDesconectado(mensagem);
                  Desconectar();
                  OnSocketDesconectado(this, evento);
              }
              catch
              { }
          }

          #endregion Metodos

          #region Metodos Privados

          /// <summary>
          /// Splits off the first deslocamento bytes in reverse order and replaces array with the
          /// rest. For 00 00 00 0C 41 it returns 0C 00 00 00, which BitConverter reads as 12 on a
          /// little-endian host, and leaves 41. A count larger than the array throws; the exception
          /// is logged and rethrown.
          /// </summary>
          private byte[] DeslocaArrayBytesNumeros(ref byte[] array, int deslocamento)
          {
              try
              {
                  #region Array com o tamanho do texto trasnformado em Bytes
                  byte[] tamanho = new byte[deslocamento];
                  Buffer.BlockCopy(array, 0, tamanho, 0, tamanho.Length);
                  Array.Reverse(tamanho);
                  #endregion

                  #region Tratando o retorno para a informação original
                  byte[] retorno = new byte[array.Length - deslocamento];
                  Buffer.BlockCopy(array, deslocamento, retorno, 0, array.Length - deslocamento);
                  #endregion

                  array = retorno;
                  return tamanho;
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
                  throw ex;
              }          
          }

          void finalizarConexao(string motivo)
          {
              // Notifies subscribers and closes the socket through Raise_SocketDesconectado, then
              // logs the reason as an exception. The buffer is emptied so bytes from the old
              // connection never join the next one; tamanhoUltimoPacote is reset by Conectar
              // instead. It does not reconnect, and any failure inside is only logged.
              try
              {
                  this.Raise_SocketDesconectado(motivo);
                  LOGManager.GetInstance().GravaLogException(new Exception(motivo));
                  Thread.Sleep(100);
                  bytesEmProcesso = new byte[0];
                  clienteSenior.Client.Close(1);
                  Thread.Sleep(100);                         
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
              }      
          }
          private void ReiniciarConexao()
          {
              // Unlike finalizarConexao, notifies through OnDesconectado without closing via
              // Desconectar first. It then empties the buffer, closes the socket and reconnects
              // with the stored settings. Only AguardandoPacote calls it, on
              // ObjectDisposedException.
              try
              {
                  this.Raise_Desconectado("O driver foi desconectado");
                  LOGManager.GetInstance().GravaLogException(new Exception("O driver foi desconectado pelo TallaNia."));
                  Thread.Sleep(100);
                  bytesEmProcesso = new byte[0];
                  clienteSenior.Client.Close(1);
                  Thread.Sleep(100);
                  Conectar(IPAddress.Parse(servidor).ToString(), porta, driver, certificado);
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
              }
          }
          #endregion Metodos

          #region Connection

          public  bool Send(byte[] byteData)
          {
              // Starts an asynchronous send, with the socket and bytes carried in a
              // PacoteTCPCliente for SendCallback. The result is the socket's Connected flag when
              // the send starts, not proof of delivery. A synchronous failure closes the
              // connection and is rethrown, so EnviarPacote's catch parks the bytes and calls
              // finalizarConexao a second time.
              try
              {
                  PacoteTCPCliente pacote = new PacoteTCPCliente();
                  pacote.thisSocket = clienteSenior.Client;
                  pacote.Dados = byteData;
                  clienteSenior.Client.BeginSend(pacote.Dados, 0, byteData.Length, SocketFlags.None, new AsyncCallback(SendCallback), pacote);
                  return clienteSenior.Client.Connected;
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
                  finalizarConexao(ex.Message);
                  throw ex;
              }
          }

          private void SendCallback(IAsyncResult ar)
          {
              // Completes a send; any failure closes the connection, and socket-level failures
              // also set timeout to 60.
              try
              {
                  PacoteTCPCliente pacote = (PacoteTCPCliente)ar.AsyncState;
                  pacote.thisSocket.EndSend(ar);
              }
              catch (ObjectDisposedException ex)
              {
                  timeout = 60;
                  LOGManager.GetInstance().GravaLogException(ex);
                  finalizarConexao(ex.Message);
              }
              catch (SocketException ex)
              {
                  timeout = 60;
                  LOGManager.GetInstance().GravaLogException(ex);  
                  finalizarConexao(ex.Message);
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
                  finalizarConexao(ex.Message);
              }
          }
          private byte[] DeslocaArrayBytes(ref byte[] array, int deslocamento)
          {
              // Same split as DeslocaArrayBytesNumeros but without reversing: returns the first
              // deslocamento bytes in order and leaves array holding the rest. A count equal to
              // the array length leaves it empty.
              try
              {
                  #region Array com o tamanho do texto trasnformado em Bytes
                  byte[] tamanho = new byte[deslocamento];
                  Buffer.BlockCopy(array, 0, tamanho, 0, tamanho.Length);
                  #endregion

                  #region Tratando o retorno para a informação original
                  byte[] retorno = new byte[array.Length - deslocamento];
                  Buffer.BlockCopy(array, deslocamento, retorno, 0, array.Length - deslocamento);
                  #endregion

                  array = retorno;
                  return tamanho;
              }
              catch (Exception ex)
              {
                  LOGManager.GetInstance().GravaLogException(ex);
                  throw ex;
              }
          }
          #endregion Connection

    }
}
