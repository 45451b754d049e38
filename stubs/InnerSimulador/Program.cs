/*
 * InnerSimulador: stand-in for the Inner access terminals (the card readers, keypads, relays and
 * turnstiles) that the Driver Acesso service drives; a device, not part of the project.
 *
 * One process plays one or more terminals. Each listens on its own loopback IP (127.0.0.x, the IPs
 * of the server's device list) at the Inner port and speaks the frame format that ComunicacaoInner
 * (DriverAcessoServiceAcesso/src/ComunicacaoInner.cs) defines at the top of its file: it
 * carries out and answers each command, answers the reads (firmware, stored record count,
 * turnstile sensors, status), prints what it was told (display, relays, lights, beeps, turnstile
 * release, lists, clock, configuration) and sends the events a person causes, typed on stdin.
 * Offline (typed, before the driver configures it online, or with no word from the driver for the
 * on/off time it was given) it decides cards by the list it received and keeps the records; once
 * the driver sends the on/off change (114) it hands them over one by one, each after the ack.
 * With --bio it has a biometric board of that technology (firmware byte 7): it keeps the templates
 * the driver sends (121/131), answers the board requests (0x78: model, version, user count, user
 * list, a user's templates, delete one, delete all) and returns the kept templates when asked;
 * a finger placed on it (digital) is identified against the kept templates and read as origin 0x0C.
 *
 *   InnerSimulador.exe [--porta 3570] [--versao 5.1] [--linha 0] [--bio 7] 127.0.0.2 [127.0.0.3 ...]
 *
 * Typed actions (terminal = its IP or its position, 1 for the first): see Ajuda() below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace InnerSimulador
{
    class Program
    {
        static readonly List<Terminal> terminais = new List<Terminal>();

        static int Main(string[] args)
        {
            int porta = 3570;
            byte linha = 0, versaoAlta = 5, versaoBaixa = 1, bio = 0;
            List<string> ips = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--porta") porta = int.Parse(args[++i]);
                else if (args[i] == "--linha") linha = byte.Parse(args[++i]);
                else if (args[i] == "--bio") bio = byte.Parse(args[++i]);
                else if (args[i] == "--versao")
                {
                    string[] v = args[++i].Split('.');
                    versaoAlta = byte.Parse(v[0]);
                    versaoBaixa = byte.Parse(v[1]);
                }
                else ips.Add(args[i]);
            }
            if (ips.Count == 0)
            {
                Console.Error.WriteLine("uso: InnerSimulador.exe [--porta 3570] [--versao 5.1] [--linha 0] [--bio 7] 127.0.0.2 [127.0.0.3 ...]");
                return 1;
            }
            foreach (string ip in ips)
            {
                Terminal t = new Terminal(ip, porta, new byte[] { linha, 0, 0, versaoAlta, versaoBaixa, 0, 0, bio });
                terminais.Add(t);
                t.Conectar();
            }
            Ajuda();
            string lida;
            while ((lida = Console.ReadLine()) != null)
            {
                try
                {
                    if (!Executar(lida.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
                        return 0;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("erro: " + ex.Message);
                }
            }
            // Without a console (stdin closed) the terminals keep running until the process is ended.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static void Ajuda()
        {
            Console.WriteLine("ações: cartao <terminal> <leitor 1|2> <número> [entrada|saida] | teclado <terminal> <dígitos>[#] | entrada|saida|funcao <terminal>");
            Console.WriteLine("       gira <terminal> [entrada|saida] | naogira <terminal> | urna <terminal> | digital <terminal> <cartão> [entrada|saida] (--bio)");
            Console.WriteLine("       desconectar <terminal> (off-line, guarda os registros) | conectar <terminal> | estado | sair");
        }

        static bool Executar(string[] p)
        {
            if (p.Length == 0) return true;
            switch (p[0])
            {
                case "cartao": Buscar(p[1]).Cartao(int.Parse(p[2]), p[3], p.Length > 4 ? p[4] : ""); break;
                case "teclado": Buscar(p[1]).Teclado(p[2]); break;
                case "entrada": Buscar(p[1]).Tecla(0x42, "ENTRADA"); break;
                case "saida": Buscar(p[1]).Tecla(0x43, "SAÍDA"); break;
                case "funcao": Buscar(p[1]).Tecla(0x41, "FUNÇÃO"); break;
                case "gira": Buscar(p[1]).Girar(p.Length < 3 || p[2] != "saida"); break;
                case "naogira": Buscar(p[1]).NaoGirar(); break;
                case "urna": Buscar(p[1]).Urna(); break;
                case "digital": Buscar(p[1]).Digital(p[2], p.Length > 3 ? p[3] : ""); break;
                case "desconectar": Buscar(p[1]).Desconectar(); break;
                case "conectar": Buscar(p[1]).Conectar(); break;
                case "estado": foreach (Terminal t in terminais) t.Estado(); break;
                case "sair": return false;
                default: Ajuda(); break;
            }
            return true;
        }

        static Terminal Buscar(string nome)
        {
            int posicao;
            if (int.TryParse(nome, out posicao) && posicao >= 1 && posicao <= terminais.Count)
                return terminais[posicao - 1];
            Terminal t = terminais.Find(a => a.IP == nome);
            if (t == null) throw new ArgumentException("terminal " + nome + " não existe");
            return t;
        }
    }

    /// <summary>
    /// One terminal: its listener, the driver's connection, what it was configured with and the
    /// records it keeps while offline. Every change happens under lock (this).
    /// </summary>
    class Terminal
    {
        // Frame types and event kinds of ComunicacaoInner.
        const byte STX = 0x02, COMANDO = 0x43, LEITURA = 0x51, RESPOSTA = 0x52, EVENTO = 0x45, ACK = 0x4B;
        const byte BILHETE = 0x01, BILHETE_OFFLINE = 0x02, BIO = 0x03;
        // Reads the driver asks for (the codes its states pass to ReceberDados).
        const byte LER_FIRMWARE = 0xFA, LER_QUANTIDADE = 0xEB, LER_SENSORES = 0xD0, LER_STATUS = 0xD9;
        const byte LER_RESPOSTA_BIO = 220, LER_RESPOSTA_BIO_NOVA = 240, LER_USUARIOS_BIO = 222, LER_TEMPLATE = 0xE7, LER_TEMPLATE_EMULADO = 0xDD;

        public readonly string IP;
        readonly int porta;
        readonly byte[] firmware;
        TcpListener escuta;
        TcpClient cliente;
        NetworkStream fluxo;

        byte modo;                       // config 100 byte 0: 0 offline, 1 online
        bool controlaLista;              // config 100 byte 13
        byte digitos = 14;               // config 100 byte 14: card digits of the list
        byte[] leitores = new byte[2];   // config 100 bytes 7 and 8: what readers 1 and 2 do
        byte sensorBio;                  // config 100 byte 45: what the biometric sensor does (10 entry, 11 exit)
        bool padraoBrimeno;              // config 100 bytes 9 and 10 (company) both 0xFF: card standard Brimeno
        int tempoMudanca;                // 114 byte 1: seconds without the driver before going offline
        DateTime ultimoContato = DateTime.Now;
        TimeSpan ajusteRelogio;
        readonly HashSet<string> lista = new HashSet<string>();
        byte[] metadeLista = new byte[0];
        readonly List<byte[]> registros = new List<byte[]>();
        bool entregando, aguardandoAck;
        string liberado = "";            // "catraca" after 0x10/0x17/0x18/0x19, "rele" after 0x01/0x02
        byte giroLiberado;               // 0x17 or 0x18 when the arm was released one way only, 0 both ways
        bool urnaAberta;                 // relay 2 opens the card urn until a card falls in
        byte[] sensores = new byte[3];   // turnstile sensors read by 0xD0: 1 while the arm is free, 0 once it turned on that side
        string ultimoCartao = "0";
        // Biometric board: templates by user (card without leading zeros), the last request whose
        // answer is read (1 model, 2 version, 3 user count), what the next reads return, and the
        // event that answers the command being carried out.
        readonly SortedDictionary<string, List<byte[]>> templates = new SortedDictionary<string, List<byte[]>>();
        byte requisicaoBio;
        byte[] paginaUsuarios = new byte[0], pacoteTemplate = new byte[0], eventoBio;

        public Terminal(string ip, int porta, byte[] firmware)
        {
            IP = ip;
            this.porta = porta;
            this.firmware = firmware;
        }

        void Escrever(string texto)
        {
            Console.WriteLine("[" + IP + "] " + texto);
        }

        #region Conexão
        public void Conectar()
        {
            lock (this)
            {
                if (escuta != null) return;
                escuta = new TcpListener(IPAddress.Parse(IP), porta);
                escuta.Start();
                new Thread(Aceitar) { IsBackground = true }.Start(escuta);
                Escrever("escutando na porta " + porta + (registros.Count > 0 ? ", " + registros.Count + " registros guardados" : ""));
            }
        }

        public void Desconectar()
        {
            lock (this)
            {
                if (escuta != null) escuta.Stop();
                escuta = null;
                if (cliente != null) cliente.Close();
                cliente = null;
                fluxo = null;
                modo = 0;
                Escrever("off-line: sem comunicação, os registros ficam guardados");
            }
        }

        void Aceitar(object o)
        {
            TcpListener l = (TcpListener)o;
            try
            {
                while (true)
                {
                    TcpClient c = l.AcceptTcpClient();
                    c.NoDelay = true;
                    lock (this)
                    {
                        if (cliente != null) cliente.Close();
                        cliente = c;
                        fluxo = c.GetStream();
                        aguardandoAck = false;
                        ultimoContato = DateTime.Now;
                    }
                    Escrever("driver conectado");
                    new Thread(Receber) { IsBackground = true }.Start(c);
                }
            }
            catch (SocketException)
            {
                // The listener was stopped (desconectar).
            }
        }

        void Receber(object o)
        {
            TcpClient c = (TcpClient)o;
            NetworkStream f = c.GetStream();
            try
            {
                while (true)
                {
                    if (Ler(f, 1)[0] != STX) continue;
                    byte[] cab = Ler(f, 8);
                    int tamanho = (cab[4] << 24) | (cab[5] << 16) | (cab[6] << 8) | cab[7];
                    byte[] dados = Ler(f, tamanho);
                    byte verificador = Ler(f, 1)[0];
                    byte calculado = 0;
                    foreach (byte b in cab.Concat(dados)) calculado ^= b;
                    if (verificador != calculado)
                    {
                        Escrever("quadro com verificador incorreto descartado");
                        continue;
                    }
                    lock (this)
                    {
                        if (cliente != c) return;
                        ultimoContato = DateTime.Now;
                        Tratar(cab[0], cab[1], cab[2], cab[3], dados);
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (this)
            {
                if (cliente == c)
                {
                    cliente = null;
                    fluxo = null;
                    aguardandoAck = false;
                    Escrever("driver desconectado");
                }
            }
        }

        static byte[] Ler(NetworkStream f, int n)
        {
            byte[] b = new byte[n];
            for (int lido = 0; lido < n; )
            {
                int r = f.Read(b, lido, n - lido);
                if (r <= 0) throw new System.IO.EndOfStreamException();
                lido += r;
            }
            return b;
        }

        void Enviar(byte tipo, byte sequencia, byte cmd, byte[] dados)
        {
            if (fluxo == null) return;
            byte[] q = new byte[10 + dados.Length];
            q[0] = STX;
            q[1] = tipo;
            q[2] = sequencia;
            q[3] = cmd;
            q[5] = (byte)(dados.Length >> 24);
            q[6] = (byte)(dados.Length >> 16);
            q[7] = (byte)(dados.Length >> 8);
            q[8] = (byte)dados.Length;
            Array.Copy(dados, 0, q, 9, dados.Length);
            for (int i = 1; i < q.Length - 1; i++) q[q.Length - 1] ^= q[i];
            try
            {
                fluxo.Write(q, 0, q.Length);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region O que o driver manda
        void Tratar(byte tipo, byte sequencia, byte cmd, byte extra, byte[] dados)
        {
            if (tipo == COMANDO)
            {
                eventoBio = null;
                try
                {
                    Comando(cmd, extra, dados);
                }
                catch (Exception)
                {
                    Escrever("comando " + cmd + " com dados inesperados: " + dados.Length + " bytes");
                }
                Enviar(RESPOSTA, sequencia, cmd, new byte[0]);
                if (cmd == 114)
                {
                    entregando = true;
                    EntregarProximo();
                }
                else if (eventoBio != null)
                {
                    // The board answers by event: result, then what the request returns.
                    Enviar(EVENTO, 0, BIO, eventoBio.Concat(new byte[15]).Take(15).ToArray());
                }
            }
            else if (tipo == LEITURA)
            {
                int tamanho = (dados[0] << 24) | (dados[1] << 16) | (dados[2] << 8) | dados[3];
                Enviar(RESPOSTA, sequencia, cmd, Leitura(cmd, tamanho));
            }
            else if (tipo == ACK && aguardandoAck)
            {
                registros.RemoveAt(0);
                aguardandoAck = false;
                Escrever("registro entregue (restam " + registros.Count + ")");
                EntregarProximo();
            }
        }

        void Comando(byte cmd, byte extra, byte[] d)
        {
            switch (cmd)
            {
                case 0x01: case 0x02: Escrever("relé " + cmd + " acionado"); liberado = "rele"; sensores = new byte[] { 1, 1, 0 }; urnaAberta |= cmd == 0x02; break;
                case 0x04: case 0x05: Escrever("relé " + (cmd - 3) + " mantido acionado"); break;
                case 0x06: case 0x07: Escrever("relé " + (cmd - 5) + " desligado"); break;
                case 0x08: Escrever("bip curto"); break;
                case 0x09: Escrever("bip longo"); break;
                case 0x0E: Escrever("luz verde acesa"); break;
                case 0x0F: Escrever("luz verde apagada"); break;
                case 0x1B: Escrever("luz vermelha acesa"); break;
                case 0x1C: Escrever("luz vermelha apagada"); break;
                case 0x10: case 0x19: Escrever("catraca liberada nos dois sentidos"); liberado = "catraca"; giroLiberado = 0; break;
                case 0x17: case 0x18: Escrever("catraca liberada num sentido (" + cmd + ")"); liberado = "catraca"; giroLiberado = cmd; break;
                case 0x1A: break; // ping
                case 100: Configuracao(d); break;
                case 104: Escrever("display: [" + Texto(d, 0, 16) + "] [" + Texto(d, 16, 16) + "]"); break;
                case 106: Escrever("mensagens off-line: entrada [" + Texto(d, 0, 32) + "] saída [" + Texto(d, 32, 32) + "] padrão [" + Texto(d, 64, 32) + "]"); break;
                case 107: Escrever("entradas: " + d[0] + " dígitos, eco " + d[1] + ", formas 0x" + d[2].ToString("X2") + ", tempo " + d[3] + " s, cursor " + d[4]); break;
                case 108: Escrever("sinalização (108): " + (d[0] == 0 ? "desligada" : "ligada")); break;
                case 110: ListaBrimeno(d); break;
                case 115: ListaLivre(d); break;
                case 136:
                    metadeLista = extra == 0 ? d : metadeLista.Concat(d).ToArray();
                    if (extra == 1) ListaLivre(metadeLista);
                    else Escrever("lista de acesso: primeira metade, " + d.Length + " bytes");
                    break;
                case 114:
                    tempoMudanca = d[1];
                    Escrever("mudança on/off: off-line após " + d[1] + " s sem o driver; mensagens [" + Texto(d, 8, 32) + "] [" + Texto(d, 40, 32) + "]");
                    break;
                case 0x86: Escrever("mensagens de apresentação: " + d.Length + " bytes [" + Texto(d, 0, Math.Min(32, d.Length)) + "]"); break;
                case 117:
                    DateTime hora = new DateTime(2000 + d[2], d[1], d[0], d[3], d[4], d[5]);
                    ajusteRelogio = hora - DateTime.Now;
                    Escrever("relógio acertado: " + hora.ToString("dd/MM/yyyy HH:mm:ss"));
                    break;
                case 124: case 129: case 137: Escrever("lista de usuários sem digital: " + d.Length + " bytes"); break;
                case 125: Escrever("chave do cartão: tipo " + d[1] + ", bloco " + d[2]); break;
                case 128: Escrever("funções: " + string.Join(",", d.Select((b, i) => b == 0 ? null : i.ToString()).Where(s => s != null))); break;
                case 0x97: Escrever("arquivo TLM: " + d.Length + " bytes"); break;
                case 0x78: RequisicaoBio(d); break;
                case 0x79: case 0x83: GravarTemplates(d); break;
                default: Escrever("comando " + cmd + ": " + d.Length + " bytes"); break;
            }
        }

        void Configuracao(byte[] d)
        {
            modo = d[0];
            controlaLista = d[13] == 1;
            digitos = d[14];
            leitores = new byte[] { d[7], d[8] };
            sensorBio = d.Length > 45 ? d[45] : (byte)0;
            padraoBrimeno = d[9] == 0xFF && d[10] == 0xFF;
            if (modo == 1) entregando = false;
            Escrever("configuração: modo " + (modo == 1 ? "on-line" : "off-line") + ", teclado " + d[1] + ", acionamentos " + d[2] + "/" + d[3]
                + " (" + d[4] + " s/" + d[5] + " s), formato " + d[6] + ", leitores " + d[7] + "/" + d[8] + ", lista " + d[13] + ", " + d[14] + " dígitos" + (padraoBrimeno ? ", padrão Brimeno" : ""));
        }

        /// <summary>Command 110: records of 3 bytes, card as 16-bit little-endian and 0x65; 0xFF fills.</summary>
        void ListaBrimeno(byte[] d)
        {
            lista.Clear();
            for (int i = 0; i + 2 < d.Length && !(d[i] == 0xFF && d[i + 1] == 0xFF); i += 3)
                lista.Add((d[i] | (d[i + 1] << 8)).ToString());
            Escrever("lista de acesso (padrão Brimeno): " + lista.Count + " cartões " + Amostra());
        }

        /// <summary>Commands 115/136: an optional 2-byte size, then BCD records of digitos/2 bytes and 0x65.</summary>
        void ListaLivre(byte[] d)
        {
            lista.Clear();
            int r = digitos / 2 + 1;
            int inicio = d.Length > r + 1 && d[r - 1] != 0x65 && d[r + 1] == 0x65 ? 2 : 0;
            for (int i = inicio; i + r <= d.Length && d[i + r - 1] == 0x65; i += r)
            {
                StringBuilder cartao = new StringBuilder();
                for (int j = i; j < i + r - 1; j++) cartao.Append(d[j].ToString("X2"));
                lista.Add(Normalizar(cartao.ToString()));
            }
            Escrever("lista de acesso: " + lista.Count + " cartões " + Amostra());
        }

        string Amostra()
        {
            return "(" + string.Join(", ", lista.Take(5)) + (lista.Count > 5 ? ", ..." : "") + ")";
        }

        byte[] Leitura(byte cmd, int tamanho)
        {
            switch (cmd)
            {
                case LER_FIRMWARE:
                    Escrever("firmware pedido: versão " + firmware[3] + "." + firmware[4] + ", linha " + firmware[0]);
                    return firmware;
                case LER_QUANTIDADE:
                    Escrever("quantidade de registros pedida: " + registros.Count);
                    return new byte[] { (byte)(registros.Count >> 8), (byte)registros.Count };
                case LER_SENSORES:
                    return (byte[])sensores.Clone();
                case LER_STATUS:
                    return Data();
                case LER_RESPOSTA_BIO: case LER_RESPOSTA_BIO_NOVA:
                    return RespostaBio(tamanho);
                case LER_USUARIOS_BIO:
                    return Ajustar(paginaUsuarios, tamanho);
                case LER_TEMPLATE: case LER_TEMPLATE_EMULADO:
                    return Ajustar(pacoteTemplate, tamanho);
                default:
                    Escrever("leitura " + cmd + " de " + tamanho + " bytes");
                    return new byte[tamanho];
            }
        }

        /// <summary>
        /// Board request (17 bytes as the driver's ItemRequisicaoBio: [0] code, [1..16] parameters;
        /// the user id in ASCII). Model, version and count are answered through the response read
        /// (220/240); the others by event.
        /// </summary>
        void RequisicaoBio(byte[] d)
        {
            string usuario = Normalizar(Encoding.ASCII.GetString(d, 1, 16).TrimEnd('\0'));
            switch (d[0])
            {
                case 1: case 2: case 3:
                    requisicaoBio = d[0];
                    Escrever("placa biométrica: " + (d[0] == 1 ? "modelo" : d[0] == 2 ? "versão" : "quantidade de usuários (" + templates.Count + ")") + " pedido");
                    break;
                case 10:
                    // One page ([1] its number) with every user: count and record size (big-endian),
                    // then 8 BCD bytes of the 16-digit id, each byte plus 1.
                    List<byte> pagina = new List<byte> { (byte)(templates.Count >> 8), (byte)templates.Count, 0, 8 };
                    foreach (string id in templates.Keys)
                    {
                        string digitos = id.PadLeft(16, '0');
                        for (int i = 0; i < 16; i += 2) pagina.Add((byte)((((digitos[i] - '0') << 4) | (digitos[i + 1] - '0')) + 1));
                    }
                    paginaUsuarios = pagina.ToArray();
                    Escrever("placa biométrica: lista de usuários pedida (página " + d[1] + "): " + templates.Count + " usuários (" + string.Join(", ", templates.Keys) + ")");
                    eventoBio = new byte[] { 1, 10, 0, (byte)(paginaUsuarios.Length >> 8), (byte)paginaUsuarios.Length };
                    break;
                case 20:
                    if (!templates.ContainsKey(usuario))
                    {
                        Escrever("placa biométrica: templates do usuário " + usuario + " pedidos: não cadastrado");
                        eventoBio = new byte[] { 5 };
                        break;
                    }
                    // As the upload: [0..15] id, [16] count, each template with its 2-byte length.
                    List<byte> pacote = new List<byte>(Encoding.ASCII.GetBytes(usuario.PadLeft(16, '0'))) { (byte)templates[usuario].Count };
                    foreach (byte[] t in templates[usuario]) pacote.AddRange(new byte[] { (byte)(t.Length >> 8), (byte)t.Length }.Concat(t));
                    pacoteTemplate = pacote.ToArray();
                    Escrever("placa biométrica: templates do usuário " + usuario + " pedidos: " + Amostra(templates[usuario]));
                    eventoBio = new byte[] { 1, (byte)(pacoteTemplate.Length >> 8), (byte)pacoteTemplate.Length };
                    break;
                case 21:
                    bool excluido = templates.Remove(usuario);
                    Escrever("placa biométrica: usuário " + usuario + (excluido ? " excluído" : " não cadastrado") + " (restam " + templates.Count + ")");
                    eventoBio = new byte[] { (byte)(excluido ? 1 : 5) };
                    break;
                case 25:
                    templates.Clear();
                    Escrever("placa biométrica: todos os usuários excluídos");
                    eventoBio = new byte[] { 1 };
                    break;
                default:
                    Escrever("placa biométrica: requisição " + d[0]);
                    eventoBio = new byte[] { 1 };
                    break;
            }
        }

        /// <summary>Template upload (121/131): [0..15] user id, [16] count, each template with its 2-byte big-endian length.</summary>
        void GravarTemplates(byte[] d)
        {
            string usuario = Normalizar(Encoding.ASCII.GetString(d, 0, 16).TrimEnd('\0'));
            List<byte[]> lista = new List<byte[]>();
            for (int i = 0, p = 17; i < d[16]; i++, p += 2 + ((d[p] << 8) | d[p + 1]))
                lista.Add(d.Skip(p + 2).Take((d[p] << 8) | d[p + 1]).ToArray());
            templates[usuario] = lista;
            Escrever("placa biométrica: usuário " + usuario + " gravado com " + Amostra(lista) + " (" + templates.Count + " usuários)");
            eventoBio = new byte[] { 1 };
        }

        /// <summary>Response read of a model, version or count request: result 1, then the data (firmware above 5: one byte later, text).</summary>
        byte[] RespostaBio(int tamanho)
        {
            byte[] r = new byte[tamanho];
            int i = tamanho == 18 ? 2 : 1;
            r[i - 1] = 1;
            if (requisicaoBio == 3)
            {
                r[i] = (byte)templates.Count;
                r[i + 1] = (byte)(templates.Count >> 8);
            }
            else if (tamanho == 18)
            {
                Encoding.ASCII.GetBytes(requisicaoBio == 1 ? "5060" : "0100").CopyTo(r, 2);
            }
            else
            {
                r[1] = (byte)(requisicaoBio == 1 ? 80 : 1);
            }
            return r;
        }

        static byte[] Ajustar(byte[] dados, int tamanho)
        {
            byte[] r = new byte[tamanho];
            Array.Copy(dados, r, Math.Min(tamanho, dados.Length));
            return r;
        }

        static string Amostra(List<byte[]> lista)
        {
            return lista.Count + " templates (" + string.Join(", ", lista.Select(t => t.Length + " bytes " + BitConverter.ToString(t, 0, Math.Min(4, t.Length)))) + ")";
        }
        #endregion

        #region O que a pessoa faz
        /// <summary>
        /// Online, the reading carries the direction: the one of the reader (1/5 entry, 2/6 exit),
        /// or of the key pressed with the card ('B' entry, 'C' exit), or none (0xFF) on a reader
        /// of both directions, so that the driver asks for it.
        /// </summary>
        public void Cartao(int leitor, string numero, string direcao)
        {
            lock (this)
            {
                ultimoCartao = numero;
                if (Online())
                {
                    byte valor = leitores[leitor - 1];
                    byte complemento = direcao == "entrada" ? (byte)0x42 : direcao == "saida" ? (byte)0x43
                        : valor == 1 || valor == 5 ? (byte)1 : valor == 2 || valor == 6 ? (byte)0 : (byte)0xFF;
                    Escrever("cartão " + numero + " no leitor " + leitor + (direcao != "" ? " com a tecla de " + direcao : ""));
                    Evento((byte)(leitor + 1), complemento, numero);
                }
                else
                {
                    bool liberadoOff = !controlaLista || lista.Contains(Normalizar(numero));
                    byte complemento = (byte)((direcao == "saida" || (direcao != "entrada" && leitor == 2) ? 11 : 10) + (liberadoOff ? 0 : 2));
                    registros.Add(new byte[] { complemento }.Concat(Data()).Concat(Encoding.ASCII.GetBytes(numero.PadLeft(16, '0').Substring(numero.PadLeft(16, '0').Length - 16))).ToArray());
                    Escrever("off-line: cartão " + numero + " no leitor " + leitor + (liberadoOff ? " liberado" : " negado") + ", registro guardado (" + registros.Count + ")");
                    EntregarProximo();
                }
            }
        }

        /// <summary>
        /// A finger on the biometric board: identified when the board keeps templates of that card,
        /// then read online as origin 0x0C with the direction key, or the sensor's function (10
        /// entry, 11 exit), or none (0xFF). The reading is the board's 16-digit id; in the Brimeno
        /// standard the driver takes the card from its characters 13 and 4 to 7.
        /// </summary>
        public void Digital(string numero, string direcao)
        {
            lock (this)
            {
                string usuario = Normalizar(numero);
                if (firmware[7] == 0 || !templates.ContainsKey(usuario))
                {
                    Escrever("digital do cartão " + numero + (firmware[7] == 0 ? ": sem placa biométrica" : " não identificada"));
                    return;
                }
                ultimoCartao = usuario;
                string id = usuario.PadLeft(16, '0');
                if (padraoBrimeno)
                {
                    string cinco = usuario.PadLeft(5, '0');
                    id = "0000" + cinco.Substring(cinco.Length - 4) + "00000" + cinco[cinco.Length - 5] + "00";
                }
                byte complemento = direcao == "entrada" ? (byte)0x42 : direcao == "saida" ? (byte)0x43
                    : sensorBio == 10 ? (byte)1 : sensorBio == 11 ? (byte)0 : (byte)0xFF;
                Escrever("digital identificada: usuário " + usuario + (direcao != "" ? " com a tecla de " + direcao : ""));
                if (Online()) Evento(0x0C, complemento, id);
                else Escrever("off-line: digital sem efeito");
            }
        }

        public void Teclado(string texto)
        {
            lock (this)
            {
                bool confirma = texto.EndsWith("#");
                string digitosTeclados = texto.TrimEnd('#');
                if (!Online())
                {
                    Escrever("off-line: teclado sem efeito");
                    return;
                }
                Escrever("teclado: " + digitosTeclados + (confirma ? " #" : ""));
                Evento(1, (byte)(confirma ? 35 : 255), digitosTeclados);
            }
        }

        public void Tecla(byte complemento, string nome)
        {
            lock (this)
            {
                Escrever("tecla " + nome);
                if (Online()) Evento(1, complemento, "");
            }
        }

        public void Girar(bool entrada)
        {
            lock (this)
            {
                if (liberado == "catraca")
                {
                    // The arm turns only the way it was released (0x17 reported as 1, 0x18 as 0);
                    // released both ways, an entry turns as on a turnstile mounted on the right
                    // (Sentido Direita, the default), where the entry is 0x18.
                    byte giro = giroLiberado == 0x17 ? (byte)1 : giroLiberado == 0x18 ? (byte)0 : (byte)(entrada ? 0 : 1);
                    Escrever("catraca girada (" + (giro == 0 ? "0x18" : "0x17") + ")");
                    Evento(6, giro, ultimoCartao);
                    liberado = "";
                }
                else if (liberado == "rele" && firmware[3] >= 5)
                {
                    // Firmware 5 and later reports the turn its sensors saw as an event.
                    Escrever("torniquete girado na " + (entrada ? "entrada" : "saída"));
                    Evento(6, (byte)(entrada ? 1 : 0), ultimoCartao);
                    liberado = "";
                }
                else if (liberado == "rele")
                {
                    // Older firmware is read: the entry turns on sensor 2, the exit on sensor 1.
                    sensores[entrada ? 1 : 0] = 0;
                    Escrever("passagem pelo torniquete na " + (entrada ? "entrada" : "saída") + " (sensor " + (entrada ? 2 : 1) + ")");
                    liberado = "";
                }
                else
                {
                    Escrever("nada liberado para girar");
                }
            }
        }

        public void NaoGirar()
        {
            lock (this)
            {
                if (liberado == "catraca" || (liberado == "rele" && firmware[3] >= 5))
                {
                    Escrever("fim da liberação sem giro");
                    Evento(5, 0, ultimoCartao);
                }
                else
                {
                    Escrever("ninguém passou");
                }
                liberado = "";
            }
        }

        public void Urna()
        {
            lock (this)
            {
                if (!urnaAberta)
                {
                    Escrever("urna fechada: cartão " + ultimoCartao + " não recolhido");
                    return;
                }
                urnaAberta = false;
                Escrever("cartão " + ultimoCartao + " depositado na urna");
                Evento(7, 0, ultimoCartao);
            }
        }

        public void Estado()
        {
            lock (this)
            {
                Escrever((escuta == null ? "desconectado" : fluxo == null ? "aguardando o driver" : "driver conectado")
                    + ", modo " + (Online() ? "on-line" : "off-line") + ", " + registros.Count + " registros guardados, lista com " + lista.Count + " cartões"
                    + (firmware[7] != 0 ? ", " + templates.Count + " usuários na placa biométrica (" + string.Join(", ", templates.Keys) + ")" : ""));
            }
        }
        #endregion

        /// <summary>
        /// Online while connected in online mode and heard from the driver within the on/off time.
        /// </summary>
        bool Online()
        {
            if (modo == 1 && tempoMudanca > 0 && (DateTime.Now - ultimoContato).TotalSeconds > tempoMudanca)
            {
                modo = 0;
                Escrever("sem contato do driver há mais de " + tempoMudanca + " s: modo off-line");
            }
            return fluxo != null && modo == 1;
        }

        void Evento(byte origem, byte complemento, string cartao)
        {
            Enviar(EVENTO, 0, BILHETE, new byte[] { origem, complemento }.Concat(Data()).Concat(Encoding.ASCII.GetBytes(cartao)).ToArray());
        }

        void EntregarProximo()
        {
            if (entregando && fluxo != null && !aguardandoAck && registros.Count > 0)
            {
                Enviar(EVENTO, 0, BILHETE_OFFLINE, registros[0]);
                aguardandoAck = true;
                Escrever("entregando registro guardado: cartão " + Encoding.ASCII.GetString(registros[0], 7, 16) + ", complemento " + registros[0][0]);
            }
        }

        byte[] Data()
        {
            DateTime h = DateTime.Now + ajusteRelogio;
            return new byte[] { (byte)h.Day, (byte)h.Month, (byte)(h.Year - 2000), (byte)h.Hour, (byte)h.Minute, (byte)h.Second };
        }

        /// <summary>Display text: 0xFE (date and time) shown as the clock, other control bytes as spaces.</summary>
        string Texto(byte[] d, int inicio, int n)
        {
            StringBuilder s = new StringBuilder();
            for (int i = inicio; i < inicio + n && i < d.Length; i++)
                s.Append(d[i] == 0xFE ? (DateTime.Now + ajusteRelogio).ToString("dd/MM HH:mm") : d[i] >= 32 && d[i] < 127 ? ((char)d[i]).ToString() : " ");
            return s.ToString().Trim();
        }

        static string Normalizar(string cartao)
        {
            string n = cartao.TrimStart('0');
            return n == "" ? "0" : n;
        }
    }
}
