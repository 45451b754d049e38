/*
 * Drives the monitoring window frmMonitoramento by reflection. C reads its private controls,
 * Chamar and Clicar call its handlers directly, and Mensagens answers the message boxes those
 * handlers show. Each test gets a freshly recreated database from the constructor. A test then
 * checks a save in one of two ways: by opening a second window, which loads what was stored when
 * it is constructed, or by counting table rows over a separate connection. Every window opened
 * through Abrir is kept so that Dispose can release it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using DriverAcessoMonitoramento.UI;
using Tallania.Entidades;
using Xunit;
using static Tallania.Utils;

namespace DriverAcesso.Tests
{
    /// <summary>
    /// The monitoring window through its own handlers, on the MariaDB of this machine and the test
    /// registry (needs a display: the test run is under Xvfb). Under Mono the service controller
    /// throws, so the window runs as on a machine without the service.
    /// </summary>
    public class MonitorTests : IDisposable
    {
        /// <summary>
        /// Non-public and instance members, so the window's private controls and handlers can be
        /// reached. A misspelled name makes GetField or GetMethod return null, and the call on it
        /// then throws NullReferenceException.
        /// </summary>
        private const BindingFlags Membro = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        /// <summary>
        /// Every window made by Abrir. None of them is ever shown, so Dispose is what releases
        /// their controls.
        /// </summary>
        private readonly List<frmMonitoramento> janelas = new List<frmMonitoramento>();

        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts from a dropped and
        /// recreated DriverAcesso database and a newly written registry.
        /// </summary>
        public MonitorTests()
        {
            BancoTeste.Recriar();
            // A valid server address, whatever an earlier test saved.
            Registro.getInstance().ServidorSenior = "127.0.0.1";
            Registro.getInstance().Gravar();
        }

        /// <summary>
        /// Disposes the windows in the order they were opened.
        /// </summary>
        public void Dispose() { janelas.ForEach(j => j.Dispose()); }

        /// <summary>
        /// The window is built but never shown, so a second window showing saved values proves that
        /// its constructor read them.
        /// </summary>
        private frmMonitoramento Abrir()
        {
            var janela = new frmMonitoramento();
            janelas.Add(janela);
            return janela;
        }

        /// <summary>
        /// Throws InvalidCastException if T does not match the field's type. A missing field fails
        /// on the null returned by GetField.
        /// </summary>
        private static T C<T>(frmMonitoramento janela, string campo)
        {
            return (T)typeof(frmMonitoramento).GetField(campo, Membro).GetValue(janela);
        }

        /// <summary>
        /// Exceptions thrown inside the handler come back wrapped in TargetInvocationException. The
        /// arguments must match the handler's parameters in number and type.
        /// </summary>
        private static void Chamar(frmMonitoramento janela, string metodo, params object[] argumentos)
        {
            typeof(frmMonitoramento).GetMethod(metodo, Membro).Invoke(janela, argumentos);
        }

        /// <summary>
        /// Passes a null sender, so this works only for handlers that do not use sender.
        /// </summary>
        private static void Clicar(frmMonitoramento janela, string handler)
        {
            Chamar(janela, handler, null, EventArgs.Empty);
        }

        /// <summary>Types valores into the boxes named by nome ("txtHora{0}": txtHora1, txtHora2...).</summary>
        private static void Horarios(frmMonitoramento janela, string nome, params string[] valores)
        {
            // The boxes are numbered from 1. For example, "txtFaixa{0}_2" with i = 0 names
            // txtFaixa1_2.
            for (int i = 0; i < valores.Length; i++)
                C<Control>(janela, string.Format(nome, i + 1)).Text = valores[i];
        }

        /// <summary>Runs acao and answers each message box it shows with resposta; returns their texts.</summary>
        private static List<string> Mensagens(Action acao, DialogResult resposta = DialogResult.OK)
        {
            // The texts of the boxes found, in the order the timer finds them. The list stays
            // empty if acao shows none.
            var textos = new List<string>();
            // A Windows Forms timer ticks on the UI thread, so it still fires inside the modal
            // loop of a message box that blocks acao.
            using (var timer = new Timer() { Interval = 20 })
            {
                timer.Tick += (s, e) =>
                {
                    // Under Mono a message box is a form of type MessageBoxForm. ToList takes a
                    // snapshot, because closing a box changes OpenForms.
                    foreach (Form caixa in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        textos.Add((string)caixa.GetType().GetField("msgbox_text", Membro).GetValue(caixa));
                        // Setting DialogResult ends the modal loop, so acao continues past the
                        // call that showed the box.
                        caixa.DialogResult = resposta;
                    }
                };
                timer.Start();
                // Runs while the timer is active. Leaving the using block disposes the timer,
                // which stops its ticks.
                acao();
            }
            return textos;
        }

        private static long Contar(string tabela)
        {
            // The connection made by BancoTeste.Executar names no database, so the table is
            // qualified with the database name. COUNT(*) is converted to long.
            return Convert.ToInt64(BancoTeste.Executar("SELECT COUNT(*) FROM " + BancoTeste.Banco + "." + tabela));
        }

        [Fact]
        public void Salvar_RegistroLogsEHorariosProgramados_LidosNaProximaAberturaESalvosDeNovoSemDuplicar()
        {
            var janela = Abrir();
            C<NumericUpDown>(janela, "txtPorta").Text = "3571";
            C<Control>(janela, "ipServidorSenior").Text = "127.0.0.5";
            C<NumericUpDown>(janela, "txtPortaSenior").Text = "61001";
            C<NumericUpDown>(janela, "txtDriverSenior").Text = "77";
            C<Label>(janela, "lblCaminho").Text = "/tmp/senior.cer";
            C<CheckBox>(janela, "chkLogGeral").Checked = true;
            C<CheckBox>(janela, "chkLogComunicacao").Checked = false;
            C<CheckBox>(janela, "chkLogInner").Checked = false;
            // The box starts unchecked, so this change shows the Inner log warning. Single also
            // asserts that exactly one box appears.
            List<string> aviso = Mensagens(() => C<CheckBox>(janela, "chkLogInner").Checked = true);
            Assert.Contains("logs de Inner", aviso.Single());
            // In these tests, index 2 of cboTipoEnvio goes with the four txtHora boxes, and index
            // 1 with the txtFaixa ranges.
            C<ComboBox>(janela, "cboTipoEnvio").SelectedIndex = 2;
            Horarios(janela, "txtHora{0}", "08:00", "09:00", "10:00", "11:00");
            C<ComboBox>(janela, "cboTipoEnvioLista").SelectedIndex = 3;
            Horarios(janela, "txtHoraLista{0}", "06:00", "12:00", "18:00", "23:00");

            // The save must show only the success message, with no validation warning before it.
            Assert.Equal(new[] { "Dados gravados com sucesso." }, Mensagens(() => Clicar(janela, "btnSalvar_Click")));

            var outra = Abrir();
            Assert.Equal("3571", C<NumericUpDown>(outra, "txtPorta").Text);
            Assert.Equal("127.0.0.5", C<DevComponents.Editors.IpAddressInput>(outra, "ipServidorSenior").Value);
            Assert.Equal("61001", C<NumericUpDown>(outra, "txtPortaSenior").Text);
            Assert.Equal("77", C<NumericUpDown>(outra, "txtDriverSenior").Text);
            Assert.Equal("/tmp/senior.cer", C<Label>(outra, "lblCaminho").Text);
            // Compares the three boxes in order: general, communication, Inner.
            Assert.Equal(new[] { true, false, true }, new[] { "chkLogGeral", "chkLogComunicacao", "chkLogInner" }.Select(c => C<CheckBox>(outra, c).Checked));
            Assert.Equal(2, C<ComboBox>(outra, "cboTipoEnvio").SelectedIndex);
            Assert.Equal(3, C<ComboBox>(outra, "cboTipoEnvioLista").SelectedIndex);
            Assert.Equal("08:00", C<Control>(outra, "txtHora1").Text);
            Assert.Equal("23:00", C<Control>(outra, "txtHoraLista4").Text);

            // The codes read back go with each box, so a second save updates the same four rows.
            C<Control>(outra, "txtHora1").Text = "08:30";
            Assert.Equal(new[] { "Dados gravados com sucesso." }, Mensagens(() => Clicar(outra, "btnSalvar_Click")));
            Assert.Equal(4L, Contar("HorarioEnvioTemplate"));
            Assert.Equal(4L, Contar("HorarioEnvioLista"));
            // The earliest stored time is 08:30, not 08:00, so the existing row was updated rather
            // than a new one added.
            Assert.Equal(new TimeSpan(8, 30, 0), HorarioEnvioTemplateDAO.getInstance().Listar().Min(h => h.Horario));
            // The first window saves again after its own save: its boxes now hold the stored codes.
            Assert.Equal(new[] { "Dados gravados com sucesso." }, Mensagens(() => Clicar(janela, "btnSalvar_Click")));
            // Still four rows, so the first window's boxes also point at the stored rows.
            Assert.Equal(4L, Contar("HorarioEnvioTemplate"));
        }

        [Fact]
        public void Salvar_FaixasDeRestricaoEPeriodo_GravadosELidosNaProximaAbertura()
        {
            var janela = Abrir();
            // Index 1 is stored as ModeloEnvioTemplate.Faixa, as checked below.
            C<ComboBox>(janela, "cboTipoEnvio").SelectedIndex = 1;
            // Index 2 of cboPeriodo is stored as TempoEnvioAutomatico 60, and the next window
            // reads it back as index 2.
            C<ComboBox>(janela, "cboPeriodo").SelectedIndex = 2;
            // The range starts go in txtFaixaN and the ends in txtFaixaN_2. Pairs of 00:00 to
            // 00:00 are left unused.
            Horarios(janela, "txtFaixa{0}", "08:00", "12:00", "00:00", "00:00");
            Horarios(janela, "txtFaixa{0}_2", "09:00", "13:30", "00:00", "00:00");
            C<ComboBox>(janela, "cboTipoEnvioLista").SelectedIndex = 2;
            Horarios(janela, "txtFaixaLista{0}", "22:00", "00:00", "00:00", "00:00");
            Horarios(janela, "txtFaixaLista{0}_2", "23:00", "00:00", "00:00", "00:00");

            Assert.Equal(new[] { "Dados gravados com sucesso." }, Mensagens(() => Clicar(janela, "btnSalvar_Click")));

            ConfiguracaoBase config = ConfiguracaoBaseDAO.getInstance().BuscarItem();
            Assert.Equal(ConfiguracaoBase.ModeloEnvioTemplate.Faixa, config.Modelo);
            Assert.Equal(60, config.TempoEnvioAutomatico);
            Assert.Equal(2, config.ModeloEnvioLista);
            var outra = Abrir();
            Assert.Equal(2, C<ComboBox>(outra, "cboPeriodo").SelectedIndex);
            Assert.Equal("12:00", C<Control>(outra, "txtFaixa2").Text);
            Assert.Equal("13:30", C<Control>(outra, "txtFaixa2_2").Text);
            Assert.Equal("22:00", C<Control>(outra, "txtFaixaLista1").Text);
            // Four rows although only one list range is filled, so the unused 00:00 pairs are
            // stored too.
            Assert.Equal(4L, Contar("RestricaoEnvioLista"));
        }

        [Fact]
        public void Salvar_HorarioDaListaInvalido_RecusadoSemGravarHorarios()
        {
            var janela = Abrir();
            C<ComboBox>(janela, "cboTipoEnvio").SelectedIndex = 0;
            C<ComboBox>(janela, "cboTipoEnvioLista").SelectedIndex = 3;
            // 23:70 has 70 minutes, so it is not a valid time of day.
            Horarios(janela, "txtHoraLista{0}", "06:00", "12:00", "18:00", "23:70");

            Assert.Equal(new[] { "O horário digitado é inválido" }, Mensagens(() => Clicar(janela, "btnSalvar_Click")));
            // The refusal happens before any list time is written.
            Assert.Equal(0L, Contar("HorarioEnvioLista"));
        }

        [Fact]
        public void Salvar_HorariosComMenosDeDezMinutos_Recusados()
        {
            var janela = Abrir();
            C<ComboBox>(janela, "cboTipoEnvio").SelectedIndex = 2;
            // 08:05 is only 5 minutes after 08:00, below the 10-minute minimum. The message counts
            // the boxes from 1.
            Horarios(janela, "txtHora{0}", "08:00", "08:05", "10:00", "11:00");

            Assert.Equal(new[] { "O horário 2 deve ser no mínimo 10 minutos após o horário 1" }, Mensagens(() => Clicar(janela, "btnSalvar_Click")));
            Assert.Equal(0L, Contar("HorarioEnvioTemplate"));
        }

        [Fact]
        public void Salvar_FaixaQueComecaAntesDoFimDaAnterior_Recusada()
        {
            var janela = Abrir();
            C<ComboBox>(janela, "cboTipoEnvio").SelectedIndex = 1;
            // Range 1 runs 08:00 to 10:00 and range 2 runs 09:00 to 11:00, so range 2 starts
            // before range 1 ends.
            Horarios(janela, "txtFaixa{0}", "08:00", "09:00", "00:00", "00:00");
            Horarios(janela, "txtFaixa{0}_2", "10:00", "11:00", "00:00", "00:00");

            Assert.Equal(new[] { "A faixa 2 está configurada incorretamente." }, Mensagens(() => Clicar(janela, "btnSalvar_Click")));
            Assert.Equal(0L, Contar("RestricaoEnvioTemplate"));
        }

        [Fact]
        public void Salvar_IpInvalido_AvisaESemServicoInstaladoGravaMesmoAssim()
        {
            var janela = Abrir();
            // 300 is above 255, so this is not a valid IPv4 address.
            C<Control>(janela, "ipServidorSenior").Text = "300.1.1.1";
            C<ComboBox>(janela, "cboTipoEnvio").SelectedIndex = 0;
            C<ComboBox>(janela, "cboTipoEnvioLista").SelectedIndex = 0;

            List<string> textos = Mensagens(() => Clicar(janela, "btnSalvar_Click"));
            // The warning comes first, then the save goes ahead because no service is present
            // under Mono.
            Assert.Equal(new[] { "Por favor, digite um número de IP valido para o servidor da senior.", "Dados gravados com sucesso." }, textos);
            // Ler reloads the settings from the store, so the check reads what was written, not
            // the value held in memory.
            Registro.getInstance().Ler();
            Assert.Equal("300.1.1.1", Registro.getInstance().ServidorSenior);
        }

        [Fact]
        public void Notificacoes_SomenteAsQueChegamDepoisDaAbertura_MaisNovaNoTopo()
        {
            // Stored before the window exists, so the window never lists it.
            NotificacaoDAO.getInstance().Adicionar(new Notificacao(10, "Antiga"));
            var janela = Abrir();
            Chamar(janela, "InserirNotificacoes");
            DataGridView grid = C<DataGridView>(janela, "grid");
            // The first poll adds nothing. Only notifications stored after the window was opened
            // are listed.
            Assert.Equal(0, grid.Rows.Count);

            NotificacaoDAO.getInstance().Adicionar(new Notificacao(10, "Acesso liberado") { Cartao = "123", Direcao = "E", LeitorID = 1 });
            NotificacaoDAO.getInstance().Adicionar(new Notificacao(20, "Acesso negado") { Cartao = "456", Direcao = "S", LeitorID = 2 });
            Chamar(janela, "InserirNotificacoes");
            // A second poll with nothing new adds no duplicate rows.
            Chamar(janela, "InserirNotificacoes");

            Assert.Equal(2, grid.Rows.Count);
            // The newest notification is in row 0. Columns 1 to 4 and 6 show its values, with
            // direction "S" shown as Saída and "E" as Entrada.
            Assert.Equal(new object[] { 20, 2, "456", "Acesso negado", "Saída" }, new[] { 1, 2, 3, 4, 6 }.Select(c => grid.Rows[0].Cells[c].Value));
            Assert.Equal("Entrada", grid.Rows[1].Cells[6].Value);
        }

        [Fact]
        public void Dispositivos_ArvoreComLeitoresEStatus_SelecaoMostraOsPaineis()
        {
            // One device with one reader. Each part is stored through its own DAO, then the
            // device's status is set to connected.
            var gerenciador = new DispositivoGerenciador() { DeveciId = 10, Descricao = "CATRACA", Ip = "127.0.0.2", NumeroSerial = "S10", MensagemPadrao = "BEM VINDO" };
            var leitor = new DispositivoLeitor() { DeveciId = 11, CodigoGerenciador = 10, Descricao = "LEITOR 1", Categoria = CategoriaDispositivo.LeitoraUnidadeIdentificacao, ReaderId = 1, Direcao = 1, Tecnologia = 2 };
            leitor.TipoPessoa.Add(new TipoPessoa() { Tipo = 1, Direcao = 0, CodigoLeitor = 11 });
            gerenciador.DispositivoFilho.Add(leitor);
            DispositivoDao.getInstance().Adicionar(new List<DispositivoGerenciador>() { gerenciador });
            LeitorDao.getInstance().Adicionar(gerenciador.DispositivoFilho);
            TipoPessoaAutorizadaDao.getInstance().Adicionar(leitor.TipoPessoa);
            DispositivoDao.getInstance().AtualizarStatus(10, true);

            var janela = Abrir();
            // Builds the device tree and the status panel from the stored devices.
            Chamar(janela, "ValidarPreencherInners");

            TreeNode no = C<TreeView>(janela, "trvDispositivos").Nodes.Cast<TreeNode>().Single();
            Assert.Equal("CATRACA", no.Text);
            Assert.Equal("LEITOR 1", no.Nodes.Cast<TreeNode>().Single().Text);
            Control painel = C<Control>(janela, "panelCatraca");
            // The labels in the status panel are named with the device id, so device 10 gets
            // lblStatus10 and lblCatraca10.
            Assert.Equal("Conectado", C<ToolTip>(janela, "toolTip").GetToolTip(painel.Controls["lblStatus10"]));
            Assert.Equal("10: CATRACA", painel.Controls["lblCatraca10"].Text);

            Control detalhes = C<Control>(janela, "painelEquipamentos");
            Chamar(janela, "trvDispositivos_AfterSelect", null, new TreeViewEventArgs(no));
            // Selecting a device node fills the details panel with four controls.
            Assert.Equal(4, detalhes.Controls.Count);
            Chamar(janela, "trvDispositivos_AfterSelect", null, new TreeViewEventArgs(no.Nodes[0]));
            Assert.Equal(new[] { "Leitor", "Jornada", "Nível de acesso", "Validações", "Pessoas autorizadas" }, detalhes.Controls.Cast<Control>().Select(c => c.Text));
            // Reads the single row bound to the grid of the fifth section, Pessoas autorizadas.
            // Its type is not named here, so the "Tipo" property is read through TypeDescriptor.
            object pessoa = ((System.Collections.IList)detalhes.Controls[4].Controls.OfType<DataGridView>().Single().DataSource).Cast<object>().Single();
            // The stored type 1 is listed as Colaborador.
            Assert.Equal("Colaborador", System.ComponentModel.TypeDescriptor.GetProperties(pessoa)["Tipo"].GetValue(pessoa));
        }

        [Fact]
        public void TestarConexaoSenior_ServidorOuvindoEDepoisFechado()
        {
            // Port 0 makes the system pick a free port, which is read back from LocalEndpoint.
            var servidor = new TcpListener(IPAddress.Loopback, 0);
            servidor.Start();
            int porta = ((IPEndPoint)servidor.LocalEndpoint).Port;
            // The address and port as saved in the settings, shown by LerRegistro.
            Registro.getInstance().PortaSenior = porta.ToString();
            Registro.getInstance().Gravar();
            var janela = Abrir();
            Label resultado = C<Label>(janela, "lblTesteSenior");

            Clicar(janela, "btoTestarSenior_Click");
            Assert.Equal("Teste de conexão realizado com sucesso!", resultado.Text);

            servidor.Stop();
            Clicar(janela, "btoTestarSenior_Click");
            // After Stop the connection is refused, and the label names the port it tried.
            Assert.Equal("Não foi possível conectar a porta " + porta, resultado.Text);
        }
    }
}
