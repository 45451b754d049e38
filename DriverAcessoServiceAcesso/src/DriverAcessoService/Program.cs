using System.ServiceProcess;

namespace DriverAcessoService
{
    static class Program
    {
        /// <summary>
        /// Especifica o ponto de entrada principal para o aplicativo.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new DriverAcessoService() 
			};
            // Blocks until the service stops. The process must be started by the service control
            // manager.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
