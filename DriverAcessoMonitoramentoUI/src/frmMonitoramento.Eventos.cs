/*
 * Handles events and input checks for the monitoring form. Time fields are read as "HH:MM" text,
 * and the checks throw an Exception whose message names the problem after focusing the bad field.
 * The ValidarConteudo* wrappers catch that exception, show it in a message box and return false.
 * The connection test button hands the address and port to a thread-pool worker and polls the
 * shared ResultadoTeste string until the worker fills it or about 30 seconds pass. Loading the
 * form calls the start button's handler directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using DevComponents.DotNetBar.Controls;
using DriverAcessoService;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using Microsoft.Win32;
using DA = DriverAcessoBrimeno.DAO.DA;

namespace DriverAcessoMonitoramento.UI
{
    public partial class frmMonitoramento : Form
    {
        /// <summary>
        /// Throws unless horario2 is at least 10 minutes after horario1; horario[0] names the later
        /// field and horario[1] the earlier one in the message. Example: 08:00 and 08:09 give 9
        /// minutes, which is at most 9.99, so it throws; 08:10 passes. A later time typed into
        /// horario1 gives a negative difference and also throws, with no wrap past midnight.
        /// </summary>
        private void ValidarDiferencaEntreHorario(MaskedTextBoxAdv horario1, MaskedTextBoxAdv horario2, string[] horario)
        {
            var timeSpan2 = Utils.ConverterStringHorario(horario2.Text);
            if (timeSpan2.Subtract(Utils.ConverterStringHorario(horario1.Text)).TotalMinutes <= 9.99)
            {
                horario2.Select();
                throw new Exception(string.Format("O horário {0} deve ser no mínimo 10 minutos após o horário {1}", horario[0], horario[1]));
            }
        }

        /// <summary>
        /// Column widths are recalculated on both region changes and resizes so the grid keeps
        /// fitting the form.
        /// </summary>
        private void frmMonitoramento_RegionChanged(object sender, EventArgs e)
        {
            FormatarTamanhoColunasGrid();
        }

        private void frmMonitoramento_Resize(object sender, EventArgs e)
        {
            FormatarTamanhoColunasGrid();
        }

        /// <summary>
        /// Blanks left by the mask count as zeros, and a one-digit part is padded on the right.
        /// Example: "2 :5 " becomes hour "20" and minute "50", which is valid; "24:00" fails
        /// because 24 &gt; 23.
        /// </summary>
        private bool ValidarHorario(string txt)
        {
            var vetor = txt.Split(':');

            if (Utils.RetornaNumero(vetor[0].Replace(' ', '0').PadRight(2, '0')) > 23)
                return false;

            if (Utils.RetornaNumero(vetor[1].Replace(' ', '0').PadRight(2, '0')) > 59)
                return false;
            return true;
        }

        /// <summary>
        /// Stops at the first invalid field, because ValidarHorario throws after selecting it, so
        /// only that field's error is shown.
        /// </summary>
        private bool ValidarConteudoHorario()
        {
            try
            {
                ValidarHorario(txtHora1);
                ValidarHorario(txtHora2);
                ValidarHorario(txtHora3);
                ValidarHorario(txtHora4);
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
        }

        /// <summary>
        /// Checks the list tab's four times in the same way.
        /// </summary>
        private bool ValidarConteudoHorarioLista()
        {
            try
            {
                ValidarHorario(txtHoraLista1);
                ValidarHorario(txtHoraLista2);
                ValidarHorario(txtHoraLista3);
                ValidarHorario(txtHoraLista4);
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
        }

        /// <summary>
        /// Checks the start and end of all four ranges; a bad value ends the check on that field.
        /// </summary>
        private bool ValidarConteudoFaixaHorario()
        {
            try
            {
                ValidarHorario(txtFaixa1);
                ValidarHorario(txtFaixa1_2);
                ValidarHorario(txtFaixa2);
                ValidarHorario(txtFaixa2_2);
                ValidarHorario(txtFaixa3);
                ValidarHorario(txtFaixa3_2);
                ValidarHorario(txtFaixa4);
                ValidarHorario(txtFaixa4_2);
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Text, MessageBoxButtons.OK);
                return false;
            }
        }

        private bool ValidarConteudoFaixaHorarioLista()
        {
            try
            {
                ValidarHorario(txtFaixaLista1);
                ValidarHorario(txtFaixaLista1_2);
                ValidarHorario(txtFaixaLista2);
                ValidarHorario(txtFaixaLista2_2);
                ValidarHorario(txtFaixaLista3);
                ValidarHorario(txtFaixaLista3_2);
                ValidarHorario(txtFaixaLista4);
                ValidarHorario(txtFaixaLista4_2);
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Text, MessageBoxButtons.OK);
                return false;
            }
        }

        /// <summary>
        /// Converts the bool check into an exception so the ValidarConteudo* wrappers can share one
        /// catch block.
        /// </summary>
        private void ValidarHorario(MaskedTextBoxAdv txtMask)
        {
            if (!ValidarHorario(txtMask.Text))
            {
                txtMask.Select();
                throw new Exception("O horário digitado é inválido");
            }
        }

        /// <summary>
        /// A start time of 00:00 skips the range. Otherwise the start must not be before the
        /// previous range's end, and must not be after its own end. Example: if the previous range
        /// ends at 10:00, a start of 09:30 throws. A start of 11:00 with an end of 10:30 also
        /// throws. A start equal to either boundary is accepted.
        /// </summary>
        private void DiferencaFaixas(MaskedTextBoxAdv item1Faixa, MaskedTextBoxAdv item2Faixa,
                                     MaskedTextBoxAdv item2FaixaAnterior, string faixa)
        {
            var t1faixa = Utils.ConverterStringHorario(item1Faixa.Text);
            var t2faixa = Utils.ConverterStringHorario(item2Faixa.Text);
            var t2FaixaAnterior = Utils.ConverterStringHorario(item2FaixaAnterior.Text);

            if (t1faixa.TotalSeconds != 0)
            {
                var diferenca = t1faixa.Subtract(t2FaixaAnterior);

                if (diferenca.TotalMinutes < 0 || t1faixa.Subtract(t2faixa).TotalMinutes > 0)
                {
                    item1Faixa.Select();
                    throw new Exception(string.Format("A faixa {0} está configurada incorretamente.", faixa));
                }
            }
        }

        /// <summary>
        /// Warns that inner logs can cost performance with many devices. It is shown only when the
        /// option is switched on.
        /// </summary>
        private void ExibirMensagemLogs()
        {
            MessageBox.Show(
                "A ativação dos logs de Inner do Driver Acesso Brimeno deve ser utilizada somente durante o período de análise.\nApós a analise é recomendado desmarcar esta opção, porque se o Driver Acesso Brimeno estiver controlando muitos dispositivos pode ocorrer perda de performance.",
                "Driver Acesso Brimeno", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void chkLogInner_CheckedChanged(object sender, EventArgs e)
        {
            // exibir mensagem de atenção somente se o usuário marcou a opção
            if (chkLogInner.Checked)
                ExibirMensagemLogs();
        }

        /// <summary>
        /// The filter shows only .cfg files. If the dialog is cancelled, the label keeps its old
        /// path, and any exception is silently ignored.
        /// </summary>
        private void btoCaminhoTLM_Click(object sender, EventArgs e)
        {
            try
            {
                var pf = new OpenFileDialog();
                pf.Filter = "Arquivo TLM|*.cfg";
                if (pf.ShowDialog() == DialogResult.OK)
                {
                    lblCaminhoTLM.Text = pf.FileName;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calls the start button's handler with null sender and arguments, so startup follows the
        /// same path as a click.
        /// </summary>
        private void frmMonitoramento_Load(object sender, EventArgs e)
        {
            btIniciar_Click(null, null);
        }

        /// <summary>
        /// Index 0 hides both panels and shows the "none" label; index 1 hides both panels. Index 2
        /// shows only the range panel and index 3 shows only the scheduled panel, each brought to
        /// the front of the z-order. Any other index, such as -1, only hides the label.
        /// </summary>
        private void cboTipoEnvioLista_SelectedIndexChanged(object sender, EventArgs e)
        {
            lblListaNenhum.Visible = false;
            switch (cboTipoEnvioLista.SelectedIndex)
            {
                default:
                    break;
                case 0:
                    groupFaixalista.Visible = groupProgramadoLita.Visible = false;
                    lblListaNenhum.Visible = true;
                    break;
                case 1:
                    groupFaixalista.Visible =  groupProgramadoLita.Visible = false;
                    break;
                case 2:
                    groupFaixalista.Visible = true;
                    groupProgramadoLita.Visible = false;
                    groupFaixalista.BringToFront();
                    break;
                case 3:
                    groupFaixalista.Visible = false;
                    groupProgramadoLita.Visible = true;
                    groupProgramadoLita.BringToFront();
                    break;
            }
        }

        /// <summary>
        /// No action.
        /// </summary>
        private void groupProgramadoLita_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// DoEvents repaints the disabled "Aguarde..." button before the wait starts. Resetting
        /// ResultadoTeste to "" marks that no result exists yet. The loop polls every 100 ms up to
        /// 300 times, about 30 seconds, and pumps messages so the form stays responsive. On timeout
        /// the label is left empty. The button is restored after the try block, so this also
        /// happens if an exception is swallowed.
        /// </summary>
        private void btoTestarSenior_Click(object sender, EventArgs e)
        {
            try
            {
                btoTestarSenior.Text = "Aguarde...";
                btoTestarSenior.Enabled = false;
                lblTesteSenior.Text = "";
                Application.DoEvents();

                ResultadoTeste = "";

                var parametros = new List<string>();
                parametros.Add(ipServidorSenior.Text);
                // Text, as Validar and GravarDadosRegistro read it: under Mono, Value does not follow
                // the Text that LerRegistro sets.
                parametros.Add(txtPortaSenior.Text);

                ThreadPool.QueueUserWorkItem(TestarConSenior, parametros);

                var timeout = 0;
                while (ResultadoTeste.Equals("") && timeout < 300)
                {
                    Thread.Sleep(100);
                    timeout++;
                    Application.DoEvents();
                }

                lblTesteSenior.Text = ResultadoTeste;
            }
            catch
            {
            }
            btoTestarSenior.Text = "Testar conexão";
            btoTestarSenior.Enabled = true;
            Application.DoEvents();
        }

        /// <summary>
        /// Runs on a pool thread and always leaves ResultadoTeste non-empty, which ends the UI wait
        /// loop. A port that is not numeric makes Convert.ToInt32 throw, and the general catch
        /// reports it with the generic message.
        /// </summary>
        private void TestarConSenior(object objeto)
        {
            var parametros = (List<string>)objeto;
            try
            {
                using (var client = new System.Net.Sockets.TcpClient())
                {
                    // Connect blocks until it succeeds or throws. On success the result is written
                    // only after a 500 ms pause.
                    client.Client.Connect(parametros[0], Convert.ToInt32(parametros[1]));
                    if (client.Connected)
                    {
                        Thread.Sleep(500);
                        ResultadoTeste = "Teste de conexão realizado com sucesso!";
                        client.Close();
                    }
                    else
                        ResultadoTeste = "Não foi possível conectar em " + parametros[0] + ":" + parametros[1];
                }
            }
            catch (System.Net.Sockets.SocketException erro)
            {
                // The socket error code picks the message: 10060 blames the IP, 10061 blames the
                // port, and any other code gets the combined address message.
                switch (erro.ErrorCode)
                {
                    case 10060:
                        ResultadoTeste = "Não foi possível conectar ao IP " + parametros[0];
                        break;
                    case 10061:
                        ResultadoTeste = "Não foi possível conectar a porta " + parametros[1];
                        break;
                    default:
                        ResultadoTeste =  "Não foi possível conectar em " + parametros[0] + ":" + parametros[1];
                        break;
                }
            }
            catch (Exception)
            {
                ResultadoTeste = "Não foi possível conectar em " + parametros[0] + ":" + parametros[1];
            }
        }

        /// <summary>
        /// No action.
        /// </summary>
        private void lblPortaBancoDados_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// No action.
        /// </summary>
        private void groupPanel7_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Disposes the designer's component container only when disposing from code, then lets the
        /// base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
