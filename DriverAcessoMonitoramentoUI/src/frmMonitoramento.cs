/*
 * Windows Forms screen that lists access devices and their readers in a tree, shows detail panels
 * for the selected node, and edits the driver's configuration. Devices come from DispositivoDao
 * and readers from LeitorDao. CarregarDispositivos fills in each device's readers and the flags
 * derived from them, and PreencherTreview then turns that list into nodes. Settings move between
 * the controls and the Registro singleton through LerRegistro and GravarDadosRegistro, while the
 * template and list send schedules go to the database DAOs. Saving runs Validar, then the registry
 * write, then the database writes, and is refused while the DriverAcessoBrimeno service is running
 * or starting.
 */
using DevComponents.DotNetBar;
using DriverAcessoService;
using DriverAcessoMonitoramento.UI;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Windows.Forms;

namespace DriverAcessoMonitoramento.UI
{
    public partial class frmMonitoramento : System.Windows.Forms.Form
    {
        /// <summary>
        /// Rebuilds the whole tree from scratch: one top-level node per device, each holding one
        /// child node per reader, both built by CriarNodDispositivo overloads. Scrolling is
        /// switched off while the nodes are cleared and rebuilt, and switched back on afterwards. A
        /// null list throws after Nodes.Clear has already run, so the exception is swallowed and
        /// the tree stays empty.
        /// </summary>
        private void PreencherTreview(List<DispositivoInner> dispositivo)
        {
            try
            {
                trvDispositivos.Scrollable = false;
                trvDispositivos.Nodes.Clear();
                // Device nodes are gathered in a list and added with a single AddRange rather than
                // one Add per device.
                List<TreeNode> ListaDispositivos = new List<TreeNode>();
                List<TreeNode> ListaLeitores = null;
                for (int i = 0; i < dispositivo.Count; i++)
                {
                    // A fresh list per device keeps one device's readers from appearing under the
                    // next. For example, device A with 2 readers and device B with 1 reader give A
                    // two children and B one.
                    ListaLeitores = new List<TreeNode>();
                    for(int j = 0; j < dispositivo[i].Leitores.Count; j++)
                    {
                        ListaLeitores.Add(CriarNodDispositivo(dispositivo[i].Leitores[j]));
                    }
                    ListaDispositivos.Add(CriarNodDispositivo(dispositivo[i], ListaLeitores.ToArray()));
                }
                
                trvDispositivos.Nodes.AddRange(ListaDispositivos.ToArray());
                trvDispositivos.Refresh();
                trvDispositivos.Scrollable = true;
            }
            catch (Exception erro)
            {
            }
        }
        /// <summary>
        /// Loads the devices for the driver number typed in txtDriverSenior. For each device it
        /// then loads the readers by the device's Codigo and derives the Urna and Biometrico flags
        /// from those readers. The flags are computed after Leitores is assigned; moving those
        /// lines up would make them read whatever Leitores held before. It returns null when the
        /// DAO returns null, and an empty list when anything throws.
        /// </summary>
        private List<DispositivoInner> CarregarDispositivos()
        {
            try
            {
                // Empty or non-numeric driver text makes Convert.ToInt32 throw FormatException,
                // which the catch turns into an empty list.
                List<DispositivoInner> d = DispositivoDao.getInstance().ListarDispositivos(Convert.ToInt32(txtDriverSenior.Text));
                if (d != null)
                {
                    for (int i = 0; i < d.Count; i++)
                    {
                        // Each device triggers its own reader query, so N devices cost N+1 DAO
                        // calls counting the device list.
                        d[i].Leitores = DriverAcessoBrimeno.DAO.DA.LeitorDao.getInstance().Listar(d[i].Codigo);
                        d[i].Urna= BuscarUtilizaUrna(d[i].Leitores);
                        d[i].Biometrico = BuscarLeitorBiometrico(d[i].Leitores);
                    }
                    return d;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception erro)
            {
                return new List<DispositivoInner>();
            }
        }
        /// <summary>
        /// Returns true when any reader's Tecnologia text equals the name of the Biometria enum
        /// member as produced by ToString, so the comparison is exact and case-sensitive. An empty
        /// list returns false. A null list makes Find throw, which is caught and also gives false.
        /// </summary>
        public bool BuscarLeitorBiometrico(List<Leitor> leitores)
        {
            try
            {
                List<Leitor> leitor = new List<Leitor>();
                Leitor leit = leitores.Find(x => x.Tecnologia == DriverAcessoBrimeno.DAO.Entidade.Leitor.TecnologiaLeitor.Biometria.ToString());
                if (leit != null)
                {
                    return true;
                }
                return false;
            }
            catch (Exception erro)
            {
                return false;
            }
        } 
        /// <summary>
        /// Returns true as soon as one reader has SensorUrna above zero. Readers with SensorUrna 0
        /// and 3 give true; all zeros or an empty list give false. A null list throws inside the
        /// try and yields false.
        /// </summary>
        public bool BuscarUtilizaUrna(List<Leitor> leitores)
        {
            try
            {
                List<Leitor> leitor = new List<Leitor>();
                Leitor leit = leitores.Find(x => x.SensorUrna>0);
                if (leit != null)
                {
                    return true;
                }
                return false;
            }
            catch (Exception erro)
            {
                return false;
            }
        }

        /// <summary>
        /// Marks monitoring as started through iniciado, calls StartTimer(10), and leaves only the
        /// stop button enabled.
        /// </summary>
        private void btIniciar_Click(object sender, EventArgs e)
        {
            try
            {
                iniciado = true;
                StartTimer(10);
                btIniciar.Enabled = false;
                btParar.Enabled = true;
            }
            catch (Exception erro)
            {
            }
        }

        /// <summary>
        /// Only clears iniciado and swaps the button states back. Nothing here touches the timer
        /// started in btIniciar_Click.
        /// </summary>
        private void btParar_Click(object sender, EventArgs e)
        {
            try
            {
                iniciado = false;
                btIniciar.Enabled = true;
                btParar.Enabled = false;
            }
            catch (Exception erro)
            {
            }
        }
        /// <summary>
        /// Objeto: Ao selecionar um node chama o metodo carregardados para pegar informações da leitora.
        /// </summary>     
        private void trvDispositivos_AfterSelect(object sender, TreeViewEventArgs e)
        {
            
                // Replaces the detail area with panels for the node just selected. A device node
                // gets a type-specific first panel followed by the dispositivo, dados and
                // biométrico panels; a reader node gets five reader panels. A node whose Tag is
                // neither type leaves the area empty, because the clear has already run. An
                // exception partway through is swallowed and can leave only some of the panels
                // added.
                try
                {
                painelEquipamentos.Controls.Clear();
                if (e.Node.Tag is DispositivoInner)
                {
                    // This local shadows the form field of the same name: the builder is
                    // painelEquipamentos, while the form's container is this.painelEquipamentos.
                    var painelEquipamentos = new PainelEquipamentos();
                    // Exact, case-sensitive compare. Only "Catraca" gets the catraca panel; every
                    // other type, including null, gets the generic one.
                    if (((DispositivoInner)e.Node.Tag).TipoEquipamento == "Catraca")
                    {
                        this.painelEquipamentos.Controls.Add(painelEquipamentos.PainelEquipamentoCatraca((DispositivoInner)e.Node.Tag));
                    }
                    else
                    {
                        this.painelEquipamentos.Controls.Add(painelEquipamentos.PainelEquipamento((DispositivoInner)e.Node.Tag));
                    }
                    
                    this.painelEquipamentos.Controls.Add(painelEquipamentos.PainelDispositivo((DispositivoInner)e.Node.Tag));
                    this.painelEquipamentos.Controls.Add(painelEquipamentos.PainelDados((DispositivoInner)e.Node.Tag));
                    this.painelEquipamentos.Controls.Add(painelEquipamentos.PainelBiometrico((DispositivoInner)e.Node.Tag));
                }
                else if (e.Node.Tag is Leitor)
                {
                    // A new PainelLeitores builder is made for each selection, and its five panels
                    // are added in the order listed, all for the Leitor held in the node's Tag.
                    var painelLeitores = new PainelLeitores();
                    this.painelEquipamentos.Controls.Add(painelLeitores.PainelLeitor((Leitor)e.Node.Tag));
                    this.painelEquipamentos.Controls.Add(painelLeitores.PainelJornada((Leitor)e.Node.Tag));
                    this.painelEquipamentos.Controls.Add(painelLeitores.PainelNivelAcesso((Leitor)e.Node.Tag));
                    this.painelEquipamentos.Controls.Add(painelLeitores.PainelValidacoes((Leitor)e.Node.Tag));
                    this.painelEquipamentos.Controls.Add(painelLeitores.PainelPessoasAutorizadas((Leitor)e.Node.Tag));
                }
            }
                catch (Exception erro)
                {
                }


        }
        /// <summary>
        /// Objeto: Carregar as propriedades gravadas no registro.
        /// </summary>     
        private void LerRegistro()
        {
            // Ler() is called first so that the singleton holds the stored values before any
            // property is copied into the controls. The assignments run top to bottom. An
            // exception partway through is swallowed and leaves the remaining controls with their
            // previous contents.
            try
            {
                DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Ler();
                txtPorta.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().PortaInner;
                ipServidorSenior.Value = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().ServidorSenior;
                txtPortaSenior.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().PortaSenior;
                txtDriverSenior.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Driver;
                lblCaminho.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().CaminhoCertificado;
                chkLogComunicacao.Checked = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().GravarLogSenior;
                chkLogGeral.Checked = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().GravarLogGeral;
                chkLogInner.Checked = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().GravarLogInner;
                lblCaminhoTLM.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().CaminhoTLM;
                // TipoBanco 2 is shown as SQL Server and 3 as MySQL; every other value, including
                // unset, is shown as Oracle.
                lblTipoBanco.Text = (DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().TipoBanco == 2) ? "Microsoft SQL Server" : (DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().TipoBanco == (int)Constantes.Tipo_Banco.Mysql) ? "MySQL" : "Oracle";
                // An empty Banco value is displayed as "DriverAcesso" instead of a blank label.
                lblNomeBanco.Text = !DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Banco.Equals("") ? DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Banco : "DriverAcesso";
                lblServidor.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().ServidorBanco;
                // The database port label and its value are hidden only for TipoBanco 2, the value
                // shown as SQL Server above; every other type shows them.
                lblPortaBanco.Visible = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().TipoBanco != 2;

				lblPortaBancoDados.Visible = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().TipoBanco != 2;
                // A null portaBanco is displayed as "1521"; an empty string is shown as it is.
                lblPortaBancoDados.Text = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().portaBanco == null ? "1521" : DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().portaBanco;
            }
            catch (Exception erro)
            {
            }
        }
        /// <summary>
        /// Objeto: Validar campos do painel de configuração.
        /// </summary>     
        private bool Validar()
        {
            // Checks the fields in a fixed order (Inner port, Senior server IP, Senior port,
            // driver number) and stops at the first failure, showing its message. Three of the
            // four failures also move focus to the offending field; the Senior port failure does
            // not. Non-numeric text makes Convert.ToInt32 throw, which lands in the catch with the
            // generic save-failure message. For example, txtPorta "0" gives the Inner port
            // message, while txtPorta "abc" gives the generic one.
            try
            {
                if (Convert.ToInt32(txtPorta.Text) > 0)
                {
                    if (isIPValido(ipServidorSenior.Text))
                    {
                        if (Convert.ToInt32(txtPortaSenior.Text) > 0)
                        {
                            if (Convert.ToInt32(txtDriverSenior.Text) > 0)
                            {
                                return true;
                            }
                            else
                            {
                                MessageBox.Show("Por favor, digite um número válido para o Driver de comunicação com a Senior.", Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                txtDriverSenior.Select();
                            }

                        }
                        else
                        {
                            MessageBox.Show("Por favor, digite um número válido de porta para comunicação com a Senior.", "Driver Acesso Brimeno", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Por favor, digite um número de IP valido para o servidor da senior.", "Driver Acesso Brimeno", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        ipServidorSenior.Select();
                    }
                }
                else
                {
                    MessageBox.Show("Por favor, digite um número válido de porta para os equipamentos Inner.", "Driver Acesso Brimeno", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    txtPorta.Select();
                }
            }
            catch (Exception erro)
            {

                MessageBox.Show("Não foi possível gravar os dados.", "Driver Acesso Brimeno", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            // Every path except the all-valid one ends here, including the path through the catch.
            return false;
        }
        /// <summary>
        /// Objeto: Gravar os dados de configuração da aplicação.
        /// </summary>     
        private bool GravarDados()
        {
            // The && short-circuits, so the database is written only after the registry save
            // returns true; a failed registry write leaves the database untouched.
            try
            {
                return GravarDadosRegistro() && GravarDadosBase();
            }
            catch (Exception erro)
            {

                return false;
            }
        }
        /// <summary>
        /// Objeto: Gravar os dados de configuração da aplicação.
        /// </summary>     
        private bool GravarDadosBase()
        {
            // ConexaoDao.Iniciar runs before any DAO call here. Template settings are saved first,
            // and list settings only if that step returned true. An exception from either step,
            // such as a Tag that Convert.ToInt32 cannot read, shows the incorrect-data message and
            // returns false.
            try
            {
                ConexaoDao.Iniciar();
                return DadosTemplate() && DadosLista();
            }
            catch (Exception erro)
            {
                MessageBox.Show("Existem dados que foram digitados incorretamente", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        /// <summary>
        /// Objeto: Dados da aba de envio de template para o equipamento.
        /// </summary>     
        public bool DadosTemplate()
        {
            // Index 0 saves automatic mode with TempoEnvioAutomatico 0. Index 1 saves range mode
            // with cboPeriodo's interval plus four restriction ranges, and index 2 saves hour mode
            // plus four send times. Both scheduled modes validate before writing anything and
            // return false on failure. Any other index, such as -1 when nothing is selected, also
            // returns false. Each case passes a new ConfiguracaoBase with only Modelo and
            // TempoEnvioAutomatico set; DadosLista, called afterwards, starts from the row read
            // back.
            switch (cboTipoEnvio.SelectedIndex)
            {
                case 0:
                    {
                        // auatomatico
                        ConfiguracaoBaseDAO.getInstance().Atualizar(new ConfiguracaoBase()
                        {
                            Modelo = ConfiguracaoBase.ModeloEnvioTemplate.Automatico,
                            TempoEnvioAutomatico = 0,
                        });
                        return true;
                    }
                case 1:
                    {
                        // The && runs the order check only when the content check has passed, and
                        // both must pass before the first DAO call.
                        if (ValidarConteudoFaixaHorario() && ValidarFaixaRestricao())
                        {
                            // por restrição
                            var t = new ConfiguracaoBase()
                            {
                                Modelo = ConfiguracaoBase.ModeloEnvioTemplate.Faixa,
                                TempoEnvioAutomatico = CalcularTempoEnvioAutomatico()
                            };
                            ConfiguracaoBaseDAO.getInstance().Atualizar(t);
                            // Codigo comes from each box's Tag, and a null Tag converts to 0
                            // through Convert.ToInt32(object). The four ranges are written in box
                            // order, 1 to 4.
                            RestricoesEnvioTemplateDAO.getInstance().Inserir(new RestricoesEnvioTemplate()
                            {
                                Codigo = Convert.ToInt32(txtFaixa1.Tag),
                                Inicio = Utils.ConverterStringHorario(txtFaixa1.Text),
                                Final = Utils.ConverterStringHorario(txtFaixa1_2.Text)
                            });
                            RestricoesEnvioTemplateDAO.getInstance().Inserir(new RestricoesEnvioTemplate()
                            {
                                Codigo = Convert.ToInt32(txtFaixa2.Tag),
                                Inicio = Utils.ConverterStringHorario(txtFaixa2.Text),
                                Final = Utils.ConverterStringHorario(txtFaixa2_2.Text)
                            });
                            RestricoesEnvioTemplateDAO.getInstance().Inserir(new RestricoesEnvioTemplate()
                            {
                                Codigo = Convert.ToInt32(txtFaixa3.Tag),
                                Inicio = Utils.ConverterStringHorario(txtFaixa3.Text),
                                Final = Utils.ConverterStringHorario(txtFaixa3_2.Text)
                            });
                            RestricoesEnvioTemplateDAO.getInstance().Inserir(new RestricoesEnvioTemplate()
                            {
                                Codigo = Convert.ToInt32(txtFaixa4.Tag),
                                Inicio = Utils.ConverterStringHorario(txtFaixa4.Text),
                                Final = Utils.ConverterStringHorario(txtFaixa4_2.Text)
                            });
                            return true;

                        }

                    }
                    // A failed validation breaks out of the switch and falls through to return
                    // false with nothing written.
                    break;
                case 2:
                    {
                        //por horario
                        if (ValidarConteudoHorario() && ValidaHorarios())
                        {
                            ConfiguracaoBaseDAO.getInstance().Atualizar(new ConfiguracaoBase()
                            {
                                Modelo = ConfiguracaoBase.ModeloEnvioTemplate.Hora,
                                TempoEnvioAutomatico = 0
                            });
                            // Codigo follows the same Tag rule as the ranges above, and the four
                            // times are written in box order.
                            HorarioEnvioTemplateDAO.getInstance().Inserir(new HorarioEnvioProgramado()
                            {
                                Codigo = Convert.ToInt32(txtHora1.Tag),
                                Horario = Utils.ConverterStringHorario(txtHora1.Text)
                            });
                            HorarioEnvioTemplateDAO.getInstance().Inserir(new HorarioEnvioProgramado()
                            {
                                Codigo = Convert.ToInt32(txtHora2.Tag),
                                Horario = Utils.ConverterStringHorario(txtHora2.Text)
                            });
                            HorarioEnvioTemplateDAO.getInstance().Inserir(new HorarioEnvioProgramado()
                            {
                                Codigo = Convert.ToInt32(txtHora3.Tag),
                                Horario = Utils.ConverterStringHorario(txtHora3.Text)
                            });
                            HorarioEnvioTemplateDAO.getInstance().Inserir(new HorarioEnvioProgramado()
                            {
                                Codigo = Convert.ToInt32(txtHora4.Tag),
                                Horario = Utils.ConverterStringHorario(txtHora4.Text)
                            });
                            return true;
                        }

                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Objeto: Dados da aba de envio de listas restritivas para o equipamento.
        /// </summary>     
        public bool DadosLista()
        {
            // Starts from the stored configuration returned by BuscarItem and changes only
            // ModeloEnvioLista. Every other value read back, including what DadosTemplate just
            // wrote, is passed to Atualizar unchanged. The selected index becomes the mode number
            // directly. Indexes 0 and 1 are saved with no further checks, 2 adds four restriction
            // ranges, and 3 adds four send times, each after its validators pass. Any other index
            // returns false without writing.
            var Config = ConfiguracaoBaseDAO.getInstance().BuscarItem();
            switch (cboTipoEnvioLista.SelectedIndex)
            {
                case 0:
                    {
                        // auatomatico
                        Config.ModeloEnvioLista = 0;
                        ConfiguracaoBaseDAO.getInstance().Atualizar(Config);
                        return true;
                    }
                case 1:
                    {
                        Config.ModeloEnvioLista = 1;
                        ConfiguracaoBaseDAO.getInstance().Atualizar(Config);
                        return true;
                    }
                case 2:
                    {
                        // As in DadosTemplate, content is checked before order, and nothing is
                        // written unless both checks pass.
                        if (ValidarConteudoFaixaHorarioLista() && ValidarFaixaRestricaoLista())
                        {
                            // por restrição
                            Config.ModeloEnvioLista = 2;
                            ConfiguracaoBaseDAO.getInstance().Atualizar(Config);
                            // Codigo again comes from the box's Tag, with a null Tag becoming 0.
                            RestricoesEnvioListaDAO.getInstance().Inserir(new FaixaRestricaoEnvioLista()
                            {
                                Codigo = Convert.ToInt32(txtFaixaLista1.Tag),
                                Inicio = Utils.ConverterStringHorario(txtFaixaLista1.Text),
                                Final = Utils.ConverterStringHorario(txtFaixaLista1_2.Text)
                            });
                            RestricoesEnvioListaDAO.getInstance().Inserir(new FaixaRestricaoEnvioLista()
                            {
                                Codigo = Convert.ToInt32(txtFaixaLista2.Tag),
                                Inicio = Utils.ConverterStringHorario(txtFaixaLista2.Text),
                                Final = Utils.ConverterStringHorario(txtFaixaLista2_2.Text)
                            });
                            RestricoesEnvioListaDAO.getInstance().Inserir(new FaixaRestricaoEnvioLista()
                            {
                                Codigo = Convert.ToInt32(txtFaixaLista3.Tag),
                                Inicio = Utils.ConverterStringHorario(txtFaixaLista3.Text),
                                Final = Utils.ConverterStringHorario(txtFaixaLista3_2.Text)
                            });
                            RestricoesEnvioListaDAO.getInstance().Inserir(new FaixaRestricaoEnvioLista()
                            {
                                Codigo = Convert.ToInt32(txtFaixaLista4.Tag),
                                Inicio = Utils.ConverterStringHorario(txtFaixaLista4.Text),
                                Final = Utils.ConverterStringHorario(txtFaixaLista4_2.Text)
                            });
                            return true;
                        }

                    }
                    break;
                case 3:
                    {
                        //por horario
                        if (ValidarConteudoHorarioLista() && ValidaHorariosLista())
                        {
                            // The mode is saved before the four times, using the same
                            // Tag-to-Codigo rule as the ranges.
                            Config.ModeloEnvioLista = 3;
                            ConfiguracaoBaseDAO.getInstance().Atualizar(Config);
                            HorarioEnvioListaDAO.getInstance().Inserir(new HorarioEnvioListaProgramado()
                            {
                                Codigo = Convert.ToInt32(txtHoraLista1.Tag),
                                Horario = Utils.ConverterStringHorario(txtHoraLista1.Text)
                            });
                            HorarioEnvioListaDAO.getInstance().Inserir(new HorarioEnvioListaProgramado()
                            {
                                Codigo = Convert.ToInt32(txtHoraLista2.Tag),
                                Horario = Utils.ConverterStringHorario(txtHoraLista2.Text)
                            });
                            HorarioEnvioListaDAO.getInstance().Inserir(new HorarioEnvioListaProgramado()
                            {
                                Codigo = Convert.ToInt32(txtHoraLista3.Tag),
                                Horario = Utils.ConverterStringHorario(txtHoraLista3.Text)
                            });
                            HorarioEnvioListaDAO.getInstance().Inserir(new HorarioEnvioListaProgramado()
                            {
                                Codigo = Convert.ToInt32(txtHoraLista4.Tag),
                                Horario = Utils.ConverterStringHorario(txtHoraLista4.Text)
                            });
                            return true;
                        }

                    }
                    break;
            }
            return false;
        }
        /// <summary>
		/// Objeto: Calcular tempo de envio automatico do template.
		/// </summary>                 
        private int CalcularTempoEnvioAutomatico()
        {
            // Maps cboPeriodo's index to the stored interval: 0→10, 1→30, 2→60, 3→360, 4→1440,
            // 5→10080, 6→43200. Any other index, including -1 when nothing is selected, falls back
            // to 10, the same value as index 0.
            try
            {
                switch (cboPeriodo.SelectedIndex)
                {
                    case 0: return 10;
                    case 1: return 30;
                    case 2: return 60;
                    case 3: return 360;
                    case 4: return 1440;
                    case 5: return 10080;
                    case 6: return 43200;
                    default: return 10;
                }
            }
            catch (Exception erro)
            {
                return 0;
            }
        }
        /// <summary>
		/// Objeto: retornar tempo de envio automatico do template.
		/// </summary>                 
        private int RetornarTempoEnvioAutomatico(int valor)
        {
            // Reverse of CalcularTempoEnvioAutomatico: a stored 1440 gives index 4. Values outside
            // the seven known ones give -1, the ComboBox index for no selection. Because
            // out-of-range indexes are saved as 10, they read back as index 0.
            try
            {
                switch (valor)
                {
                    case 10: return 0;
                    case 30: return 1;
                    case 60: return 2;
                    case 360: return 3;
                    case 1440: return 4;
                    case 10080: return 5;
                    case 43200: return 6;
                    default: return -1;
                }
            }
            catch (Exception erro)
            {
                return -1;
            }
        }
        /// <summary>
        /// Objeto: Gravar os dados de configuração da aplicação no registro.
        /// </summary>     
        private bool GravarDadosRegistro()
        {
            // Copies the configuration controls into the Registro singleton and returns whatever
            // Gravar() reports. It writes the same fields LerRegistro reads, except that the
            // database labels filled there are not written back. Values are stored as typed; their
            // checks happen in Validar, which btnSalvar_Click runs before this.
            try
            {
                DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().PortaInner = txtPorta.Text;
                DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().ServidorSenior = ipServidorSenior.Value;
                DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().PortaSenior = txtPortaSenior.Text;
                DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Driver = txtDriverSenior.Text;
                DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().CaminhoCertificado = lblCaminho.Text;
                DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().GravarLogSenior = chkLogComunicacao.Checked;
                DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().GravarLogGeral = chkLogGeral.Checked;
                DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().GravarLogInner = chkLogInner.Checked;
                DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().CaminhoTLM = lblCaminhoTLM.Text;
                return DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance().Gravar();
            }
            catch (Exception erro)
            {
                return false;
            }
        }
        /// <summary>
        /// Objeto: Evento de mudança de conteudo do lblCaminho do certificado.
        /// </summary>     
        private void lblCaminho_SizeChanged(object sender, EventArgs e)
        {
           
        }
        /// <summary>
        /// Objeto: Evento do clique do botão para abrir a tela de busca do certificado.
        /// </summary>     
        private void btoCaminhoCertificado_Click(object sender, EventArgs e)
        {
            // Only files with the .Cer extension are offered. Cancelling leaves lblCaminho
            // unchanged. The chosen path is only displayed here, and reaches Registro when
            // GravarDadosRegistro reads lblCaminho.Text.
            try
            {
                OpenFileDialog Op = new OpenFileDialog();
                Op.Filter = "Certificado Senior|*.Cer";
                if (Op.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    lblCaminho.Text = Op.FileName;
                }
            }
            catch (Exception erro)
            {
            }
        }
        /// <summary>
        /// Objeto: Evento do clique do botão para fechar a aplicação.
        /// </summary>     
        private void btoSairConfiguracao_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes the form the same way btoSair_Click does.
                Close();
            }
            catch (Exception erro)
            {
            }
        }
        /// <summary>
        /// Objeto: Evento do clique do botão de salvar na aba configuração.
        /// </summary>     
        private void btnSalvar_Click(object sender, EventArgs e)
        {
            // Saving is refused while the service is running or starting. Otherwise Validar runs
            // first; if it fails, the save still goes ahead when ExisteServico reports no
            // installed service. For example, with no service and txtPorta "0", the port message
            // appears and GravarDados still runs. Under a debugger ExisteServico returns true, so
            // validation must pass. After a successful save, ExibirDadosBase reloads the stored
            // data.
            try
            {
                // A missing service makes the status read throw inside ServicoFuncionando, which
                // then returns false, so an uninstalled service never blocks saving.
                if (!ServicoFuncionando())
                {
                    if ((Validar() || !ExisteServico())&& GravarDados())
                    {
                        MessageBox.Show("Dados gravados com sucesso.", "Driver Acesso Brimeno", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        // The rows just written give the boxes their codes, so the next save updates them.
                        ExibirDadosBase();
                    }
                }
                else
                {
                    MessageBox.Show("Para alterar as configurações é necessário parar o serviço DriverAcessoBrimeno.", "Driver Acesso Brimeno", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

            }
            catch (Exception erro)
            {
            }
        }
        /// <summary>
        /// Objeto: validar IP
        /// </summary>     
        public static bool isIPValido(string value)
        {
            // Accepts only strings that IPAddress.TryParse reads as IPv4. IPv6 text such as "::1"
            // parses but fails the family check, and null or unparsable text returns false.
            // TryParse also accepts shortened forms, so "1" passes as 0.0.0.1.
            try
            {
                if (IPAddress.TryParse(value, out IPAddress address))
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception erro)
            {

                return false;
            }
        }
        /// <summary>
        /// Objeto: verifica se tem serviço.
        /// </summary>                 
        private bool ExisteServico()
        {
            // With a debugger attached it reports the service as present without querying it.
            // Otherwise it reads the service's Status. The ServiceController constructor does not
            // look the service up, so that read is what throws when no service of that name
            // exists, and the throw means false.
            try
            {
                if (!Debugger.IsAttached)
                {
                    ServiceController TestService = new ServiceController("DriverAcessoBrimeno");
                    try
                    {
                        var TmpStatus = TestService.Status;
                        return true;

                    }
                    catch (Exception erro)
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }

            }
            catch (Exception erro)
            {
                return false;
            }
        }

        private bool ServicoFuncionando()
        {
            // Returns true only for Running or StartPending. Stopped, StopPending, Paused and the
            // other states give false, as does a service that cannot be found. Unlike
            // ExisteServico, there is no debugger bypass here.
            try
            {
                ServiceController TestService = new ServiceController("DriverAcessoBrimeno");
                try
                {

                    if (TestService.Status.Equals(ServiceControllerStatus.Running) || TestService.Status.Equals(ServiceControllerStatus.StartPending))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                catch (Exception e)
                {
                    return false;
                }
            }
            catch (Exception erro)
            {
                return false;
            }
        }
        /// <summary>
        /// Objeto: Evim do clique no botão de sair da aplicação.
        /// </summary>     
        private void btoSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Objeto: Evim do clique no botão de limpar o grid.
        /// </summary>     
        private void btnLimpar_Click(object sender, EventArgs e)
        {
            // The notification list is cleared only when the user answers Yes, and AtualizarGrid
            // is then called so the grid matches the emptied list.
            if (MessageBox.Show("Deseja limpar a lista de notificações?", "Driver Acesso Brimeno", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                notificacoes.Clear();
                AtualizarGrid();
            }
        }
        /// <summary>
        /// Objeto: Evim do que muda de tipo de template
        /// </summary>     
        private void cboTipoEnvio_SelectedValueChanged(object sender, EventArgs e)
        {
            // The indexes match DadosTemplate's cases. Index 0 hides both option groups. Indexes 1
            // and 2 show both groups and use BringToFront to put groupAutomatico or
            // groupProgramada on top. Any other index, such as -1, leaves visibility unchanged.
            switch (cboTipoEnvio.SelectedIndex)
            {
                case 0:
                    {
                        groupAutomatico.Visible = false;
                        groupProgramada.Visible = false;
                        break;
                    }
                case 1:
                    {
                        groupAutomatico.Visible = true;
                        groupProgramada.Visible = true;
                        groupAutomatico.BringToFront();
                         
                        break;
                    }
                case 2:
                    {
                        groupAutomatico.Visible = true;
                        groupProgramada.Visible = true;
                        groupProgramada.BringToFront();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        /// <summary>
        /// Objeto: Validar se é permitido gravar o template por restrição
        /// </summary>     
        private bool ValidarFaixaRestricao()
        {
            // Checks the four template restriction ranges in order through DiferencaFaixas. Each
            // call passes the range's start box, its end box, the end box of the previous range,
            // and the range's number as text. Range 1 has no predecessor, so it passes its own
            // start box in the third slot. Any exception has its Message shown and makes the
            // method return false; true only means none of the four calls threw.
            try
            {
                DiferencaFaixas(txtFaixa1, txtFaixa1_2, txtFaixa1, "1");
                DiferencaFaixas(txtFaixa2, txtFaixa2_2, txtFaixa1_2, "2");
                DiferencaFaixas(txtFaixa3, txtFaixa3_2, txtFaixa2_2, "3");
                DiferencaFaixas(txtFaixa4, txtFaixa4_2, txtFaixa3_2, "4");

                return true;
            }
            catch (Exception erro)
            {
                MessageBox.Show(erro.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
           
        }
        /// <summary>
        /// Objeto: Validar se é permitido gravar o envio de lista por restrição
        /// </summary>     
        private bool ValidarFaixaRestricaoLista()
        {
            // Runs the same chain as ValidarFaixaRestricao over the list restriction boxes, with
            // the same exception-to-message handling.
            try
            {
                DiferencaFaixas(txtFaixaLista1, txtFaixaLista1_2, txtFaixaLista1, "1");
                DiferencaFaixas(txtFaixaLista2, txtFaixaLista2_2, txtFaixaLista1_2, "2");
                DiferencaFaixas(txtFaixaLista3, txtFaixaLista3_2, txtFaixaLista2_2, "3");
                DiferencaFaixas(txtFaixaLista4, txtFaixaLista4_2, txtFaixaLista3_2, "4");
                return true;
            }
            catch (Exception erro)
            {
                MessageBox.Show(erro.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
           
        }
        /// <summary>
        /// Objeto: Validar se é permitido gravar o programação do envio de templates
        /// </summary>     
        private bool ValidaHorarios()
        {
            // Compares the template send times pairwise (1 with 2, 2 with 3, 3 with 4) through
            // ValidarDiferencaEntreHorario, passing the pair's numbers later-first, as in
            // {"2","1"}. A throw from any pair shows its Message and returns false; otherwise the
            // method returns true.
            try
            {
                ValidarDiferencaEntreHorario(txtHora1, txtHora2, new string[] { "2", "1" });
                ValidarDiferencaEntreHorario(txtHora2, txtHora3, new string[] { "3", "2" });
                ValidarDiferencaEntreHorario(txtHora3, txtHora4, new string[] { "4", "3" });

                return true;
            }
            catch (Exception erro)
            {
                MessageBox.Show(erro.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
           
        }
        /// <summary>
        /// Objeto: Validar se é permitido gravar o programação do envio de lista
        /// </summary>     
        private bool ValidaHorariosLista()
        {
            // Runs the same pairwise check over the list send times.
            try
            {
                ValidarDiferencaEntreHorario(txtHoraLista1, txtHoraLista2, new string[] { "2", "1" });
                ValidarDiferencaEntreHorario(txtHoraLista2, txtHoraLista3, new string[] { "3", "2" });
                ValidarDiferencaEntreHorario(txtHoraLista3, txtHoraLista4, new string[] { "4", "3" });
                return true;
            }
            catch (Exception erro)
            {
                MessageBox.Show(erro.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            
        }
    }
}
