using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using DriverAcessoService.Acesso;
using DriverAcessoService.Acesso.Entidades;
using Xunit;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using static DriverAcesso.Tests.ServicoComandos;
using static DriverAcesso.Tests.ServicoTeste;

namespace DriverAcesso.Tests
{
    /// <summary>
    /// Server commands through Senior, the database and the terminal states as the service runs
    /// them (ServicoComandos): what the server gets back, the rows written, what reaches the
    /// terminal.
    /// </summary>
    public class ComandosTests : IClassFixture<ServicoComandos>
    {
        private readonly ServicoComandos s;

        public ComandosTests(ServicoComandos s)
        {
            this.s = s;
            s.RetornoAcesso = 1;
            s.Pronto();
        }

        [Fact]
        public void CartoesGravadosEEnviadosAoTerminal()
        {
            int inicio = s.Inner.Quadros().Count;
            Assert.True(Ack(s.Comando(5, 3, Cartoes(0, Terminal, 5001, 5002))));
            Assert.Equal("5001,5002", Lista("Cartao", "Cartao", "CodigoDispositivo = " + Terminal));
            // Added cards go with the offline configuration: list control on, 12 digits (barcode
            // format without Quantidade_Digitos).
            Assert.True(Esperar(() => Depois(inicio).Any(q => q.Cmd == 100 && q.Dados[0] == 0 && q.Dados[13] == 1 && q.Dados[14] == 12)));
            s.Pronto();

            inicio = s.Inner.Quadros().Count;
            Assert.True(Ack(s.Comando(5, 3, Cartoes(1, Terminal, 5003, 5004))));
            Assert.Equal("5003,5004", Lista("Cartao", "Cartao", "CodigoDispositivo = " + Terminal));
            // A replaced list goes at once: records of 12 BCD digits and 0x65.
            Assert.True(Esperar(() => Depois(inicio).Any(q => q.Cmd == 115)));
            byte[] lista = Depois(inicio).First(q => q.Cmd == 115).Dados;
            Assert.True(Contem(lista, 0, 0, 0x50, 0x03, 0x65) && Contem(lista, 0, 0, 0x50, 0x04, 0x65) && !Contem(lista, 0x50, 0x01, 0x65));
            s.Pronto();

            Assert.True(Ack(s.Comando(5, 6, new Corpo().U32(Terminal).U32(1).U64(5003))));
            Assert.Equal("5004", Lista("Cartao", "Cartao", "CodigoDispositivo = " + Terminal));
            // An unknown device replacing its list: Nack and no rows (the handler used the
            // terminal before looking for it).
            Assert.True(Nack(s.Comando(5, 3, Cartoes(1, 99, 5005))));
            Assert.Equal("", Lista("Cartao", "Cartao", "CodigoDispositivo = 99"));
        }

        [Fact]
        public void SenhasGravadasSaoPedidasNoTeclado()
        {
            Assert.True(Ack(s.Comando(5, 39, new Corpo().B(0).U32(Terminal).U32(2).U64(6001).Bytes(Md5("001234")).U64(6002).Bytes(Md5("005678")))));
            Assert.Equal("6001,6002", Lista("CartaoSenha", "Cartao", "CodigoDispositivo = " + Terminal));
            Assert.True(Ack(s.Comando(5, 40, new Corpo().U32(Terminal).U32(1).U64(6002))));
            Assert.Equal("6001", Lista("CartaoSenha", "Cartao", "CodigoDispositivo = " + Terminal));

            // The server permits 6001; its password typed at the keypad releases it.
            Cartao("6001");
            Assert.True(Esperar(() => s.Terminal61().EstadoAtual is DriverAcessoService.Acesso.Estados.AguardaSenha));
            s.Inner.Evento(0x01, ComunicacaoInnerTests.Leitura(1, 35, "1234"));
            Assert.Equal(1, EventoNotificado(6001));
            s.Pronto();
            // 6002 has no password any more: denied without asking (40).
            Cartao("6002");
            Assert.Equal(40, EventoNotificado(6002));
        }

        [Fact]
        public void DigitalIdentificadaPedeAcessoPeloLeitorBiometrico()
        {
            Assert.True(Ack(s.Comando(5, 39, new Corpo().B(0).U32(Terminal).U32(1).U64(6101).Bytes(Md5("001234")))));
            // The board identified a finger of 6101: its 16-digit id, origin 0x0C, entry.
            s.Inner.Evento(0x01, ComunicacaoInnerTests.Leitura(0x0C, 1, "0000000000006101"));
            Assert.True(Esperar(() => s.Terminal61().EstadoAtual is DriverAcessoService.Acesso.Estados.AguardaSenha));
            s.Inner.Evento(0x01, ComunicacaoInnerTests.Leitura(1, 35, "1234"));
            Assert.Equal(1, EventoNotificado(6101));
            // Asked for by the biometric reader.
            Assert.Equal(613, new LeitorQuadro(s.Recebidos().Last(q => q[5] == 2 && q[6] == 2)).U32());
        }

        [Fact]
        public void BloqueioDesbloqueioEEmergencia()
        {
            int inicio = s.Inner.Quadros().Count;
            Assert.True(Ack(s.Comando(6, 2, Disp(Terminal))));
            Assert.True(Esperar(() => Displays(inicio).Contains("Acesso Bloqueado")), Displays(inicio));
            s.Pronto();
            // Unblocking used to be taken for M06_07: no reply, still blocked.
            inicio = s.Inner.Quadros().Count;
            Assert.True(Ack(s.Comando(6, 3, Disp(Terminal))));
            Assert.True(Esperar(() => Displays(inicio).Contains("BEM VINDO")), Displays(inicio));
            Assert.Equal(ConfigAutomaticas.NORMAL, s.Terminal61().ConfigAutomaticas);
            s.Pronto();

            inicio = s.Inner.Quadros().Count;
            Assert.True(Ack(s.Comando(6, 4, Disp(Terminal))));
            Assert.True(Esperar(() => Displays(inicio).Contains("Acesso Liberado")), Displays(inicio));
            s.Pronto();
            inicio = s.Inner.Quadros().Count;
            Assert.True(Ack(s.Comando(6, 5, Disp(Terminal))));
            Assert.True(Esperar(() => Displays(inicio).Contains("BEM VINDO")), Displays(inicio));
            s.Pronto();
            Assert.True(Nack(s.Comando(6, 3, Disp(99))));
        }

        [Fact]
        public void SaidasEStatus()
        {
            int inicio = s.Inner.Quadros().Count;
            Assert.True(Ack(s.Comando(6, 6, Disp(Saida))));
            // Both relays held until the output is disabled.
            Assert.True(Esperar(() => Depois(inicio).Any(q => q.Cmd == 0x04) && Depois(inicio).Any(q => q.Cmd == 0x05)));
            s.Pronto();
            Assert.Equal(new byte[] { 1, Terminal, 1 }, Corpo(s.Comando(6, 8, Disp(Terminal)), 6, 8));

            inicio = s.Inner.Quadros().Count;
            Assert.True(Ack(s.Comando(6, 7, Disp(Saida))));
            Assert.True(Esperar(() => Depois(inicio).Any(q => q.Cmd == 0x06) && Depois(inicio).Any(q => q.Cmd == 0x07)));
            s.Pronto();
            Assert.Equal(new byte[] { 1, Terminal, 0 }, Corpo(s.Comando(6, 8, Disp(Terminal)), 6, 8));

            // R06_01 from the firmware read at start: the LFD board's model among its properties.
            Assert.Contains(new DriverAcessoService.Acesso.ModeloBio.ModeloLFD().Modelo(), Encoding.ASCII.GetString(Corpo(s.Comando(6, 1, Disp(Terminal)), 6, 1)));
            Assert.True(Nack(s.Comando(6, 6, Disp(99))));
        }

        [Fact]
        public void RelogioEFeriados()
        {
            int inicio = s.Inner.Quadros().Count;
            Assert.True(Ack(s.Comando(4, 1, Disp(Terminal))));
            // The server's time (R04_04) goes to the terminal's clock.
            Assert.True(Esperar(() => Depois(inicio).Any(q => q.Cmd == 117 && q.Dados[2] == DateTime.Now.Year - 2000)));
            s.Pronto();

            Assert.True(Ack(s.Comando(5, 2, new Corpo().U32(Terminal).U32(2).U64(Segundos(new DateTime(2026, 12, 25, 12, 0, 0))).U64(Segundos(new DateTime(2027, 1, 1, 12, 0, 0))))));
            Assert.Equal("2026-12-25,2027-01-01", Lista("Feriado", "DATE(Data)", "Dispositivo = " + Terminal));
            Assert.Equal(2, s.Terminal61().Feriados.Count);
            Assert.True(Ack(s.Comando(5, 5, Disp(Terminal))));
            Assert.Equal("", Lista("Feriado", "Data", "Dispositivo = " + Terminal));
            Assert.Empty(s.Terminal61().Feriados);
            Assert.True(Nack(s.Comando(5, 2, new Corpo().U32(99).U32(1).U64(Segundos(new DateTime(2026, 12, 25))))));
        }

        [Fact]
        public void ColetaDeEventosRepeteOsGravados()
        {
            byte[] a = PeerSenior.Quadro(201, 2, 1, new byte[] { 1, 2, 3 }), b = PeerSenior.Quadro(202, 2, 1, new byte[] { 4, 5 });
            foreach (byte[] evento in new[] { a, b })
                NotificacaoEventoDao.getInstance().Adicionar(new NotificacaoEvento { Dispositivo = Terminal, DataOcorrencia = DateTime.Now, Evento = evento });
            int inicio = s.Recebidos().Count;
            Assert.True(Ack(s.Comando(6, 9, new Corpo().U32(Terminal).U32(Segundos(DateTime.Now.AddDays(-1))).U32(Segundos(DateTime.Now.AddDays(1))).U64(0).U64(0))));
            List<byte[]> depois = s.Recebidos().Skip(inicio).ToList();
            Assert.True(depois.FindIndex(q => q.SequenceEqual(a)) >= 0 && depois.FindIndex(q => q.SequenceEqual(b)) >= 0);
            Assert.True(Nack(s.Comando(6, 9, new Corpo().U32(99).U32(0).U32(0).U64(0).U64(0))));
        }

        [Fact]
        public void DispositivosAtualizadosRemovidosETimeoutDoAutorizador()
        {
            int inicio = s.Recebidos().Count;
            Assert.True(Ack(s.Comando(5, 33, Dispositivos(new Corpo().B(1).U16(7), "INNER 61 NOVO"))));
            Assert.True(Esperar(() => Lista("Dispositivo", "Descricao", "Codigo = " + Terminal) == "INNER 61 NOVO"));
            // The terminal is rebuilt and starts again at the server's time.
            Assert.True(Esperar(() => s.Recebidos().Skip(inicio).Any(q => q[5] == 4 && q[6] == 4), 10000));
            s.Pronto();

            Assert.True(Ack(s.Comando(5, 33, new Corpo().B(2).U16(2).U32(Outro).U32(99))));
            Assert.Equal("", Lista("Dispositivo", "Codigo", "Codigo = " + Outro) + Lista("Leitor", "Codigo", "CodigoDispositivo = " + Outro) + Lista("DispositivoSaida", "Codigo", "CodigoDispositivo = " + Outro));
            Assert.True(Esperar(() => Maquina.getInstance().ListInner.ToList().All(a => a.Dispositivo != Outro)));

            // A card waiting for its authoriser (38), then the server ends the wait (M02_03 by reader).
            s.RetornoAcesso = 38;
            inicio = s.Inner.Quadros().Count;
            Cartao("6100");
            Assert.True(Esperar(() => s.Terminal61().AcessoAtual.EstatusLiberacao == FLiberaAcesso.TIMEOUT && s.Terminal61().EstadoAtual is DriverAcessoService.Acesso.Estados.Polling));
            Assert.True(Ack(s.Comando(2, 3, Disp(ServicoComandos.Leitor))));
            Assert.True(Esperar(() => Displays(inicio).Contains("Tempo Esgotado")), Displays(inicio));
            Assert.Equal((int)SubRetornoSenior.NegadoAcompanhadoAutorizador, EventoNotificado(6100));
            Assert.True(Nack(s.Comando(2, 3, Disp(99))));
        }

        [Fact]
        public void BiometriasInseridasExcluidasEColetadas()
        {
            Assert.True(Ack(s.Comando(5, 36, Biometrias(7001, 1, 7002, 1))));
            // Stored by the control loop after its wait (moved back here), then sent to the board.
            s.Terminal61().AguardaGravacaoTemplate = DateTime.Now.AddMinutes(-1);
            Assert.True(Esperar(() => Placa("7001") != null && Placa("7002") != null, 15000));
            Assert.Equal(Template(7002, 1), Placa("7002")[0]);
            Assert.True(Esperar(() => Lista("Template", "Cartao", "Enviado = 1 AND CodigoDispositivo = " + Terminal) == "7001,7002"));
            s.Pronto();

            // New templates of a stored card replace the stored ones (the comparison used to be of
            // the stored template with itself).
            Assert.True(Ack(s.Comando(5, 36, Biometrias(7001, 2))));
            s.Terminal61().AguardaGravacaoTemplate = DateTime.Now.AddMinutes(-1);
            Assert.True(Esperar(() => Placa("7001") != null && Placa("7001")[0].SequenceEqual(Template(7001, 2)), 15000));
            Assert.True(Esperar(() => Lista("Template", "Template1", "Cartao = '7001'") == BitConverter.ToString(Template(7001, 2)).Replace("-", "")));
            s.Pronto();

            Assert.True(Ack(s.Comando(5, 37, new Corpo().U32(Terminal).U32(1).Bytes(new byte[23]).U32(1).U64(7002))));
            Assert.True(Esperar(() => Placa("7002") == null));
            Assert.True(Esperar(() => Lista("Template", "Cartao", "CodigoDispositivo = " + Terminal) == "7001" && Lista("TemplateExclusao", "Cartao", "CodigoDispositivo = " + Terminal) == ""));
            s.Pronto();

            // Collected from the board and sent to the server (M05_17) as the board holds them.
            int inicio = s.Recebidos().Count;
            Assert.True(Ack(s.Comando(6, 17, Disp(Terminal))));
            Assert.True(Esperar(() => s.Recebidos().Skip(inicio).Any(q => q[5] == 5 && q[6] == 17)));
            LeitorQuadro m0517 = new LeitorQuadro(s.Recebidos().Skip(inicio).First(q => q[5] == 5 && q[6] == 17), 9 + 23);
            Assert.Equal(7001, m0517.U64());
            Assert.Equal(new[] { 7, 2 }, new[] { m0517.B(), m0517.B() });
            Assert.Equal(Template(7001, 2), m0517.Bytes(m0517.U16()));
        }

        #region Apoio
        private static bool Ack(byte[] r) { return r != null && r[5] == 0 && r[6] == 0; }

        private static bool Nack(byte[] r) { return r != null && r[5] == 0 && r[6] == 1; }

        /// <summary>The body of a reply of the given type and code.</summary>
        private static byte[] Corpo(byte[] r, int tipo, int codigo)
        {
            Assert.True(r != null && r[5] == tipo && r[6] == codigo);
            return r.Skip(9).ToArray();
        }

        private static Corpo Disp(int id) { return new Corpo().U32(id); }

        private static long Segundos(DateTime d) { return (long)(d - new DateTime(1970, 1, 1)).TotalSeconds; }

        /// <summary>M05_03: list type (0 add), parcial (1 replaces all), device, cards (proximity, no text).</summary>
        private static Corpo Cartoes(int parcial, int dispositivo, params long[] cartoes)
        {
            Corpo c = new Corpo().B(0).B(parcial).U32(dispositivo).U32(cartoes.Length);
            foreach (long cartao in cartoes) c.U64(cartao).B(2).B(0).Texto("");
            return c;
        }

        /// <summary>A 404-byte LFD template (byte 3 is 3), different for each card and version.</summary>
        private static byte[] Template(long cartao, int versao)
        {
            byte[] t = new byte[404];
            new Random((int)cartao * 10 + versao).NextBytes(t);
            t[3] = 3;
            return t;
        }

        /// <summary>M05_36 for terminal 61: pairs of card and template version, two templates of technology 7 each.</summary>
        private static Corpo Biometrias(params int[] cartaoVersao)
        {
            Corpo c = new Corpo().B(0).U32(Terminal).U32(cartaoVersao.Length / 2);
            for (int i = 0; i < cartaoVersao.Length; i += 2)
            {
                c.Bytes(new byte[23]).U32(1).U64(cartaoVersao[i]).B(1).B(7).B(5).B(2);
                for (int k = 0; k < 2; k++) c.U16(404).Bytes(Template(cartaoVersao[i], cartaoVersao[i + 1] + k * 100));
            }
            return c;
        }

        private List<byte[]> Placa(string usuario)
        {
            lock (s.Placa) return s.Placa.ContainsKey(usuario) ? s.Placa[usuario] : null;
        }

        private List<Quadro> Depois(int inicio) { return s.Inner.Quadros().Skip(inicio).ToList(); }

        private string Displays(int inicio)
        {
            return string.Join("|", Depois(inicio).Where(q => q.Cmd == 104).Select(q => Encoding.ASCII.GetString(q.Dados)));
        }

        private static bool Contem(byte[] dados, params byte[] parte)
        {
            for (int i = 0; i + parte.Length <= dados.Length; i++)
                if (dados.Skip(i).Take(parte.Length).SequenceEqual(parte)) return true;
            return false;
        }

        /// <summary>The values of a column, ordered and joined by commas ("" for none).</summary>
        private static string Lista(string tabela, string coluna, string condicao)
        {
            object r = BancoTeste.Executar("SELECT GROUP_CONCAT(" + coluna + " ORDER BY " + coluna + ") FROM " + BancoTeste.Banco + "." + tabela + " WHERE " + condicao);
            return r is DBNull ? "" : r.ToString();
        }

        private static byte[] Md5(string senha)
        {
            using (MD5 md5 = MD5.Create()) return md5.ComputeHash(Encoding.UTF8.GetBytes(senha));
        }

        /// <summary>The card at reader 1 of terminal 61, for entry.</summary>
        private void Cartao(string cartao)
        {
            s.Inner.Evento(0x01, ComunicacaoInnerTests.Leitura(2, 1, cartao));
        }

        /// <summary>The event of the access notification (M02_01) of the card, or -1 after 10 s.</summary>
        private int EventoNotificado(long cartao)
        {
            byte[] m0201 = null;
            Esperar(() => (m0201 = s.Recebidos().LastOrDefault(q => q[5] == 2 && q[6] == 1 && q.Length > 30 && new LeitorQuadro(q, 22).U64() == cartao)) != null);
            return m0201 == null ? -1 : m0201[30];
        }
        #endregion
    }

    /// <summary>Faults of the terminal states these commands lead through, on a terminal of its own.</summary>
    public class EstadosComandosTests
    {
        private ComunicacaoInner com = new ComunicacaoInner();

        /// <summary>A terminal with one reader, loaded as Maquina loads it but left out of its list; nothing listens at its port.</summary>
        private AbstractInner Terminal(int id, byte tecnologia)
        {
            BancoTeste.ApontarRegistro();
            AtualizaBancoDAO.getInstance().AtualizarBanco();
            Assert.True(com.AbrirPortaComunicacao(1));
            Tallania.Entidades.DispositivoGerenciador d = new Tallania.Entidades.DispositivoGerenciador { DeveciId = id, Ip = "127.0.0.70", Descricao = "INNER " + id, MensagemPadrao = "BEM VINDO" };
            d.DispositivoFilho.Add(new Tallania.Entidades.DispositivoLeitor { DeveciId = id * 10 + 1, CodigoGerenciador = id, Categoria = Tallania.Utils.CategoriaDispositivo.LeitoraUnidadeIdentificacao, ReaderId = 1, Direcao = 1, Tecnologia = tecnologia });
            return new Coletor().CarregarColetor(d);
        }

        [Fact]
        public void ListaSemDigitalRepeteOEnvioQueFalhou()
        {
            AbstractInner inner = Terminal(9070, 2);
            DriverAcessoService.Acesso.Estados.ListaUsuarioSemDigital.getInstance().Processar(inner, ref com);
            // It used to go on to BipCurto.
            Assert.IsType<DriverAcessoService.Acesso.Estados.ListaUsuarioSemDigital>(inner.EstadoAtual);
        }

        [Fact]
        public void RegistroOfflineSemLeitorDeCartaoGeraNotificacao()
        {
            // Keypad only: an entry record has no card or bio reader to be reported by.
            AbstractInner inner = Terminal(9071, 5);
            BancoTeste.Executar("DELETE FROM " + BancoTeste.Banco + ".Notificacao WHERE CodigoDispositivo = 9071");
            inner.AcessoAtual.LeitorAtual = inner.Leitores[0];
            inner.BilhetesOff.Add(new Bilhete { Complemento = 10, Cartao = "0000000000001234", Data = DateTime.Now });
            DriverAcessoService.Acesso.Estados.ColetarBilhetes.getInstance().Processar(inner, ref com);
            Assert.Equal(1L, Convert.ToInt64(BancoTeste.Executar("SELECT COUNT(*) FROM " + BancoTeste.Banco + ".Notificacao WHERE CodigoDispositivo = 9071 AND Conteudo LIKE '%configurado incorretamente%'")));
            Assert.Empty(inner.BilhetesOff);
        }
    }
}
