/*
 * Exercises the data layer against a real MariaDB database that the constructor drops and
 * recreates before each test, so every test starts from the schema AtualizarBanco builds and sees
 * no rows left by another. Most tests write through one DAO singleton, read back through the same
 * or a related DAO, and check replacement, refusal of duplicates, truncation of long text and
 * deletion per device. One test only builds card INSERT text for the three providers. The last
 * test points the registry at no provider and then at an unreachable port, expects failures as
 * return values rather than exceptions, and restores the registry in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using Tallania.Entidades;
using Tallania.Evento;
using Xunit;
using Template = DriverAcessoBrimeno.DAO.Entidade.Template;
using static Tallania.Utils;

namespace DriverAcesso.Tests
{
    /// <summary>The data layer on the MariaDB of this machine, through the Mysql provider, as the service and the monitor call it.</summary>
    public class DaoTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this drop and recreate runs once per test
        /// and each test sees an empty schema at the current version.
        /// </summary>
        public DaoTests() { BancoTeste.Recriar(); }

        /// <summary>
        /// Serializes the name and the value with Corpo and builds the property from those bytes,
        /// so the property goes through the same byte form as one that arrives from the server.
        /// </summary>
        private static PropriedadesExtensiveis Propriedade(string nome, string valor)
        {
            byte[] b = new Corpo().Texto(nome).Texto16(valor).ToArray();
            return new PropriedadesExtensiveis(ref b);
        }

        /// <summary>
        /// Drops the database first, so AtualizarBanco has to build everything by itself on an
        /// empty server.
        /// </summary>
        [Fact]
        public void AtualizarBanco_ServidorVazio_CriaTabelasELinhaUnicaDeConfiguracao()
        {
            BancoTeste.Apagar();
            AtualizaBancoDAO.getInstance().AtualizarBanco();
            // The second run must change nothing: still the same table count, one configuration
            // row and the current version.
            AtualizaBancoDAO.getInstance().AtualizarBanco();

            // The expected 19 is the table count the schema has after the update, and the test
            // checks it after both runs.
            Assert.Equal(19L, Convert.ToInt64(BancoTeste.Executar("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = 'driveracesso'")));
            Assert.Equal(1L, Convert.ToInt64(BancoTeste.Executar("SELECT COUNT(*) FROM DriverAcesso.Configuracao")));
            Assert.Equal(AtualizaBancoDAO.VERSAOATUAL, ConfiguracaoBaseDAO.getInstance().VersaoBase());
            // The monitor stores the template combo index and reloads it from the same row.
            Assert.True(ConfiguracaoBaseDAO.getInstance().Atualizar(new ConfiguracaoBase() { Modelo = ConfiguracaoBase.ModeloEnvioTemplate.Hora, ModeloEnvioLista = 3 }));
            // Modelo Hora is expected back as 2 and the list model as 3, so the enum index
            // round-trips through the single configuration row.
            ConfiguracaoBase config = ConfiguracaoBaseDAO.getInstance().BuscarItem();
            Assert.Equal(2, (int)config.Modelo);
            Assert.Equal(3, config.ModeloEnvioLista);
        }

        [Fact]
        public void ListaDeDispositivos_GravadaComoSeniorGrava_VoltaComLeitoresSaidasETiposDePessoa()
        {
            // "CATRACA " is 8 characters plus 60 X's, 68 in all; the listing is expected to return
            // only 45, so the stored description is cut.
            var gerenciador = new DispositivoGerenciador() { DeveciId = 10, Descricao = "CATRACA " + new string('X', 60), Ip = "127.0.0.2", NumeroSerial = "S10", MensagemPadrao = "BEM VINDO" };
            gerenciador.PropriedadesExtensiveis.Add(Propriedade("Tipo_Equipamento", "2"));
            gerenciador.PropriedadesExtensiveis.Add(Propriedade("Sentido", "1"));
            var leitor = new DispositivoLeitor() { DeveciId = 11, CodigoGerenciador = 10, Descricao = "LEITOR 1", Categoria = CategoriaDispositivo.LeitoraUnidadeIdentificacao, ReaderId = 1, Direcao = 1, Tecnologia = 2 };
            leitor.TipoPessoa.Add(new TipoPessoa() { Tipo = 1, Direcao = 0, CodigoLeitor = 11 });
            leitor.TipoPessoa.Add(new TipoPessoa() { Tipo = 8, Direcao = 2, CodigoLeitor = 11 });
            gerenciador.DispositivoFilho.Add(leitor);
            gerenciador.DispositivoFilho.Add(new DispositivoSaida() { DeveciId = 12, CodigoGerenciador = 10, Descricao = "SAIDA 5", Categoria = CategoriaDispositivo.DispositivoSaida, IdSaida = 5 });
            // Devices 10, 11 and 12 make one manager with one reader and one output, and the
            // reader has two person types.
            var lista = new List<DispositivoGerenciador>() { gerenciador };

            // Twice, as a list (R00_04) and then an update (M05_33) store it.
            for (int vez = 0; vez < 2; vez++)
            {
                // The second pass writes the same codes again, and every listing below still
                // expects a single row, so a repeated write updates rather than duplicates.
                DispositivoDao.getInstance().Adicionar(lista);
                LeitorDao.getInstance().Adicionar(gerenciador.DispositivoFilho);
                dspSaida.getInstance().Adicionar(gerenciador.DispositivoFilho);
                TipoPessoaAutorizadaDao.getInstance().Adicionar(leitor.TipoPessoa);
            }

            DispositivoInner inner = DispositivoDao.getInstance().ListarDispositivos(Convert.ToInt32(Registro.getInstance().Driver)).Single();
            Assert.Equal(10, inner.Codigo);
            Assert.Equal(45, inner.Descricao.Length);
            Assert.Equal("127.0.0.2", inner.Ip);
            // The manager was stored with the property Sentido set to "1", and the listing is
            // expected to report Invertida as 1.
            Assert.Equal(1, inner.Invertida);
            Assert.False(inner.Conectado);
            // A manager starts disconnected, and AtualizarStatus sets the flag that the next
            // listing reads back.
            DispositivoDao.getInstance().AtualizarStatus(10, true);
            Assert.True(DispositivoDao.getInstance().ListarDispositivos(Convert.ToInt32(Registro.getInstance().Driver)).Single().Conectado);

            Leitor lido = LeitorDao.getInstance().Listar(10).Single();
            Assert.Equal(11, lido.Codigo);
            Assert.Equal(10, lido.Dispositivo);
            Assert.Equal(1, lido.Numero);
            // Type 1 with direction 0 is expected as "Colaborador/Entrada" and type 8 with
            // direction 2 as "Crachá mestre/Ambos Sentidos"; sorting makes the check independent
            // of row order.
            Assert.Equal(new[] { "Colaborador/Entrada", "Crachá mestre/Ambos Sentidos" }, lido.PessoasAutorizadas.Select(p => p.Tipo + "/" + p.Direção).OrderBy(s => s));
            Assert.Equal(12, dspSaida.getInstance().Listar(10).Single().DeveciId);

            // Deleting by reader 11 clears that reader's person types. Excluir with no argument
            // then empties the whole device list and reports true.
            TipoPessoaAutorizadaDao.getInstance().Excluir(11);
            Assert.Empty(LeitorDao.getInstance().ListarPessoas(11));
            Assert.True(DispositivoDao.getInstance().Excluir());
            Assert.Empty(DispositivoDao.getInstance().ListarDispositivos(Convert.ToInt32(Registro.getInstance().Driver)));
        }

        [Fact]
        public void Notificacoes_ListadasDesdeUmCodigoEAUltima_AntigasRemovidas()
        {
            NotificacaoDAO dao = NotificacaoDAO.getInstance();
            // A notification for device 0 with null content is accepted.
            Assert.True(dao.Adicionar(new Notificacao(0, null)));
            // A reader id beyond the SMALLINT column is refused, and so reported.
            Assert.False(dao.Adicionar(new Notificacao(5, "leitor") { LeitorID = 40000 }));
            // Content of 300 characters is expected back with 250, and the card, direction and
            // reader id are stored with it.
            dao.Adicionar(new Notificacao(3, new string('a', 300)) { Cartao = "123", Direcao = "E", LeitorID = 2 });
            // Dated eight days back, so that RemoverNotificacoesAntigas below removes it while the
            // others stay.
            dao.Adicionar(new Notificacao(4, "Erro de teste") { DataNotificacao = DateTime.Now.AddDays(-8) });

            var ultima = new List<Notificacao>();
            // Code 0 is expected to return only the newest row.
            dao.ListarNotificacao(0, ultima);
            Assert.Equal("Erro de teste", ultima.Single().Conteudo);

            var todas = new List<Notificacao>();
            // Stepping two codes back from the newest is expected to return the two rows stored
            // after that point, devices 3 and 4, oldest first.
            dao.ListarNotificacao(ultima[0].Codigo - 2, todas);
            Assert.Equal(new[] { 3, 4 }, todas.Select(n => n.CodigoDispositivo));
            Assert.Equal(250, todas[0].Conteudo.Length);
            Assert.Equal("E", todas[0].Direcao);

            // Only the notification dated eight days back is expected to go.
            dao.RemoverNotificacoesAntigas();
            var restantes = new List<Notificacao>();
            // DateTime.MinValue is year 1, so AddYears(2000) lists everything since 1 January
            // 2001, which covers all the rows left.
            dao.ListarNotificacao(DateTime.MinValue.AddYears(2000), restantes);
            Assert.Equal(new[] { 0, 3 }, restantes.Select(n => n.CodigoDispositivo));
        }

        [Fact]
        public void Cartoes_AdicionadosSubstituidosEExcluidosPorDispositivo()
        {
            CartaoDao dao = CartaoDao.getInstance();
            // 1001 cards, one past the 1000 mark that the batching test also probes, so the insert
            // for device 10 spans more than one batch.
            var mil = Enumerable.Range(1, 1001).Select(i => new Cartao() { NumeroCartao = i.ToString() }).ToList();
            Assert.True(dao.Adicionar(10, mil));
            // Device 20 receives card "1", which device 10 also holds. Device 20 must keep it
            // through every replacement and deletion on device 10.
            Assert.True(dao.Adicionar(20, mil.Take(1).ToList()));
            Assert.Equal(1001, dao.Listar(10).Count);

            // Adding a list for a device replaces that device's cards: the 1001 give way to "77"
            // and "88".
            Assert.True(dao.Adicionar(10, new List<Cartao>() { new Cartao() { NumeroCartao = "77" }, new Cartao() { NumeroCartao = "88" } }));
            Assert.Equal(new[] { "77", "88" }, dao.Listar(10).Select(c => c.cartao).OrderBy(c => c));
            // A single card already present on the device is refused with false, and a new one is
            // accepted.
            Assert.False(dao.Adicionar(new CartaoAcesso() { cartao = "77", dispositivo = 10 }));
            Assert.True(dao.Adicionar(new CartaoAcesso() { cartao = "99", dispositivo = 10 }));

            // The string overload deletes one card number, and the int overload deletes every card
            // of one device; device 20 is left untouched.
            dao.Excluir("77");
            Assert.Equal(new[] { "88", "99" }, dao.Listar(10).Select(c => c.cartao).OrderBy(c => c));
            dao.Excluir(10);
            Assert.Empty(dao.Listar(10));
            Assert.Single(dao.Listar(20));
        }

        [Fact]
        public void MontarInserirCartao_ListaQueAcabaNaFronteiraDoLote_SemInsertVazio()
        {
            // Each item holds exactly one quoted value, so counting quotes in the built statements
            // counts the items they carry.
            var dados = Enumerable.Range(0, 2000).Select(i => " 1, '" + i + "'").ToList();
            foreach (AbstractProvedor provedor in new AbstractProvedor[] { new SqlServer(), new Oracle(), new Mysql() })
            {
                foreach (int total in new[] { 0, 1000, 1001, 2000 })
                {
                    // Totals 0, 1000, 1001 and 2000 cover an empty list, exact multiples of the
                    // batch size and one item past it, for each provider.
                    List<string> lotes = provedor.MontarInserirCartao(dados.Take(total).ToList());
                    // Every batch must carry at least one value, so no statement is built without
                    // rows. For total 0 the list of batches must be empty.
                    Assert.All(lotes, l => Assert.Contains("'", l));
                    // A batch with k items has 2k quotes and so splits into 2k+1 parts, and
                    // integer division by 2 gives k. For " 1, '5'": 3 parts, 1 item.
                    Assert.Equal(total, lotes.Sum(l => l.Split('\'').Length / 2));
                }
            }
        }

        [Fact]
        public void Senhas_GravadasSubstituidasEExcluidas_TemSenhaPorCartaoEDispositivo()
        {
            CartaoSenhaDao dao = CartaoSenhaDao.getInstance();
            string md5 = "E10ADC3949BA59ABBE56E057F20F883E";
            var senhas = new List<Senhas>() { new Senhas() { Cartao = "1234", Senha = md5 }, new Senhas() { Cartao = "5678", Senha = md5 } };
            // List 1 gives device 10 cards 1234 and 5678. List 2, with false, only replaces 1234's
            // value and keeps 5678.
            Assert.True(dao.GravarLista(new ListaSenhasPessoas(1, senhas, 10, false)));
            // The first character of the stored value is changed, so the test can tell that list 2
            // replaced the value of list 1.
            Assert.True(dao.GravarLista(new ListaSenhasPessoas(2, new List<Senhas>() { new Senhas() { Cartao = "1234", Senha = "0" + md5.Substring(1) } }, 10, false)));

            string senha = "";
            // "0001234" is expected to match card 1234, so leading zeros do not count in the
            // lookup. The value comes back through the ref parameter.
            Assert.True(dao.TemSenha("0001234", 10, ref senha));
            Assert.Equal("0" + md5.Substring(1), senha);
            // Passwords are kept per device: device 20 has none for the same card.
            Assert.False(dao.TemSenha("1234", 20, ref senha));

            // Removes only the listed card from device 10, and 5678 stays.
            dao.ExcluirDaLista(new DeleteListaSenhas(3, 10, new List<string>() { "1234" }));
            Assert.False(dao.TemSenha("1234", 10, ref senha));
            Assert.True(dao.TemSenha("5678", 10, ref senha));

            // With the last argument true, the list replaces everything device 10 had, so 5678 is
            // gone and only 9 remains.
            dao.GravarLista(new ListaSenhasPessoas(4, new List<Senhas>() { new Senhas() { Cartao = "9", Senha = md5 } }, 10, true));
            Assert.False(dao.TemSenha("5678", 10, ref senha));
            Assert.True(dao.TemSenha("9", 10, ref senha));
        }

        [Fact]
        public void Templates_InseridosEListadosComDispositivoTecnologiaEOsDoisDedos()
        {
            var template = new Template() { Dispositivo = 10, Cartao = "00042", TecnologiaBio = 3 };
            // Two fingers are stored, and the listing must return them in the same order with
            // their bytes unchanged.
            template.CarregarTemplates(new List<byte[]>() { new byte[] { 0x0A, 0xFF }, new byte[] { 0x01, 0x02 } });
            Assert.True(TemplateDAO.getInstance().Adicionar(template));
            // The same card is added again after the sent flag is cleared. The listing of unsent
            // templates below still expects a single row.
            template.Enviado = false;
            Assert.True(TemplateDAO.getInstance().Adicionar(template));

            TemplateEnvio envio = TemplateDAO.getInstance().ListarTemplates(10, false, 3).Single();
            Assert.Equal(10, envio.dispositivo);
            Assert.Equal(3, envio.TecnologiaBio);
            // Card "00042" is expected back as "42", without leading zeros.
            Assert.Equal("42", envio.Cartao);
            Assert.Equal(new byte[] { 0x0A, 0xFF }, envio.Templates[0]);
            Assert.Equal(new byte[] { 0x01, 0x02 }, envio.Templates[1]);
            Assert.Equal(10, TemplateDAO.getInstance().ListarTemplates(10, 3).Single().dispositivo);
            Assert.True(TemplateDAO.getInstance().ExistemTemplates(10, 3));

            // A batch holding the same template twice still leaves one row for card 42.
            TemplateDAO.getInstance().InserirTemplateLote(new List<Template>() { template, template });
            Assert.Single(TemplateDAO.getInstance().ListarTemplates("42"));
        }

        [Fact]
        public void Feriados_AdicionadosSemRepetirListadosEExcluidosPorDispositivo()
        {
            FeriadosDAO dao = FeriadosDAO.getInstance();
            Assert.True(dao.Adicionar(new Feriado() { Dispositivo = 10, Data = new DateTime(2026, 12, 25) }));
            // A second holiday on the same device and date is refused with false.
            Assert.False(dao.Adicionar(new Feriado() { Dispositivo = 10, Data = new DateTime(2026, 12, 25) }));
            Assert.True(dao.Adicionar(new Feriado() { Dispositivo = 20, Data = new DateTime(2026, 1, 1) }));

            Assert.Equal(new DateTime(2026, 12, 25), dao.CarregarFeriados(10).Single().Data);
            // Deleting device 10's holidays leaves those of device 20.
            Assert.True(dao.Excluir(10));
            Assert.Empty(dao.CarregarFeriados(10));
            Assert.Single(dao.CarregarFeriados(20));
        }

        [Fact]
        public void HorariosEFaixas_DeEnvioDeTemplatesEListas_InseridosEAtualizadosPorCodigo()
        {
            // With Codigo left at its default, Inserir adds a row. Passing the code of an existing
            // row, as below, makes it update that row instead.
            HorarioEnvioTemplateDAO.getInstance().Inserir(new HorarioEnvioProgramado() { Horario = new TimeSpan(8, 30, 0) });
            HorarioEnvioListaDAO.getInstance().Inserir(new HorarioEnvioListaProgramado() { Horario = new TimeSpan(9, 0, 0) });
            RestricoesEnvioTemplateDAO.getInstance().Inserir(new RestricoesEnvioTemplate() { Inicio = new TimeSpan(7, 0, 0), Final = new TimeSpan(8, 0, 0) });
            RestricoesEnvioListaDAO.getInstance().Inserir(new FaixaRestricaoEnvioLista() { Inicio = new TimeSpan(12, 0, 0), Final = new TimeSpan(13, 15, 0) });

            HorarioEnvioProgramado horario = HorarioEnvioTemplateDAO.getInstance().Listar().Single();
            Assert.Equal(new TimeSpan(8, 30, 0), horario.Horario);
            // Listing still gives a single row, now with the new time, so the existing row was
            // updated in place.
            HorarioEnvioTemplateDAO.getInstance().Inserir(new HorarioEnvioProgramado() { Codigo = horario.Codigo, Horario = new TimeSpan(18, 45, 0) });
            Assert.Equal(new TimeSpan(18, 45, 0), HorarioEnvioTemplateDAO.getInstance().Listar().Single().Horario);

            Assert.Equal(new TimeSpan(9, 0, 0), HorarioEnvioListaDAO.getInstance().Listar().Single().Horario);
            Assert.Equal(new TimeSpan(8, 0, 0), RestricoesEnvioTemplateDAO.getInstance().Listar().Single().Final);
            FaixaRestricaoEnvioLista faixa = RestricoesEnvioListaDAO.getInstance().Listar().Single();
            RestricoesEnvioListaDAO.getInstance().Inserir(new FaixaRestricaoEnvioLista() { Codigo = faixa.Codigo, Inicio = new TimeSpan(14, 0, 0), Final = new TimeSpan(15, 0, 0) });
            Assert.Equal(new TimeSpan(14, 0, 0), RestricoesEnvioListaDAO.getInstance().Listar().Single().Inicio);
        }

        [Fact]
        public void SemProvedorOuServidorInalcancavel_AtualizarBancoNaoLancaEConsultasFalhamSemExcecao()
        {
            try
            {
                // Provider type 0 selects no provider: Iniciar leaves Provedor null.
                // AtualizarBanco must not throw, and TemSenha returns false.
                Registro.getInstance().TipoBanco = 0;
                ConexaoDao.Iniciar();
                Assert.Null(ConexaoDao.getInstance().Provedor);
                AtualizaBancoDAO.getInstance().AtualizarBanco();
                string senha = "";
                Assert.False(CartaoSenhaDao.getInstance().TemSenha("1", 1, ref senha));

                // Port 1, where the test expects no server. Every call below has to fail through
                // its return value.
                BancoTeste.ApontarRegistro(porta: "1");
                AtualizaBancoDAO.getInstance().AtualizarBanco();
                Assert.Null(ConexaoDao.getInstance().ConexaoLeitura());
                Assert.Equal("1.0.0.0", ConfiguracaoBaseDAO.getInstance().VersaoBase());
                // The listing returns null here, not an empty list.
                Assert.Null(DispositivoDao.getInstance().ListarDispositivos(123));
                Assert.False(AcessoBanco.TestarConexao(BancoTeste.Servidor, BancoTeste.Usuario, BancoTeste.Senha, BancoTeste.Banco, 1, new Mysql()));
                Assert.True(AcessoBanco.TestarConexao(BancoTeste.Servidor, BancoTeste.Usuario, BancoTeste.Senha, BancoTeste.Banco, 3306, new Mysql()));
                // Assert.Throws matches the exact type, so a missing script file must raise
                // Exception itself and not a subclass.
                Assert.Throws<Exception>(() => new Mysql().CriarBanco("/nao/existe.sql", BancoTeste.Servidor, BancoTeste.Usuario, BancoTeste.Senha));
            }
            finally
            {
                // Points the registry back at port 3306 even after a failed assertion. Otherwise
                // later tests in the same process would stay on port 1.
                BancoTeste.ApontarRegistro();
            }
        }
    }
}
