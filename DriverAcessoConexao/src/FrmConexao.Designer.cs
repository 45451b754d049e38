namespace DriverAcessoConexao
{
    partial class FrmConexao
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmConexao));
            this.groupPanel8 = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.btnSalvar = new System.Windows.Forms.Button();
            this.btoCriarBancoSqlServer = new System.Windows.Forms.Button();
            this.cboTipoBanco = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.btnTestarSqlServer = new System.Windows.Forms.Button();
            this.groupPainelSqlServer = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.chkAutenticacaoWindows = new System.Windows.Forms.CheckBox();
            this.label22 = new System.Windows.Forms.Label();
            this.txtSenhaBanco = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.txtUsuarioBanco = new System.Windows.Forms.TextBox();
            this.Empresa = new System.Windows.Forms.Label();
            this.txtServidorBanco = new System.Windows.Forms.TextBox();
            this.GroupSQlite = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.lblCaminhoBanco = new System.Windows.Forms.Label();
            this.btnCaminhoBanco = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.groupPanelOracle = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.txtPortaOracle = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.txtBancoOracle = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtSenhaOracle = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtUsuarioOracle = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txtServidorOracle = new System.Windows.Forms.TextBox();
            this.tooTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupPanel8.SuspendLayout();
            this.groupPainelSqlServer.SuspendLayout();
            this.GroupSQlite.SuspendLayout();
            this.groupPanelOracle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPortaOracle)).BeginInit();
            this.SuspendLayout();
            // 
            // groupPanel8
            // 
            this.groupPanel8.BackColor = System.Drawing.Color.Transparent;
            this.groupPanel8.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupPanel8.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupPanel8.Controls.Add(this.btnSalvar);
            this.groupPanel8.Controls.Add(this.btoCriarBancoSqlServer);
            this.groupPanel8.Controls.Add(this.cboTipoBanco);
            this.groupPanel8.Controls.Add(this.label4);
            this.groupPanel8.Controls.Add(this.btnTestarSqlServer);
            this.groupPanel8.Controls.Add(this.groupPainelSqlServer);
            this.groupPanel8.Controls.Add(this.GroupSQlite);
            this.groupPanel8.Controls.Add(this.groupPanelOracle);
            this.groupPanel8.Location = new System.Drawing.Point(-4, 5);
            this.groupPanel8.Name = "groupPanel8";
            this.groupPanel8.Size = new System.Drawing.Size(380, 220);
            this.groupPanel8.Style.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.groupPanel8.Style.BackColor2 = System.Drawing.Color.FromArgb(255, 255, 255);
            this.groupPanel8.Style.BackColorGradientAngle = 90;
            this.groupPanel8.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel8.Style.BorderBottomWidth = 1;
            this.groupPanel8.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupPanel8.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel8.Style.BorderLeftWidth = 1;
            this.groupPanel8.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel8.Style.BorderRightWidth = 1;
            this.groupPanel8.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel8.Style.BorderTopWidth = 1;
            this.groupPanel8.Style.Class = "";
            this.groupPanel8.Style.CornerDiameter = 4;
            this.groupPanel8.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupPanel8.Style.TextColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.groupPanel8.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupPanel8.StyleMouseDown.Class = "";
            this.groupPanel8.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPanel8.StyleMouseOver.Class = "";
            this.groupPanel8.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPanel8.TabIndex = 78;
            this.groupPanel8.Text = "Banco de Dados";
            this.groupPanel8.Click += new System.EventHandler(this.groupPanel8_Click);
            // 
            // btnSalvar
            // 
            this.btnSalvar.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnSalvar.Location = new System.Drawing.Point(299, 176);
            this.btnSalvar.Name = "btnSalvar";
            this.btnSalvar.Size = new System.Drawing.Size(69, 20);
            this.btnSalvar.TabIndex = 95;
            this.btnSalvar.Tag = "";
            this.btnSalvar.Text = "Salvar";
            this.btnSalvar.Click += new System.EventHandler(this.btnSalvar_Click);
            // 
            // btoCriarBancoSqlServer
            // 
            this.btoCriarBancoSqlServer.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btoCriarBancoSqlServer.Location = new System.Drawing.Point(81, 176);
            this.btoCriarBancoSqlServer.Name = "btoCriarBancoSqlServer";
            this.btoCriarBancoSqlServer.Size = new System.Drawing.Size(73, 20);
            this.btoCriarBancoSqlServer.TabIndex = 91;
            this.btoCriarBancoSqlServer.Tag = "";
            this.btoCriarBancoSqlServer.Text = "Criar Banco";
            this.btoCriarBancoSqlServer.Click += new System.EventHandler(this.btoCriarBancoSqlServer_Click);
            // 
            // cboTipoBanco
            // 
            this.cboTipoBanco.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboTipoBanco.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTipoBanco.FormattingEnabled = true;
            this.cboTipoBanco.Items.AddRange(new object[] {
            "",
            "Oracle",
            "SQL Server",
            "MySQL"});
            this.cboTipoBanco.Location = new System.Drawing.Point(152, 6);
            this.cboTipoBanco.Name = "cboTipoBanco";
            this.cboTipoBanco.Size = new System.Drawing.Size(215, 21);
            this.cboTipoBanco.TabIndex = 88;
            this.cboTipoBanco.SelectedIndexChanged += new System.EventHandler(this.cboTipoBanco_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Location = new System.Drawing.Point(15, 5);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(138, 20);
            this.label4.TabIndex = 87;
            this.label4.Text = "Banco de dados Utilizado:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnTestarSqlServer
            // 
            this.btnTestarSqlServer.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnTestarSqlServer.Location = new System.Drawing.Point(6, 176);
            this.btnTestarSqlServer.Name = "btnTestarSqlServer";
            this.btnTestarSqlServer.Size = new System.Drawing.Size(69, 20);
            this.btnTestarSqlServer.TabIndex = 94;
            this.btnTestarSqlServer.Tag = "";
            this.btnTestarSqlServer.Text = "Testar";
            this.btnTestarSqlServer.Click += new System.EventHandler(this.btnTestarSqlServer_Click);
            // 
            // groupPainelSqlServer
            // 
            this.groupPainelSqlServer.BackColor = System.Drawing.Color.Transparent;
            this.groupPainelSqlServer.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupPainelSqlServer.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupPainelSqlServer.Controls.Add(this.chkAutenticacaoWindows);
            this.groupPainelSqlServer.Controls.Add(this.label22);
            this.groupPainelSqlServer.Controls.Add(this.txtSenhaBanco);
            this.groupPainelSqlServer.Controls.Add(this.label24);
            this.groupPainelSqlServer.Controls.Add(this.txtUsuarioBanco);
            this.groupPainelSqlServer.Controls.Add(this.Empresa);
            this.groupPainelSqlServer.Controls.Add(this.txtServidorBanco);
            this.groupPainelSqlServer.Location = new System.Drawing.Point(6, 34);
            this.groupPainelSqlServer.Name = "groupPainelSqlServer";
            this.groupPainelSqlServer.Size = new System.Drawing.Size(361, 129);
            this.groupPainelSqlServer.Style.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.groupPainelSqlServer.Style.BackColor2 = System.Drawing.Color.FromArgb(255, 255, 255);
            this.groupPainelSqlServer.Style.BackColorGradientAngle = 90;
            this.groupPainelSqlServer.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPainelSqlServer.Style.BorderBottomWidth = 1;
            this.groupPainelSqlServer.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupPainelSqlServer.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPainelSqlServer.Style.BorderLeftWidth = 1;
            this.groupPainelSqlServer.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPainelSqlServer.Style.BorderRightWidth = 1;
            this.groupPainelSqlServer.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPainelSqlServer.Style.BorderTopWidth = 1;
            this.groupPainelSqlServer.Style.Class = "";
            this.groupPainelSqlServer.Style.CornerDiameter = 4;
            this.groupPainelSqlServer.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupPainelSqlServer.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupPainelSqlServer.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupPainelSqlServer.StyleMouseDown.Class = "";
            this.groupPainelSqlServer.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPainelSqlServer.StyleMouseOver.Class = "";
            this.groupPainelSqlServer.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPainelSqlServer.TabIndex = 91;
            // 
            // chkAutenticacaoWindows
            // 
            this.chkAutenticacaoWindows.BackColor = System.Drawing.Color.Transparent;
            this.chkAutenticacaoWindows.Location = new System.Drawing.Point(19, 86);
            this.chkAutenticacaoWindows.Name = "chkAutenticacaoWindows";
            this.chkAutenticacaoWindows.Size = new System.Drawing.Size(147, 20);
            this.chkAutenticacaoWindows.TabIndex = 87;
            this.chkAutenticacaoWindows.Text = "Autenticação Windows";
            this.chkAutenticacaoWindows.UseVisualStyleBackColor = false;
            this.chkAutenticacaoWindows.CheckedChanged += new System.EventHandler(this.chkAutenticacaoWindows_CheckedChanged);
            // 
            // label22
            // 
            this.label22.BackColor = System.Drawing.Color.Transparent;
            this.label22.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label22.ForeColor = System.Drawing.Color.Black;
            this.label22.Location = new System.Drawing.Point(16, 54);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(54, 20);
            this.label22.TabIndex = 90;
            this.label22.Text = "Senha:";
            this.label22.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtSenhaBanco
            // 
            this.txtSenhaBanco.Location = new System.Drawing.Point(80, 54);
            this.txtSenhaBanco.Name = "txtSenhaBanco";
            this.txtSenhaBanco.PasswordChar = '*';
            this.txtSenhaBanco.Size = new System.Drawing.Size(254, 20);
            this.txtSenhaBanco.TabIndex = 86;
            // 
            // label24
            // 
            this.label24.BackColor = System.Drawing.Color.Transparent;
            this.label24.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label24.ForeColor = System.Drawing.Color.Black;
            this.label24.Location = new System.Drawing.Point(17, 28);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(54, 20);
            this.label24.TabIndex = 89;
            this.label24.Text = "Usuário:";
            this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtUsuarioBanco
            // 
            this.txtUsuarioBanco.Location = new System.Drawing.Point(81, 28);
            this.txtUsuarioBanco.Name = "txtUsuarioBanco";
            this.txtUsuarioBanco.Size = new System.Drawing.Size(253, 20);
            this.txtUsuarioBanco.TabIndex = 85;
            // 
            // Empresa
            // 
            this.Empresa.BackColor = System.Drawing.Color.Transparent;
            this.Empresa.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Empresa.ForeColor = System.Drawing.Color.Black;
            this.Empresa.Location = new System.Drawing.Point(16, 4);
            this.Empresa.Name = "Empresa";
            this.Empresa.Size = new System.Drawing.Size(54, 20);
            this.Empresa.TabIndex = 88;
            this.Empresa.Text = "Servidor:";
            this.Empresa.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtServidorBanco
            // 
            this.txtServidorBanco.Location = new System.Drawing.Point(80, 4);
            this.txtServidorBanco.Name = "txtServidorBanco";
            this.txtServidorBanco.Size = new System.Drawing.Size(254, 20);
            this.txtServidorBanco.TabIndex = 84;
            this.txtServidorBanco.Text = "Localhost\\sqlexpress";
            // 
            // GroupSQlite
            // 
            this.GroupSQlite.BackColor = System.Drawing.Color.Transparent;
            this.GroupSQlite.CanvasColor = System.Drawing.SystemColors.Control;
            this.GroupSQlite.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.GroupSQlite.Controls.Add(this.lblCaminhoBanco);
            this.GroupSQlite.Controls.Add(this.btnCaminhoBanco);
            this.GroupSQlite.Controls.Add(this.label5);
            this.GroupSQlite.Location = new System.Drawing.Point(7, 33);
            this.GroupSQlite.Name = "GroupSQlite";
            this.GroupSQlite.Size = new System.Drawing.Size(360, 116);
            this.GroupSQlite.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.GroupSQlite.Style.BackColorGradientAngle = 90;
            this.GroupSQlite.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.GroupSQlite.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.GroupSQlite.Style.BorderBottomWidth = 1;
            this.GroupSQlite.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.GroupSQlite.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.GroupSQlite.Style.BorderLeftWidth = 1;
            this.GroupSQlite.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.GroupSQlite.Style.BorderRightWidth = 1;
            this.GroupSQlite.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.GroupSQlite.Style.BorderTopWidth = 1;
            this.GroupSQlite.Style.Class = "";
            this.GroupSQlite.Style.CornerDiameter = 4;
            this.GroupSQlite.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.GroupSQlite.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.GroupSQlite.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.GroupSQlite.StyleMouseDown.Class = "";
            this.GroupSQlite.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.GroupSQlite.StyleMouseOver.Class = "";
            this.GroupSQlite.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.GroupSQlite.TabIndex = 89;
            // 
            // lblCaminhoBanco
            // 
            this.lblCaminhoBanco.AutoSize = true;
            this.lblCaminhoBanco.BackColor = System.Drawing.Color.Transparent;
            this.lblCaminhoBanco.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCaminhoBanco.ForeColor = System.Drawing.Color.Black;
            this.lblCaminhoBanco.Location = new System.Drawing.Point(171, 28);
            this.lblCaminhoBanco.Name = "lblCaminhoBanco";
            this.lblCaminhoBanco.Size = new System.Drawing.Size(0, 13);
            this.lblCaminhoBanco.TabIndex = 89;
            this.lblCaminhoBanco.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnCaminhoBanco
            // 
            this.btnCaminhoBanco.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnCaminhoBanco.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCaminhoBanco.Location = new System.Drawing.Point(10, 51);
            this.btnCaminhoBanco.Name = "btnCaminhoBanco";
            this.btnCaminhoBanco.Size = new System.Drawing.Size(70, 20);
            this.btnCaminhoBanco.TabIndex = 87;
            this.btnCaminhoBanco.Tag = "";
            this.btnCaminhoBanco.Text = "...";
            this.btnCaminhoBanco.Click += new System.EventHandler(this.btnCaminhoBanco_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Location = new System.Drawing.Point(4, 28);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(149, 13);
            this.label5.TabIndex = 88;
            this.label5.Text = "Caminho do Banco de Dados:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupPanelOracle
            // 
            this.groupPanelOracle.BackColor = System.Drawing.Color.Transparent;
            this.groupPanelOracle.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupPanelOracle.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupPanelOracle.Controls.Add(this.txtPortaOracle);
            this.groupPanelOracle.Controls.Add(this.label13);
            this.groupPanelOracle.Controls.Add(this.label12);
            this.groupPanelOracle.Controls.Add(this.txtBancoOracle);
            this.groupPanelOracle.Controls.Add(this.label9);
            this.groupPanelOracle.Controls.Add(this.txtSenhaOracle);
            this.groupPanelOracle.Controls.Add(this.label10);
            this.groupPanelOracle.Controls.Add(this.txtUsuarioOracle);
            this.groupPanelOracle.Controls.Add(this.label11);
            this.groupPanelOracle.Controls.Add(this.txtServidorOracle);
            this.groupPanelOracle.Location = new System.Drawing.Point(7, 34);
            this.groupPanelOracle.Name = "groupPanelOracle";
            this.groupPanelOracle.Size = new System.Drawing.Size(361, 136);
            this.groupPanelOracle.Style.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.groupPanelOracle.Style.BackColor2 = System.Drawing.Color.FromArgb(255, 255, 255);
            this.groupPanelOracle.Style.BackColorGradientAngle = 90;
            this.groupPanelOracle.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanelOracle.Style.BorderBottomWidth = 1;
            this.groupPanelOracle.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupPanelOracle.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanelOracle.Style.BorderLeftWidth = 1;
            this.groupPanelOracle.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanelOracle.Style.BorderRightWidth = 1;
            this.groupPanelOracle.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanelOracle.Style.BorderTopWidth = 1;
            this.groupPanelOracle.Style.Class = "";
            this.groupPanelOracle.Style.CornerDiameter = 4;
            this.groupPanelOracle.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupPanelOracle.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupPanelOracle.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupPanelOracle.StyleMouseDown.Class = "";
            this.groupPanelOracle.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPanelOracle.StyleMouseOver.Class = "";
            this.groupPanelOracle.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPanelOracle.TabIndex = 95;
            // 
            // txtPortaOracle
            // 
            this.txtPortaOracle.Location = new System.Drawing.Point(101, 106);
            this.txtPortaOracle.Maximum = new decimal(new int[] {
            65550,
            0,
            0,
            0});
            this.txtPortaOracle.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txtPortaOracle.Name = "txtPortaOracle";
            this.txtPortaOracle.Size = new System.Drawing.Size(64, 20);
            this.txtPortaOracle.TabIndex = 95;
            this.txtPortaOracle.Value = new decimal(new int[] {
            1521,
            0,
            0,
            0});
            // 
            // label13
            // 
            this.label13.BackColor = System.Drawing.Color.Transparent;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.ForeColor = System.Drawing.Color.Black;
            this.label13.Location = new System.Drawing.Point(7, 106);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(54, 20);
            this.label13.TabIndex = 94;
            this.label13.Text = "Porta:";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label12
            // 
            this.label12.BackColor = System.Drawing.Color.Transparent;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.ForeColor = System.Drawing.Color.Black;
            this.label12.Location = new System.Drawing.Point(7, 29);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(92, 20);
            this.label12.TabIndex = 92;
            this.label12.Text = "Banco de dados:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtBancoOracle
            // 
            this.txtBancoOracle.Location = new System.Drawing.Point(101, 29);
            this.txtBancoOracle.Name = "txtBancoOracle";
            this.txtBancoOracle.Size = new System.Drawing.Size(233, 20);
            this.txtBancoOracle.TabIndex = 90;
            this.txtBancoOracle.Text = "XE";
            // 
            // label9
            // 
            this.label9.BackColor = System.Drawing.Color.Transparent;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.ForeColor = System.Drawing.Color.Black;
            this.label9.Location = new System.Drawing.Point(7, 80);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(54, 20);
            this.label9.TabIndex = 90;
            this.label9.Text = "Senha:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtSenhaOracle
            // 
            this.txtSenhaOracle.Location = new System.Drawing.Point(101, 80);
            this.txtSenhaOracle.Name = "txtSenhaOracle";
            this.txtSenhaOracle.PasswordChar = '*';
            this.txtSenhaOracle.Size = new System.Drawing.Size(233, 20);
            this.txtSenhaOracle.TabIndex = 92;
            // 
            // label10
            // 
            this.label10.BackColor = System.Drawing.Color.Transparent;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.ForeColor = System.Drawing.Color.Black;
            this.label10.Location = new System.Drawing.Point(7, 54);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(54, 20);
            this.label10.TabIndex = 89;
            this.label10.Text = "Usuário:";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtUsuarioOracle
            // 
            this.txtUsuarioOracle.Location = new System.Drawing.Point(101, 54);
            this.txtUsuarioOracle.Name = "txtUsuarioOracle";
            this.txtUsuarioOracle.Size = new System.Drawing.Size(232, 20);
            this.txtUsuarioOracle.TabIndex = 91;
            // 
            // label11
            // 
            this.label11.BackColor = System.Drawing.Color.Transparent;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.ForeColor = System.Drawing.Color.Black;
            this.label11.Location = new System.Drawing.Point(7, 4);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(54, 20);
            this.label11.TabIndex = 88;
            this.label11.Text = "Servidor:";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtServidorOracle
            // 
            this.txtServidorOracle.Location = new System.Drawing.Point(101, 4);
            this.txtServidorOracle.Name = "txtServidorOracle";
            this.txtServidorOracle.Size = new System.Drawing.Size(233, 20);
            this.txtServidorOracle.TabIndex = 89;
            this.txtServidorOracle.Text = "10.0.90.210";
            // 
            // FrmConexao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(376, 226);
            this.Controls.Add(this.groupPanel8);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmConexao";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Conexao com banco de dados - Driver Acesso";
            this.groupPanel8.ResumeLayout(false);
            this.groupPainelSqlServer.ResumeLayout(false);
            this.groupPainelSqlServer.PerformLayout();
            this.GroupSQlite.ResumeLayout(false);
            this.GroupSQlite.PerformLayout();
            this.groupPanelOracle.ResumeLayout(false);
            this.groupPanelOracle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPortaOracle)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel8;
        private System.Windows.Forms.Button btoCriarBancoSqlServer;
        private DevComponents.DotNetBar.Controls.GroupPanel GroupSQlite;
        private System.Windows.Forms.Label lblCaminhoBanco;
        private System.Windows.Forms.Button btnCaminhoBanco;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cboTipoBanco;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnTestarSqlServer;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPainelSqlServer;
        private System.Windows.Forms.CheckBox chkAutenticacaoWindows;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox txtSenhaBanco;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox txtUsuarioBanco;
        private System.Windows.Forms.Label Empresa;
        private System.Windows.Forms.TextBox txtServidorBanco;
        private System.Windows.Forms.Button btnSalvar;
        private System.Windows.Forms.ToolTip tooTip;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanelOracle;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtBancoOracle;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtSenhaOracle;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtUsuarioOracle;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox txtServidorOracle;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.NumericUpDown txtPortaOracle;
    }
}
