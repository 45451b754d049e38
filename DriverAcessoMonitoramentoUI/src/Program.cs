using System;
using System.Windows.Forms;
using DriverAcessoMonitoramento.UI;

namespace DriverAcessoMonitoramento
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada: abre a janela de monitoramento.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMonitoramento());
        }
    }
}
