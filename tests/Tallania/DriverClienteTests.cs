/*
 * Tests for DriverCliente run against PeerSenior, a local TCP peer, with message bodies built by
 * Corpo. Each test either starts Conectar on its own thread and answers the login itself, or takes
 * an already-connected driver from servidor.Conectar. The driver raises its events on its own
 * receive thread, so tests record event arguments in locals and poll them with Esperar. In every
 * frame checked here, the first four bytes hold the frame's total length and byte 4 holds the
 * message number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Tallania.DriverCliente;
using Tallania.DriverCliente.Envio;
using Tallania.Entidades;
using Tallania.Evento;
using Xunit;

namespace DriverAcesso.Tests
{
    public class DriverClienteTests
    {
        /// <summary>
        /// Polls up to 200 times, 25 ms apart (about 5 s), and returns whatever value is there at
        /// the end, which may still be null. Callers therefore assert NotNull or use ?. on the
        /// result. The ref lets the loop reread a captured local that a handler lambda writes from
        /// the driver's thread, and Volatile.Read makes each pass see the latest write.
        /// </summary>
        private static T Esperar<T>(ref T valor, Func<T, bool> pronto) where T : class
        {
            for (int i = 0; i < 200 && !pronto(Volatile.Read(ref valor)); i++) Thread.Sleep(25);
            return Volatile.Read(ref valor);
        }

        /// <summary>
        /// Same 5-second polling as above, for conditions that are not a single field, such as a
        /// locked list count.
        /// </summary>
        private static void Esperar(Func<bool> pronto)
        {
            for (int i = 0; i < 200 && !pronto(); i++) Thread.Sleep(25);
        }

        /// <summary>
        /// Builds a frame carrying kind 4,4 (answered through OnRespostaDataHoraR04_04) whose body
        /// is one U32 of seconds; test 133 shows 86400 becomes 1970-01-02.
        /// </summary>
        private static byte[] Hora(byte numero, int segundos)
        {
            return PeerSenior.Quadro(numero, 4, 4, new Corpo().U32(segundos).ToArray());
        }

        [Fact]
        public void Login_EnviaM01_01ComDriverECertificado_ER01_01ERaisedComPropriedades()
        {
            using (var servidor = new PeerSenior())
            {
                var driver = new DriverCliente();
                AutenticadoSucesso autenticado = null;
                driver.OnAutenticadoSucessoR01_01 += (s, e) => autenticado = e;
                // Conectar runs on its own thread so the test can accept and answer the login, and
                // it is joined only after that reply has been sent.
                var conectar = new Thread(() => driver.Conectar("127.0.0.1", servidor.Porta, 123, new byte[] { 0xCA, 0xFE }));
                conectar.Start();
                servidor.Aceitar();

                byte[] login = servidor.LerQuadro();
                // The 14-byte login starts with its own length 14 and ends with driver id 123 and
                // certificate CA FE.
                Assert.Equal(new byte[] { 0, 0, 0, 14, 1, 7, 1, 1, 0, 10, 0, 123, 0xCA, 0xFE }, login);

                // The reply body is a byte of 1 followed by one property name and value, which the
                // driver exposes as the single entry of Propriedades.
                servidor.Enviar(1, 1, 1, new Corpo().B(1).Texto("Versao").Texto16("2.0").ToArray());
                Esperar(ref autenticado, a => a != null);
                Assert.NotNull(autenticado);
                var propriedade = autenticado.Propriedades.Single();
                Assert.Equal("Versao", propriedade.Identificacao);
                Assert.Equal("2.0", propriedade.Valor);
                conectar.Join();
                driver.Desconectar();
            }
        }

        [Fact]
        public void ListaDispositivos_R00_04_RaisedComGerenciadorEFilhos()
        {
            using (var servidor = new PeerSenior())
            {
                var driver = new DriverCliente();
                InserirDispositivo lista = null;
                driver.OnAutenticadoSucessoR01_01 += (s, e) => { };
                driver.OnCarregarDispositivoR00_04 += (s, e) => lista = e;
                var conectar = new Thread(() => driver.Conectar("127.0.0.1", servidor.Porta, 7, new byte[0]));
                conectar.Start();
                servidor.Aceitar();
                servidor.LerQuadro();

                // The body is a byte, a count of 3 matching the three records written below, the
                // records themselves, and a trailing byte. Both child records name 10 as their
                // parent, so they are nested under the manager rather than listed at the top
                // level.
                var corpo = new Corpo().B(0).U16(3);
                ListaDispositivos.Gerenciador(corpo, 10, "CATRACA", "127.0.0.2", "Tipo_Equipamento", "2");
                ListaDispositivos.Leitor(corpo, 11, 10, 1, 1, 2, 1, 1);
                ListaDispositivos.Saida(corpo, 12, 10, 5);
                corpo.B(0);
                // The frame is sent with kind 0,4, which reaches OnCarregarDispositivoR00_04.
                servidor.Enviar(2, 0, 4, corpo.ToArray());

                Esperar(ref lista, l => l != null);
                Assert.NotNull(lista);
                var gerenciador = lista.ListaDispositivos.Single();
                Assert.Equal(10, gerenciador.DeveciId);
                Assert.Equal("CATRACA", gerenciador.Descricao);
                Assert.Equal("127.0.0.2", gerenciador.Ip);
                Assert.Equal("2", gerenciador.PropriedadesExtensiveis.Single(p => p.Identificacao == "Tipo_Equipamento").Valor);
                Assert.Equal(2, gerenciador.DispositivoFilho.Count);
                var leitor = (DispositivoLeitor)gerenciador.DispositivoFilho[0];
                Assert.Equal(11, leitor.DeveciId);
                Assert.Equal(1, leitor.ReaderId);
                Assert.Equal(2, leitor.Tecnologia);
                Assert.Equal(1, leitor.TipoPessoa.Single().Tipo);
                var saida = (DispositivoSaida)gerenciador.DispositivoFilho[1];
                Assert.Equal(5, saida.IdSaida);
                conectar.Join();
                driver.Desconectar();
            }
        }
            [Fact]
        public void Recepcao_QuadroMaisInicioDoSeguinte_RaisedOsDoisSemDerrubarALigacao()
        {
            using (var servidor = new PeerSenior())
            {
                // Only the connected driver is returned, so the caller attaches handlers after the
                // connection is up.
                var driver = servidor.Conectar(new DriverCliente());
                var numeros = new List<byte>();
                // The handler runs on the driver's thread, so the list is locked on both sides.
                driver.OnRespostaDataHoraR04_04 += (s, e) => { lock (numeros) numeros.Add(e.NumeroMensagem); };
                byte[] segundo = Hora(2, 0);
                // One whole frame is sent together with just the four length bytes of the next.
                // The 200 ms pause makes the rest arrive in a later read, so the driver must keep
                // the partial bytes and complete the second frame from them.
                servidor.EnviarBytes(Hora(1, 0).Concat(segundo.Take(4)).ToArray());
                Thread.Sleep(200);
                servidor.EnviarBytes(segundo.Skip(4).ToArray());

                Esperar(() => { lock (numeros) return numeros.Count == 2; });
                // The numbers are sorted before comparing, so only that both frames arrived is
                // checked, not their order.
                lock (numeros) Assert.Equal(new byte[] { 1, 2 }, numeros.OrderBy(n => n));
                driver.Desconectar();
            }
        }

        [Fact]
        public void Recepcao_LeituraCurtaEDepoisFechamento_RaisedQuadroEDesconexao()
        {
            using (var servidor = new PeerSenior())
            {
                var driver = servidor.Conectar(new DriverCliente());
                RespostaDataHora hora = null;
                SocketDesconectado desconectado = null;
                driver.OnRespostaDataHoraR04_04 += (s, e) => hora = e;
                driver.OnSocketDesconectado += (s, e) => desconectado = e;
                byte[] quadro = Hora(3, 86400);
                // The split falls after the length prefix and the message number, so the header
                // itself arrives in two reads.
                servidor.EnviarBytes(quadro.Take(5).ToArray());
                Thread.Sleep(200);
                servidor.EnviarBytes(quadro.Skip(5).ToArray());

                Assert.Equal(new DateTime(1970, 1, 2), Esperar(ref hora, h => h != null)?.Data);
                // Closing the peer must raise OnSocketDesconectado even though no frame is
                // pending.
                servidor.Fechar();
                Assert.NotNull(Esperar(ref desconectado, d => d != null));
            }
        }

        [Fact]
        public void MensagemSemAssinanteOuCurta_NaoDerrubaProcessoNemLigacao()
        {
            using (var servidor = new PeerSenior())
            {
                var driver = servidor.Conectar(new DriverCliente());
                RespostaDataHora hora = null;
                driver.OnRespostaDataHoraR04_04 += (s, e) => hora = e;
                // This message has no handler attached in this test. The short release after it
                // must also be skipped without dropping the link, which the date frame numbered 5
                // then proves.
                servidor.Enviar(4, 6, 2, new Corpo().U32(10).ToArray());
                // A release (M06_06) two bytes short of its device id.
                servidor.Enviar(3, 6, 6, new Corpo().U16(10).ToArray());
                Thread.Sleep(200);
                servidor.EnviarBytes(Hora(5, 0));

                Assert.Equal((byte?)5, Esperar(ref hora, h => h != null)?.NumeroMensagem);
                driver.Desconectar();
            }
        }

        [Fact]
        public void R00_06_RaisedComandoDesconhecido()
        {
            using (var servidor = new PeerSenior())
            {
                var driver = servidor.Conectar(new DriverCliente());
                ComandoDesconhecido desconhecido = null;
                driver.OnComandoDesconhecidoR00_06 += (s, e) => desconhecido = e;
                // An empty frame of kind 0,6 raises ComandoDesconhecido carrying the frame's
                // number.
                servidor.Enviar(6, 0, 6, new byte[0]);

                Assert.Equal((byte?)6, Esperar(ref desconhecido, d => d != null)?.NumeroMensagem);
                driver.Desconectar();
            }
        }

        [Fact]
        public void M00_01Nack_TextoNaoAscii_EnviadoComTamanhoEmBytes()
        {
            using (var servidor = new PeerSenior())
            {
                var driver = servidor.Conectar(new DriverCliente());
                driver.MsgEnvioSenior = new M00_01Nack(2, 7, "Saída não encontrada");
                // A request that the driver acknowledges on its receive thread comes in before the send.
                servidor.Enviar(3, 4, 1, new Corpo().U32(10).ToArray());
                // Reads until the driver's acknowledgement, which echoes request number 3 at byte
                // 4.
                Assert.Equal(3, servidor.LerAte(0, 3)[4]);
                driver.EnviarPacote();

                // The NACK must have its text first, then the byte 2, and no leftover bytes.
                var nack = new LeitorQuadro(servidor.LerAte(0, 1));
                Assert.Equal("Saída não encontrada", nack.Texto16());
                Assert.Equal(2, nack.B());
                Assert.Equal(0, nack.Restante);
                driver.Desconectar();
            }
        }

        [Fact]
        public void EnvioComLigacaoCaida_ReconectaEEnviaOPacoteDepoisDoLogin()
        {
            using (var servidor = new PeerSenior())
            {
                var driver = servidor.Conectar(new DriverCliente());
                SocketDesconectado desconectado = null;
                driver.OnSocketDesconectado += (s, e) => desconectado = e;
                driver.OnAutenticadoSucessoR01_01 += (s, e) => { };
                servidor.Fechar();
                // Waits for the disconnect before sending, so EnviarPacote finds the link down.
                Esperar(ref desconectado, d => d != null);
                // finalizarConexao closes the socket 100 ms after raising the event.
                Thread.Sleep(300);

                bool enviou = false;
                // EnviarPacote runs on a thread because the driver must reconnect, and the peer
                // has to accept that new connection.
                var envio = new Thread(() => { driver.MsgEnvioSenior = new R00_07DriveAlive(9); enviou = driver.EnviarPacote(); });
                envio.Start();
                servidor.Aceitar();
                // The first frame on the new connection is the login, shown by bytes 1,1 at
                // offsets 6 and 7.
                Assert.Equal(new byte[] { 1, 1 }, servidor.LerQuadro().Skip(6).Take(2));
                // The join comes before the login reply, so EnviarPacote returns true without
                // waiting for authentication. The queued frame is read only after the reply is
                // sent.
                envio.Join();
                Assert.True(enviou);
                servidor.Enviar(1, 1, 1, new Corpo().B(1).Texto("Versao").Texto16("2.0").ToArray());
                // A 9-byte frame numbered 9, built from the R00_07DriveAlive(9) set above.
                Assert.Equal(new byte[] { 0, 0, 0, 9, 9, 0, 7, 0, 9 }, servidor.LerQuadro());

                driver.Desconectar();
            }
        }

        [Fact]
        public void Mensagens_EnumeradasEEscritasMaisDeUmaVez_DaoSempreOsMesmosBytes()
        {
            var mensagens = new MsgEnvioSenior[]
            {
                new M01_01Autenticacao(1, 123, new byte[] { 0xCA }),
                new R06_01StatusDispositivo(2, new List<StatusDispositivo> { new StatusDispositivo { Propriedade = "A", Valor = "1" } }),
                new R06_09InformacaoesColeta(3, 10, 4, 5),
                new M05_16RequisicaoBio(4, new RequisicaoBio { Cartao = 1001, Pessoa = "", Data = new DateTime(2020, 1, 1) }),
            };
            // Serializing twice through either method must give identical bytes, so writing may
            // not consume or change the message, and ValidarMensagem must accept the message's own
            // output.
            foreach (var mensagem in mensagens)
            {
                byte[] primeira = mensagem.GetArrayBytes();
                Assert.Equal(primeira, mensagem.GetArrayBytes());
                Assert.Equal(primeira, mensagem.Escrever());
                Assert.Equal(primeira, mensagem.Escrever());
                Assert.True(mensagem.ValidarMensagem(primeira));
            }
            // The first 13 bytes hold length 21 and number 3, with the 10 passed to the
            // constructor ending them as the big-endian value 0,0,0,10.
            Assert.Equal(new byte[] { 0, 0, 0, 21, 3, 6, 9, 0, 9, 0, 0, 0, 10 }, mensagens[2].Escrever().Take(13));
        }

        [Fact]
        public void QuadroIlegivel_DerrubaALigacaoQueAindaSeDesconecta()
        {
            using (var servidor = new PeerSenior())
            {
                var driver = servidor.Conectar(new DriverCliente());
                SocketDesconectado desconectado = null;
                driver.OnSocketDesconectado += (s, e) => desconectado = e;
                // The driver cannot read this empty frame of kind 9,9 and drops the link, yet a
                // later Desconectar still returns true.
                servidor.Enviar(8, 9, 9, new byte[0]);

                Assert.NotNull(Esperar(ref desconectado, d => d != null));
                Assert.True(driver.Desconectar());
            }
        }
    }
}
