using System;
using System.Windows.Forms;
namespace DriverAcessoConexao
{
    static class Program
    {
        /// <summary>
        /// Starts the connection window. When another instance or the service is running, the
        /// window closes itself as it loads.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmConexao());
        }
    }
}
