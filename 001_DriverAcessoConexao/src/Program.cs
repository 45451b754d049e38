using System;
using System.Windows.Forms;
namespace DriverAcessoConexao
{
    static class Program
    {
        /// <summary>
        /// Starts the connection window. Its constructor closes (and so disposes) it when another
        /// instance or the service is running; then there is nothing to run.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FrmConexao conexao = new FrmConexao();
            if (!conexao.IsDisposed)
            {
                Application.Run(conexao);
            }
        }
    }
}
