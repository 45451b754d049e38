/*
 * Edits the saved database connection settings for a Windows service and its monitoring program.
 * The constructor first holds a named mutex and checks the service; if either is in use it closes
 * the form without loading anything. Otherwise the stored settings are read from the Registro
 * singleton into the controls. The combo's index picks which panel of fields is shown and which
 * fields are read back. The Test, Create and Save actions all pass the same field values to an
 * frmProgresso dialog and read its DialogResult. Save writes the fields back into the singleton
 * and persists them only after a successful test.
 */
using System;
using System.Windows.Forms;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using System.ServiceProcess;
using System.Threading;
namespace DriverAcessoConexao
{
    public partial class FrmConexao : Form
    {
        /// <summary>
        /// Held from construction until a successful save, so a second copy of this form or the
        /// monitor sharing the mutex name is detected.
        /// </summary>
        private Mutex instanceMutex;

        public FrmConexao()
        {
            InitializeComponent();
            bool createdNew;
            // The first argument asks for initial ownership; createdNew is false when another
            // process already created the mutex under this name.
            this.instanceMutex = new Mutex(true, "{C1B49A69-F352-4D32-99FD-3FD7F643ED88}", out createdNew);
            if (!createdNew || this.ServicoFuncionando())
            {
                MessageBox.Show("O Driver Acesso Monitoramento ou o Serviço estão abertos.\nPara realizar alterações na configuração da base de dados \né necessário parar o serviço (Driver Acesso Brimeno) e \nfechar o Monitoramento.", "Driver Acesso" ,MessageBoxButtons.OK, MessageBoxIcon.Information);
                instanceMutex.Close();
                // Close is deferred to the Load event so the form shuts as soon as it is loaded.
                // The return also skips LerRegistro, so nothing is read from the registry.
                this.Load += (sender, args) => this.Close();
                return;
            }
            LerRegistro();
        }
        private void cboTipoBanco_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.GroupSQlite.Visible = false;
            this.groupPainelSqlServer.Visible = false;
            this.groupPanelOracle.Visible = false;
            this.btoCriarBancoSqlServer.Visible = false;
            // The cast assumes the enum values follow the combo order: 0 blank, 1 Oracle, 2 SQL
            // Server, 3 MySQL. All panels are hidden first, so the blank entry leaves none visible.
            switch ((Constantes.Tipo_Banco)cboTipoBanco.SelectedIndex)
            {
                case Constantes.Tipo_Banco.SqlServer:
                case Constantes.Tipo_Banco.Mysql:
                    {
                        this.btoCriarBancoSqlServer.Visible = true;
                        this.groupPainelSqlServer.Visible = true;
                        this.txtServidorBanco.Select();
                        break;
                    }
                case Constantes.Tipo_Banco.Oracle:
                    {
                        this.groupPanelOracle.Visible = true;
                        this.txtServidorOracle.Select();
                        // Default Oracle credentials are filled only when the SQL Server user box
                        // is empty. During LerRegistro that box is still empty at this point, and
                        // CarregarInfoLeituraRegistro then overwrites these defaults with the
                        // stored values.
                        if (txtUsuarioBanco.Text.Equals(""))
                        {
                            this.txtUsuarioOracle.Text = "USR_DRIVERACESSO";
                            this.txtSenhaOracle.Text = "<ORACLE_DEFAULT_PASSWORD>";
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// The authentication default must be set before the test, because the test reads the
        /// checkbox state.
        /// </summary>
        private void btnTestarSqlServer_Click(object sender, EventArgs e)
        {
            DefinirAutenticacao();
            ValidarConexao();
        }

        private void DefinirAutenticacao()
        {
            // Applies to SQL Server only, not MySQL. Checking the box raises CheckedChanged, which
            // also clears and disables the user and password boxes.
            if (cboTipoBanco.SelectedIndex == (int)Constantes.Tipo_Banco.SqlServer && this.txtUsuarioBanco.Text.Equals("") && !this.chkAutenticacaoWindows.Checked)
            {
                this.chkAutenticacaoWindows.Checked = true;
            }
        }

        /// <summary>
        /// The progress dialog decides the outcome. Only DialogResult.Yes counts as success; any
        /// other result, including closing the dialog, counts as failure.
        /// </summary>
        private bool ValidarConexao()
        {
            frmProgresso progresso = IniciarProcesso(frmProgresso.Processos.VerificandoConexao);
            if (progresso.ShowDialog() == System.Windows.Forms.DialogResult.Yes)
            {
                MessageBox.Show("Banco de dados conectado com sucesso.", "Driver Acesso Brimeno", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            else
            {
                MessageBox.Show("Não foi possível conectar-se ao banco de dados, por favor verifique a configuração do banco de dados.", "Driver Acesso Brimeno", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
             }
        }

        private void btoCriarBancoSqlServer_Click(object sender, EventArgs e)
        {
            // Proceeds only on Yes, because creating the database over an existing one discards
            // stored access data.
            if (MessageBox.Show("Se o banco de dados já existir serão perdidas as \ninformações de notificações de acesso e será refeito o \nenvio dos templates de todos os equipamentos biométricos para a Contoso.\nDeseja realizar a criação do banco de dados do Driver Acesso Brimeno?",
                "Driver Acesso Brimeno", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
            {
                frmProgresso progresso = IniciarProcesso(frmProgresso.Processos.CriandoBase);
                ValidarCriacaoBanco(progresso);
            }
        }

        /// <summary>
        /// Running or StartPending both count as active. Any exception from reading Status, such as
        /// a service that is not installed, is treated as not running.
        /// </summary>
        private bool ServicoFuncionando()
        {
            ServiceController sc = new ServiceController("DriverAcessoBrimeno");
            try
            {
                return sc.Status.Equals(ServiceControllerStatus.Running) || sc.Status.Equals(ServiceControllerStatus.StartPending);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The settings are written to the registry only after a successful creation. On failure
        /// the dialog's Erro text is shown and nothing is saved.
        /// </summary>
        private void ValidarCriacaoBanco(frmProgresso progresso)
        {
            if (progresso.ShowDialog() == System.Windows.Forms.DialogResult.Yes)
            {
                MessageBox.Show("Banco de dados criado com sucesso!", "Driver Acesso Brimeno", MessageBoxButtons.OK, MessageBoxIcon.Information);
                GravarRegistro();
            }
            else
            {
                MessageBox.Show(progresso.Erro, "Driver Acesso Brimeno", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #region Registro
        /// <summary>
        /// Order matters here. SelectedIndex is set before CarregarInfoLeituraRegistro because that
        /// method branches on it, and setting it raises SelectedIndexChanged, which shows the
        /// matching panel. A stored TipoBanco outside the combo's range makes the assignment throw.
        /// </summary>
        public void LerRegistro()
        {
            DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Ler();
            this.cboTipoBanco.SelectedIndex = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().TipoBanco;
            CarregarInfoLeituraRegistro();
            // If this changes the box to checked, CheckedChanged clears the SQL Server user and
            // password that were just loaded.
            this.chkAutenticacaoWindows.Checked = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Autenticacao;
            this.lblCaminhoBanco.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().CaminhoBanco;
            this.tooTip.SetToolTip(lblCaminhoBanco, lblCaminhoBanco.Text);
        }

        private void CarregarInfoLeituraRegistro()
        {
            switch ((Constantes.Tipo_Banco)cboTipoBanco.SelectedIndex)
            {
                case Constantes.Tipo_Banco.Oracle:
                    {
                        this.txtServidorOracle.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().ServidorBanco;
                        this.txtUsuarioOracle.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Usuario;
                        this.txtSenhaOracle.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Senha;
                        this.txtBancoOracle.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Banco;
                        // The port is stored and restored as text.
                        this.txtPortaOracle.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().portaBanco;
                        break;
                    }
                default:
                    {
                        this.txtServidorBanco.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().ServidorBanco;
                        this.txtUsuarioBanco.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Usuario;
                        this.txtSenhaBanco.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Senha;
                        break;
                    }
            }          
        }

        /// <summary>
        /// Copies the form values into the singleton, then persists them with Gravar. Callers run
        /// this only after a successful test or creation.
        /// </summary>
        public void GravarRegistro()
        {
            DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().CaminhoBanco = this.lblCaminhoBanco.Text;
            CarregarDadosInfoBanco();
            DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Autenticacao = this.chkAutenticacaoWindows.Checked;
            // TipoBanco is taken from the combo index for every type, so the Oracle branch's
            // assignment is repeated here.
            DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().TipoBanco = cboTipoBanco.SelectedIndex;
            DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().CaminhoBanco = this.lblCaminhoBanco.Text;         
            DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Gravar();
        }

        private void CarregarDadosInfoBanco()
        {
            switch ((Constantes.Tipo_Banco)cboTipoBanco.SelectedIndex)
            {
                case Constantes.Tipo_Banco.Oracle:
                    {
                        DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().TipoBanco = cboTipoBanco.SelectedIndex;
                        DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().ServidorBanco = this.txtServidorOracle.Text;
                        DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Usuario = this.txtUsuarioOracle.Text;
                        DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Senha = this.txtSenhaOracle.Text;
                        DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Banco = this.txtBancoOracle.Text;
                        DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().portaBanco = this.txtPortaOracle.Text;


                        break;
                    }
                default:
                    {
                        DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().ServidorBanco = this.txtServidorBanco.Text;
                        // Non-Oracle types always save the fixed database name and no port; only
                        // the Oracle panel has editable database and port fields.
                        DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Banco = "DriverAcesso";
                        DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Usuario = this.txtUsuarioBanco.Text;
                        DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Senha = this.txtSenhaBanco.Text;
                        break;
                    }
            }
        }
        #endregion

        #region Funçoes

        /// <summary>
        /// Builds, but does not show, the progress dialog. Callers call ShowDialog and read the
        /// result.
        /// </summary>
        private frmProgresso IniciarProcesso(frmProgresso.Processos processo)
        {
            frmProgresso progresso = new frmProgresso(processo);
            progresso.CaminhoArquivoBanco = this.lblCaminhoBanco.Text;
            CarregarInfoBanco(progresso);
            progresso.Autenticacao = this.chkAutenticacaoWindows.Checked;
            progresso.TipoBanco = (Constantes.Tipo_Banco)this.cboTipoBanco.SelectedIndex;
            return progresso;
        }

        private void CarregarInfoBanco(frmProgresso progresso)
        {
            switch ((Constantes.Tipo_Banco)cboTipoBanco.SelectedIndex)
            {
                case Constantes.Tipo_Banco.Oracle:
                    {
                        progresso.Senha = this.txtSenhaOracle.Text;
                        progresso.Servidor = this.txtServidorOracle.Text;
                        progresso.Usuario = this.txtUsuarioOracle.Text;
                        progresso.Banco = this.txtBancoOracle.Text;
                        // An empty port becomes 0; otherwise the text must parse as an integer,
                        // e.g. "1521" gives 1521, and non-numeric text makes Convert.ToInt32
                        // throw.
                        progresso.Porta = this.txtPortaOracle.Text.Equals("") ? 0 : Convert.ToInt32(this.txtPortaOracle.Text);
                        break;
                    }
                // SQL Server, MySQL and the blank entry all send the SQL Server panel's fields.
                default:
                    {
                        progresso.Senha = this.txtSenhaBanco.Text;
                        progresso.Servidor = this.txtServidorBanco.Text;
                        progresso.Usuario = this.txtUsuarioBanco.Text;
                        break;
                    }
            }
        }


        #endregion

        private void btnCaminhoBanco_Click(object sender, EventArgs e)
        {
            OpenFileDialog oFd = new OpenFileDialog();
            // The filter has no wildcard, so only a file named exactly DriverAcessoBrimeno is
            // listed.
            oFd.Filter = "Banco de dados Driver Acesso|DriverAcessoBrimeno";
            // On cancel the label and tooltip keep the previous path.
            if (oFd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.lblCaminhoBanco.Text = oFd.FileName;
                this.tooTip.SetToolTip(lblCaminhoBanco, oFd.FileName);
            }
        }

        /// <summary>
        /// On a failed test the form stays open and the mutex stays held, so the user can correct
        /// the fields and try again.
        /// </summary>
        private void btnSalvar_Click(object sender, EventArgs e)
        {
            DefinirAutenticacao();
            if (ValidarConexao())
            {
                GravarRegistro();
                // The mutex is released before closing, so another instance or the monitor can
                // start afterwards.
                this.instanceMutex.Close();
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Unchecking restores the user and password from the singleton, which holds the last
        /// values read or saved, not text typed earlier in this session.
        /// </summary>
        private void chkAutenticacaoWindows_CheckedChanged(object sender, EventArgs e)
        {
            this.txtSenhaBanco.Enabled = !this.chkAutenticacaoWindows.Checked;
            this.txtUsuarioBanco.Enabled = !this.chkAutenticacaoWindows.Checked;
            if (chkAutenticacaoWindows.Checked)
            {
                this.txtSenhaBanco.Text = "";
                this.txtUsuarioBanco.Text = "";
            }
            else
            {
                this.txtUsuarioBanco.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Usuario;
                this.txtSenhaBanco.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Senha;
            }
        }

        private void groupPanel8_Click(object sender, EventArgs e)
        {

        }
    }
}
