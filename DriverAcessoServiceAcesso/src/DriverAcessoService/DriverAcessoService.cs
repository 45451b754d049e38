using DriverAcessoService.Acesso;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using DA = DriverAcessoBrimeno.DAO.DA;
namespace DriverAcessoService
{
    public class DriverAcessoService : ServiceBase
    {
        private IContainer components = null;

        public DriverAcessoService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            DA.AtualizaBancoDAO.getInstance().AtualizarBanco();
            // Timings are loaded after the database update and before communication and control
            // start, which read the Utils values.
            InicializarTemporizadores();
            // The login (which waits for the server to answer) and the control loop run on their
            // own thread so OnStart can return before the service start times out. The thread is a
            // background thread: the service host keeps the process alive until the stop, and a
            // login still waiting for the server then does not hold the process.
            Thread t = new Thread(() =>
            {
                Senior.getInstance().IniciarComunicacao();
                Maquina.getInstance().IniciarControle();
            })
            {
                Priority = ThreadPriority.Highest,
                IsBackground = true
            };
            t.Start();
        }

        /// <summary>
        /// 'Ajusta o tempo dos temporizadores de acordo com os valores do registro
        /// </summary>
        private void InicializarTemporizadores()
        {
            // These values are copied into Utils only when the service starts.
            Utils.AGUARDA_COMANDO = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().AGUARDA_COMANDO;
            Utils.AGUARDA_MENSAGEM = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().AGUARDA_MENSAGEM;
            Utils.AGUARDA_COLETA = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().AGUARDA_COLETA;
            Utils.AGUARDA_PING_ONLINE = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().AGUARDA_PING_ONLINE;
            Utils.TEMPO_TENTAR_RECONECTAR = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().TEMPO_TENTAR_RECONECTAR;
            Utils.TEMPO_MUDANCA_ON_OFF = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().TEMPO_MUDANCA_ON_OFF;
        }

        protected override void OnStop()
        {
            Maquina.getInstance().PararControle();
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing && components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ServiceName = "DriverAcessoBrimeno";
        }
    }
}
