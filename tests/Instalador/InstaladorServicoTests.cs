using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace DriverAcesso.Tests
{
    /// <summary>
    /// InstaladorServico.exe run through its own Main from a copy in a folder of its own, beside a
    /// DriverAcessoService.exe. Under Mono the service controller throws (no service) and the .bat
    /// files cannot be started, so what a run leaves is its scripts.
    /// </summary>
    public class InstaladorServicoTests : IDisposable
    {
        private readonly string pasta = Path.Combine(Path.GetTempPath(), "instalador-" + Guid.NewGuid().ToString("N"));
        private readonly MethodInfo main;

        public InstaladorServicoTests()
        {
            Directory.CreateDirectory(pasta);
            string exe = Path.Combine(pasta, "InstaladorServico.exe");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstaladorServico.exe"), exe);
            File.WriteAllText(Path.Combine(pasta, "DriverAcessoService.exe"), "");
            main = Assembly.LoadFile(exe).EntryPoint;
        }

        public void Dispose()
        {
            Directory.Delete(pasta, true);
        }

        private void Executar(params string[] args)
        {
            main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void Instalar_GravaOsDoisScriptsComOCaminhoDoServico()
        {
            Executar();

            string servico = '"' + Path.Combine(pasta, "DriverAcessoService.exe") + '"';
            string instalar = File.ReadAllText(Path.Combine(pasta, "InstallerService.bat"));
            Assert.Contains("InstallUtil.exe /u " + servico, instalar);
            Assert.Contains("InstallUtil.exe /i " + servico, instalar);
            Assert.Contains("InstallUtil.exe /u " + servico, File.ReadAllText(Path.Combine(pasta, "UninstallerService.bat")));
        }

        [Fact]
        public void Desinstalar_RemoveOScriptDeDesinstalacao()
        {
            Executar();
            Assert.True(File.Exists(Path.Combine(pasta, "UninstallerService.bat")));

            Executar("desinstalar");

            Assert.False(File.Exists(Path.Combine(pasta, "UninstallerService.bat")));
            Assert.True(File.Exists(Path.Combine(pasta, "InstallerService.bat")));
        }
    }
}
