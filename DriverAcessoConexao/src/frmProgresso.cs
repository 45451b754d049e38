using System;
using System.IO;
using System.Windows.Forms;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using System.Threading;
namespace DriverAcessoConexao
{
    /// <summary>
    /// Progress dialog of FrmConexao: tests the connection or creates the database off the UI
    /// thread, then closes with DialogResult.Yes on success; otherwise the error is in Erro.
    /// </summary>
    public partial class frmProgresso : Form
    {
        public enum Processos
        {
            VerificandoConexao,
            CriandoBase
        }

        private Processos processo;

        public string CaminhoArquivoBanco { get; set; }
        public string Servidor { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public string Banco { get; set; }
        public int Porta { get; set; }
        public bool Autenticacao { get; set; }
        public Constantes.Tipo_Banco TipoBanco { get; set; }
        public string Erro { get; private set; }

        public frmProgresso(Processos processo)
        {
            InitializeComponent();
            this.processo = processo;
            this.lblProcesso.Text = processo == Processos.CriandoBase ? "Criando o banco de dados, aguarde..." : "Verificando a conexão, aguarde...";
        }

        private void frmProgresso_Shown(object sender, EventArgs e)
        {
            // A failed open can take several seconds, so the work runs on its own thread and the
            // result comes back to the UI thread to close the dialog.
            Thread tarefa = new Thread(Executar);
            tarefa.IsBackground = true;
            tarefa.Start();
        }

        private void Executar()
        {
            bool sucesso = false;
            try
            {
                if (processo == Processos.CriandoBase)
                {
                    // The schema script ships beside the executable.
                    sucesso = Provedor().CriarBanco(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DriverAcessoBrimeno.sql"), Servidor, Usuario, Senha);
                    if (!sucesso)
                    {
                        Erro = "Não foi possível criar o banco de dados.";
                    }
                }
                else
                {
                    sucesso = AcessoBanco.TestarConexao(Servidor, Usuario, Senha, Banco, Porta, Provedor());
                    if (!sucesso)
                    {
                        Erro = "Não foi possível conectar-se ao banco de dados.";
                    }
                }
            }
            catch (Exception ex)
            {
                Erro = ex.Message;
            }
            try
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    this.DialogResult = sucesso ? DialogResult.Yes : DialogResult.No;
                });
            }
            catch (InvalidOperationException)
            {
                // The user closed the dialog first, which the caller already takes as a failure.
            }
        }

        /// <summary>
        /// The provider of the chosen database type; none for the blank entry.
        /// </summary>
        private AbstractProvedor Provedor()
        {
            switch (TipoBanco)
            {
                case Constantes.Tipo_Banco.SqlServer:
                    return new SqlServer();
                case Constantes.Tipo_Banco.Oracle:
                    return new Oracle();
                case Constantes.Tipo_Banco.Mysql:
                    return new Mysql();
                default:
                    throw new Exception("Selecione o banco de dados utilizado.");
            }
        }
    }
}
