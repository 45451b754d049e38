/*
 * Reinstalls a Windows service from the folder holding this executable, or only uninstalls it when
 * a command-line argument is given. Main first calls ServicoRodando, which stops the service if it
 * is running and records whether it exists and whether to restart it; those flags then steer
 * DesinstalarServico and IniciaServico. Installing and uninstalling both work by writing batch
 * files beside the executable that call the .NET 2.0 InstallUtil, then running them and waiting
 * for them to finish. Most failures are swallowed, and the tmp folder is removed as cleanup.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Diagnostics;
using System.Threading;
namespace InstaladorServico
{
    public class Program
    {
        static void Main(string[] args)
        {
            // Removing the file name leaves the folder with its trailing backslash, so later code
            // appends file names directly; for example C:\App\InstaladorServico.exe becomes
            // C:\App\.
            var destino = Assembly.GetExecutingAssembly().Location.Replace("InstaladorServico.exe", "");
            bool _iniciarServico = false;
            bool _temServico = false;
            ServiceController service = null;

            try
            {
                // Must run before any uninstall, while the service is still registered, so its
                // status can be read and the service stopped.
                ServicoRodando(ref _iniciarServico, ref _temServico, ref service);
                try
                {
                    // Any argument selects uninstall-only mode; its value is never read.
                    if (args.Count() > 0)
                    {
                        DesinstalarServico(destino, _temServico);
                        // Waits before deleting the uninstall batch file that was just run.
                        Thread.Sleep(3000);
                        RemoverBatDesinstalador(destino);

                    }
                    else
                    {

                        // Order of the reinstall: unregister, clear tmp, replace the install
                        // batch, run it, then restart the service only if it was running
                        // beforehand.
                        DesinstalarServico(destino, _temServico);
                        ExcluirDiretorioTemp(destino);
                        Thread.Sleep(200);
                        ExcluirBatInstalacao(destino);
                        CriarBat(destino);
                        InstalarServico(destino);
                        IniciaServico(_iniciarServico, service);
                        Thread.Sleep(2000);

                    }
                }
                catch (Exception e)
                {
                    // Best-effort cleanup of the tmp folder; any error here is ignored.
                    try { Directory.Delete(destino + "\\" + "tmp", true); } catch (Exception b) { }
                }
            }
            catch (Exception e)
            {
                try { Directory.Delete(destino + "\\" + "tmp", true); } catch (Exception b) { }
            }
        }



        private static void InstalarServico(string destino)
        {
            Process pro = new Process();
            ProcessStartInfo proinfo = new ProcessStartInfo();

            proinfo.FileName = destino + "\\" + "InstallerService.bat";
            proinfo.CreateNoWindow = false;
            proinfo.WindowStyle = ProcessWindowStyle.Hidden;
            pro.StartInfo = proinfo;
            pro.Start();
            pro.WaitForExit();
        }
        private static void IniciaServico(bool _iniciarServico, ServiceController service)
        {
            // The flag is only true after the ServiceController was built and its status read, so
            // service is not null here.
            if (_iniciarServico)
            {
                service.Start();
            }
        }
        private static void ServicoRodando(ref bool _iniciarServico, ref bool _temServico, ref ServiceController service)
        {
            try
            {
                service = new ServiceController("DriverAcessoBrimeno");
                // Reading Status throws when no service has this name, which lands in the catch
                // below and marks the service as absent.
                _iniciarServico = service.Status.Equals(ServiceControllerStatus.Running);

                if (_iniciarServico)
                {
                    service.Stop();
                }
                // Reached only if the status read and the optional stop both succeeded.
                _temServico = true;
            }
            catch
            {
                _temServico = false;
            }
        }
        private static void ExcluirDiretorioTemp(string destino)
        {
            try
            {
                Directory.Delete(destino + "\\" + "tmp", true);
            }
            catch (Exception) { }
        }
        private static void ExcluirBatInstalacao(string destino)
        {
            // Only IOException is handled; other delete errors propagate up to the catch blocks in
            // Main.
            if (File.Exists(@destino + "InstallerService.bat"))
            {
                try
                {
                    File.Delete(@destino + "InstallerService.bat");
                }
                catch (IOException e)
                {
                    Console.WriteLine(e.Message);

                }
            }
        }
        private static void CriarBat(string destino)
        {
            // Passing false overwrites any existing file instead of appending to it.
            StreamWriter sw = new StreamWriter(@destino + "\\" + "InstallerService.bat", false);

            sw.WriteLine("@ECHO OFF");
            sw.WriteLine("REM The following directory is for .NET 2.0");
            sw.WriteLine("  ");
            sw.WriteLine(" echo Installing Driver Acesso Brimeno...");
            sw.WriteLine(" echo ---------------------------------------------------");
            // Running /u before /i lets the install go through even when an older registration
            // remains; the quotes keep paths with spaces intact.
            sw.WriteLine(" %SystemRoot%\\Microsoft.NET\\Framework\\v2.0.50727\\InstallUtil.exe /u " + '"' + destino + "DriverAcessoService.exe" + '"');
            sw.WriteLine(" %SystemRoot%\\Microsoft.NET\\Framework\\v2.0.50727\\InstallUtil.exe /i " + '"' + destino + "DriverAcessoService.exe" + '"');
            sw.WriteLine(" echo ---------------------------------------------------");
            sw.WriteLine(" echo Done.");
            sw.Close();

        }

        private static void DesinstalarServico(string destino, bool _temServico)
        {

            // Every exception is swallowed, so a failed uninstall never stops the reinstall that
            // follows.
            try
            {
                // Removes any stale copy before the batch file is written again.
                RemoverBatDesinstalador(destino);
                StreamWriter sw = new StreamWriter(@destino + "\\" + "UninstallerService.bat", false);

                sw.WriteLine("@ECHO OFF");
                sw.WriteLine("REM The following directory is for .NET 2.0");
                sw.WriteLine("  ");
                sw.WriteLine(" echo Desinstalling DriverAcessoBrimeno...");
                sw.WriteLine(" echo ---------------------------------------------------");
                sw.WriteLine(" %SystemRoot%\\Microsoft.NET\\Framework\\v2.0.50727\\InstallUtil.exe /u " + '"' + destino + "DriverAcessoService.exe" + '"');
                sw.WriteLine(" echo ---------------------------------------------------");
                sw.WriteLine(" echo Done.");
                sw.Close();

                // The batch file is always written, but it is only run when ServicoRodando found
                // the service.
                if (_temServico)
                {
                    Console.WriteLine("Desinstalando serviço,Aguarde.....");
                    Process pro = new Process();
                    ProcessStartInfo proinfo = new ProcessStartInfo();

                    proinfo.FileName = destino + "UninstallerService.bat";
                    proinfo.CreateNoWindow = false;
                    proinfo.WindowStyle = ProcessWindowStyle.Hidden;
                    pro.StartInfo = proinfo;
                    pro.Start();
                    pro.WaitForExit();
                }
            }
            catch (Exception) { }
        }

        private static void RemoverBatDesinstalador(string destino)
        {
            try
            {
                // Any failure to delete is ignored, and the caller carries on.
                File.Delete(destino + "UninstallerService.bat");
            }
            catch
            {

            }
        }


    }
}
