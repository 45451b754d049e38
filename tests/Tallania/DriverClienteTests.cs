using System;
using System.Linq;
using System.Threading;
using Tallania.DriverCliente;
using Tallania.Entidades;
using Tallania.Evento;
using Xunit;

namespace DriverAcesso.Tests
{
    public class DriverClienteTests
    {
        private static T Esperar<T>(ref T valor, Func<T, bool> pronto) where T : class
        {
            for (int i = 0; i < 200 && !pronto(Volatile.Read(ref valor)); i++) Thread.Sleep(25);
            return Volatile.Read(ref valor);
        }

        [Fact]
        public void Login_EnviaM01_01ComDriverECertificado_ER01_01ERaisedComPropriedades()
        {
            using (var servidor = new PeerSenior())
            {
                var driver = new DriverCliente();
                AutenticadoSucesso autenticado = null;
                driver.OnAutenticadoSucessoR01_01 += (s, e) => autenticado = e;
                var conectar = new Thread(() => driver.Conectar("127.0.0.1", servidor.Porta, 123, new byte[] { 0xCA, 0xFE }));
                conectar.Start();
                servidor.Aceitar();

                byte[] login = servidor.LerQuadro();
                Assert.Equal(new byte[] { 0, 0, 0, 14, 1, 7, 1, 1, 0, 10, 0, 123, 0xCA, 0xFE }, login);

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

                var corpo = new Corpo().B(0).U16(3);
                ListaDispositivos.Gerenciador(corpo, 10, "CATRACA", "127.0.0.2", "Tipo_Equipamento", "2");
                ListaDispositivos.Leitor(corpo, 11, 10, 1, 1, 2, 1, 1);
                ListaDispositivos.Saida(corpo, 12, 10, 5);
                corpo.B(0);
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
    }
}
