using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso
{
    /// <summary>
    /// Link with the Inner terminals: one TCP connection per terminal, opened by the driver to the
    /// terminal's IP (from the device list) at the Inner port (setting Inner_Porta_Comunicacao,
    /// 3570 by default). One instance serves every terminal; the states call it from the control
    /// loop and a reader thread per connection takes what the terminal sends.
    ///
    /// Frame, both ways:
    ///   [0]     0x02 STX
    ///   [1]     type: 'C' 0x43 command (driver, the terminal carries it out and answers 'R')
    ///                 'Q' 0x51 read   (driver, the terminal answers 'R' with the data asked)
    ///                 'R' 0x52 answer (terminal, to the 'C' or 'Q' with the same sequence)
    ///                 'E' 0x45 event  (terminal, sent on its own)
    ///                 'K' 0x4B ack    (driver, of the offline record 'E' 0x02 just received)
    ///   [2]     sequence: 1 to 255 on 'C' and 'Q', echoed by 'R'; 0 on 'E' and 'K'
    ///   [3]     command code as the states give it (e.g. 104 display, 117 clock), or the event kind
    ///   [4]     extra byte: the fourth argument of EnviarDados (0, or 0/1 for the two halves of
    ///           list 136), 0 otherwise
    ///   [5..8]  payload length, 32-bit big-endian (a list can pass 65535 bytes)
    ///   [9..]   payload: the data of 'C'; on 'Q' the size asked, 32-bit big-endian; on 'R' nothing
    ///           for a command and the data read for a 'Q'
    ///   [last]  XOR of bytes [1] up to the end of the payload
    ///
    /// Answers: the states arm the wait (EstadoAtual = AguardarComando, ProximoEstado = next state)
    /// and send; the answer with the awaited sequence puts the data of a read in inner.Pacote and
    /// sets EstadoAtual = ProximoEstado on the terminal of that IP in Maquina.ListInner. That is the
    /// only thing that advances a waiting terminal; silence is left to AguardarComando's timeout,
    /// counted from the send (AguardaEnvioComando).
    /// Every answer also restarts the online ping timer (AguardaPingOnLine).
    ///
    /// Events ('E', payload by kind; dates are 6 bytes dd MM yy hh mm ss):
    ///   0x01 reading online: origin, complement, date, card as ASCII digits -> inner.Bilhetes
    ///        (origin 1 keypad, 2/3 reader 1/2, 5 release ended without a turn, 6 turn, 7 urn,
    ///        0x0C biometric sensor with the board's 16-digit id)
    ///   0x02 offline record: complement (10/11 entry/exit, 110/111 by keypad, 12/13 denied), date,
    ///        card as 16 ASCII digits -> inner.BilhetesOff; the terminal sends the next stored
    ///        record only after ResponderAck ('K' 0x02)
    ///   0x03 biometric reply: answer code, then 14 bytes -> inner.BilhetesBio
    /// Read 0xD0 (turnstile sensors, firmware below 5): 3 bytes, sensors 1 and 2 at 1 while the arm
    /// is free and at 0 once it turned on that side (sensor 1 exit, sensor 2 entry).
    /// </summary>
    public class ComunicacaoInner
    {
        #region Quadro
        private const byte STX = 0x02;
        private const byte TIPO_COMANDO = 0x43;
        private const byte TIPO_LEITURA = 0x51;
        private const byte TIPO_RESPOSTA = 0x52;
        private const byte TIPO_EVENTO = 0x45;
        private const byte TIPO_ACK = 0x4B;
        private const byte EVENTO_BILHETE = 0x01;
        private const byte EVENTO_BILHETE_OFFLINE = 0x02;
        private const byte EVENTO_BIO = 0x03;
        private const int TAMANHO_MAXIMO = 1 << 20;
        private const int TEMPO_CONEXAO = 2000;
        #endregion

        #region Atributos
        private int porta;
        private bool aberta;
        private readonly Dictionary<string, Conexao> conexoes = new Dictionary<string, Conexao>();

        /// <summary>
        /// One terminal's connection and the answer it is waiting for.
        /// </summary>
        private class Conexao
        {
            public string IP;
            public TcpClient Cliente;
            public NetworkStream Fluxo;
            public byte Sequencia;
            public int SequenciaAguardada = -1;
            public bool LeituraAguardada;
        }
        #endregion

        #region Métodos públicos
        /// <summary>
        /// Keeps the port the terminals listen on; connections are opened on the first send to
        /// each terminal. A port outside 1 to 65535 (no setting) gives false.
        /// </summary>
        public bool AbrirPortaComunicacao(int porta)
        {
            if (porta <= 0 || porta > 65535)
            {
                Log.GetInstance().GravarLogGeral("Porta de comunicação com os Inners inválida: " + porta);
                return false;
            }
            lock (conexoes)
            {
                this.porta = porta;
                aberta = true;
            }
            return true;
        }

        public void FecharPortaComunicacao()
        {
            lock (conexoes)
            {
                aberta = false;
                foreach (Conexao conexao in conexoes.Values)
                {
                    conexao.Cliente.Close();
                }
                conexoes.Clear();
            }
        }

        public bool EnviarDados(string ip, byte cmd)
        {
            return Enviar(ip, TIPO_COMANDO, cmd, 0, null);
        }

        public bool EnviarDados(string ip, byte cmd, byte[] dados)
        {
            return Enviar(ip, TIPO_COMANDO, cmd, 0, dados);
        }

        public bool EnviarDados(string ip, byte cmd, byte[] dados, byte extra)
        {
            return Enviar(ip, TIPO_COMANDO, cmd, extra, dados);
        }

        /// <summary>
        /// Asks the terminal for tamanho bytes of the data named by cmd; true once asked, the data
        /// comes in inner.Pacote with the answer.
        /// </summary>
        public bool ReceberDados(string ip, int cmd, int tamanho)
        {
            return Enviar(ip, TIPO_LEITURA, (byte)cmd, 0, new byte[] { (byte)(tamanho >> 24), (byte)(tamanho >> 16), (byte)(tamanho >> 8), (byte)tamanho });
        }

        /// <summary>
        /// Acks the offline record just received, so the terminal sends the next one.
        /// </summary>
        public void ResponderAck(string ip)
        {
            Enviar(ip, TIPO_ACK, EVENTO_BILHETE_OFFLINE, 0, null);
        }
        #endregion

        #region Envio
        private bool Enviar(string ip, byte tipo, byte cmd, byte extra, byte[] dados)
        {
            Conexao conexao = null;
            try
            {
                conexao = ObterConexao(ip);
                if (conexao == null)
                {
                    return false;
                }
                if (dados == null)
                {
                    dados = new byte[0];
                }
                lock (conexao)
                {
                    byte sequencia = 0;
                    if (tipo != TIPO_ACK)
                    {
                        // The wait AguardarComando times starts with the send (Reconectar arms no
                        // timer of its own).
                        AbstractInner inner = BuscarInner(ip);
                        if (inner != null)
                        {
                            inner.AguardaEnvioComando = DateTime.Now;
                        }
                        // The awaited sequence is set before writing, so a fast answer finds it.
                        conexao.Sequencia = (byte)(conexao.Sequencia % 255 + 1);
                        sequencia = conexao.Sequencia;
                        conexao.SequenciaAguardada = sequencia;
                        conexao.LeituraAguardada = tipo == TIPO_LEITURA;
                    }
                    byte[] quadro = new byte[10 + dados.Length];
                    quadro[0] = STX;
                    quadro[1] = tipo;
                    quadro[2] = sequencia;
                    quadro[3] = cmd;
                    quadro[4] = extra;
                    quadro[5] = (byte)(dados.Length >> 24);
                    quadro[6] = (byte)(dados.Length >> 16);
                    quadro[7] = (byte)(dados.Length >> 8);
                    quadro[8] = (byte)dados.Length;
                    Array.Copy(dados, 0, quadro, 9, dados.Length);
                    quadro[quadro.Length - 1] = Verificador(quadro, 1, quadro.Length - 2);
                    conexao.Fluxo.Write(quadro, 0, quadro.Length);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravarLogGeral("Falha no envio ao Inner " + ip + ": " + ex.Message);
                Descartar(conexao);
                return false;
            }
        }

        /// <summary>
        /// The terminal's open connection, or a new one (waiting at most TEMPO_CONEXAO ms) with its
        /// reader thread; null when the port is closed or the terminal does not accept.
        /// </summary>
        private Conexao ObterConexao(string ip)
        {
            Conexao conexao;
            lock (conexoes)
            {
                if (!aberta)
                {
                    return null;
                }
                if (conexoes.TryGetValue(ip, out conexao))
                {
                    return conexao;
                }
            }
            TcpClient cliente = new TcpClient();
            try
            {
                IAsyncResult conectando = cliente.BeginConnect(ip, porta, null, null);
                if (!conectando.AsyncWaitHandle.WaitOne(TEMPO_CONEXAO))
                {
                    throw new IOException("sem resposta em " + TEMPO_CONEXAO + " ms");
                }
                cliente.EndConnect(conectando);
                cliente.NoDelay = true;
            }
            catch (Exception ex)
            {
                cliente.Close();
                Log.GetInstance().GravarLogGeral("Não foi possível conectar ao Inner " + ip + ":" + porta + " - " + ex.Message);
                return null;
            }
            conexao = new Conexao() { IP = ip, Cliente = cliente, Fluxo = cliente.GetStream() };
            lock (conexoes)
            {
                conexoes[ip] = conexao;
            }
            Thread leitura = new Thread(Receber) { IsBackground = true, Name = "Inner " + ip };
            leitura.Start(conexao);
            return conexao;
        }

        /// <summary>
        /// Closes a failed connection; the next send to that terminal connects again.
        /// </summary>
        private void Descartar(Conexao conexao)
        {
            if (conexao == null)
            {
                return;
            }
            lock (conexoes)
            {
                Conexao atual;
                if (conexoes.TryGetValue(conexao.IP, out atual) && atual == conexao)
                {
                    conexoes.Remove(conexao.IP);
                }
            }
            conexao.Cliente.Close();
        }

        private static byte Verificador(byte[] quadro, int inicio, int fim)
        {
            byte verificador = 0;
            for (int i = inicio; i <= fim; i++)
            {
                verificador ^= quadro[i];
            }
            return verificador;
        }
        #endregion

        #region Recepção
        /// <summary>
        /// Reader thread of one connection: reads frames until the connection ends.
        /// </summary>
        private void Receber(object o)
        {
            Conexao conexao = (Conexao)o;
            try
            {
                while (true)
                {
                    // Bytes before an STX are skipped, so a broken frame costs only itself.
                    if (Ler(conexao.Fluxo, 1)[0] != STX)
                    {
                        continue;
                    }
                    byte[] cabecalho = Ler(conexao.Fluxo, 8);
                    int tamanho = (cabecalho[4] << 24) | (cabecalho[5] << 16) | (cabecalho[6] << 8) | cabecalho[7];
                    if (tamanho < 0 || tamanho > TAMANHO_MAXIMO)
                    {
                        throw new IOException("quadro com tamanho " + tamanho);
                    }
                    byte[] dados = Ler(conexao.Fluxo, tamanho);
                    byte verificador = Ler(conexao.Fluxo, 1)[0];
                    byte calculado = (byte)(Verificador(cabecalho, 0, 7) ^ Verificador(dados, 0, dados.Length - 1));
                    if (verificador != calculado)
                    {
                        Log.GetInstance().GravarLogGeral("Quadro do Inner " + conexao.IP + " com verificador incorreto descartado");
                        continue;
                    }
                    Tratar(conexao, cabecalho[0], cabecalho[1], cabecalho[2], dados);
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravarLogGeral("Conexão com o Inner " + conexao.IP + " encerrada: " + ex.Message);
            }
            Descartar(conexao);
        }

        private static byte[] Ler(NetworkStream fluxo, int tamanho)
        {
            byte[] dados = new byte[tamanho];
            int lidos = 0;
            while (lidos < tamanho)
            {
                int n = fluxo.Read(dados, lidos, tamanho - lidos);
                if (n <= 0)
                {
                    throw new EndOfStreamException("conexão fechada pelo Inner");
                }
                lidos += n;
            }
            return dados;
        }

        private void Tratar(Conexao conexao, byte tipo, byte sequencia, byte cmd, byte[] dados)
        {
            AbstractInner inner = BuscarInner(conexao.IP);
            if (inner == null)
            {
                return;
            }
            if (tipo == TIPO_RESPOSTA)
            {
                bool leitura;
                lock (conexao)
                {
                    // An answer to an older command (after a timeout) is not the one awaited.
                    if (sequencia != conexao.SequenciaAguardada)
                    {
                        return;
                    }
                    conexao.SequenciaAguardada = -1;
                    leitura = conexao.LeituraAguardada;
                }
                Avancar(inner, leitura ? dados : null);
            }
            else if (tipo == TIPO_EVENTO)
            {
                Enfileirar(inner, cmd, dados);
            }
        }

        /// <summary>
        /// The terminal answered: the read data goes to Pacote and the terminal moves on to the
        /// state the sender chose.
        /// </summary>
        private void Avancar(AbstractInner inner, byte[] pacote)
        {
            // A state that arms the wait only after sending (EstadoHabilitarFuncoes) gets up to
            // half a second to do so; an answer that finds no wait is dropped.
            for (int i = 0; i < 500 && !(inner.EstadoAtual is AguardarComando); i++)
            {
                Thread.Sleep(1);
            }
            // Maquina runs each pass of the terminal's state under this lock: the answer moves the
            // terminal between passes, to the next state as the pass left it.
            lock (inner)
            {
                if (!(inner.EstadoAtual is AguardarComando))
                {
                    Log.GetInstance().GravarLogInner(inner, "Resposta do Inner fora de espera descartada no estado " + inner.EstadoAtual.GetType().Name, false);
                    return;
                }
                if (pacote != null)
                {
                    inner.Pacote = pacote;
                }
                inner.AguardaPingOnLine = DateTime.Now;
                inner.EstadoAtual = inner.ProximoEstado;
            }
        }

        /// <summary>
        /// Queues an event of the terminal for the states that read it. The states read the lists
        /// on the control loop without a lock (Polling takes this one): Insert at the end stores the
        /// item before it counts it, where Add counts first and a reader could find an empty head.
        /// </summary>
        private void Enfileirar(AbstractInner inner, byte evento, byte[] dados)
        {
            try
            {
                switch (evento)
                {
                    case EVENTO_BILHETE:
                        Bilhete bilhete = new Bilhete() { Origem = dados[0], Complemento = dados[1], Data = LerData(dados, 2), Cartao = Encoding.ASCII.GetString(dados, 8, dados.Length - 8) };
                        Acrescentar(inner.Bilhetes, bilhete);
                        Log.GetInstance().GravarLogInner(inner, "Bilhete on-line: origem " + bilhete.Origem + " complemento " + bilhete.Complemento + " cartão " + bilhete.Cartao, false);
                        break;
                    case EVENTO_BILHETE_OFFLINE:
                        Bilhete bilheteOff = new Bilhete() { Complemento = dados[0], Data = LerData(dados, 1), Cartao = Encoding.ASCII.GetString(dados, 7, dados.Length - 7) };
                        Acrescentar(inner.BilhetesOff, bilheteOff);
                        Log.GetInstance().GravarLogInner(inner, "Bilhete off-line: complemento " + bilheteOff.Complemento + " cartão " + bilheteOff.Cartao + " " + bilheteOff.Data, false);
                        break;
                    case EVENTO_BIO:
                        BilheteBio bilheteBio = new BilheteBio() { Resposta = dados[0] };
                        Array.Copy(dados, 1, bilheteBio.Retorno, 0, Math.Min(dados.Length - 1, bilheteBio.Retorno.Length));
                        Acrescentar(inner.BilhetesBio, bilheteBio);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(inner.Dispositivo, "Evento " + evento + " do Inner " + inner.IP + " inválido: " + ex.Message);
            }
        }

        private static void Acrescentar<T>(List<T> lista, T item)
        {
            lock (lista)
            {
                lista.Insert(lista.Count, item);
            }
        }

        /// <summary>
        /// dd MM yy hh mm ss at inicio; a date the terminal cannot give (zeros) is taken as now.
        /// </summary>
        private static DateTime LerData(byte[] dados, int inicio)
        {
            try
            {
                return new DateTime(2000 + dados[inicio + 2], dados[inicio + 1], dados[inicio], dados[inicio + 3], dados[inicio + 4], dados[inicio + 5]);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.Now;
            }
        }

        private static AbstractInner BuscarInner(string ip)
        {
            try
            {
                return Maquina.getInstance().ListInner.Find(a => a.IP == ip);
            }
            catch (Exception)
            {
                // The list can change under the control loop; the caller tries again on the next frame.
                return null;
            }
        }
        #endregion
    }
}
