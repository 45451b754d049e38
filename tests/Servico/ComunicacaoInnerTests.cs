/*
 * Drives the service's terminal state machine against a scripted fake terminal over TCP on
 * loopback addresses. Each test builds a terminal through Maquina and pairs it with a PeerInner
 * listening on the terminal's IP. It opens the driver's communication port to that peer and steps
 * the terminal's states by hand with Rodar. Meanwhile the peer's thread records every frame and
 * answers it. Events are pushed from the test thread with Evento, so the driver's reading side can
 * change state between two passes. Dispose closes the port and takes the terminals out of
 * Maquina's shared list before stopping the peers, since Maquina outlives each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DriverAcessoService;
using DriverAcessoService.Acesso;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;
using Tallania.Entidades;
using Xunit;
using static DriverAcesso.Tests.ServicoTeste;
using static DriverAcessoService.Acesso.Estados.Enumeradores;

namespace DriverAcesso.Tests
{
    /// <summary>
    /// The terminal link: a terminal built by Maquina from a device of the server's list, its
    /// states run pass by pass as Maquina's loop runs them, ComunicacaoInner against a terminal
    /// played by the test on a loopback IP.
    /// </summary>
    public class ComunicacaoInnerTests : IDisposable
    {
        /// <summary>
        /// Static, so it is shared by every instance of this class. xUnit builds one instance per
        /// test, and only the first construction passes true to Preparar.
        /// </summary>
        private static bool bancoPronto;
        /// <summary>
        /// Holds the connection to every peer of the test. Dispose closes it before the peers stop.
        /// </summary>
        private readonly ComunicacaoInner com = new ComunicacaoInner();
        private readonly List<PeerInner> peers = new List<PeerInner>();

        public ComunicacaoInnerTests()
        {
            ServicoTeste.Preparar(!bancoPronto);
            bancoPronto = true;
        }

        public void Dispose()
        {
            // The driver's side closes first, and only then do the peers stop listening.
            com.FecharPortaComunicacao();
            foreach (PeerInner p in peers)
            {
                // Maquina is a singleton. Without this removal, a later test's Find by IP could
                // return a terminal left behind by this one.
                Maquina.getInstance().ListInner.RemoveAll(a => a.IP == p.IP);
                p.Dispose();
            }
        }

        /// <summary>A terminal with two proximity readers (entry, exit), added through Maquina, and its peer.</summary>
        private AbstractInner Terminal(string ip, int id, out PeerInner peer)
        {
            // The default port 0 lets the system pick a free port for this peer's IP.
            peer = new PeerInner(ip);
            peers.Add(peer);
            Assert.True(com.AbrirPortaComunicacao(peer.Porta));
            DispositivoGerenciador d = new DispositivoGerenciador { DeveciId = id, Ip = ip, Descricao = "INNER " + id, MensagemPadrao = "BEM VINDO" };
            for (byte n = 1; n <= 2; n++)
            {
                // Readers get device codes id*10+n with ReaderId and direction n: for id 9041,
                // reader 90411 reads entries (1) and 90412 reads exits (2).
                d.DispositivoFilho.Add(new DispositivoLeitor { DeveciId = id * 10 + n, CodigoGerenciador = id, Categoria = Tallania.Utils.CategoriaDispositivo.LeitoraUnidadeIdentificacao, ReaderId = n, Direcao = n, Tecnologia = 2 });
            }
            Maquina.getInstance().AdicionarInner(d);
            // AdicionarInner builds the terminal itself, so the test looks it up by IP afterwards.
            AbstractInner inner = Maquina.getInstance().ListInner.Find(a => a.IP == ip);
            Assert.NotNull(inner);
            inner.AguardaPingOnLine = DateTime.Now;
            return inner;
        }

        /// <summary>Runs the terminal's states as Maquina's loop does, until the condition holds or time runs out.</summary>
        private bool Rodar(AbstractInner inner, Func<bool> ate, int ms = 10000)
        {
            // A readonly field cannot be passed by ref outside the constructor, so the link goes
            // through this local.
            ComunicacaoInner c = com;
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                // An answer moves the terminal on the reader thread: the condition sees each state
                // before it is processed.
                AbstractEstados estado = inner.EstadoAtual;
                if (ate()) return true;
                if (estado == inner.EstadoAtual) estado.Processar(inner, ref c);
                // Yields the processor to the peer's and the driver's reading threads between
                // passes.
                Thread.Sleep(0);
            }
            // After the time runs out, the condition is checked once more, so a state reached
            // during the last pass still counts.
            return ate();
        }

        /// <summary>Opens the link with a ping (PingOnline) that comes back to the given state.</summary>
        private void Pingar(AbstractInner inner, AbstractEstados volta)
        {
            // PingOnline goes on to EstadoSubsequentePingOnLine once the ping is answered.
            inner.EstadoSubsequentePingOnLine = volta;
            inner.EstadoAtual = PingOnline.getInstance();
            Assert.True(Rodar(inner, () => inner.EstadoAtual == volta), "parou em " + inner.EstadoAtual.GetType().Name);
        }

        [Fact]
        public void CicloDeInicioChegaAoPolling()
        {
            PeerInner peer;
            AbstractInner inner = Terminal("127.0.0.41", 9041, out peer);
            // EstadoHabilitarFuncoes sends the functions (128) before it arms the wait.
            inner.Funcao = "1,3";
            // The step after the server's clock answer (EnviaDataHora).
            inner.EstadoAtual = SolicitarFirmware.getInstance();

            // Frames are answered by the peer's defaults, so the whole start-up runs on firmware
            // reply 5.1 and zero-filled reads.
            Assert.True(Rodar(inner, () => inner.EstadoAtual is Polling), "parou em " + inner.EstadoAtual.GetType().Name);

            // The expected frames run from the firmware read (Q250) to the C108 that precedes
            // Polling. Frames 1 and 6 are the two C100 frames of this order.
            Assert.Equal(new[] { "Q250", "C100", "C106", "C134", "C114", "Q235", "C100", "C128", "C107", "C108" }, peer.Quadros().Select(q => (char)q.Tipo + q.Cmd.ToString()));
            // The two C100 frames differ in their first data byte, 0 and then 1.
            Assert.Equal(0, peer.Quadros()[1].Dados[0]);
            Assert.Equal(1, peer.Quadros()[6].Dados[0]);
            // These values come from the peer's default reply to the firmware read, Q250.
            Assert.True(inner.Firmware.InnerAcesso);
            Assert.Equal(5, inner.Firmware.VersaoAlta);
            Assert.True(inner.Conectado);
        }

        [Fact]
        public void CartaoLidoViraRequisicaoDeAcesso()
        {
            PeerInner peer;
            AbstractInner inner = Terminal("127.0.0.42", 9042, out peer);
            Pingar(inner, Polling.getInstance());

            // A reading event from origin 2 with complement 1, carrying card 12345 and the date
            // that Leitura builds.
            peer.Evento(0x01, Leitura(2, 1, "12345"));

            // The ticket is added on the driver's reading thread, so the test polls for it rather
            // than stepping states.
            Assert.True(Esperar(() => inner.Bilhetes.Count == 1, 5000));
            Bilhete b = inner.Bilhetes[0];
            Assert.Equal("12345", b.Cartao);
            Assert.Equal(2, b.Origem);
            Assert.Equal(1, b.Complemento);
            Assert.Equal(new DateTime(2025, 3, 7, 14, 5, 9), b.Data);
            Assert.True(Rodar(inner, () => inner.EstadoAtual is AguardaLiberacao), "parou em " + inner.EstadoAtual.GetType().Name);
            Assert.Equal("12345", inner.AcessoAtual.Cartao);
            // The test expects origin 2 to map to Leitor1 for this terminal.
            Assert.Same(inner.Leitor1, inner.AcessoAtual.LeitorAtual);
            Assert.Equal(FLiberaAcesso.AGUARDANDO_RESPOSTA, inner.AcessoAtual.EstatusLiberacao);
            // Once the ticket becomes the current access, it leaves the queue.
            Assert.Empty(inner.Bilhetes);
        }

        [Fact]
        public void BloqueioDoServidorChegaAoTerminal()
        {
            PeerInner peer;
            AbstractInner inner = Terminal("127.0.0.43", 9043, out peer);
            inner.EstadoAtual = Polling.getInstance();
            inner.ConfigAutomaticas = ConfigAutomaticas.BLOQUEADO;
            // The pending update event is what makes Polling send the new configuration. The queue
            // is expected to be empty afterwards.
            inner.EventoAtualizacoes.Add(AlteracoesSenior.EventoAtualizacoes);

            // The wait ends only when the message frame (104) has been seen and the terminal is
            // back in Polling.
            Assert.True(Rodar(inner, () => peer.Quadros().Any(q => q.Cmd == 104) && inner.EstadoAtual is Polling), "parou em " + inner.EstadoAtual.GetType().Name);

            Quadro config = peer.Quadros().First(q => q.Cmd == 100);
            // The blocked configuration is expected to start with 1 and to be followed by three
            // zero bytes, and the same zeros appear in bytes 1 to 3 of frame 107.
            Assert.Equal(1, config.Dados[0]);
            Assert.Equal(new byte[] { 0, 0, 0 }, config.Dados.Skip(1).Take(3));
            Assert.Equal(new byte[] { 0, 0, 0 }, peer.Quadros().First(q => q.Cmd == 107).Dados.Skip(1).Take(3));
            Assert.Contains("Acesso Bloqueado", Encoding.ASCII.GetString(peer.Quadros().First(q => q.Cmd == 104).Dados));
            Assert.Empty(inner.EventoAtualizacoes);
        }

        [Fact]
        public void TerminalMudoVaiParaReconectar()
        {
            PeerInner peer;
            AbstractInner inner = Terminal("127.0.0.44", 9044, out peer);
            // The peer still records frames but answers none.
            peer.Responde = false;
            inner.EstadoAtual = MensagemPadrao.getInstance();

            // The time limit is 6 s, so the driver's wait for an answer has to run out within it.
            Assert.True(Rodar(inner, () => inner.EstadoAtual is Reconectar, 6000), "parou em " + inner.EstadoAtual.GetType().Name);
            // Exactly one frame goes out: the message is not sent again before the terminal moves
            // to Reconectar.
            Assert.Equal(104, peer.Quadros().Single().Cmd);
        }

        [Fact]
        public void TerminalQueVoltaRecomecaOCiclo()
        {
            PeerInner peer;
            AbstractInner inner = Terminal("127.0.0.48", 9048, out peer);
            inner.EstadoAtual = Reconectar.getInstance();
            // Both waits are set a minute in the past, so Reconectar acts on its first passes
            // instead of waiting.
            inner.AguardaReconectar = DateTime.Now.AddMinutes(-1);
            inner.AguardaEnvioComando = DateTime.Now.AddMinutes(-1);

            // The status read is answered: the cycle starts again at the server's clock.
            Assert.True(Rodar(inner, () => inner.EstadoAtual is SolicitaDataHora, 5000), "parou em " + inner.EstadoAtual.GetType().Name);
            // The only frame sent is the status read (Q217). Its default zero-filled answer is
            // enough to restart the cycle.
            Assert.Equal("Q217", peer.Quadros().Select(q => (char)q.Tipo + q.Cmd.ToString()).Single());
        }

        [Fact]
        public void RespostaForaDeSequenciaNaoAvanca()
        {
            PeerInner peer;
            AbstractInner inner = Terminal("127.0.0.45", 9045, out peer);
            // Silence keeps the sent command waiting, so the test can answer it by hand below.
            peer.Responde = false;
            inner.EstadoAtual = MensagemPadrao.getInstance();
            Assert.True(Rodar(inner, () => peer.Quadros().Count == 1), "parou em " + inner.EstadoAtual.GetType().Name);
            Quadro q = peer.Quadros()[0];

            // The sequence is off by one, and (byte) wraps 255 to 0, so the number still differs.
            // The driver must ignore this answer.
            peer.Enviar(PeerInner.RESPOSTA, (byte)(q.Sequencia + 1), q.Cmd, new byte[0]);
            Thread.Sleep(300);
            // 300 ms gives the driver's reading thread time to act on the wrong answer, if it were
            // going to.
            Assert.IsType<AguardarComando>(inner.EstadoAtual);

            // The matching sequence releases the wait, and the terminal returns to Polling.
            peer.Enviar(PeerInner.RESPOSTA, q.Sequencia, q.Cmd, new byte[0]);
            Assert.True(Esperar(() => inner.EstadoAtual is Polling, 5000));
        }

        [Fact]
        public void RegistroOfflineEsperaAck()
        {
            PeerInner peer;
            AbstractInner inner = Terminal("127.0.0.46", 9046, out peer);
            inner.AguardaColeta = DateTime.Now;
            Pingar(inner, ColetarBilhetes.getInstance());

            // An offline record: complement 10, then day, month, year, hour, minute and second as
            // in Leitura, then a 16-character card.
            peer.Evento(0x02, new byte[] { 10, 7, 3, 25, 14, 5, 9 }.Concat(Encoding.ASCII.GetBytes("0000000000012345")).ToArray());

            Assert.True(Esperar(() => inner.BilhetesOff.Count == 1, 5000));
            Assert.Equal("0000000000012345", inner.BilhetesOff[0].Cartao);
            Assert.Equal(10, inner.BilhetesOff[0].Complemento);
            // The record is acknowledged with a 'K' frame. The peer records that frame and never
            // answers it.
            Assert.True(Rodar(inner, () => peer.Quadros().Any(x => x.Tipo == 'K')), "parou em " + inner.EstadoAtual.GetType().Name);
            Assert.Empty(inner.BilhetesOff);
        }

        [Fact]
        public void ArquivoTLMEChaveAntesDaColeta()
        {
            PeerInner peer;
            AbstractInner inner = Terminal("127.0.0.49", 9049, out peer);
            string arquivo = Path.GetTempFileName();
            File.WriteAllBytes(arquivo, new byte[] { 1, 2, 3, 4, 5 });
            string anterior = Registro.getInstance().CaminhoTLM;
            // The path is global registry state, so it is swapped only for this test and restored
            // in finally.
            Registro.getInstance().CaminhoTLM = arquivo;
            try
            {
                // As ConfigurarMudancaOnlineOffline leaves it: the collection waits from now.
                inner.AguardaColeta = DateTime.Now;
                inner.EstadoAtual = EnviarTLM.getInstance();
                Assert.True(Rodar(inner, () => inner.EstadoAtual is ColetarBilhetes), "parou em " + inner.EstadoAtual.GetType().Name);
            }
            finally
            {
                Registro.getInstance().CaminhoTLM = anterior;
                File.Delete(arquivo);
            }
            // The file goes out whole as C151, and C125 follows before the collection starts.
            Assert.Equal(new[] { "C151", "C125" }, peer.Quadros().Select(q => (char)q.Tipo + q.Cmd.ToString()));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, peer.Quadros()[0].Dados);
        }

        [Fact]
        public void TeclaDeFuncaoPedeNumeroEEsperaOAcesso()
        {
            PeerInner peer;
            AbstractInner inner = Terminal("127.0.0.47", 9047, out peer);
            // Functions 1 and 3 are enabled, and the key press below selects 3.
            inner.Funcao = "1,3";
            Pingar(inner, Polling.getInstance());

            // Complement 0x41 with no card, for which the test expects the terminal to ask for a
            // function number.
            peer.Evento(0x01, Leitura(1, 0x41, ""));
            Assert.True(Rodar(inner, () => peer.Quadros().Any(q => q.Cmd == 107) && inner.EstadoAtual is Polling), "parou em " + inner.EstadoAtual.GetType().Name);
            // The last frame is expected to be the 107 display setting with these exact bytes.
            Assert.Equal(new byte[] { 1, 0, 1, 10, 17 }, peer.Quadros().Last().Dados);
            Assert.Equal(FLiberaAcesso.AGUARDANDO_FUNCAO, inner.AcessoAtual.EstatusLiberacao);

            // Complement 255 carrying "3", which the test expects as the chosen function.
            peer.Evento(0x01, Leitura(1, 255, "3"));
            Assert.True(Rodar(inner, () => inner.EstadoAtual is AguardandoAcessoFuncao), "parou em " + inner.EstadoAtual.GetType().Name);
            Assert.Equal(3, inner.AcessoAtual.FuncaoSelecionada);
            Assert.Equal(FLiberaAcesso.AGUARDANDO_ACESSO_FUNCAO, inner.AcessoAtual.EstatusLiberacao);
        }

        [Fact]
        public void FuncoesDeTerminalSoComOLeitor2_SaemComADirecaoDele()
        {
            PeerInner peer;
            AbstractInner inner = Terminal("127.0.0.50", 9050, out peer);
            inner.Funcao = "1";
            // Without reader 1, the enabled functions must take reader 2's direction.
            inner.Leitor1 = null;
            AbstractEstados funcoes = EstadoHabilitarFuncoes.getInstance();
            Pingar(inner, funcoes);

            Assert.True(Rodar(inner, () => peer.Quadros().Any(q => q.Cmd == 128)), "parou em " + inner.EstadoAtual.GetType().Name);
            // Reader 2 reads exits (direction 2): the last two bits are "10".
            Assert.Equal(2, peer.Quadros().First(q => q.Cmd == 128).Dados[1] & 3);
        }

        /// <summary>Payload of an online reading event at 07/03/2025 14:05:09.</summary>
        internal static byte[] Leitura(byte origem, byte complemento, string cartao)
        {
            return new byte[] { origem, complemento, 7, 3, 25, 14, 5, 9 }.Concat(Encoding.ASCII.GetBytes(cartao)).ToArray();
        }
    }

    /// <summary>
    /// One frame as PeerInner parses it: Tipo, Sequencia, Cmd and Extra are header bytes 1 to 4,
    /// and Dados is the payload.
    /// </summary>
    public class Quadro
    {
        public char Tipo;
        public byte Sequencia;
        public byte Cmd;
        public byte Extra;
        public byte[] Dados;
    }

    /// <summary>
    /// The terminal's side of ComunicacaoInner on a loopback IP: keeps every frame it gets and,
    /// while Responde is set, answers commands and reads (firmware of the access line 5.1, no
    /// stored records, zeros for other reads, or what Leituras holds for the read's code). A
    /// second terminal takes the port of the first, as all terminals share the Inner port.
    /// Responder, when set, sees each frame first and gives the data of the answer (null: the
    /// default one).
    /// </summary>
    public sealed class PeerInner : IDisposable
    {
        /// <summary>
        /// Type byte of every answer the peer sends. Tests also pass it to Enviar to answer by
        /// hand.
        /// </summary>
        public const byte RESPOSTA = 0x52;
        public readonly string IP;
        public bool Responde = true;
        /// <summary>
        /// Answers to reads by command code, taking priority over the built-in defaults.
        /// </summary>
        public readonly Dictionary<byte, byte[]> Leituras = new Dictionary<byte, byte[]>();
        /// <summary>
        /// Called on the peer's thread for every frame that is answered.
        /// </summary>
        public Func<Quadro, byte[]> Responder;
        private readonly TcpListener listener;
        private readonly List<Quadro> quadros = new List<Quadro>();
        private TcpClient cliente;
        private NetworkStream fluxo;

        public PeerInner(string ip, int porta = 0)
        {
            IP = ip;
            // Binding to the terminal's own loopback IP lets the driver tell terminals apart by
            // IP, while each peer gets its own port.
            listener = new TcpListener(IPAddress.Parse(ip), porta);
            listener.Start();
            // A background thread, so a peer that is never disposed does not keep the test process
            // alive.
            new Thread(Receber) { IsBackground = true }.Start();
        }

        public int Porta { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        /// <summary>
        /// A copy taken under the lock, since the reader thread keeps adding frames while tests
        /// read them.
        /// </summary>
        public List<Quadro> Quadros()
        {
            lock (quadros) return quadros.ToList();
        }

        private void Receber()
        {
            try
            {
                // Accepts only the first connection. Everything after that is read from this
                // single stream.
                cliente = listener.AcceptTcpClient();
                fluxo = cliente.GetStream();
                while (true)
                {
                    // Header: start byte, type, sequence, command, extra, and a 4-byte big-endian
                    // data length.
                    byte[] c = Ler(9);
                    Quadro q = new Quadro { Tipo = (char)c[1], Sequencia = c[2], Cmd = c[3], Extra = c[4] };
                    q.Dados = Ler((c[5] << 24) | (c[6] << 16) | (c[7] << 8) | c[8]);
                    // The trailing check byte is read and discarded without being checked.
                    Ler(1);
                    lock (quadros) quadros.Add(q);
                    // With Responde off, or for acknowledgements ('K'), the frame is only
                    // recorded.
                    if (!Responde || q.Tipo == 'K') continue;
                    byte[] resposta = Responder != null ? Responder(q) : null;
                    if (resposta == null && q.Tipo == 'Q')
                    {
                        // For reads, the first four data bytes give the size of the requested
                        // answer, big-endian.
                        int tamanho = (q.Dados[0] << 24) | (q.Dados[1] << 16) | (q.Dados[2] << 8) | q.Dados[3];
                        // The order is Leituras, then the firmware reply for 0xFA, then zeros of
                        // the requested size. For example, a read asking for 0,0,0,16 gets 16 zero
                        // bytes.
                        resposta = Leituras.ContainsKey(q.Cmd) ? Leituras[q.Cmd] : q.Cmd == 0xFA ? new byte[] { 18, 0, 0, 5, 1, 0, 0, 0 } : new byte[tamanho];
                    }
                    // The answer repeats the frame's sequence and command, which the driver
                    // matches against what it sent.
                    Enviar(RESPOSTA, q.Sequencia, q.Cmd, resposta ?? new byte[0]);
                }
            }
            catch (Exception)
            {
                // Closed by Dispose or by the driver.
            }
        }

        /// <summary>
        /// Read may return fewer bytes than asked for, so it loops until n bytes have arrived.
        /// </summary>
        private byte[] Ler(int n)
        {
            byte[] b = new byte[n];
            for (int lido = 0; lido < n; )
            {
                int r = fluxo.Read(b, lido, n - lido);
                // A read returning 0 means the other side closed. The exception ends Receber's
                // loop.
                if (r <= 0) throw new EndOfStreamException();
                lido += r;
            }
            return b;
        }

        /// <summary>
        /// Events go out with sequence 0, outside the driver's command sequence.
        /// </summary>
        public void Evento(byte tipoEvento, byte[] dados)
        {
            Enviar(0x45, 0, tipoEvento, dados);
        }

        public void Enviar(byte tipo, byte sequencia, byte cmd, byte[] dados)
        {
            byte[] q = new byte[10 + dados.Length];
            q[0] = 0x02;
            q[1] = tipo;
            q[2] = sequencia;
            q[3] = cmd;
            // Only the last two length bytes are written, big-endian; bytes 4 to 6 stay zero.
            q[8] = (byte)dados.Length;
            q[7] = (byte)(dados.Length >> 8);
            Array.Copy(dados, 0, q, 9, dados.Length);
            // The last byte is the XOR of bytes 1 through the end of the data, leaving out the
            // start byte. For type 0x52, sequence 1, command 100 and no data, the result is
            // 0x52^0x01^0x64 = 0x37.
            for (int i = 1; i < q.Length - 1; i++) q[q.Length - 1] ^= q[i];
            // Answers from the reader thread and events from the test thread share the stream, and
            // the lock keeps their frames from interleaving.
            lock (this) fluxo.Write(q, 0, q.Length);
        }

        public void Dispose()
        {
            // Closing the client makes the pending Read fail, and stopping the listener ends a
            // pending accept. In both cases Receber exits through its catch.
            if (cliente != null) cliente.Close();
            listener.Stop();
        }
    }
}
