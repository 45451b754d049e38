using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoService;
using DriverAcessoService.Acesso;
using Xunit;

namespace DriverAcesso.Tests
{
    /// <summary>
    /// What the tests of the running service share (tests/Servico, tests/Comandos): its settings,
    /// the login against the server played by PeerSenior, the server's answers, the end of a test
    /// and the bounded wait.
    /// </summary>
    public static class ServicoTeste
    {
        /// <summary>The database when asked (ApontarRegistro, AtualizarBanco), then the service's timings short enough for a test.</summary>
        public static void Preparar(bool banco)
        {
            if (banco)
            {
                BancoTeste.ApontarRegistro();
                AtualizaBancoDAO.getInstance().AtualizarBanco();
            }
            Utils.AGUARDA_COMANDO = 2;
            Utils.AGUARDA_COLETA = 1;
            Utils.AGUARDA_PING_ONLINE = 60;
            Utils.TEMPO_MUDANCA_ON_OFF = 120;
            Utils.TEMPO_TENTAR_RECONECTAR = 1;
        }

        /// <summary>Points the service's settings at the server played here (driver 123); returns the login certificate, a new temporary file.</summary>
        public static string ApontarSenior(PeerSenior senior)
        {
            string certificado = Path.GetTempFileName();
            File.WriteAllText(certificado, "CERTIFICADO");
            Registro reg = Registro.getInstance();
            reg.ServidorSenior = "127.0.0.1";
            reg.PortaSenior = senior.Porta.ToString();
            reg.Driver = "123";
            reg.CaminhoCertificado = certificado;
            return certificado;
        }

        /// <summary>
        /// What OnStart and the control loop call: the probe of TestarServidorSenior, then the
        /// login (M01_01), answered as accepted (R01_01). The device list is asked for next (M01_02).
        /// </summary>
        public static void Login(PeerSenior senior)
        {
            Senior.getInstance().IniciarComunicacao();
            senior.Aceitar();
            senior.Aceitar();
            byte[] login = senior.LerQuadro();
            Assert.Equal(new byte[] { 7, 1, 1 }, login.Skip(5).Take(3));
            senior.Enviar(login[4], 1, 1, new byte[] { 0 });
        }

        /// <summary>The server's time (R04_04): seconds since 1970, UTC.</summary>
        public static byte[] Hora()
        {
            return new Corpo().U32((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToArray();
        }

        /// <summary>R02_02: permitted (1) with the display message, or refused with the sub-return.</summary>
        public static byte[] Resposta(int subRetorno, string mensagem = "")
        {
            Corpo c = new Corpo().B(subRetorno == 1 ? 1 : 0).B(subRetorno).B(1).U16(0);
            if (subRetorno == 1) c.Bytes(Encoding.ASCII.GetBytes(mensagem.PadRight(32))).B(0).B(0).B(0).B(0);
            return c.ToArray();
        }

        /// <summary>
        /// The end of a test: the control loop stopped (when started), the server closes the link
        /// (Senior takes it as lost and the next login starts anew), the terminals closed and
        /// cleared, the certificate deleted.
        /// </summary>
        public static void Encerrar(Thread controle, PeerSenior senior, string certificado, IEnumerable<PeerInner> terminais)
        {
            if (controle != null)
            {
                Maquina.getInstance().PararControle();
                controle.Join(5000);
            }
            senior.Dispose();
            Esperar(() => !Senior.getInstance().Conectado);
            foreach (PeerInner p in terminais) p.Dispose();
            Maquina.getInstance().LimparListaEquipamentos();
            File.Delete(certificado);
        }

        /// <summary>Polls the condition until it holds or the time runs out; returns it.</summary>
        public static bool Esperar(Func<bool> ate, int ms = 10000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!ate() && sw.ElapsedMilliseconds < ms) Thread.Sleep(10);
            return ate();
        }
    }
}
