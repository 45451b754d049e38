/*
 * Adds a parameterless, void-returning delegate type named Atualizar to the monitoring form.
 */
using System.Windows.Forms;
using DriverAcessoBrimeno.DAO.Entidade;
using DevComponents.DotNetBar.Controls;
using DriverAcessoMonitoramento;

namespace DriverAcessoMonitoramento.UI
{
    public partial class frmMonitoramento : Form
    {
        private delegate void Atualizar();
    }
}
