using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using DriverAcessoMonitoramento.Properties;
using DriverAcessoBrimeno.DAO.Entidade;
using DriverAcessoService;
using DAO = DriverAcessoBrimeno.DAO;

namespace DriverAcessoMonitoramento.UI
{
    public partial class frmMonitoramento : Form
    {
        private int codigo;
        private bool iniciado;
        private string ResultadoTeste;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox gbMonitoracao;
        public System.Windows.Forms.ListBox lstBilhetes;
        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.Label label2;
        public System.Windows.Forms.Label label3;
        public System.Windows.Forms.ListBox listBox1;
        private DevComponents.DotNetBar.LabelX labelX2;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel2;
        private System.Windows.Forms.ImageList ilCatraca;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private System.Windows.Forms.ColumnHeader columnHeader12;
        private System.Windows.Forms.ColumnHeader columnHeader13;
        private System.Windows.Forms.ColumnHeader columnHeader14;
        private System.Windows.Forms.ColumnHeader columnHeader15;
        private System.Windows.Forms.ImageList ilFotos;
        private DevComponents.DotNetBar.Controls.DataGridViewButtonXColumn dataGridViewButtonXColumn1;
        private System.Windows.Forms.ToolTip toolTip;
        private DevComponents.DotNetBar.LabelX lblTitulo;
        private DevComponents.DotNetBar.LabelX labelX1;
        private System.Windows.Forms.TabControl tabControl1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel1;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel4;
        private DevComponents.DotNetBar.PanelEx panelCatraca;
        private System.Windows.Forms.TabPage tabNotificacoes;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel2;
        private System.Windows.Forms.TabPage dados;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel3;
        private DevComponents.DotNetBar.PanelEx panelEx2;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel3;
        private System.Windows.Forms.TabPage tabConfiguracao;
        private DevComponents.DotNetBar.Controls.GroupPanel painelEquipamentos;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel6;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel1;
        private System.Windows.Forms.Button btParar;
        private System.Windows.Forms.Button btIniciar;
        private System.Windows.Forms.Button btoSair;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel7;
        private System.Windows.Forms.Button btnSalvar;
        private System.Windows.Forms.Button btoSairConfiguracao;
        private System.Windows.Forms.TreeView trvDispositivos;
        private System.Windows.Forms.Button btnLimpar;
        private System.Windows.Forms.ContextMenuStrip menuSobre;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel5;
        private System.Windows.Forms.ComboBox cboTipoEnvio;
        private DevComponents.Editors.ComboItem itemNenhum;
        private DevComponents.Editors.ComboItem itemAutomatica;
        private DevComponents.Editors.ComboItem itemProgramada;
        private DevComponents.Editors.ComboItem itemListaNenhum;
        private DevComponents.Editors.ComboItem itemListaAutomatica;
        private DevComponents.Editors.ComboItem itemListaAutomaticaRestrita;
        private DevComponents.Editors.ComboItem itemListaProgramada;
        private System.Windows.Forms.Label label10;
        private DevComponents.DotNetBar.Controls.GroupPanel groupAutomatico;
        private System.Windows.Forms.ComboBox cboPeriodo;
        private DevComponents.Editors.ComboItem comboItem2;
        private DevComponents.Editors.ComboItem comboItem3;
        private System.Windows.Forms.Label label11;
        private DevComponents.Editors.ComboItem comboItem4;
        private DevComponents.Editors.ComboItem comboItem5;
        private DevComponents.Editors.ComboItem comboItem6;
        private DevComponents.Editors.ComboItem comboItem7;
        private DevComponents.Editors.ComboItem comboItem8;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixa1_2;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixa1;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixa4_2;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixa4;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label21;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixa3_2;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixa3;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixa2_2;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixa2;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private DevComponents.DotNetBar.Controls.GroupPanel groupProgramada;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtHora4;
        private System.Windows.Forms.Label label23;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtHora3;
        private System.Windows.Forms.Label label25;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtHora2;
        private System.Windows.Forms.Label label27;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtHora1;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Label label30;
        private DevComponents.DotNetBar.PanelEx panelEx1;
        private DevComponents.DotNetBar.Controls.GroupPanel groupLogs;
        private System.Windows.Forms.CheckBox chkLogComunicacao;
        private System.Windows.Forms.CheckBox chkLogInner;
        private System.Windows.Forms.CheckBox chkLogGeral;
        private DevComponents.DotNetBar.Controls.GroupPanel groupSenior;
        private System.Windows.Forms.NumericUpDown txtDriverSenior;
        private System.Windows.Forms.NumericUpDown txtPortaSenior;
        private DevComponents.Editors.IpAddressInput ipServidorSenior;
        private System.Windows.Forms.Label lblCaminho;
        private System.Windows.Forms.Button btoCaminhoCertificado;
        private System.Windows.Forms.Label labelServidor;
        private System.Windows.Forms.Label labelCaminhoCertificado;
        private System.Windows.Forms.Label labelPorta;
        private System.Windows.Forms.Label label8;
        private DevComponents.DotNetBar.Controls.GroupPanel groupInner;
        private System.Windows.Forms.NumericUpDown txtPorta;
        private System.Windows.Forms.Label label14;
        private DevComponents.DotNetBar.TabItem tabItem1;
        private System.IO.FileSystemWatcher fileSystemWatcher1;
        private System.Windows.Forms.DataGridView grid;
        private System.Windows.Forms.Label lblCaminhoTLM;
        private System.Windows.Forms.Button btoCaminhoTLM;
        private System.Windows.Forms.Label label5;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel8;
        private System.Windows.Forms.Label lblServidor;
        private System.Windows.Forms.Label lblTipoBanco;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblNomeBanco;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel9;
        private DevComponents.DotNetBar.Controls.GroupPanel groupProgramadoLita;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtHoraLista4;
        private System.Windows.Forms.Label label9;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtHoraLista3;
        private System.Windows.Forms.Label label22;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtHoraLista2;
        private System.Windows.Forms.Label label24;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtHoraLista1;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.ComboBox cboTipoEnvioLista;
        private System.Windows.Forms.Label label31;
        private DevComponents.DotNetBar.Controls.GroupPanel groupFaixalista;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixaLista4_2;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixaLista4;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label33;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixaLista3_2;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixaLista3;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label label35;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixaLista2_2;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixaLista2;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label37;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixaLista1_2;
        private DevComponents.DotNetBar.Controls.MaskedTextBoxAdv txtFaixaLista1;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Button btoTestarSenior;
        private System.Windows.Forms.Label lblTesteSenior;
        private System.Windows.Forms.Label lblPortaBancoDados;
        private System.Windows.Forms.Label lblPortaBanco;
        private System.Windows.Forms.Label lblListaNenhum;
        private const int TAMANHO_MAXIMO = 1000;
        private bool sistemaIniciado = true;
        private List<DispositivoInner> dispositivos = new List<DispositivoInner>();
        private List<Notificacao> notificacoes = new List<Notificacao>();

        public frmMonitoramento()
        {
            try
            {
                InitializeComponent();
                DAO.DA.AtualizaBancoDAO.getInstance().AtualizarBanco();
                LerRegistro();
                ExibirDadosBase();
                string videoVer = "Driver Acesso Brimeno Versão: " + Utils.Versao(Application.ProductVersion.ToString()) + " Build: " + Utils.build(Application.ProductVersion.ToString());
                Text = videoVer;
                SomenteMonitoramento();
                MontarInners();
                chkLogInner.CheckedChanged += chkLogInner_CheckedChanged;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SomenteMonitoramento()
        {
            if (!ExisteServico())
            {
                lblCaminho.Enabled = false;
                labelServidor.Enabled = false;
                ipServidorSenior.Enabled = false;
                labelPorta.Enabled = false;
                labelCaminhoCertificado.Enabled = false;
                txtPortaSenior.Enabled = false;
                btoCaminhoCertificado.Enabled = false;
                groupInner.Enabled = false;
                groupLogs.Enabled = false;
                btoTestarSenior.Visible = false;
                groupPanel9.Enabled = false;
                groupPanel5.Enabled = false;
            }
        }

        private void ExibirDadosBase()
        {
            try
            {
                DAO.Entidade.ConfiguracaoBase configBase = DAO.DA.ConfiguracaoBaseDAO.getInstance().BuscarItem();
                cboTipoEnvio.SelectedIndex = (int)configBase.Modelo;
                cboPeriodo.SelectedIndex = RetornarTempoEnvioAutomatico(configBase.TempoEnvioAutomatico);
                cboTipoEnvioLista.SelectedIndex = configBase.ModeloEnvioLista;
                this.CarregarListaTemplate(configBase);
                this.CarregarListaOFF(configBase);
            }
            catch (Exception)
            {
            }
        }

        private void CarregarListaOFF(DAO.Entidade.ConfiguracaoBase config)
        {
            List<DAO.Entidade.FaixaRestricaoEnvioLista> faixa;
            List<DAO.Entidade.HorarioEnvioProgramado> horario;

            if (config.ModeloEnvioLista.Equals(2))
            {
                faixa = DAO.DA.RestricoesEnvioListaDAO.getInstance().Listar();
                if (faixa.Count >= 4)
                {
                    txtFaixaLista1.Tag = faixa[0].Codigo.ToString();
                    txtFaixaLista1.Text = faixa[0].Inicio.ToString();
                    txtFaixaLista1_2.Text = faixa[0].Final.ToString();
                    txtFaixaLista2.Tag = faixa[1].Codigo;
                    txtFaixaLista2.Text = faixa[1].Inicio.ToString();
                    txtFaixaLista2_2.Text = faixa[1].Final.ToString();
                    txtFaixaLista3.Tag = faixa[2].Codigo;
                    txtFaixaLista3.Text = faixa[2].Inicio.ToString();
                    txtFaixaLista3_2.Text = faixa[2].Final.ToString();
                    txtFaixaLista4.Tag = faixa[3].Codigo;
                    txtFaixaLista4.Text = faixa[3].Inicio.ToString();
                    txtFaixaLista4_2.Text = faixa[3].Final.ToString();
                }
            }
            else if (config.ModeloEnvioLista.Equals(3))
            {
                horario = DAO.DA.HorarioEnvioListaDAO.getInstance().Listar();
                if (horario.Count == 4)
                {
                    this.txtHoraLista1.Tag = horario[0].Codigo;
                    this.txtHoraLista1.Text = horario[0].Horario.ToString();
                    this.txtHoraLista2.Tag = horario[1].Codigo;
                    this.txtHoraLista2.Text = horario[1].Horario.ToString();
                    this.txtHoraLista3.Tag = horario[2].Codigo;
                    this.txtHoraLista3.Text = horario[2].Horario.ToString();
                    this.txtHoraLista4.Tag = horario[3].Codigo;
                    this.txtHoraLista4.Text = horario[3].Horario.ToString();
                }
            }
        }

        private void CarregarListaTemplate(DAO.Entidade.ConfiguracaoBase config)
        {
            List<DAO.Entidade.RestricoesEnvioTemplate> faixa;
            List<DAO.Entidade.HorarioEnvioProgramado> horario;

            if (config.Modelo.Equals(DAO.Entidade.ConfiguracaoBase.ModeloEnvioTemplate.Faixa))
            {
                faixa = DAO.DA.RestricoesEnvioTemplateDAO.getInstance().Listar();
                if (faixa.Count == 4)
                {
                    txtFaixa1.Tag = faixa[0].Codigo;
                    txtFaixa1.Text = faixa[0].Inicio.ToString();
                    txtFaixa1_2.Text = faixa[0].Final.ToString();
                    txtFaixa2.Tag = faixa[1].Codigo;
                    txtFaixa2.Text = faixa[1].Inicio.ToString();
                    txtFaixa2_2.Text = faixa[1].Final.ToString();
                    txtFaixa3.Tag = faixa[2].Codigo;
                    txtFaixa3.Text = faixa[2].Inicio.ToString();
                    txtFaixa3_2.Text = faixa[2].Final.ToString();
                    txtFaixa4.Tag = faixa[3].Codigo;
                    txtFaixa4.Text = faixa[3].Inicio.ToString();
                    txtFaixa4_2.Text = faixa[3].Final.ToString();
                }
            }
            else
            {
                horario = DAO.DA.HorarioEnvioTemplateDAO.getInstance().Listar();
                if (horario.Count == 4)
                {
                    this.txtHora1.Tag = horario[0].Codigo;
                    this.txtHora1.Text = horario[0].Horario.ToString();
                    this.txtHora2.Tag = horario[1].Codigo;
                    this.txtHora2.Text = horario[1].Horario.ToString();
                    this.txtHora3.Tag = horario[2].Codigo;
                    this.txtHora3.Text = horario[2].Horario.ToString();
                    this.txtHora4.Tag = horario[3].Codigo;
                    this.txtHora4.Text = horario[3].Horario.ToString();
                }
            }
        }
        private void StartTimer(int dueTime)
        {
            try
            {
                System.Threading.Timer timer = new System.Threading.Timer(TimerProc);
                timer.Change(dueTime, 0);
            }
            catch (Exception)
            {
            }
        }

        private void TimerProc(Object state)
        {
            try
            {
                System.Threading.Timer timer = (System.Threading.Timer)state;

                lock (this)
                {
                    this.BeginInvoke(new Atualizar(ValidarPreencherInners));
                    this.BeginInvoke(new Atualizar(InserirNotificacoes));
                    Application.DoEvents();
                }

                timer.Dispose();
                if (iniciado)
                {
                    StartTimer(1500);
                }
            }
            catch (Exception)
            {
            }
        }

        private void ValidarPreencherInners()
        {
            try
            {
                var listaTemp = CarregarDispositivos();
                if (!dispositivos.SequenceEqual(listaTemp))
                {
                    dispositivos = listaTemp;
                    PreencherInners(listaTemp);
                    PreencherTreview(listaTemp);
                }
            }
            catch (Exception)
            {
            }
        }

        private void PreencherInners(List<DispositivoInner> lista)
        {
            try
            {

                int controle = 0;
                for (int i = 0; i < panelCatraca.Controls.Count; i++)
                {
                    panelCatraca.Controls[i].Visible = false;
                    if (controle < lista.Count)
                    {
                        if (panelCatraca.Controls[i] is PictureBox)
                        {
                            panelCatraca.Controls[i].Name = "lblStatus" + lista[controle].Codigo.ToString();
                            panelCatraca.Controls[i].Tag = lista[controle].NumeroInner.ToString();
                            VerificaStatus(lista[controle].Conectado, (PictureBox)panelCatraca.Controls[i]);
                            panelCatraca.Controls[i].Visible = true;
                        }

                        if (panelCatraca.Controls[i] is LabelX && panelCatraca.Controls[i].Name.Substring(0, 10).Equals("lblCatraca"))
                        {
                            panelCatraca.Controls[i].Name = "lblCatraca" + lista[controle].NumeroInner.ToString();
                            panelCatraca.Controls[i].Tag = lista[controle].NumeroInner.ToString();
                            panelCatraca.Controls[i].Enabled = true;
                            panelCatraca.Controls[i].Text = lista[controle].NumeroInner.ToString() + ": " + lista[controle].Descricao;
                            toolTip.SetToolTip(panelCatraca.Controls[i], lista[controle].NumeroInner.ToString() + ": " + lista[controle].Descricao + " (" + lista[controle].Ip + ")");

                            panelCatraca.Controls[i].Visible = true;
                            controle++;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void MontarInners()
        {
            try
            {
                for (int i = 0; i < 200; i++)
                {
                    Application.DoEvents();
                    LabelX lblCatraca = new LabelX();
                    PictureBox lblStatus = new PictureBox();
                    lblCatraca.Name = "lblCatraca" + i;
                    lblStatus.Name = "lblStatus";
                    lblCatraca.Tag = i;
                    lblCatraca.TextAlignment = System.Drawing.StringAlignment.Near;
                    lblCatraca.TextLineAlignment = System.Drawing.StringAlignment.Center;
                    lblCatraca.Enabled = true;
                    lblStatus.Tag = i;
                    lblCatraca.Text = "";
                    VerificaStatus(false, lblStatus);
                    lblCatraca.Size = new System.Drawing.Size(130, 20);
                    lblStatus.Size = new System.Drawing.Size(20, 20);
                    lblCatraca.Location = new System.Drawing.Point(5, ((18 * i) + (i == 0 ? 5 : 5 + (5 * i))));
                    lblStatus.Location = new System.Drawing.Point(130, ((18 * i) + (i == 0 ? 5 : 5 + (5 * i))));
                    lblStatus.Visible = false;
                    lblCatraca.Visible = false;
                    this.panelCatraca.Controls.Add(lblStatus);
                    this.panelCatraca.Controls.Add(lblCatraca);

                }
            }
            catch (Exception)
            {
            }
        }

        private void VerificaStatus(bool conectado, PictureBox lblStatus)
        {
            try
            {
                if (!conectado)
                {
                    toolTip.SetToolTip(lblStatus, "Desconectado");
                    lblStatus.Image = Utils.redimensionarImagem(Resources.Desconectado, new System.Drawing.Size(20, 20));
                    lblStatus.SizeMode = PictureBoxSizeMode.CenterImage;
                }
                else
                {
                    toolTip.SetToolTip(lblStatus, "Conectado");
                    lblStatus.Image = Utils.redimensionarImagem(Resources.Conectado, new System.Drawing.Size(20, 20));
                    lblStatus.SizeMode = PictureBoxSizeMode.CenterImage;
                }
            }
            catch (Exception)
            {
            }
        }

        private void InserirNotificacoes()
        {
            try
            {
                int codigoTemp = 0;

                DAO.DA.NotificacaoDAO.getInstance().ListarNotificacao(codigo, notificacoes);
                if (notificacoes.Count > 0)
                {
                    if (notificacoes.Count > TAMANHO_MAXIMO)
                    {
                        notificacoes.RemoveRange(0, (notificacoes.Count - TAMANHO_MAXIMO));
                    }
                    codigoTemp = notificacoes[(notificacoes.Count - 1)].Codigo;
                    if (codigo.Equals(0))
                    {
                        notificacoes.Clear();
                    }
                    codigo = codigoTemp;
                }
                Application.DoEvents();

            }
            catch (Exception)
            {
            }
            AtualizarGrid();
        }

        private void AtualizarGrid()
        {
            try
            {
                grid.DataSource = notificacoes.OrderByDescending(a => a.Codigo).Select(a => new { Hora = a.DataNotificacao.ToString("HH:mm:ss fff"), Inner = a.CodigoDispositivo, Leitor = a.LeitorID, Cartão = a.Cartao, Notificação = a.Conteudo, Retorno = a.ExibirRetorno(), Direção = (a.Direcao == "S") ? "Saída" : (a.Direcao == "E") ? "Entrada" : "" }).ToList();
                if (sistemaIniciado)
                {
                    FormatarTamanhoColunasGrid();
                    sistemaIniciado = false;
                }
                if (grid.Rows.Count > 0)
                {
                    grid.FirstDisplayedScrollingRowIndex = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        private void FormatarTamanhoColunasGrid()
        {

            try
            {
                ConfigurarColuna(0, "Hora", 10, DataGridViewContentAlignment.TopLeft);
                ConfigurarColuna(1, "Inner", 7, DataGridViewContentAlignment.TopRight);
                ConfigurarColuna(2, "Leitor", 7, DataGridViewContentAlignment.TopRight);
                ConfigurarColuna(3, "Cartão", 10, DataGridViewContentAlignment.TopRight);
                ConfigurarColuna(4, "Notificação", 40, DataGridViewContentAlignment.TopLeft);
                ConfigurarColuna(5, "Retorno", 15, DataGridViewContentAlignment.TopLeft);
                ConfigurarColuna(6, "Direção", 8, DataGridViewContentAlignment.TopLeft);
            }
            catch (Exception)
            {
            }
        }

        private void ConfigurarColuna(int index, string descricao, int tamanho, DataGridViewContentAlignment posicao)
        {
            try
            {
                if (grid.ColumnCount > 0)
                {
                    grid.Columns[index].HeaderText = descricao;
                    grid.Columns[index].Width = Convert.ToInt32(Convert.ToDouble(grid.Width) * Convert.ToDouble(tamanho / 100.00));
                    grid.Columns[index].DefaultCellStyle.Alignment = posicao;
                    grid.Columns[index].HeaderCell.Style.Alignment = posicao;
                }
            }
            catch (Exception)
            {
            }
        }
        private TreeNode CriarNodDispositivo(DispositivoInner objeto, TreeNode[] leitores)
        {
            TreeNode retorno;
            try
            {
                retorno = new TreeNode(objeto.Descricao, leitores);
                retorno.Name = "nod" + objeto.Codigo.ToString();
                retorno.Tag = objeto;
                retorno.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular);
                retorno.Text = objeto.Descricao;
            }
            catch (Exception)
            {
                retorno = new TreeNode();
            }
            return retorno;
        }

        private TreeNode CriarNodDispositivo(Leitor objeto)
        {
            TreeNode retorno;
            try
            {
                retorno = new TreeNode();
                retorno.Name = "nod" + objeto.Codigo.ToString();
                retorno.Tag = objeto;
                retorno.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular);
                retorno.Text = objeto.Descricao;
            }
            catch (Exception)
            {
                retorno = new TreeNode();
            }
            return retorno;
        }
    }
}
