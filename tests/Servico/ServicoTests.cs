using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoService;
using DriverAcessoService.Acesso;
using DriverAcessoService.Acesso.Entidades;
using Xunit;
using static DriverAcesso.Tests.ServicoTeste;

namespace DriverAcesso.Tests
{
    /// <summary>
    /// The service end to end as OnStart joins it: Senior's login and device list against the
    /// server played by PeerSenior, the DAO on MariaDB, Maquina's control loop on its own thread
    /// and the terminals played by PeerInner.
    /// </summary>
    public class ServicoTests : IDisposable
    {
        private static bool bancoPronto;
        private readonly PeerSenior senior = new PeerSenior();
        private readonly List<PeerInner> peers = new List<PeerInner>();
        private readonly string certificado;
        private readonly long inicio;
        private Thread controle;

        public ServicoTests()
        {
            ServicoTeste.Preparar(!bancoPronto);
            bancoPronto = true;
            Registro.getInstance().Ler();
            certificado = ServicoTeste.ApontarSenior(senior);
            inicio = Convert.ToInt64(Banco("SELECT IFNULL(MAX(Codigo), 0) FROM Notificacao"));
        }

        public void Dispose()
        {
            ServicoTeste.Encerrar(controle, senior, certificado, peers);
        }

        #region Servidor e terminais

        /// <summary>A terminal on its IP; the first one gives the Inner port all of them share.</summary>
        private PeerInner Terminal(string ip)
        {
            PeerInner peer = new PeerInner(ip, peers.Count > 0 ? peers[0].Porta : 0);
            peers.Add(peer);
            Registro.getInstance().PortaInner = peers[0].Porta.ToString();
            return peer;
        }

        /// <summary>A terminal of the device list: id, IP, type, its reader (id*10+1, entry, proximity) and output (id*10+2).</summary>
        private static void Dispositivo(Corpo c, int id, string ip, string tipo, params string[] propriedades)
        {
            ListaDispositivos.Terminal(c, id, "INNER " + id, ip, new[] { "Tipo_Equipamento", tipo }.Concat(propriedades).ToArray());
        }

        /// <summary>A terminal with its card reader id*10+1 (number 1, the direction, proximity, the urn sensor, person type 1) and output id*10+2.</summary>
        private static void Equipamento(Corpo c, int id, string ip, string tipo, int direcao, int sensorUrna)
        {
            ListaDispositivos.Gerenciador(c, id, "INNER " + id, ip, "Tipo_Equipamento", tipo);
            ListaDispositivos.Cabecalho(c, id * 10 + 1, id, "LEITOR 1", 3).B(1).U16(0).U16(0).B(direcao).U16(0).B(0).B(0).B(0).B(2).U16(0).B(0).B(0).B(0).B(0).B(1).U32(sensorUrna).U32(0).U32(1).B(1).B(0);
            ListaDispositivos.Saida(c, id * 10 + 2, id, 1);
        }

        private static byte[] Lista(params Action<Corpo>[] dispositivos)
        {
            return ListaDispositivos.Lista(dispositivos.Length * 3, dispositivos);
        }

        /// <summary>The login (ServicoTeste.Login), then M01_02 answered with the device list.</summary>
        private void Conectar(byte[] lista)
        {
            ServicoTeste.Login(senior);
            byte[] pedido = Atender(1, 2);
            senior.Enviar(pedido[4], 0, 4, lista);
            Assert.True(Esperar(() => Senior.getInstance().Conectado && !Senior.getInstance().processandoConexao));
        }

        /// <summary>Starts Maquina's control loop as OnStart does, on its own thread.</summary>
        private void IniciarControle()
        {
            controle = new Thread(Maquina.getInstance().IniciarControle) { IsBackground = true };
            controle.Start();
        }

        /// <summary>
        /// Reads the driver's frames as the server does (the clock M04_04 answered, notifications
        /// M02_01 and events M03_04 acked) until one of the given type and code; returns it.
        /// </summary>
        private byte[] Atender(byte tipo, byte codigo)
        {
            while (true)
            {
                byte[] q = senior.LerQuadro();
                if (q[5] == 4 && q[6] == 4)
                {
                    senior.Enviar(q[4], 4, 4, Hora());
                }
                else if ((q[5] == 2 && q[6] == 1) || (q[5] == 3 && q[6] == 4))
                {
                    senior.Enviar(q[4], 0, 0, new byte[0]);
                }
                if (q[5] == tipo && q[6] == codigo) return q;
            }
        }

        /// <summary>Waits for a terminal's M03_04 event (2 online, 3 offline); returns its device.</summary>
        private long Evento(int evento)
        {
            while (true)
            {
                LeitorQuadro l = new LeitorQuadro(Atender(3, 4));
                long dispositivo = l.U32();
                l.Bytes(7);
                if (l.B() == evento) return dispositivo;
            }
        }

        /// <summary>M02_01 read as card, event and online flag.</summary>
        private static long[] Notificacao(byte[] q)
        {
            LeitorQuadro l = new LeitorQuadro(q);
            l.Bytes(12);
            long online = l.B();
            return new[] { l.U64(), l.B(), online };
        }

        /// <summary>An online reading of the terminal now: origin, complement, card.</summary>
        private static byte[] Leitura(byte origem, byte complemento, string cartao)
        {
            DateTime h = DateTime.Now;
            return new byte[] { origem, complemento, (byte)h.Day, (byte)h.Month, (byte)(h.Year - 2000), (byte)h.Hour, (byte)h.Minute, (byte)h.Second }.Concat(Encoding.ASCII.GetBytes(cartao)).ToArray();
        }

        private static bool Recebeu(PeerInner peer, params byte[] cmds)
        {
            return peer.Quadros().Any(q => q.Tipo == 'C' && cmds.Contains(q.Cmd));
        }

        private static bool Exibiu(PeerInner peer, string texto)
        {
            return peer.Quadros().Any(q => q.Cmd == 104 && Encoding.ASCII.GetString(q.Dados).Contains(texto));
        }

        private static object Banco(string sql)
        {
            return BancoTeste.Executar("USE " + BancoTeste.Banco + "; " + sql);
        }

        /// <summary>Notification rows written since the test started that match the condition.</summary>
        private long Notificacoes(string condicao)
        {
            return Convert.ToInt64(Banco("SELECT COUNT(*) FROM Notificacao WHERE Codigo > " + inicio + " AND " + condicao));
        }

        #endregion

        [Fact]
        public void InicioGravaDispositivosECriaUmTerminalPorDispositivo()
        {
            PeerInner coletor = Terminal("127.0.0.51");
            PeerInner catraca = Terminal("127.0.0.52");
            Conectar(Lista(c => Dispositivo(c, 51, "127.0.0.51", "1"), c => Dispositivo(c, 52, "127.0.0.52", "2")));

            Assert.Equal(2L, Banco("SELECT COUNT(*) FROM Dispositivo WHERE Codigo IN (51, 52)"));
            Assert.Equal(2L, Banco("SELECT COUNT(*) FROM Leitor WHERE Codigo IN (511, 521)"));
            Assert.Equal(2L, Banco("SELECT COUNT(*) FROM DispositivoSaida WHERE Codigo IN (512, 522)"));
            Assert.Equal(2L, Banco("SELECT COUNT(*) FROM TipoPessoaAutorizada WHERE CodigoLeitor IN (511, 521)"));
            Assert.Equal(1, Notificacoes("Conteudo = 'Driver autenticado com sucesso.'"));
            Assert.IsType<Coletor>(Maquina.getInstance().ListInner.Single(a => a.Dispositivo == 51));
            Assert.IsType<Catraca>(Maquina.getInstance().ListInner.Single(a => a.Dispositivo == 52));

            // The control loop opens the Inner port: each terminal gets the server's clock and its
            // configuration, and comes online.
            IniciarControle();
            Assert.Equal(new long[] { 51, 52 }, new[] { Evento(2), Evento(2) }.OrderBy(d => d));
            Assert.True(Recebeu(coletor, 117) && Recebeu(catraca, 117));
            Assert.True(Esperar(() => Convert.ToInt64(Banco("SELECT COUNT(*) FROM Dispositivo WHERE Codigo IN (51, 52) AND Conectado = 1")) == 2));
        }

        [Fact]
        public void CartaoPermitidoLiberaACatracaENotificaOGiro()
        {
            PeerInner catraca = Terminal("127.0.0.53");
            Conectar(Lista(c => Dispositivo(c, 53, "127.0.0.53", "2")));
            IniciarControle();
            Evento(2);

            catraca.Evento(0x01, Leitura(2, 1, "1001"));
            byte[] requisicao = Atender(2, 2);
            LeitorQuadro l = new LeitorQuadro(requisicao);
            Assert.Equal(531, l.U32());
            l.Bytes(7);
            Assert.Equal(1001, l.U64());
            senior.Enviar(requisicao[4], 2, 2, Resposta(1, "BEM VINDO JOAO"));

            Assert.True(Esperar(() => Recebeu(catraca, 0x10, 0x17, 0x18, 0x19) && Exibiu(catraca, "BEM VINDO JOAO")));
            catraca.Evento(0x01, Leitura(6, 1, "1001"));
            Assert.Equal(new long[] { 1001, 1, 1 }, Notificacao(Atender(2, 1)));
            Assert.True(Esperar(() => Notificacoes("CodigoDispositivo = 53 AND Cartao = '1001' AND Retorno = 1 AND Conteudo LIKE 'Notificou em modo online%'") == 1));
        }

        [Fact]
        public void CartaoDesconhecidoENegado()
        {
            PeerInner coletor = Terminal("127.0.0.54");
            Conectar(Lista(c => Dispositivo(c, 54, "127.0.0.54", "1")));
            IniciarControle();
            Evento(2);

            coletor.Evento(0x01, Leitura(2, 1, "9999"));
            byte[] requisicao = Atender(2, 2);
            senior.Enviar(requisicao[4], 2, 2, Resposta(17));

            Assert.Equal(new long[] { 9999, 17, 1 }, Notificacao(Atender(2, 1)));
            Assert.True(Recebeu(coletor, 0x09) && Recebeu(coletor, 0x1B));
            Assert.False(Recebeu(coletor, 0x0E, 0x01, 0x10, 0x17, 0x18, 0x19));
            Assert.True(Esperar(() => Notificacoes("CodigoDispositivo = 54 AND Cartao = '9999' AND Retorno = 17 AND Conteudo LIKE 'Notificou em modo online%'") == 1));
        }

        [Fact]
        public void SenhaDoTecladoConferidaComCartaoSenha()
        {
            PeerInner coletor = Terminal("127.0.0.55");
            Conectar(Lista(c => Dispositivo(c, 55, "127.0.0.55", "1", "Solicitar_Senha", "1")));
            using (MD5 md5 = MD5.Create())
            {
                string senha = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes("001234"))).Replace("-", "");
                CartaoSenhaDao.getInstance().Adicionar(new DriverAcessoBrimeno.DAO.Entidade.CartaoSenha { CodigoDispositivo = 55, Cartao = "1001", Senha = senha });
            }
            IniciarControle();
            Evento(2);

            coletor.Evento(0x01, Leitura(2, 1, "1001"));
            byte[] requisicao = Atender(2, 2);
            senior.Enviar(requisicao[4], 2, 2, Resposta(1, "BEM VINDO JOAO"));
            // The release waits for the password typed at the keypad.
            Assert.True(Esperar(() => Exibiu(coletor, "SENHA")));
            Assert.False(Exibiu(coletor, "BEM VINDO JOAO"));

            coletor.Evento(0x01, Leitura(1, 35, "1234"));
            Assert.Equal(new long[] { 1001, 1, 1 }, Notificacao(Atender(2, 1)));
            Assert.True(Exibiu(coletor, "BEM VINDO JOAO"));
        }

        [Fact]
        public void RegistrosOfflineEntreguesNaVoltaVaoAoServidor()
        {
            PeerInner coletor = Terminal("127.0.0.56");
            // The terminal comes back holding two records, an entry and an exit (10, 11) on a
            // reader of both directions.
            coletor.Leituras[0xEB] = new byte[] { 0, 2 };
            Conectar(Lista(c => Equipamento(c, 56, "127.0.0.56", "1", 0, 0)));
            IniciarControle();
            Atender(4, 4);
            Assert.True(Esperar(() => Recebeu(coletor, 114)));

            foreach (string cartao in new[] { "1001", "7777" })
            {
                int acks = coletor.Quadros().Count(q => q.Tipo == 'K');
                if (cartao == "7777") coletor.Leituras[0xEB] = new byte[] { 0, 0 };
                coletor.Evento(0x02, new byte[] { (byte)(cartao == "1001" ? 10 : 11), 7, 3, 25, 14, 5, 9 }.Concat(Encoding.ASCII.GetBytes(cartao.PadLeft(16, '0'))).ToArray());
                Assert.True(Esperar(() => coletor.Quadros().Count(q => q.Tipo == 'K') == acks + 1));
                byte[] notificacao = Atender(2, 1);
                Assert.Equal(new long[] { long.Parse(cartao), 1, 0 }, Notificacao(notificacao));
                Assert.Equal(cartao == "1001" ? 1 : 0, notificacao[20]);
            }

            Assert.Equal(56, Evento(2));
            Assert.Equal(2, Notificacoes("CodigoDispositivo = 56 AND Cartao IN ('1001', '7777') AND Conteudo LIKE 'Notificou em modo offline%' AND DataNotificacao = '2025-03-07 14:05:09'"));
        }

        /// <summary>Answers the access request of the card (M02_02 from the reader) with the sub-return; returns the reader.</summary>
        private long Responder(long cartao, int subRetorno)
        {
            byte[] requisicao = Atender(2, 2);
            LeitorQuadro l = new LeitorQuadro(requisicao);
            long leitor = l.U32();
            l.Bytes(7);
            Assert.Equal(cartao, l.U64());
            senior.Enviar(requisicao[4], 2, 2, Resposta(subRetorno, "BEM VINDO JOAO"));
            return leitor;
        }

        [Fact]
        public void TorniqueteComSensoresNotificaADirecaoDoGiro()
        {
            // Firmware 4.9: the passage is read from the sensors (0xD0), both up while released.
            PeerInner torniquete = Terminal("127.0.0.71");
            torniquete.Leituras[0xFA] = new byte[] { 18, 0, 0, 4, 9, 0, 0, 0 };
            torniquete.Leituras[0xD0] = new byte[] { 1, 1, 0 };
            Conectar(Lista(c => Equipamento(c, 71, "127.0.0.71", "3", 0, 0)));
            IniciarControle();
            Evento(2);

            torniquete.Evento(0x01, Leitura(2, 0x42, "1001"));
            Responder(1001, 1);
            Assert.True(Esperar(() => Recebeu(torniquete, 0x01) && torniquete.Quadros().Any(q => q.Tipo == 'Q' && q.Cmd == 0xD0)));
            // Sensor 2 falls: the turn ends on the entry side.
            torniquete.Leituras[0xD0] = new byte[] { 1, 0, 0 };
            byte[] notificacao = Atender(2, 1);
            Assert.Equal(new long[] { 1001, 1, 1 }, Notificacao(notificacao));
            Assert.Equal(1, notificacao[20]);
        }

        /// <summary>
        /// A terminal of the type whose only reader has the urn: a permitted card at its reader 2
        /// (origin 3) is asked for ("RECOLHA O CARTAO", relay 2 opens the urn), then falls in.
        /// </summary>
        private PeerInner CartaoNaUrna(int id, string tipo)
        {
            string ip = "127.0.0." + id;
            PeerInner peer = Terminal(ip);
            Conectar(Lista(c => Equipamento(c, id, ip, tipo, 1, 1)));
            IniciarControle();
            Evento(2);

            peer.Evento(0x01, Leitura(3, 1, "1001"));
            Assert.Equal(id * 10 + 1, Responder(1001, 1));
            Assert.True(Esperar(() => Exibiu(peer, "RECOLHA O CARTAO") && Recebeu(peer, 0x02)));
            Assert.False(Recebeu(peer, 0x01, 0x17, 0x18, 0x19));
            peer.Evento(0x01, Leitura(7, 0, "1001"));
            return peer;
        }

        [Fact]
        public void ColetorComUrnaRecolheOCartaoDoAcessoPermitido()
        {
            PeerInner coletor = CartaoNaUrna(72, "4");
            // Its only reader is on input 2, so input 1 stays off.
            Assert.Equal(0, Maquina.getInstance().ListInner.Single(a => a.Dispositivo == 72).Configuracao.ValorLeitor1);
            Assert.Equal(new long[] { 1001, 1, 1 }, Notificacao(Atender(2, 1)));
            Assert.True(Recebeu(coletor, 0x01));

            // A refused card is not collected: the urn stays shut.
            coletor.Evento(0x01, Leitura(3, 1, "2001"));
            Responder(2001, 3);
            Assert.Equal(new long[] { 2001, 3, 1 }, Notificacao(Atender(2, 1)));
            Assert.Equal(1, coletor.Quadros().Count(q => q.Tipo == 'C' && q.Cmd == 0x02));
        }

        [Fact]
        public void CatracaComUrnaRecolheOCartaoELiberaASaida()
        {
            PeerInner catraca = CartaoNaUrna(73, "2");
            // Released for the exit (0x17 on the right), turned that way.
            Assert.True(Esperar(() => Recebeu(catraca, 0x17)));
            catraca.Evento(0x01, Leitura(6, 1, "1001"));
            byte[] notificacao = Atender(2, 1);
            Assert.Equal(new long[] { 1001, 1, 1 }, Notificacao(notificacao));
            Assert.Equal(0, notificacao[20]);
        }

        [Fact]
        public void AliveRespondidoEServidorQueCaiEVoltaRecebeNovoLogin()
        {
            Conectar(Lista(c => Dispositivo(c, 57, "127.0.0.57", "1")));

            senior.Enviar(40, 4, 6, new byte[0]);
            Assert.Equal(40, senior.LerAte(0, 7)[4]);

            senior.Fechar();
            Assert.True(Esperar(() => Notificacoes("Conteudo = 'O driver foi desconectado pelo servidor'") == 1));
            Assert.False(Senior.getInstance().Conectado || Senior.getInstance().processandoConexao);
            Assert.Equal(0L, Banco("SELECT COUNT(*) FROM Dispositivo WHERE Conectado = 1"));

            // The control loop calls IniciarComunicacao again: a new login and device list.
            Conectar(Lista(c => Dispositivo(c, 57, "127.0.0.57", "1")));
            Assert.Equal(2, Notificacoes("Conteudo = 'Driver autenticado com sucesso.'"));
            Assert.Single(Maquina.getInstance().ListInner, a => a.Dispositivo == 57);
        }

        [Fact]
        public void TerminalQueCaiEVoltaGeraEventosOfflineEOnline()
        {
            PeerInner coletor = Terminal("127.0.0.58");
            Conectar(Lista(c => Dispositivo(c, 58, "127.0.0.58", "1")));
            IniciarControle();
            Assert.Equal(58, Evento(2));
            Utils.AGUARDA_PING_ONLINE = 1;

            coletor.Responde = false;
            Assert.Equal(58, Evento(3));
            Assert.Equal(0L, Banco("SELECT COUNT(*) FROM Dispositivo WHERE Codigo = 58 AND Conectado = 1"));

            coletor.Responde = true;
            Assert.Equal(58, Evento(2));
            Assert.True(Esperar(() => Convert.ToInt64(Banco("SELECT COUNT(*) FROM Dispositivo WHERE Codigo = 58 AND Conectado = 1")) == 1));
        }

        [Fact]
        public void PararControleEncerraOLacoEMarcaDispositivosDesconectados()
        {
            Terminal("127.0.0.59");
            Conectar(Lista(c => Dispositivo(c, 59, "127.0.0.59", "1")));
            IniciarControle();
            Evento(2);
            Assert.True(Esperar(() => Convert.ToInt64(Banco("SELECT COUNT(*) FROM Dispositivo WHERE Codigo = 59 AND Conectado = 1")) == 1));

            Maquina.getInstance().PararControle();

            Assert.True(controle.Join(5000));
            Assert.Equal(0L, Banco("SELECT COUNT(*) FROM Dispositivo WHERE Conectado = 1"));
        }

        [Fact]
        public void ConexaoQueFalhaNaoDeixaProcessandoConexao()
        {
            // No certificate file: nothing can be sent, so the control loop must try again.
            Registro.getInstance().CaminhoCertificado = certificado + ".nao";

            Senior.getInstance().IniciarComunicacao();

            Assert.False(Senior.getInstance().processandoConexao);
            Assert.Equal(1, Notificacoes("Conteudo LIKE '%" + Path.GetFileName(certificado) + ".nao%'"));
        }

        [Fact]
        public void ExclusaoDeDispositivoApagaSuasSaidas()
        {
            Conectar(Lista(c => Dispositivo(c, 60, "127.0.0.60", "1")));
            Assert.Equal(1L, Banco("SELECT COUNT(*) FROM DispositivoSaida WHERE Codigo = 602"));

            // M05_33 with flag 2: removal of device 60.
            senior.Enviar(41, 5, 33, new Corpo().B(2).U16(1).U32(60).ToArray());
            Assert.Equal(41, senior.LerAte(0, 0)[4]);

            Assert.Equal(0L, Banco("SELECT COUNT(*) FROM Dispositivo WHERE Codigo = 60"));
            Assert.Equal(0L, Banco("SELECT COUNT(*) FROM DispositivoSaida WHERE Codigo = 602"));
        }
    }
}
