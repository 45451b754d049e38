/*
 * Builds the monitoring window in code. InitializeComponent creates the three tabs and their
 * groups through small static factories that fix each control's kind, position and size, then
 * wires the event handlers named there. Layout is suspended until every control is added.
 */
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.Editors;

namespace DriverAcessoMonitoramento.UI
{
    public partial class frmMonitoramento : Form
    {
        #region Layout da janela

        /// <summary>
        /// The window: three tabs. "Notificações": the Inners with their status and the grid of
        /// notifications; "Dispositivos": the tree of devices and readers and the detail panels of the
        /// selected node; "Configuração": server link, Inner port, logs, database, template and list
        /// sending. chkLogInner.CheckedChanged is wired by the constructor, after LerRegistro.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolTip = new ToolTip(components);
            tabControl1 = new TabControl();
            tabNotificacoes = new TabPage();
            dados = new TabPage();
            tabConfiguracao = new TabPage();
            tabControl1.Size = new Size(1030, 600);
            tabNotificacoes.Size = dados.Size = tabConfiguracao.Size = new Size(1022, 574);
            SuspendLayout();

            #region Notificações
            groupPanel4 = Grupo("Inners", 6, 6, 190, 500);
            groupPanel4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            panelCatraca = new PanelEx() { Dock = DockStyle.Fill, AutoScroll = true };
            groupPanel4.Controls.Add(panelCatraca);

            groupPanel1 = Grupo("Notificações", 202, 6, 810, 500);
            groupPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grid = new DataGridView() { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = Color.White };
            groupPanel1.Controls.Add(grid);

            groupPanel6 = Grupo("", 6, 508, 1006, 52);
            groupPanel6.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btIniciar = Botao("Iniciar", 10, 18, 90);
            btIniciar.Click += btIniciar_Click;
            btParar = Botao("Parar", 106, 18, 90);
            btParar.Enabled = false;
            btParar.Click += btParar_Click;
            btnLimpar = Botao("Limpar", 202, 18, 90);
            btnLimpar.Click += btnLimpar_Click;
            btoSair = Botao("Sair", 906, 18, 90);
            btoSair.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btoSair.Click += btoSair_Click;
            groupPanel6.Controls.AddRange(new Control[] { btIniciar, btParar, btnLimpar, btoSair });

            tabNotificacoes.Text = "Notificações";
            tabNotificacoes.Controls.AddRange(new Control[] { groupPanel4, groupPanel1, groupPanel6 });
            #endregion

            #region Dispositivos
            groupPanel3 = Grupo("Dispositivos", 6, 6, 210, 554);
            groupPanel3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            trvDispositivos = new TreeView() { Dock = DockStyle.Fill, HideSelection = false };
            trvDispositivos.AfterSelect += trvDispositivos_AfterSelect;
            groupPanel3.Controls.Add(trvDispositivos);

            painelEquipamentos = Grupo("", 222, 6, 790, 554);
            painelEquipamentos.AutoSize = false;

            dados.Text = "Dispositivos";
            dados.Controls.AddRange(new Control[] { groupPanel3, painelEquipamentos });
            #endregion

            #region Configuração
            // Servidor de acesso
            groupSenior = Grupo("Servidor de acesso", 6, 6, 330, 215);
            labelServidor = Rotulo("Servidor:", 10, 25);
            ipServidorSenior = new IpAddressInput() { Location = new Point(110, 22), Size = new Size(150, 20) };
            labelPorta = Rotulo("Porta:", 10, 52);
            txtPortaSenior = Numero(110, 50, 65535);
            label8 = Rotulo("Driver:", 10, 79);
            txtDriverSenior = Numero(110, 77, 32767);
            labelCaminhoCertificado = Rotulo("Certificado:", 10, 106);
            lblCaminho = Caminho(110, 104);
            lblCaminho.SizeChanged += lblCaminho_SizeChanged;
            btoCaminhoCertificado = Botao("...", 294, 102, 28);
            btoCaminhoCertificado.Click += btoCaminhoCertificado_Click;
            btoTestarSenior = Botao("Testar conexão", 110, 133, 130);
            btoTestarSenior.Click += btoTestarSenior_Click;
            lblTesteSenior = new Label() { Location = new Point(10, 165), Size = new Size(310, 40) };
            groupSenior.Controls.AddRange(new Control[] { labelServidor, ipServidorSenior, labelPorta, txtPortaSenior, label8, txtDriverSenior,
                labelCaminhoCertificado, lblCaminho, btoCaminhoCertificado, btoTestarSenior, lblTesteSenior });

            // Inner
            groupInner = Grupo("Inner", 6, 226, 330, 85);
            label14 = Rotulo("Porta:", 10, 25);
            txtPorta = Numero(110, 22, 65535);
            label5 = Rotulo("Arquivo TLM:", 10, 54);
            lblCaminhoTLM = Caminho(110, 52);
            btoCaminhoTLM = Botao("...", 294, 50, 28);
            btoCaminhoTLM.Click += btoCaminhoTLM_Click;
            groupInner.Controls.AddRange(new Control[] { label14, txtPorta, label5, lblCaminhoTLM, btoCaminhoTLM });

            // Logs
            groupLogs = Grupo("Logs", 6, 316, 330, 95);
            chkLogGeral = new CheckBox() { Text = "Gravar log geral", Location = new Point(10, 22), Size = new Size(300, 20) };
            chkLogComunicacao = new CheckBox() { Text = "Gravar log de comunicação com o servidor", Location = new Point(10, 45), Size = new Size(300, 20) };
            chkLogInner = new CheckBox() { Text = "Gravar log dos Inners", Location = new Point(10, 68), Size = new Size(300, 20) };
            groupLogs.Controls.AddRange(new Control[] { chkLogGeral, chkLogComunicacao, chkLogInner });

            // Envio de templates
            groupPanel5 = Grupo("Envio de templates", 342, 6, 330, 270);
            label10 = Rotulo("Tipo de envio:", 10, 25);
            itemNenhum = new ComboItem() { Text = "Nenhum" };
            itemAutomatica = new ComboItem() { Text = "Automática" };
            itemProgramada = new ComboItem() { Text = "Programada" };
            cboTipoEnvio = Lista(110, 22, new object[] { itemNenhum, itemAutomatica, itemProgramada });
            cboTipoEnvio.SelectedValueChanged += cboTipoEnvio_SelectedValueChanged;

            groupAutomatico = Grupo("Automática", 10, 52, 310, 205);
            label11 = Rotulo("Período:", 10, 23);
            comboItem2 = new ComboItem() { Text = "10 minutos" };
            comboItem3 = new ComboItem() { Text = "30 minutos" };
            comboItem4 = new ComboItem() { Text = "1 hora" };
            comboItem5 = new ComboItem() { Text = "6 horas" };
            comboItem6 = new ComboItem() { Text = "1 dia" };
            comboItem7 = new ComboItem() { Text = "1 semana" };
            comboItem8 = new ComboItem() { Text = "1 mês" };
            cboPeriodo = Lista(100, 20, new object[] { comboItem2, comboItem3, comboItem4, comboItem5, comboItem6, comboItem7, comboItem8 });
            label12 = Rotulo("Não enviar entre:", 10, 52);
            label12.Width = 200;
            txtFaixa1 = Horario(100, 75); txtFaixa1_2 = Horario(190, 75);
            txtFaixa2 = Horario(100, 102); txtFaixa2_2 = Horario(190, 102);
            txtFaixa3 = Horario(100, 129); txtFaixa3_2 = Horario(190, 129);
            txtFaixa4 = Horario(100, 156); txtFaixa4_2 = Horario(190, 156);
            label13 = Rotulo("Faixa 1:", 10, 78); label15 = Rotulo("até", 160, 78);
            label17 = Rotulo("Faixa 2:", 10, 105); label16 = Rotulo("até", 160, 105);
            label19 = Rotulo("Faixa 3:", 10, 132); label18 = Rotulo("até", 160, 132);
            label21 = Rotulo("Faixa 4:", 10, 159); label20 = Rotulo("até", 160, 159);
            label15.Width = label16.Width = label18.Width = label20.Width = 28;
            groupAutomatico.Controls.AddRange(new Control[] { label11, cboPeriodo, label12, label13, txtFaixa1, label15, txtFaixa1_2,
                label17, txtFaixa2, label16, txtFaixa2_2, label19, txtFaixa3, label18, txtFaixa3_2, label21, txtFaixa4, label20, txtFaixa4_2 });

            groupProgramada = Grupo("Programada", 10, 52, 310, 205);
            label30 = Rotulo("Enviar nos horários:", 10, 23);
            label30.Width = 200;
            label29 = Rotulo("Horário 1:", 10, 51); txtHora1 = Horario(100, 48);
            label27 = Rotulo("Horário 2:", 10, 78); txtHora2 = Horario(100, 75);
            label25 = Rotulo("Horário 3:", 10, 105); txtHora3 = Horario(100, 102);
            label23 = Rotulo("Horário 4:", 10, 132); txtHora4 = Horario(100, 129);
            groupProgramada.Controls.AddRange(new Control[] { label30, label29, txtHora1, label27, txtHora2, label25, txtHora3, label23, txtHora4 });
            groupAutomatico.Visible = groupProgramada.Visible = false;
            groupPanel5.Controls.AddRange(new Control[] { label10, cboTipoEnvio, groupAutomatico, groupProgramada });

            // Envio de listas
            groupPanel9 = Grupo("Envio de listas", 342, 281, 330, 270);
            label31 = Rotulo("Tipo de envio:", 10, 25);
            itemListaNenhum = new ComboItem() { Text = "Nenhum" };
            itemListaAutomatica = new ComboItem() { Text = "Automática" };
            itemListaAutomaticaRestrita = new ComboItem() { Text = "Automática restrita" };
            itemListaProgramada = new ComboItem() { Text = "Programada" };
            cboTipoEnvioLista = Lista(110, 22, new object[] { itemListaNenhum, itemListaAutomatica, itemListaAutomaticaRestrita, itemListaProgramada });
            cboTipoEnvioLista.SelectedIndexChanged += cboTipoEnvioLista_SelectedIndexChanged;
            lblListaNenhum = new Label() { Text = "Nenhum envio de listas programado.", Location = new Point(10, 60), Size = new Size(300, 20), Visible = false };

            groupFaixalista = Grupo("Automática restrita", 10, 52, 310, 205);
            label40 = Rotulo("Não enviar entre:", 10, 23);
            label40.Width = 200;
            txtFaixaLista1 = Horario(100, 48); txtFaixaLista1_2 = Horario(190, 48);
            txtFaixaLista2 = Horario(100, 75); txtFaixaLista2_2 = Horario(190, 75);
            txtFaixaLista3 = Horario(100, 102); txtFaixaLista3_2 = Horario(190, 102);
            txtFaixaLista4 = Horario(100, 129); txtFaixaLista4_2 = Horario(190, 129);
            label39 = Rotulo("Faixa 1:", 10, 51); label38 = Rotulo("até", 160, 51);
            label37 = Rotulo("Faixa 2:", 10, 78); label36 = Rotulo("até", 160, 78);
            label35 = Rotulo("Faixa 3:", 10, 105); label34 = Rotulo("até", 160, 105);
            label33 = Rotulo("Faixa 4:", 10, 132); label32 = Rotulo("até", 160, 132);
            label38.Width = label36.Width = label34.Width = label32.Width = 28;
            groupFaixalista.Controls.AddRange(new Control[] { label40, label39, txtFaixaLista1, label38, txtFaixaLista1_2, label37, txtFaixaLista2,
                label36, txtFaixaLista2_2, label35, txtFaixaLista3, label34, txtFaixaLista3_2, label33, txtFaixaLista4, label32, txtFaixaLista4_2 });

            groupProgramadoLita = Grupo("Programada", 10, 52, 310, 205);
            groupProgramadoLita.Click += groupProgramadoLita_Click;
            label28 = Rotulo("Enviar nos horários:", 10, 23);
            label28.Width = 200;
            label26 = Rotulo("Horário 1:", 10, 51); txtHoraLista1 = Horario(100, 48);
            label24 = Rotulo("Horário 2:", 10, 78); txtHoraLista2 = Horario(100, 75);
            label22 = Rotulo("Horário 3:", 10, 105); txtHoraLista3 = Horario(100, 102);
            label9 = Rotulo("Horário 4:", 10, 132); txtHoraLista4 = Horario(100, 129);
            groupProgramadoLita.Controls.AddRange(new Control[] { label28, label26, txtHoraLista1, label24, txtHoraLista2, label22, txtHoraLista3, label9, txtHoraLista4 });
            groupFaixalista.Visible = groupProgramadoLita.Visible = false;
            groupPanel9.Controls.AddRange(new Control[] { label31, cboTipoEnvioLista, lblListaNenhum, groupFaixalista, groupProgramadoLita });

            // Banco de dados (somente leitura: a janela de conexão o configura)
            groupPanel8 = Grupo("Banco de dados", 678, 6, 330, 130);
            label4 = Rotulo("Tipo:", 10, 25); lblTipoBanco = Rotulo("", 110, 25);
            label6 = Rotulo("Servidor:", 10, 50); lblServidor = Rotulo("", 110, 50);
            label7 = Rotulo("Banco:", 10, 75); lblNomeBanco = Rotulo("", 110, 75);
            lblPortaBanco = Rotulo("Porta:", 10, 100); lblPortaBancoDados = Rotulo("", 110, 100);
            lblPortaBancoDados.Click += lblPortaBancoDados_Click;
            lblTipoBanco.Width = lblServidor.Width = lblNomeBanco.Width = lblPortaBancoDados.Width = 210;
            groupPanel8.Controls.AddRange(new Control[] { label4, lblTipoBanco, label6, lblServidor, label7, lblNomeBanco, lblPortaBanco, lblPortaBancoDados });

            groupPanel7 = Grupo("", 678, 499, 330, 52);
            groupPanel7.Click += groupPanel7_Click;
            btnSalvar = Botao("Salvar", 124, 18, 90);
            btnSalvar.Click += btnSalvar_Click;
            btoSairConfiguracao = Botao("Sair", 226, 18, 90);
            btoSairConfiguracao.Click += btoSairConfiguracao_Click;
            groupPanel7.Controls.AddRange(new Control[] { btnSalvar, btoSairConfiguracao });

            tabConfiguracao.Text = "Configuração";
            tabConfiguracao.Controls.AddRange(new Control[] { groupSenior, groupInner, groupLogs, groupPanel5, groupPanel9, groupPanel8, groupPanel7 });
            #endregion

            tabControl1.Dock = DockStyle.Fill;
            tabControl1.TabPages.AddRange(new TabPage[] { tabNotificacoes, dados, tabConfiguracao });
            Controls.Add(tabControl1);
            ClientSize = new Size(1030, 600);
            MinimumSize = new Size(1046, 638);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Driver Acesso Brimeno";
            Load += frmMonitoramento_Load;
            Resize += frmMonitoramento_Resize;
            RegionChanged += frmMonitoramento_RegionChanged;
            ResumeLayout(false);
        }

        private static GroupPanel Grupo(string titulo, int x, int y, int largura, int altura)
        {
            return new GroupPanel() { Text = titulo, Location = new Point(x, y), Size = new Size(largura, altura) };
        }

        private static Label Rotulo(string texto, int x, int y)
        {
            // Every caption starts at 95 by 18; callers widen the long ones to 200 and narrow the
            // "até" ones to 28.
            return new Label() { Text = texto, Location = new Point(x, y), Size = new Size(95, 18) };
        }

        private static Label Caminho(int x, int y)
        {
            // AutoEllipsis cuts a long path short with an ellipsis inside the fixed 180-wide box.
            return new Label() { Location = new Point(x, y), Size = new Size(180, 20), BorderStyle = BorderStyle.Fixed3D, AutoEllipsis = true };
        }

        private static Button Botao(string texto, int x, int y, int largura)
        {
            return new Button() { Text = texto, Location = new Point(x, y), Size = new Size(largura, 25) };
        }

        private static NumericUpDown Numero(int x, int y, int maximo)
        {
            // Minimum keeps the NumericUpDown default of 0, so a port box accepts 0 to 65535.
            return new NumericUpDown() { Location = new Point(x, y), Size = new Size(80, 20), Maximum = maximo };
        }

        private static ComboBox Lista(int x, int y, object[] itens)
        {
            // DropDownList lets the user pick only one of the given items, never type text.
            var lista = new ComboBox() { Location = new Point(x, y), Size = new Size(200, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            lista.Items.AddRange(itens);
            return lista;
        }

        /// <summary>Box for a time of day, typed as HH:mm.</summary>
        private static MaskedTextBoxAdv Horario(int x, int y)
        {
            return new MaskedTextBoxAdv() { Location = new Point(x, y), Size = new Size(50, 20), Mask = "00:00" };
        }
        #endregion
    }
}
