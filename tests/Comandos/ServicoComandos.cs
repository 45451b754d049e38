using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DriverAcessoService;
using DriverAcessoService.Acesso;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;
using Xunit;
using RegistroServico = DriverAcessoService.Acesso.Registro;

namespace DriverAcesso.Tests
{
    /// <summary>
    /// The service as it runs the server's commands: Senior logged in to a server played here
    /// (PeerSenior), the device list it sends stored and turned into terminals, Maquina's control
    /// loop running them against a terminal played here (PeerInner, line 0, firmware 5.1, with an LFD
    /// bio board that keeps what it is sent). Terminal 61 (card reader 611 for entries, output 612,
    /// bio reader 613, a password at every access) answers; terminal 69 (reader 691, output 692)
    /// does not. This side answers the time, the access requests (RetornoAcesso) and acks the
    /// driver's notifications; every frame it gets is kept in order.
    /// </summary>
    public sealed class ServicoComandos : IDisposable
    {
        public const int Terminal = 61, Leitor = 611, Saida = 612, Outro = 69;
        private readonly PeerSenior servidor = new PeerSenior();
        public readonly PeerInner Inner = new PeerInner("127.0.0.61");
        public readonly Dictionary<string, List<byte[]>> Placa = new Dictionary<string, List<byte[]>>();
        public volatile int RetornoAcesso = 1;
        private readonly List<byte[]> recebidos = new List<byte[]>();
        private readonly string certificado;
        private readonly Thread controle;
        private byte numero = 100, requisicao;
        private volatile bool fechado;
        private byte[] leitura = new byte[0];

        public ServicoComandos()
        {
            ServicoTeste.Preparar(true);
            foreach (string tabela in new[] { "Cartao", "CartaoSenha", "Feriado", "Template", "TemplateExclusao", "NotificaoEventosAcesso" })
                BancoTeste.Executar("DELETE FROM " + BancoTeste.Banco + "." + tabela);
            Inner.Responder = PlacaBio;
            certificado = ServicoTeste.ApontarSenior(servidor);
            RegistroServico reg = RegistroServico.getInstance();
            reg.ServidorBanco = BancoTeste.Servidor;
            reg.PortaInner = Inner.Porta.ToString();
            reg.GravaNotificacoes = true;

            ServicoTeste.Login(servidor);
            new Thread(Servir) { IsBackground = true }.Start();
            Assert.True(ServicoTeste.Esperar(() => Senior.getInstance().Conectado && Terminal61() != null, 15000), "lista de dispositivos não carregada");
            controle = new Thread(Maquina.getInstance().IniciarControle) { IsBackground = true };
            controle.Start();
        }

        public void Dispose()
        {
            // Servir ends when Encerrar closes the link.
            fechado = true;
            ServicoTeste.Encerrar(controle, servidor, certificado, new[] { Inner });
        }

        /// <summary>The device list: both terminals, as R00_04 and M05_33 carry them.</summary>
        public static Corpo Dispositivos(Corpo c, string descricao)
        {
            ListaDispositivos.Terminal(c, Terminal, descricao, "127.0.0.61", "Tipo_Equipamento", "1", "Solicitar_Senha", "1");
            // Bio reader (4): identification, LFD technology (7), security level 5.
            ListaDispositivos.Cabecalho(c, 613, Terminal, "BIO", 3).B(2).U16(0).U16(0).B(1).U16(0).B(0).B(0).B(0).B(4).U16(0).B(0).B(7).B(5).B(0).B(1).U32(0).U32(0).U32(0);
            ListaDispositivos.Gerenciador(c, Outro, "INNER 69", "127.0.0.69", "Tipo_Equipamento", "1");
            ListaDispositivos.Leitor(c, 691, Outro, 1, 1, 2);
            return ListaDispositivos.Saida(c, 692, Outro, 1);
        }

        public AbstractInner Terminal61()
        {
            try { return Maquina.getInstance().ListInner.Find(a => a.Dispositivo == Terminal); }
            catch (InvalidOperationException) { return null; }
        }

        /// <summary>Waits for terminal 61 to be idle online (after a restart or a command).</summary>
        public void Pronto()
        {
            Assert.True(ServicoTeste.Esperar(() => Terminal61() != null && Terminal61().EstadoAtual is Polling && Terminal61().EventoAtualizacoes.Count == 0, 30000),
                "terminal parado em " + (Terminal61() == null ? "nada" : Terminal61().EstadoAtual.GetType().Name));
        }

        #region Servidor
        private void Enviar(byte n, byte tipo, byte codigo, byte[] corpo)
        {
            lock (servidor) servidor.Enviar(n, tipo, codigo, corpo);
        }

        /// <summary>Sends a server command and returns the driver's reply to it (Ack, Nack or answer), or null after 15 s.</summary>
        public byte[] Comando(byte tipo, byte codigo, Corpo corpo)
        {
            byte n = ++numero;
            Enviar(n, tipo, codigo, corpo.ToArray());
            byte[] resposta = null;
            ServicoTeste.Esperar(() => (resposta = Recebidos().FirstOrDefault(q => q[4] == n && (q[5] == 0 && q[6] <= 1 || q[5] == 6))) != null, 15000);
            return resposta;
        }

        public List<byte[]> Recebidos()
        {
            lock (recebidos) return recebidos.ToList();
        }

        /// <summary>Keeps every frame; answers M01_02 with the device list, the time, access requests; acks notifications.</summary>
        private void Servir()
        {
            while (true)
            {
                byte[] q;
                try { q = servidor.LerQuadro(); }
                // PeerSenior reads with a 15 s timeout: an idle link is read again until closed.
                catch (IOException) when (!fechado) { Thread.Sleep(10); continue; }
                catch (Exception) { return; }
                lock (recebidos) recebidos.Add(q);
                string chave = q[5] + "_" + q[6];
                if (chave == "1_2")
                    Enviar(q[4], 0, 4, ListaDispositivos.Lista(7, c => Dispositivos(c, "INNER 61")));
                else if (chave == "4_4")
                    Enviar(q[4], 4, 4, ServicoTeste.Hora());
                else if (chave == "2_2")
                    Enviar(q[4], 2, 2, ServicoTeste.Resposta(RetornoAcesso, "BEM VINDO"));
                else if (chave == "2_1" || chave == "3_4" || chave == "5_17")
                    Enviar(q[4], 0, 0, new byte[0]);
            }
        }
        #endregion

        #region Placa biométrica
        /// <summary>
        /// The terminal's answers beyond PeerInner's: firmware with the bio board, the board's
        /// requests (0x78) and template uploads (131) answered by event, the reads that follow.
        /// </summary>
        private byte[] PlacaBio(Quadro q)
        {
            lock (Placa)
            {
                if (q.Tipo == 'Q' && q.Cmd == 0xFA) return new byte[] { 0, 0, 0, 5, 1, 0, 0, 7 };
                // Model, version or count: done, then the count (16 bits, little-endian).
                if (q.Tipo == 'Q' && q.Cmd == 220) return new byte[] { 1, (byte)(requisicao == 3 ? Placa.Count : 1), 0 }.Concat(new byte[14]).ToArray();
                if (q.Tipo == 'Q' && (q.Cmd == 222 || q.Cmd == 0xE7)) return leitura;
                if (q.Tipo != 'C') return null;
                byte[] evento = null;
                if (q.Cmd == 131)
                {
                    List<byte[]> templates = new List<byte[]>();
                    for (int i = 0, p = 17; i < q.Dados[16]; i++, p += 2 + ((q.Dados[p] << 8) | q.Dados[p + 1]))
                        templates.Add(q.Dados.Skip(p + 2).Take((q.Dados[p] << 8) | q.Dados[p + 1]).ToArray());
                    Placa[Usuario(q.Dados, 0)] = templates;
                    evento = new byte[] { 1 };
                }
                else if (q.Cmd == 0x78)
                {
                    requisicao = q.Dados[0];
                    string usuario = Usuario(q.Dados, 1);
                    if (requisicao == 10)
                    {
                        // One page: count, record size, 8 BCD bytes of each 16-digit id plus 1.
                        List<byte> pagina = new List<byte> { 0, (byte)Placa.Count, 0, 8 };
                        foreach (string id in Placa.Keys)
                            for (int i = 0; i < 16; i += 2) pagina.Add((byte)(Convert.ToByte(id.PadLeft(16, '0').Substring(i, 2), 16) + 1));
                        leitura = pagina.ToArray();
                        evento = new byte[] { 1, 10, 0, 0, (byte)leitura.Length };
                    }
                    else if (requisicao == 20 && !Placa.ContainsKey(usuario))
                        evento = new byte[] { 5 };
                    else if (requisicao == 20)
                    {
                        List<byte> pacote = Encoding.ASCII.GetBytes(usuario.PadLeft(16, '0')).Concat(new byte[] { (byte)Placa[usuario].Count }).ToList();
                        foreach (byte[] t in Placa[usuario]) pacote.AddRange(new byte[] { (byte)(t.Length >> 8), (byte)t.Length }.Concat(t));
                        leitura = pacote.ToArray();
                        evento = new byte[] { 1, (byte)(leitura.Length >> 8), (byte)leitura.Length };
                    }
                    else if (requisicao == 21)
                        evento = new byte[] { (byte)(Placa.Remove(usuario) ? 1 : 5) };
                }
                if (evento != null) Inner.Evento(0x03, evento.Concat(new byte[15]).Take(15).ToArray());
                return null;
            }
        }

        private static string Usuario(byte[] dados, int inicio)
        {
            return Encoding.ASCII.GetString(dados, inicio, 16).TrimEnd('\0').TrimStart('0');
        }
        #endregion
    }
}
