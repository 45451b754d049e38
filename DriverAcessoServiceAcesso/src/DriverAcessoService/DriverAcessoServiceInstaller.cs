/*
 * Registers the Windows service. When an installation tool runs the assembly's installers, the
 * constructor builds a process installer that runs under LocalSystem. It also builds a service
 * installer that sets automatic start, the service and display names, and a description carrying
 * the assembly version. Both are added to Installers, so they run together.
 */
using System.Configuration.Install;
using System.Reflection;
using System.ServiceProcess;
using System.ComponentModel;

namespace DriverAcessoService
{
    /// <summary>
    /// RunInstaller(true) is what lets installation tools find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class DriverAcessoServiceInstaller : Installer
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
       }

        #endregion

        public DriverAcessoServiceInstaller()
        {
            InitializeComponent();
            ServiceProcessInstaller ServiceProcess = new ServiceProcessInstaller();
            // LocalSystem needs no credentials, which is why Username and Password are left null.
            ServiceProcess.Account = ServiceAccount.LocalSystem;
            ServiceProcess.Username = null;
            ServiceProcess.Password = null;

            ServiceInstaller ServiceAdmin = new ServiceInstaller();
            ServiceAdmin.DisplayName = Utils.REGISTRO_SISTEMA;
            ServiceAdmin.StartType = ServiceStartMode.Automatic;
            ServiceAdmin.ServiceName = Utils.REGISTRO_SISTEMA;
            // The version is read from the executing assembly when the installer is built, so the
            // description shows the version being installed.
            ServiceAdmin.Description = "Serviço para equipamentos de acesso produzidos pela Brimeno, para integração com a Senior, através do Driver Acesso " + " Brimeno, versão (" + Assembly.GetExecutingAssembly().GetName().Version + "). É responsável por toda a comunicação com os produtos Catraca 3, Inner Acesso e os produtos da linha Inner Net.";
            Installers.Add(ServiceProcess);
            Installers.Add(ServiceAdmin);
        }

    }
}
