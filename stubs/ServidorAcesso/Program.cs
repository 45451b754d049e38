/*
 * ServidorAcesso: a plain stand-in for the central access server (the server that commands the
 * driver and, through it, the access terminals). The real server is not here; this program plays
 * its side of the link that Tallania's DriverCliente opens, on 127.0.0.1, with the frames that
 * DriverCliente's Envio classes write and its Recepcao classes read (numbers big-endian; header of
 * 9 bytes: 4 total length, 1 message number, 1 type, 1 code, 2 header size; text in the system
 * encoding, kept ASCII). It:
 *  - accepts the login M01_01 (any certificate) with R01_01, and answers M01_02 with the device
 *    list R00_04: two terminals on loopback IPs, a collector (Tipo_Equipamento 1) and a turnstile
 *    (Tipo_Equipamento 2; -tipo1/-tipo2 set another: 3 turnstile with sensors, 4 collector with urn),
 *    each with a proximity reader (both directions, person types 1 and 4; -urna1/-urna2 set its
 *    SensorUrna) and an output, and with -bio1/-bio2 also a biometric reader of that bio technology
 *    (identification);
 *  - answers each access request M02_02 with R02_02 from its card file (cartoes.txt), acks the
 *    notifications M02_01, M03_04, M03_05 and templates M05_17 with R00_00, answers M04_04 with
 *    R04_04 (the time, UTC), and sends the alive M04_06 every few seconds;
 *  - prints every frame it receives, decoded, and every frame it sends;
 *  - takes typed commands for the server messages the driver handles ("help" lists them), one at
 *    a time: it waits for the driver's reply (Ack, Nack or answer) before it takes the next.
 * Usage: ServidorAcesso.exe [porta] [-cartoes arquivo] [-ip1 ip] [-ip2 ip] [-alive segundos]
 *                           [-prop1 Nome=Valor]... [-prop2 Nome=Valor]... [-bio1 tecnologia] [-bio2 tecnologia]
 *                           [-tipo1 Tipo_Equipamento] [-tipo2 Tipo_Equipamento] [-urna1 SensorUrna] [-urna2 SensorUrna]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ServidorAcesso
{
    /// <summary>Builds a frame body: numbers big-endian, text in the system encoding.</summary>
    class Corpo
    {
        readonly List<byte> b = new List<byte>();
        public Corpo B(int v) { b.Add((byte)v); return this; }
        public Corpo U16(int v) { return B(v >> 8).B(v); }
        public Corpo U32(long v) { return U16((int)(v >> 16)).U16((int)v); }
        public Corpo U64(long v) { return U32(v >> 32).U32(v); }
        public Corpo Bytes(byte[] v) { b.AddRange(v); return this; }
        /// <summary>1-byte length, then the text.</summary>
        public Corpo Texto(string s) { byte[] t = Encoding.Default.GetBytes(s); return B(t.Length).Bytes(t); }
        /// <summary>2-byte length, then the text.</summary>
        public Corpo Texto16(string s) { byte[] t = Encoding.Default.GetBytes(s); return U16(t.Length).Bytes(t); }
        /// <summary>Text in a field of n bytes, filled with the given byte.</summary>
        public Corpo Fixo(string s, int n, byte enchimento)
        {
            byte[] t = Enumerable.Repeat(enchimento, n).ToArray();
            byte[] texto = Encoding.Default.GetBytes(s);
            Array.Copy(texto, t, Math.Min(n, texto.Length));
            return Bytes(t);
        }
        public byte[] ToArray() { return b.ToArray(); }
    }

    /// <summary>Reads a received frame's body, big-endian.</summary>
    class Leitor
    {
        readonly byte[] q;
        int p;
        public Leitor(byte[] quadro, int inicio) { q = quadro; p = inicio; }
        public int B() { return q[p++]; }
        public int U16() { return (B() << 8) | B(); }
        public short S16() { return (short)U16(); }
        public long U32() { return ((long)U16() << 16) | (uint)U16(); }
        public long U64() { return (U32() << 32) | U32(); }
        public byte[] Bytes(int n) { byte[] r = new byte[n]; Array.Copy(q, p, r, 0, n); p += n; return r; }
        public string Texto(int n) { return Encoding.Default.GetString(Bytes(n)).TrimEnd('\0'); }
        public int Restante { get { return q.Length - p; } }
    }

    /// <summary>A terminal of the device list: the manager, its reader (Id + 1), its output (Id + 2) and, with a bio technology, a biometric reader (Id + 3).</summary>
    class Terminal
    {
        public int Id, Bio, Urna;
        public string Ip, Tipo, Nome;
        public List<string[]> Propriedades = new List<string[]>();
        public int Leitor { get { return Id + 1; } }
        public int Saida { get { return Id + 2; } }
        public int LeitorBio { get { return Id + 3; } }
        public int Quantidade { get { return Bio > 0 ? 4 : 3; } }
    }

    static class Program
    {
        static readonly DateTime Epoca = new DateTime(1970, 1, 1);
        static readonly Terminal[] terminais =
        {
            new Terminal { Id = 10, Ip = "127.0.0.2", Tipo = "1", Nome = "COLETOR" },
            new Terminal { Id = 20, Ip = "127.0.0.3", Tipo = "2", Nome = "CATRACA" }
        };
        static string arquivoCartoes = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cartoes.txt");
        static readonly object envio = new object(), tela = new object();
        static NetworkStream fluxo;
        static DateTime ultimoEnvio;
        static byte numero;
        static volatile int pendente = -1;
        static readonly AutoResetEvent respondeu = new AutoResetEvent(false);
        static readonly SemaphoreSlim umComando = new SemaphoreSlim(1);

        const string Uso = "uso: ServidorAcesso.exe [porta] [-cartoes arquivo] [-ip1 ip] [-ip2 ip] [-alive segundos] [-prop1 Nome=Valor]... [-prop2 Nome=Valor]... [-bio1 tecnologia] [-bio2 tecnologia] [-tipo1 Tipo_Equipamento] [-tipo2 Tipo_Equipamento] [-urna1 SensorUrna] [-urna2 SensorUrna]";

        static int Main(string[] args)
        {
            int porta = 61000, alive = 30;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "-cartoes": arquivoCartoes = args[++i]; break;
                        case "-ip1": terminais[0].Ip = args[++i]; break;
                        case "-ip2": terminais[1].Ip = args[++i]; break;
                        case "-alive": alive = int.Parse(args[++i]); break;
                        case "-bio1": terminais[0].Bio = int.Parse(args[++i]); break;
                        case "-bio2": terminais[1].Bio = int.Parse(args[++i]); break;
                        case "-tipo1": terminais[0].Tipo = int.Parse(args[++i]).ToString(); break;
                        case "-tipo2": terminais[1].Tipo = int.Parse(args[++i]).ToString(); break;
                        case "-urna1": terminais[0].Urna = int.Parse(args[++i]); break;
                        case "-urna2": terminais[1].Urna = int.Parse(args[++i]); break;
                        case "-prop1":
                        case "-prop2":
                            string[] p = args[i + 1].Split(new[] { '=' }, 2);
                            terminais[args[i] == "-prop1" ? 0 : 1].Propriedades.Add(new[] { p[0], p[1] });
                            i++;
                            break;
                        default: porta = int.Parse(args[i]); break;
                    }
                }
            }
            catch (Exception)
            {
                Console.WriteLine(Uso);
                return 2;
            }
            var ouvinte = new TcpListener(IPAddress.Loopback, porta);
            ouvinte.Start();
            Escrever("ServidorAcesso em 127.0.0.1:" + porta + ", cartões em " + arquivoCartoes + "; \"help\" lista os comandos");
            new Thread(() => Aceitar(ouvinte)) { IsBackground = true }.Start();
            if (alive > 0)
            {
                new Thread(() =>
                {
                    while (true)
                    {
                        Thread.Sleep(alive * 1000);
                        if (fluxo != null) Comando(4, 6, new Corpo(), "M04_06 DriveAlive", "");
                    }
                }) { IsBackground = true }.Start();
            }
            string linha;
            while ((linha = Console.ReadLine()) != null)
            {
                string[] a = linha.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (a.Length == 0) continue;
                if (a[0] == "sair") return 0;
                try
                {
                    Digitado(a);
                }
                catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is OverflowException || ex is ArgumentException)
                {
                    Escrever("argumentos inválidos para \"" + a[0] + "\"; veja help");
                }
            }
            // Without a console (stdin closed) it goes on serving the driver.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        #region Ligação

        static void Aceitar(TcpListener ouvinte)
        {
            while (true)
            {
                TcpClient cliente = ouvinte.AcceptTcpClient();
                Escrever("driver conectado de " + cliente.Client.RemoteEndPoint);
                NetworkStream f = cliente.GetStream();
                lock (envio)
                {
                    if (fluxo != null) fluxo.Close();
                    fluxo = f;
                }
                new Thread(() => Receber(f)) { IsBackground = true }.Start();
            }
        }

        static void Receber(NetworkStream f)
        {
            try
            {
                while (true)
                {
                    byte[] tamanho = Ler(f, 4);
                    int total = (tamanho[0] << 24) | (tamanho[1] << 16) | (tamanho[2] << 8) | tamanho[3];
                    byte[] quadro = tamanho.Concat(Ler(f, total - 4)).ToArray();
                    try
                    {
                        Tratar(quadro);
                    }
                    catch (Exception ex)
                    {
                        Escrever("<< quadro ilegível (" + ex.Message + "): " + BitConverter.ToString(quadro));
                    }
                }
            }
            catch (Exception ex)
            {
                Escrever("driver desconectado (" + ex.Message + ")");
            }
            lock (envio)
            {
                if (fluxo == f) fluxo = null;
            }
            f.Close();
        }

        static byte[] Ler(NetworkStream f, int n)
        {
            byte[] b = new byte[n];
            for (int lido = 0, r; lido < n; lido += r)
            {
                r = f.Read(b, lido, n - lido);
                if (r <= 0) throw new EndOfStreamException("fim da ligação");
            }
            return b;
        }

        /// <summary>Sends one frame, at least 200 ms after the previous one (the driver works each message on its thread pool).</summary>
        static bool Enviar(byte n, int tipo, int codigo, byte[] corpo, string nome, string detalhe)
        {
            lock (envio)
            {
                if (fluxo == null)
                {
                    Escrever("nenhum driver conectado: " + nome + " não enviado");
                    return false;
                }
                TimeSpan espera = ultimoEnvio.AddMilliseconds(200) - DateTime.Now;
                if (espera > TimeSpan.Zero) Thread.Sleep(espera);
                byte[] quadro = new Corpo().U32(9 + corpo.Length).B(n).B(tipo).B(codigo).U16(9).Bytes(corpo).ToArray();
                try
                {
                    fluxo.Write(quadro, 0, quadro.Length);
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
                {
                    Escrever("falha ao enviar " + nome + ": " + ex.Message);
                    return false;
                }
                ultimoEnvio = DateTime.Now;
            }
            Escrever(">> " + nome + " #" + n + " " + detalhe);
            return true;
        }

        /// <summary>Sends a server command with the next message number and waits up to 20 s for the driver's reply.</summary>
        static void Comando(int tipo, int codigo, Corpo corpo, string nome, string detalhe)
        {
            umComando.Wait();
            try
            {
                numero = (byte)(numero % 255 + 1);
                byte n = numero;
                respondeu.Reset();
                pendente = n;
                if (Enviar(n, tipo, codigo, corpo.ToArray(), nome, detalhe) && !respondeu.WaitOne(20000))
                    Escrever("(sem resposta ao #" + n + " em 20 s)");
            }
            finally
            {
                pendente = -1;
                umComando.Release();
            }
        }

        static void Respondido(byte n)
        {
            if (pendente == n) respondeu.Set();
        }

        static void Escrever(string texto)
        {
            lock (tela)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + texto);
            }
        }

        #endregion

        #region Quadros recebidos

        static string Data(long segundos)
        {
            return Epoca.AddSeconds(segundos).ToString("dd/MM/yyyy HH:mm:ss");
        }

        static void Ack(byte n)
        {
            Enviar(n, 0, 0, new byte[0], "R00_00 Ack", "");
        }

        static void Tratar(byte[] q)
        {
            byte n = q[4];
            // M01_01 alone has a protocol byte (7) before type and code, and a 10-byte header.
            if (q[5] == 7 && q[6] == 1 && q[7] == 1)
            {
                Escrever("<< M01_01 Autenticacao #" + n + " driver=" + ((q[10] << 8) | q[11]) + " certificado=" + (q.Length - 12) + " bytes");
                Enviar(n, 1, 1, new Corpo().B(0).ToArray(), "R01_01 DriverAutenticado", "sem propriedades");
                return;
            }
            var l = new Leitor(q, 9);
            string chave = q[5] + "_" + q[6];
            switch (chave)
            {
                case "1_2":
                    Escrever("<< M01_02 SolicitaDispositivos #" + n);
                    Enviar(n, 0, 4, ListaDispositivos(), "R00_04 ListaDispositivos", string.Join("; ", terminais.Select(t =>
                        t.Nome + " " + t.Id + " ip=" + t.Ip + " Tipo_Equipamento=" + t.Tipo + " leitor=" + t.Leitor + (t.Urna != 0 ? " SensorUrna=" + t.Urna : "") + " saida=" + t.Saida +
                        string.Concat(t.Propriedades.Select(p => " " + p[0] + "=" + p[1])))));
                    break;
                case "0_0":
                    // R06_09 (collection counts) goes out as type 0 code 0 with a body.
                    Escrever("<< M00_00 Ack #" + n + (l.Restante >= 12 ? " R06_09 dispositivo=" + l.U32() + " eventosAcesso=" + l.U32() + " eventosAlarme=" + l.U32() : ""));
                    Respondido(n);
                    break;
                case "0_1":
                    Escrever("<< M00_01 Nack #" + n + " \"" + l.Texto(l.U16()) + "\" codigo=" + (l.Restante > 0 ? l.B() : 0));
                    Respondido(n);
                    break;
                case "0_3":
                    Escrever("<< R00_03 RecebidaAceita #" + n);
                    break;
                case "0_6":
                    Escrever("<< R00_06 Desconhecido #" + n);
                    Respondido(n);
                    break;
                case "0_7":
                    Escrever("<< R00_07 DriveAlive #" + n);
                    Respondido(n);
                    break;
                case "2_1":
                    Escrever("<< M02_01 NotificaAcesso #" + n + " leitor=" + l.U32() + " data=" + Data(l.U32()) + " gmt=" + l.S16() + " funcao=" + l.B() +
                        " direcao=" + l.B() + " online=" + l.B() + " cartao=" + l.U64() + " evento=" + l.B() + " nivel=" + l.B() + " faixaCredito=" + l.B() +
                        " atualizaCartao=" + l.B() + (l.Restante >= 21 ? " nsr=" + l.Texto(9) + " pis=" + l.Texto(12) : ""));
                    Ack(n);
                    break;
                case "2_2":
                case "2_5":
                    long leitor = l.U32();
                    string data = Data(l.U32());
                    int gmt = l.S16(), feriado = l.B();
                    long cartao = l.U64();
                    Escrever("<< " + (q[6] == 2 ? "M02_02 RequisicaoAcesso" : "M02_05 RequisicaoNaoValidaCartao") + " #" + n + " leitor=" + leitor + " data=" + data +
                        " gmt=" + gmt + " feriado=" + feriado + " cartao=" + cartao + " pessoa=\"" + l.Texto(l.Restante) + "\"");
                    if (q[6] == 2) ResponderAcesso(n, cartao);
                    break;
                case "3_4":
                    Escrever("<< M03_04 NotificaEvento #" + n + " dispositivo=" + l.U32() + " data=" + Data(l.U32()) + " gmt=" + l.S16() + " online=" + l.B() + " evento=" + l.B());
                    Ack(n);
                    break;
                case "3_5":
                    Escrever("<< M03_05 NotificaStatus #" + n + " dispositivo=" + l.U32() + " data=" + Data(l.U32()) + " gmt=" + l.S16() + " online=" + l.B() +
                        " percentual=" + l.B() + " recurso=" + l.B());
                    Ack(n);
                    break;
                case "4_4":
                    Escrever("<< M04_04 SolicitaDataHora #" + n);
                    long agora = (long)(DateTime.UtcNow - Epoca).TotalSeconds;
                    Enviar(n, 4, 4, new Corpo().U32(agora).ToArray(), "R04_04 RespostaDataHora", Data(agora) + " UTC");
                    break;
                case "5_17":
                    string pessoa = l.Texto(23);
                    long cartaoBio = l.U64();
                    int tecnologia = l.B(), quantidade = l.B();
                    var tamanhos = new List<byte[]>();
                    for (int i = 0; i < quantidade; i++) tamanhos.Add(l.Bytes(l.U16()));
                    Escrever("<< M05_17 CadastraBiometria #" + n + " pessoa=\"" + pessoa + "\" cartao=" + cartaoBio + " tecnologia=" + tecnologia +
                        " templates=" + quantidade + " (" + string.Join(", ", tamanhos.Select(t => t.Length + " bytes " + BitConverter.ToString(t, 0, Math.Min(4, t.Length)))) + ")");
                    Ack(n);
                    break;
                case "6_1":
                    var status = new List<string>();
                    for (int i = l.B(); i > 0; i--) status.Add(l.Texto(l.B()) + "=" + l.Texto(l.B()));
                    Escrever("<< R06_01 StatusDispositivo #" + n + " " + string.Join(" ", status));
                    Respondido(n);
                    break;
                case "6_8":
                    var saidas = new List<string>();
                    for (int i = l.B(); i > 0; i--) saidas.Add("dispositivo " + l.B() + " status " + l.B());
                    Escrever("<< R06_08 StatusSaida #" + n + " " + string.Join("; ", saidas));
                    Respondido(n);
                    break;
                default:
                    Escrever("<< " + chave + " #" + n + " " + BitConverter.ToString(q, 9));
                    break;
            }
        }

        /// <summary>Card file lines: number, return code, display message (see cartoes.txt).</summary>
        static List<string[]> Cartoes()
        {
            if (!File.Exists(arquivoCartoes)) return new List<string[]>();
            return File.ReadAllLines(arquivoCartoes)
                .Where(linha => linha.Trim() != "" && !linha.TrimStart().StartsWith("#"))
                .Select(linha => linha.Trim().Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries))
                .Select(c => new[] { c[0], c[1], c.Length > 2 ? c[2].Trim() : "" }).ToList();
        }

        /// <summary>R02_02 as RespostaAcesso reads it: 1 permit / 17 not found / the card's code.</summary>
        static void ResponderAcesso(byte n, long cartao)
        {
            // Access is decided only by a lookup in the card file, which is read again on each
            // request, rather than by any person, schedule or level rules. A card whose number is
            // not listed gets 17. A card that is listed gets the code from its second column. The
            // person type sent back is fixed at 1, whatever the card. A missing card file gives an
            // empty list, so every card is answered with 17, and a number in the file that is not
            // an integer makes long.Parse throw.
            string[] c = Cartoes().FirstOrDefault(a => long.Parse(a[0]) == cartao);
            int sub = c == null ? 17 : int.Parse(c[1]);
            // tipoRetorno, subRetorno, person type 1 (employee), no smart-card items.
            var r = new Corpo().B(sub == 1 ? 1 : 0).B(sub).B(1).U16(0);
            long hoje = (long)(DateTime.UtcNow.Date - Epoca).TotalMilliseconds;
            if (sub == 1) r.Fixo(c[2], 32, (byte)' ').B(0).B(0).B(0).B(0); // message, level, credit band, check bio, search
            else if (sub == 4) r.U64(hoje);                                    // end of validity
            else if (sub == 6) r.U64(hoje).U64(hoje + 7 * 86400000L);          // leave from, to
            Enviar(n, 2, 2, r.ToArray(), "R02_02 RespostaValidacao", "cartao=" + cartao + " subRetorno=" + sub +
                (c == null ? " (cartão não encontrado)" : sub == 1 ? " permitido \"" + c[2] + "\"" : " negado"));
        }

        #endregion

        #region Lista de dispositivos

        static byte[] ListaDispositivos()
        {
            // No bio technologies; three or four devices per terminal; no actuations at the end.
            var c = new Corpo().B(0).U16(terminais.Sum(t => t.Quantidade));
            foreach (Terminal t in terminais) Dispositivos(c, t);
            return c.B(0).ToArray();
        }

        static void Cabecalho(Corpo c, int id, int gerenciador, string descricao, int categoria, List<string[]> propriedades)
        {
            c.U32(id).U32(gerenciador).Texto(descricao).B(categoria).B(propriedades.Count);
            foreach (string[] p in propriedades) c.Texto(p[0]).Texto16(p[1]);
        }

        /// <summary>A terminal (category 1), its reader (3) and output (5), as R00_04 and M05_33 carry them.</summary>
        static void Dispositivos(Corpo c, Terminal t)
        {
            var propriedades = new List<string[]> { new[] { "Tipo_Equipamento", t.Tipo } };
            propriedades.AddRange(t.Propriedades);
            Cabecalho(c, t.Id, 0, t.Nome, 1, propriedades);
            foreach (string parte in t.Ip.Split('.')) c.B(int.Parse(parte));
            c.Texto("").Texto("").Texto("").Texto("EMPRESA TESTE").Texto("");    // CNPJ, CPF, CEI, company, place
            int gmt = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
            // serial, default message, GMT minutes, DST start and end, tempoBurla, card mask, 4 skipped, keypad lock
            c.Texto("SERIE" + t.Id).Texto("BEM VINDO").U16(gmt).U64(0).U64(0).U32(0).Texto("").U32(0).B(0);
            // Access messages per event: the permit default, card not found, and each refusal of the card file.
            var mensagens = new SortedDictionary<int, string> { { 1, "ACESSO LIBERADO" }, { 17, "CARTAO NAO ENCONTRADO" } };
            foreach (string[] cartao in Cartoes())
                if (cartao[1] != "1" && cartao[2] != "") mensagens[int.Parse(cartao[1])] = cartao[2];
            c.U16(mensagens.Count);
            foreach (var m in mensagens) c.U16(m.Key).Texto(m.Value).B(1).B(0);   // event, text, show date, show card

            Cabecalho(c, t.Leitor, t.Id, "LEITOR " + t.Nome, 3, new List<string[]>());
            // reader 1, levels 1 -> 2, both directions, no checks, no escort, reader type 1, proximity (2),
            // no antidupla, no bio, no credit, display, the ballot-box sensor (-urna) and its time
            c.B(1).U16(1).U16(2).B(0).U16(0).B(0).B(0).B(1).B(2).U16(0).B(0).B(0).B(0).B(0).B(1).U32(t.Urna).U32(0);
            c.U32(2).B(1).B(0).B(4).B(0);   // person types: 1 employee and 4 visitor, both directions

            Cabecalho(c, t.Saida, t.Id, "SAIDA " + t.Nome, 5, new List<string[]>());
            c.U32(1).B(0);   // output 1, default off

            if (t.Bio == 0) return;
            Cabecalho(c, t.LeitorBio, t.Id, "BIO " + t.Nome, 3, new List<string[]>());
            // reader 2, as the card reader but biometric (4): identification (0), the bio technology, security level 5
            c.B(2).U16(1).U16(2).B(0).U16(0).B(0).B(0).B(1).B(4).U16(0).B(0).B(t.Bio).B(5).B(0).B(1).U32(0).U32(0);
            c.U32(2).B(1).B(0).B(4).B(0);
        }

        #endregion

        #region Comandos digitados

        const string Ajuda =
@"comandos (um de cada vez; o servidor espera a resposta do driver até 20 s):
  cartoes <disp> [substitui] <cartao>...     M05_03 lista de cartões (acrescenta; substitui = troca toda a lista)
  excluircartoes <disp> <cartao>...           M05_06 exclui cartões
  senhas <disp> [substitui] <cartao>:<senha>...  M05_39 senhas (MD5 da senha com 6 dígitos, como o teclado)
  excluirsenhas <disp> <cartao>...            M05_40 exclui senhas
  bloquear <disp> | desbloquear <disp>        M06_02 / M06_03
  emergencia <disp> on|off                    M06_04 / M06_05
  liberar <saida> | desabilitar <saida>       M06_06 libera a saída / M06_07 desabilita
  statussaida <disp> | status <disp>          M06_08 status das saídas / M06_01 status do equipamento
  relogio <disp>                              M04_01 acerta o relógio do equipamento
  feriados <disp> <dd/mm/aaaa>...             M05_02 feriados
  excluirferiados <disp>                      M05_05 exclui os feriados
  coletar <disp> [<dd/mm/aaaa> <dd/mm/aaaa>]  M06_09 coleta de eventos (padrão: últimos 30 dias)
  atualizar <disp>                            M05_33 reenvia o terminal, seu leitor e sua saída
  remover <id>...                             M05_33 exclusão de dispositivos
  timeout <leitor>                            M02_03 timeout do autorizador
  bio <disp> <tecnologia> [substitui] <cartao>...  M05_36 dois templates por cartão (tecnologia 1: 256 bytes, 7: 404, 8: 498)
  excluirbio <disp> [<cartao>...]             M05_37 exclui templates (sem cartões: todos)
  coletarbio <disp>                           M06_17 coleta de templates
  alive                                       M04_06
  help | sair";

        static void Digitado(string[] a)
        {
            Func<int, long> N = i => long.Parse(a[i]);
            string detalhe = string.Join(" ", a.Skip(1));
            bool substitui = a.Length > 2 && a[2] == "substitui";
            var c = new Corpo();
            switch (a[0])
            {
                case "help":
                    Escrever(Ajuda + "\ndispositivos: " + string.Join("; ", terminais.Select(t => t.Nome + " " + t.Id + " (" + t.Ip + ") Tipo_Equipamento " + t.Tipo + " leitor " + t.Leitor + (t.Urna != 0 ? " SensorUrna " + t.Urna : "") + " saida " + t.Saida + (t.Bio > 0 ? " leitor bio " + t.LeitorBio + " tecnologia " + t.Bio : ""))));
                    break;
                case "alive": Comando(4, 6, c, "M04_06 DriveAlive", ""); break;
                case "relogio": Comando(4, 1, c.U32(N(1)), "M04_01 SolicitaDataHora", detalhe); break;
                case "status": Comando(6, 1, c.U32(N(1)), "M06_01 SolicitaStatus", detalhe); break;
                case "bloquear": Comando(6, 2, c.U32(N(1)), "M06_02 BloqueiaDispositivo", detalhe); break;
                case "desbloquear": Comando(6, 3, c.U32(N(1)), "M06_03 DesbloqueiaDispositivo", detalhe); break;
                case "emergencia":
                    if (a[2] != "on" && a[2] != "off") throw new FormatException();
                    Comando(6, a[2] == "on" ? 4 : 5, c.U32(N(1)), a[2] == "on" ? "M06_04 AtivaEmergencia" : "M06_05 DesativaEmergencia", a[1]);
                    break;
                case "liberar": Comando(6, 6, c.U32(N(1)), "M06_06 LiberarAcesso", detalhe); break;
                case "desabilitar": Comando(6, 7, c.U32(N(1)), "M06_07 Disable_Digital_Output", detalhe); break;
                case "statussaida": Comando(6, 8, c.U32(N(1)), "M06_08 StatusSaida", detalhe); break;
                case "coletarbio": Comando(6, 17, c.U32(N(1)), "M06_17 ColetaBio", detalhe); break;
                case "excluirferiados": Comando(5, 5, c.U32(N(1)), "M05_05 ExcluirFeriados", detalhe); break;
                case "timeout": Comando(2, 3, c.U32(N(1)), "M02_03 TimeoutAutorizador", detalhe); break;
                case "cartoes":
                    {
                        // tipoLista 0 (add), parcial (1 replaces the whole list), device, cards: number, proximity, released, no text
                        long[] cartoes = a.Skip(substitui ? 3 : 2).Select(long.Parse).ToArray();
                        c.B(0).B(substitui ? 1 : 0).U32(N(1)).U32(cartoes.Length);
                        foreach (long cartao in cartoes) c.U64(cartao).B(2).B(0).Texto("");
                        Comando(5, 3, c, "M05_03 ListaCartoes", detalhe);
                        break;
                    }
                case "excluircartoes":
                case "excluirsenhas":
                    {
                        long[] cartoes = a.Skip(2).Select(long.Parse).ToArray();
                        c.U32(N(1)).U32(cartoes.Length);
                        foreach (long cartao in cartoes) c.U64(cartao);
                        if (a[0] == "excluircartoes") Comando(5, 6, c, "M05_06 DeleteCartoes", detalhe);
                        else Comando(5, 40, c, "M05_40 DeletaListaSenhas", detalhe);
                        break;
                    }
                case "senhas":
                    {
                        // first byte read as "temMais" and passed on as overwrite; then the device; each card and the MD5 of its password
                        string[][] senhas = a.Skip(substitui ? 3 : 2).Select(s => s.Split(':')).ToArray();
                        c.B(substitui ? 1 : 0).U32(N(1)).U32(senhas.Length);
                        using (MD5 md5 = MD5.Create())
                            foreach (string[] s in senhas) c.U64(long.Parse(s[0])).Bytes(md5.ComputeHash(Encoding.UTF8.GetBytes(s[1].PadLeft(6, '0'))));
                        Comando(5, 39, c, "M05_39 ListaSenhasPessoas", detalhe);
                        break;
                    }
                case "feriados":
                    {
                        DateTime[] datas = a.Skip(2).Select(Dia).ToArray();
                        c.U32(N(1)).U32(datas.Length);
                        foreach (DateTime d in datas) c.U64((long)(d - Epoca).TotalSeconds);
                        Comando(5, 2, c, "M05_02 ListaFeriados", detalhe);
                        break;
                    }
                case "coletar":
                    {
                        DateTime inicio = a.Length > 3 ? Dia(a[2]) : DateTime.UtcNow.AddDays(-30), fim = a.Length > 3 ? Dia(a[3]) : DateTime.UtcNow;
                        // device, start and end (s), NSR start and end
                        c.U32(N(1)).U32((long)(inicio - Epoca).TotalSeconds).U32((long)(fim - Epoca).TotalSeconds).U64(0).U64(0);
                        Comando(6, 9, c, "M06_09 ColetaEventos", detalhe);
                        break;
                    }
                case "atualizar":
                    {
                        Terminal t = terminais.First(x => x.Id == N(1));
                        Dispositivos(c.B(1).U16(t.Quantidade), t);
                        Comando(5, 33, c, "M05_33 AtualizaListaDispositivo", detalhe);
                        break;
                    }
                case "remover":
                    {
                        long[] ids = a.Skip(1).Select(long.Parse).ToArray();
                        c.B(2).U16(ids.Length);
                        foreach (long id in ids) c.U32(id);
                        Comando(5, 33, c, "M05_33 AtualizaListaDispositivo (exclusão)", detalhe);
                        break;
                    }
                case "bio":
                    {
                        int tecnologia = (int)N(2);
                        bool sobrescreve = a.Length > 3 && a[3] == "substitui";
                        long[] cartoes = a.Skip(sobrescreve ? 4 : 3).Select(long.Parse).ToArray();
                        // overwrite, device, persons: 23-byte code, cards, technologies (technology, level, templates)
                        c.B(sobrescreve ? 1 : 0).U32(N(1)).U32(cartoes.Length);
                        foreach (long cartao in cartoes)
                        {
                            c.Fixo(cartao.ToString(), 23, 0).U32(1).U64(cartao).B(1).B(tecnologia).B(5).B(2);
                            for (int k = 0; k < 2; k++)
                            {
                                byte[] template = Template(tecnologia, cartao, k);
                                c.U16(template.Length).Bytes(template);
                                detalhe += (k == 0 ? " [" + cartao + ": " : ", ") + template.Length + " bytes " + BitConverter.ToString(template, 0, 4) + (k == 1 ? "]" : "");
                            }
                        }
                        Comando(5, 36, c, "M05_36 AtualizaInsereBio", detalhe);
                        break;
                    }
                case "excluirbio":
                    {
                        long[] cartoes = a.Skip(2).Select(long.Parse).ToArray();
                        c.U32(N(1)).U32(cartoes.Length);
                        foreach (long cartao in cartoes) c.Fixo(cartao.ToString(), 23, 0).U32(1).U64(cartao);
                        Comando(5, 37, c, "M05_37 ExcluiBiometria", detalhe);
                        break;
                    }
                default:
                    Escrever("comando desconhecido \"" + a[0] + "\"; veja help");
                    break;
            }
        }

        static DateTime Dia(string texto)
        {
            return DateTime.ParseExact(texto, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>A template of the size the driver accepts for the technology, filled from the card number.</summary>
        static byte[] Template(int tecnologia, long cartao, int k)
        {
            // The templates hold no biometric data, only sized bytes. They are filled by a Random
            // seeded with cartao * 31 + k, so the same card and index always give the same bytes.
            // The last byte is set to 1, and for technology 7 the fourth byte is set to 3. Any
            // technology other than 1, 7 or 8 gets 400 bytes.
            byte[] t = new byte[tecnologia == 1 ? 256 : tecnologia == 7 ? 404 : tecnologia == 8 ? 498 : 400];
            new Random((int)(cartao * 31 + k)).NextBytes(t);
            t[t.Length - 1] = 1;
            if (tecnologia == 7) t[3] = 3;
            return t;
        }

        #endregion
    }
}
