using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Tallania.DriverCliente;

namespace DriverAcesso.Tests
{
    /// <summary>
    /// The central server's side of the Tallania link, played by the test on loopback: it accepts
    /// the driver, reads whole frames and writes frames built with <see cref="Corpo"/>.
    /// </summary>
    public sealed class PeerSenior : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private TcpClient cliente;
        private NetworkStream fluxo;

        public PeerSenior() { listener.Start(); }

        public int Porta { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        /// <summary>Accepts the driver's connection, waiting at most 15 s for it.</summary>
        public void Aceitar()
        {
            for (int i = 0; i < 600 && !listener.Pending(); i++) Thread.Sleep(25);
            if (!listener.Pending()) throw new TimeoutException("o driver nao conectou");
            cliente = listener.AcceptTcpClient();
            cliente.ReceiveTimeout = 15000;
            fluxo = cliente.GetStream();
        }

        /// <summary>Connects the driver here and reads its login (M01_01); no reply is sent.</summary>
        public DriverCliente Conectar(DriverCliente driver)
        {
            driver.Conectar("127.0.0.1", Porta, 123, new byte[0]);
            Aceitar();
            LerQuadro();
            return driver;
        }

        /// <summary>Reads one frame: 4-byte big-endian total length, then the rest.</summary>
        public byte[] LerQuadro()
        {
            byte[] tamanho = Ler(4);
            int total = (tamanho[0] << 24) | (tamanho[1] << 16) | (tamanho[2] << 8) | tamanho[3];
            byte[] quadro = new byte[total];
            Array.Copy(tamanho, quadro, 4);
            Array.Copy(Ler(total - 4), 0, quadro, 4, total - 4);
            return quadro;
        }

        /// <summary>Reads frames until one of the given type and code arrives.</summary>
        public byte[] LerAte(byte tipo, byte codigo)
        {
            while (true)
            {
                byte[] q = LerQuadro();
                if (q[5] == tipo && q[6] == codigo) return q;
            }
        }

        private byte[] Ler(int n)
        {
            byte[] b = new byte[n];
            int lido = 0;
            while (lido < n)
            {
                int r = fluxo.Read(b, lido, n - lido);
                if (r <= 0) throw new EndOfStreamException();
                lido += r;
            }
            return b;
        }

        /// <summary>Sends a server frame: header of 9 bytes (length, number, type, code, 9), then the body.</summary>
        public void Enviar(byte numero, byte tipo, byte codigo, byte[] corpo)
        {
            EnviarBytes(Quadro(numero, tipo, codigo, corpo));
        }

        /// <summary>A server frame as bytes, to send whole or in pieces.</summary>
        public static byte[] Quadro(byte numero, byte tipo, byte codigo, byte[] corpo)
        {
            return new Corpo().U32((uint)(9 + corpo.Length)).B(numero).B(tipo).B(codigo).U16(9).Bytes(corpo).ToArray();
        }

        public void EnviarBytes(byte[] bytes)
        {
            fluxo.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Closes the server's end of the link.</summary>
        public void Fechar()
        {
            cliente.Close();
        }

        public void Dispose()
        {
            if (cliente != null) cliente.Close();
            listener.Stop();
        }
    }

    /// <summary>Big-endian body builder, as the driver reads numbers.</summary>
    public class Corpo
    {
        private readonly List<byte> b = new List<byte>();
        public Corpo B(int v) { b.Add((byte)v); return this; }
        public Corpo U16(int v) { b.Add((byte)(v >> 8)); b.Add((byte)v); return this; }
        public Corpo U32(long v) { for (int i = 3; i >= 0; i--) b.Add((byte)(v >> (8 * i))); return this; }
        public Corpo U64(long v) { for (int i = 7; i >= 0; i--) b.Add((byte)(v >> (8 * i))); return this; }
        public Corpo Bytes(byte[] v) { b.AddRange(v); return this; }
        /// <summary>1-byte length and ASCII text.</summary>
        public Corpo Texto(string s) { b.Add((byte)s.Length); b.AddRange(Encoding.ASCII.GetBytes(s)); return this; }
        /// <summary>2-byte length and ASCII text.</summary>
        public Corpo Texto16(string s) { U16(s.Length); b.AddRange(Encoding.ASCII.GetBytes(s)); return this; }
        public byte[] ToArray() { return b.ToArray(); }
    }

    /// <summary>Reads a driver frame's body (from byte 9) big-endian, as the driver writes numbers.</summary>
    public class LeitorQuadro
    {
        private readonly byte[] q;
        private int p;
        public LeitorQuadro(byte[] quadro, int inicio = 9) { q = quadro; p = inicio; }
        public int B() { return q[p++]; }
        public int U16() { return (B() << 8) | B(); }
        public long U32() { return ((long)U16() << 16) | (uint)U16(); }
        public long U64() { return (U32() << 32) | U32(); }
        public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(q, p, r, 0, n); p += n; return r; }
        /// <summary>2-byte length and text in the driver's encoding.</summary>
        public string Texto16() { return Encoding.Default.GetString(Bytes(U16())); }
        public int Restante { get { return q.Length - p; } }
    }
}

namespace DriverAcesso.Tests
{
    /// <summary>Bodies of the server's device list (R00_04), laid out as R00_04ListaDispositivos reads them.</summary>
    public static class ListaDispositivos
    {
        /// <summary>Device header: id, manager id, description, category, then its properties.</summary>
        public static Corpo Cabecalho(Corpo c, int id, int gerenciador, string descricao, int categoria, params string[] propriedades)
        {
            c.U32(id).U32(gerenciador).Texto(descricao).B(categoria).B(propriedades.Length / 2);
            for (int i = 0; i < propriedades.Length; i += 2) c.Texto(propriedades[i]).Texto16(propriedades[i + 1]);
            return c;
        }

        /// <summary>A terminal (category 1) at the given IP with no access messages.</summary>
        public static Corpo Gerenciador(Corpo c, int id, string descricao, string ip, params string[] propriedades)
        {
            Cabecalho(c, id, 0, descricao, 1, propriedades);
            foreach (var parte in ip.Split('.')) c.B(int.Parse(parte));
            c.Texto("").Texto("").Texto("").Texto("EMPRESA").Texto("");
            return c.Texto("SERIE" + id).Texto("BEM VINDO").U16(0).U64(0).U64(0).U32(0).Texto("").U32(0).B(0).U16(0);
        }

        /// <summary>A reader (category 3) of a terminal: number, direction, technology, person types (type, direction).</summary>
        public static Corpo Leitor(Corpo c, int id, int gerenciador, int numero, int direcao, int tecnologia, params int[] tiposPessoa)
        {
            Cabecalho(c, id, gerenciador, "LEITOR " + numero, 3);
            c.B(numero).U16(0).U16(0).B(direcao).U16(0).B(0).B(0).B(0).B(tecnologia).U16(0).B(0).B(0).B(0).B(0).B(1).U32(0).U32(0);
            c.U32(tiposPessoa.Length / 2);
            foreach (int v in tiposPessoa) c.B(v);
            return c;
        }

        /// <summary>An output (category 5) of a terminal.</summary>
        public static Corpo Saida(Corpo c, int id, int gerenciador, int idSaida)
        {
            return Cabecalho(c, id, gerenciador, "SAIDA " + idSaida, 5).U32(idSaida).B(0);
        }

        /// <summary>A terminal with its reader id*10+1 (number 1, entry, proximity, person type 1) and its output id*10+2.</summary>
        public static Corpo Terminal(Corpo c, int id, string descricao, string ip, params string[] propriedades)
        {
            Gerenciador(c, id, descricao, ip, propriedades);
            Leitor(c, id * 10 + 1, id, 1, 1, 2, 1, 0);
            return Saida(c, id * 10 + 2, id, 1);
        }

        /// <summary>A whole R00_04 body: the count of devices, the devices the builders add, the end.</summary>
        public static byte[] Lista(int quantidade, params Action<Corpo>[] dispositivos)
        {
            Corpo c = new Corpo().B(0).U16(quantidade);
            foreach (var d in dispositivos) d(c);
            return c.B(0).ToArray();
        }
    }
}
