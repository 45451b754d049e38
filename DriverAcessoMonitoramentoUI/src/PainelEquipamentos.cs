/*
 * Builds read-only WinForms views of one device's configuration as DotNetBar GroupPanels, each
 * filled from a DispositivoInner. Every row is a pair of overloads: the parameterless one returns
 * a caption label, usually right-aligned, and the string one returns a bordered value label, each
 * at a fixed pixel position. Boolean settings become CheckBoxes instead. Each public builder gets
 * its container from the inherited PainelGeral, adds its rows and returns it; the class keeps no
 * fields, so calls share no state. The coordinates form a grid: device (11, 23) and operation (11,
 * 245) on the left, equipment or turnstile (438, 23) and biometrics (438, 245) on the right.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;

using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoMonitoramento.UI
{
    /// <summary>
    /// Every control here comes from the inherited LabelGeral, CheckBoxGeral and PainelGeral
    /// helpers, called with a size and a point. Each label's text is copied once when the label is
    /// built. A later change to the DispositivoInner is therefore not shown until a builder is
    /// called again and a new panel replaces the old one.
    /// </summary>
    public class PainelEquipamentos : Painel 
    {
        #region ************ PainelDispositivo ************

        #region Dados referentes ao dispositivo.

        /// <summary>
        /// Bottom value cell of the device panel. Value cells in this panel share one geometry: 273
        /// wide from x 137, so they end at x 410, inside the 426-wide panel. Rows step 25 pixels
        /// from y 10 down to this one at y 185.
        /// </summary>
        private Label MensagemPadrao(string conteudo)
        {
            Label msgPadrao = LabelGeral(new Size(273, 20), new Point(137, 185));
            msgPadrao.BorderStyle = BorderStyle.Fixed3D;
            msgPadrao.TextAlign = ContentAlignment.MiddleLeft;
            msgPadrao.Text = conteudo;

           return msgPadrao;
        }

        /// <summary>
        /// Caption partner of MensagemPadrao(string). Captions span x 1 to 135 and are
        /// right-aligned, so their text ends just before the two-pixel gap in front of the value
        /// cell at x 137.
        /// </summary>
        private Label MensagemPadrao()
        {
            Label msgPadrao = LabelGeral(new Size(134, 20), new Point(1, 185));
            msgPadrao.Text = @"Mensagem padrão:";
            msgPadrao.TextAlign = ContentAlignment.MiddleRight;

            return msgPadrao;
        }

        /// <summary>
        /// Serial number value, one 25-pixel step above the default message (160 versus 185).
        /// </summary>
        private Label NumeroSerie(string conteudo)
        {
            Label nSerie = LabelGeral(new Size(273, 20), new Point(137, 160));
            nSerie.TextAlign = ContentAlignment.MiddleLeft;
            nSerie.Text = conteudo;
            nSerie.BorderStyle = BorderStyle.Fixed3D;

            return nSerie;
        }

        private Label NumeroSerie()
        {
            Label nSerie = LabelGeral(new Size(134, 20), new Point(1, 160));
            nSerie.Text = @"Número de série:";
            nSerie.TextAlign = ContentAlignment.MiddleRight;

            return nSerie;
        }

        /// <summary>
        /// Top row of the device panel at y 10. Here the caption uses the same y, but several later
        /// captions (IP, GMT, daylight saving) sit one or two pixels below their value cells.
        /// </summary>
        private Label Driver(string conteudo)
        {
            Label driver = LabelGeral(new Size(273, 20), new Point(137, 10));
            driver.Text = conteudo;
            driver.BorderStyle = BorderStyle.Fixed3D;
            driver.TextAlign = ContentAlignment.MiddleLeft;

            return driver;
        }

        private Label Driver()
        {
            Label driver = LabelGeral(new Size(134, 20), new Point(1, 10));
            driver.Text = @"Driver:";
            driver.TextAlign = ContentAlignment.MiddleRight;

            return driver;
        }

        private Label Descricao(string conteudo)
        {
            Label descricao = LabelGeral(new Size(273, 20), new Point(137, 35));
            descricao.Text = conteudo;
            descricao.TextAlign = ContentAlignment.MiddleLeft;
            descricao.BorderStyle = BorderStyle.Fixed3D;

            return descricao;
        }

        private Label Descricao()
        {
            Label descricao = LabelGeral(new Size(134, 20), new Point(1, 35));
            descricao.Text = @"Descrição:";
            descricao.TextAlign = ContentAlignment.MiddleRight;

            return descricao;
        }

        /// <summary>
        /// IP value at y 60. Its caption at y 62 is two pixels lower, which only nudges the caption
        /// text inside the 20-pixel row.
        /// </summary>
        private Label Ip(string conteudo)
        {
            Label ip = LabelGeral(new Size(273, 20), new Point(137, 60));
            ip.Text = conteudo;
            ip.TextAlign = ContentAlignment.MiddleLeft;
            ip.BorderStyle = BorderStyle.Fixed3D;

            return ip;
        }

        private Label Ip()
        {
            Label ip = LabelGeral(new Size(134, 20), new Point(1, 62));
            ip.Text = @"IP:";
            ip.TextAlign = ContentAlignment.MiddleRight;

            return ip;
        }

        /// <summary>
        /// Receives GMT already converted to text by PainelDispositivo. The label shows exactly
        /// what that ToString call produced, with no unit added; "minutos" appears only in the
        /// caption.
        /// </summary>
        private Label GMT(string conteudo)
        {
            Label gmt = LabelGeral(new Size(273, 20), new Point(137, 85));
            gmt.Text = conteudo;
            gmt.TextAlign = ContentAlignment.MiddleLeft;
            gmt.BorderStyle = BorderStyle.Fixed3D;

            return gmt;
        }

        private Label GMT()
        {
            Label gmt = LabelGeral(new Size(134, 20), new Point(1, 86));
            gmt.Text = @"GMT em minutos:";
            gmt.TextAlign = ContentAlignment.MiddleRight;

            return gmt;
        }

        /// <summary>
        /// Daylight saving start value at y 110. The caller passes the date already formatted, so
        /// this method does no date handling.
        /// </summary>
        private Label InicioHorarioVerao(string conteudo)
        {
            Label inicioHV = LabelGeral(new Size(273, 20), new Point(137, 110));
            inicioHV.Text = conteudo;
            inicioHV.TextAlign = ContentAlignment.MiddleLeft;
            inicioHV.BorderStyle = BorderStyle.Fixed3D;

            return inicioHV;
        }

        /// <summary>
        /// Caption at y 111, one pixel below its value cell.
        /// </summary>
        private Label InicioHorarioVerao()
        {
            Label inicioHV = LabelGeral(new Size(134, 20), new Point(1, 111));
            inicioHV.Text = @"Início horário de verão:";
            inicioHV.TextAlign = ContentAlignment.MiddleRight;

            return inicioHV;
        }

        /// <summary>
        /// Daylight saving end value at y 135, directly under the start row.
        /// </summary>
        private Label FinalHorarioVerao(string conteudo)
        {
            Label finalHV = LabelGeral(new Size(273, 20), new Point(137, 135));
            finalHV.Text = conteudo;
            finalHV.TextAlign = ContentAlignment.MiddleLeft;
            finalHV.BorderStyle = BorderStyle.Fixed3D;

            return finalHV;
        }

        private Label FinalHorarioVerao()
        {
            Label finalHV = LabelGeral(new Size(134, 20), new Point(1, 136));
            finalHV.Text = @"Final horário de verão:";
            finalHV.TextAlign = ContentAlignment.MiddleRight;

            return finalHV;
        }
        #endregion
        #region mostra todos os dados obtidos na parte esquerda

        /// <summary>
        /// Builds the top-left panel, 426 by 219 at (11, 23), from eight caption/value pairs. The
        /// order of the Controls.Add calls differs from the on-screen order. Every label carries
        /// its own fixed position and none of them overlap, so the add order does not change the
        /// layout. dispositivo must not be null, because its properties are read at once. The rows
        /// already reach y 205 (185 plus 20). A further row at the 25-pixel step would end at 230,
        /// beyond the panel's 219 height.
        /// </summary>
        public GroupPanel PainelDispositivo(DispositivoInner dispositivo)
        {
            GroupPanel grpDispositivo = PainelGeral(new Size(426, 219), new Point(11, 23));
            grpDispositivo.BackColor = Color.Transparent;
            grpDispositivo.CanvasColor = SystemColors.Control;
            grpDispositivo.ColorSchemeStyle = eDotNetBarStyle.Office2007;
            grpDispositivo.Controls.Add(MensagemPadrao(dispositivo.MensagemPadrao));
            grpDispositivo.Controls.Add(MensagemPadrao());
            grpDispositivo.Controls.Add(NumeroSerie(dispositivo.NumeroSerial));
            grpDispositivo.Controls.Add(NumeroSerie());
            // "dd/MM/yyyy" is a custom format: day and month are zero-padded to two digits, the
            // year is written with four, and each slash is replaced by the current culture's date
            // separator.
            grpDispositivo.Controls.Add(FinalHorarioVerao(dispositivo.FimHorarioVerao.ToString("dd/MM/yyyy")));
            grpDispositivo.Controls.Add(FinalHorarioVerao());
            grpDispositivo.Controls.Add(InicioHorarioVerao(dispositivo.InicioHorarioVerao.ToString("dd/MM/yyyy")));
            grpDispositivo.Controls.Add(InicioHorarioVerao());
            // From here the four remaining value cells are added as a block and their captions
            // follow as a second block. Because each label is positioned on its own, this grouping
            // has no visual effect.
            grpDispositivo.Controls.Add(GMT(dispositivo.GMT.ToString()));
            grpDispositivo.Controls.Add(Ip(dispositivo.Ip));
            grpDispositivo.Controls.Add(Descricao(dispositivo.Descricao));
            grpDispositivo.Controls.Add(Driver(dispositivo.Driver));
            grpDispositivo.Controls.Add(GMT());
            grpDispositivo.Controls.Add(Ip());
            grpDispositivo.Controls.Add(Descricao());
            grpDispositivo.Controls.Add(Driver());

            return grpDispositivo;
        }

        #endregion
        #endregion

        #region ************ PainelEquipamento ************

        #region Dados referentes ao equipamento, no caso relé para torniquete.
        /// <summary>
        /// Caption for the equipment type, in the top row of the right-hand panel. Captions in this
        /// panel are 121 wide at x 2, ending at 123. Values are 200 wide at x 124, ending at 324,
        /// inside the 340-wide panel.
        /// </summary>
        private Label Equipamento()
        {
            Label equipamento = LabelGeral(new Size(121, 20), new Point(2, 10));
            equipamento.Text = @"Equipamento:";
            equipamento.TextAlign = ContentAlignment.MiddleRight;

            return equipamento;
        }

        /// <summary>
        /// Value for the equipment type. Unlike most value cells, it leaves TextAlign as LabelGeral
        /// returns it. PainelEquipamentoCatraca also uses this pair for its top row.
        /// </summary>
        private Label Equipamento(string conteudo)
        {
            Label tipoLeitor = LabelGeral(new Size(200, 20), new Point(124, 10));
            tipoLeitor.Text = conteudo;
            tipoLeitor.BorderStyle = BorderStyle.Fixed3D;

            return tipoLeitor;
        }

        /// <summary>
        /// Relay caption at y 35. Rows in this panel step about 25 pixels, and captions sometimes
        /// differ from their values by one or two pixels (62 versus 60, 86 versus 85).
        /// </summary>
        private Label AcionarRele()
        {
            Label relay = LabelGeral(new Size(121, 20), new Point(2, 35));
            relay.Text = @"Acionar Rele:";
            relay.TextAlign = ContentAlignment.MiddleRight;

            return relay;
        }

        /// <summary>
        /// Shows AcionarReles exactly as the device reports it, with no translation of codes.
        /// </summary>
        private Label AcionarRele(string conteudo)
        {
            Label relay = LabelGeral(new Size(200, 20), new Point(124, 35));
            relay.Text = conteudo;
            relay.TextAlign = ContentAlignment.MiddleLeft;
            relay.BorderStyle = BorderStyle.Fixed3D;

            return relay;
        }

        private Label Acionamento1()
        {
            Label acionamento1 = LabelGeral(new Size(121, 20), new Point(2, 62));
            acionamento1.Text = @"Acionamento 1:";
            acionamento1.TextAlign = ContentAlignment.MiddleRight;

            return acionamento1;
        }

        /// <summary>
        /// First activation value at y 60, while its caption sits at y 62.
        /// </summary>
        private Label Acionamento1(string conteudo)
        {
            Label acionamento1 = LabelGeral(new Size(200, 20), new Point(124, 60));
            acionamento1.Text = conteudo;
            acionamento1.TextAlign = ContentAlignment.MiddleLeft;
            acionamento1.BorderStyle = BorderStyle.Fixed3D;

            return acionamento1;
        }

        private Label TempoAcionamento1()
        {
            Label tempoAcionamento1 = LabelGeral(new Size(121, 20), new Point(2, 86));
            tempoAcionamento1.Text = @"Tempo acionamento 1:";
            tempoAcionamento1.TextAlign = ContentAlignment.MiddleRight;

            return tempoAcionamento1;
        }

        /// <summary>
        /// Receives the first activation time already turned into text by the caller's ToString,
        /// without a unit.
        /// </summary>
        private Label TempoAcionamento1(string conteudo)
        {
            Label tempoAcionamento1 = LabelGeral(new Size(200, 20), new Point(124, 85));
            tempoAcionamento1.Text = conteudo;
            tempoAcionamento1.TextAlign = ContentAlignment.MiddleLeft;
            tempoAcionamento1.BorderStyle = BorderStyle.Fixed3D;

            return tempoAcionamento1;
        }

        private Label Acionamento2()
        {
            Label acionamento2 = LabelGeral(new Size(121, 20), new Point(2, 111));
            acionamento2.Text = @"Acionamento 2:";
            acionamento2.TextAlign = ContentAlignment.MiddleRight;

            return acionamento2;
        }

        /// <summary>
        /// Second activation value at y 110, directly above its time row at y 135.
        /// </summary>
        private Label Acionamento2(string conteudo)
        {
            Label acionamento2 = LabelGeral(new Size(200, 20), new Point(124, 110));
            acionamento2.Text = conteudo;
            acionamento2.TextAlign = ContentAlignment.MiddleLeft;
            acionamento2.BorderStyle = BorderStyle.Fixed3D;

            return acionamento2;
        }

        private Label TempoAcionamento2()
        {
            Label tempoAcionamento2 = LabelGeral(new Size(121, 20), new Point(2,136));
            tempoAcionamento2.Text = @"Tempo acionamento 2:";
            tempoAcionamento2.TextAlign = ContentAlignment.MiddleRight;

            return tempoAcionamento2;
        }

        /// <summary>
        /// Keeps LabelGeral's default alignment, unlike the first activation time, which sets
        /// MiddleLeft.
        /// </summary>
        private Label TempoAcionamento2(string conteudo)
        {
            Label tempoAcionamento2 = LabelGeral(new Size(200, 20), new Point(124, 135));
            tempoAcionamento2.Text = conteudo;
            tempoAcionamento2.BorderStyle = BorderStyle.Fixed3D;

            return tempoAcionamento2;
        }

        /// <summary>
        /// Caption at y 162, the lowest row of the equipment panel. PainelEquipamento adds it only
        /// for collector devices.
        /// </summary>
        private Label BotaoExterno()
        {
            Label botaoExterno = LabelGeral(new Size(121, 20), new Point(2, 162));
            botaoExterno.Text = @"Botão externo:";
            botaoExterno.TextAlign = ContentAlignment.MiddleRight;

            return botaoExterno;
        }

        /// <summary>
        /// Translates the button code before display. "0" becomes "Não utiliza", and "1", "2" or
        /// "3" all become "utiliza", so those three codes look the same on screen. Any other text,
        /// such as "4" or an empty string, is shown unchanged. The comparison is an exact ordinal
        /// match, so " 1" with a space also passes through raw. A null argument would throw at the
        /// first Equals.
        /// </summary>
        private Label BotaoExterno(string conteudo)
        {
            if (conteudo.Equals("0"))
            {
                conteudo = "Não utiliza";
            }
            else if (conteudo.Equals("1") || conteudo.Equals("2") || conteudo.Equals("3"))
            {
                conteudo = "utiliza";
            }

            // Placed at y 162, under the second activation time at y 135. It ends at y 182, inside
            // the 219-pixel panel.
            Label botaoExterno = LabelGeral(new Size(200, 20), new Point(124,162));
            botaoExterno.Text = conteudo;
            botaoExterno.BorderStyle = BorderStyle.Fixed3D;

            return  botaoExterno;
        }
        #endregion
        #region mostra todos os dados obtidos
        /// <summary>
        /// Builds the top-right panel, 340 by 219 at (438, 23). Its left edge sits one pixel past
        /// the device panel's right edge (11 + 426 = 437). dispositivo.TipoEquipamento must not be
        /// null, because it is upper-cased before the comparison.
        /// </summary>
        public GroupPanel PainelEquipamento(DispositivoInner dispositivo)
        {
            GroupPanel grpEquipamento = PainelGeral(new Size(340, 219), new Point(438, 23));
            grpEquipamento.Controls.Add(TempoAcionamento2(dispositivo.TempoAcionamento2.ToString()));
            grpEquipamento.Controls.Add(TempoAcionamento2());

            // Only a device whose type reads "COLETOR" in any letter case gets the external-button
            // row. For example, "Coletor" upper-cases to "COLETOR" and matches, while any other
            // type leaves the y 162 row empty. ToUpper uses the current culture.
            if (dispositivo.TipoEquipamento.ToUpper().Equals("COLETOR"))
            {
                grpEquipamento.Controls.Add(BotaoExterno(dispositivo.BotaoExterno.ToString()));
                grpEquipamento.Controls.Add(BotaoExterno());
            }

            grpEquipamento.Controls.Add(Acionamento2(dispositivo.Acionamento2));
            grpEquipamento.Controls.Add(Acionamento2());
            grpEquipamento.Controls.Add(Acionamento1(dispositivo.Acionamento1));
            grpEquipamento.Controls.Add(Acionamento1());
            // This caption is added before its value, the reverse of the neighbouring pairs.
            // Positions are fixed, so the swap makes no visual difference.
            grpEquipamento.Controls.Add(TempoAcionamento1());
            grpEquipamento.Controls.Add(TempoAcionamento1(dispositivo.TempoAcionamento1.ToString()));
            grpEquipamento.Controls.Add(AcionarRele(dispositivo.AcionarReles));
            grpEquipamento.Controls.Add(AcionarRele());
            grpEquipamento.Controls.Add(Equipamento(dispositivo.TipoEquipamento));
            grpEquipamento.Controls.Add(Equipamento());

            return grpEquipamento;
        }
        #endregion
        #endregion

        #region ************ PainelEquipamentoCatraca ************

        #region Dados referentes ao equipamento, no caso relé para torniquete.
        private Label EquipamentoCatraca()
        {
            Label equipamento = LabelGeral(new Size(121, 20), new Point(2, 10));
            equipamento.Text = @"Equipamento:";
            equipamento.TextAlign = ContentAlignment.MiddleRight;

            return equipamento;
        }

        private Label EquipamentoCatraca(string conteudo)
        {
            Label tipoLeitor = LabelGeral(new Size(200, 20), new Point(124, 10));
            tipoLeitor.Text = conteudo;
            tipoLeitor.BorderStyle = BorderStyle.Fixed3D;

            return tipoLeitor;
        }

        /// <summary>
        /// Turnstile flags are CheckBoxes that show a boolean directly. All three sit at x 51 and
        /// are 86 wide, so their right edges meet at x 137. Rows are at y 35, 59 and 82, each 17
        /// high, which keeps y 99 onward free for the activation rows. Nothing here reads Checked
        /// back or handles a click, so the boxes are display only.
        /// </summary>
        private CheckBox PossuiUrna(bool valor)
        {
            CheckBox urna = CheckBoxGeral(new Size(86, 17), new Point(51,35));
            urna.Text = @"Possui urna:";
            urna.UseVisualStyleBackColor = true;
            urna.Checked = valor;

            return urna;
        }

        /// <summary>
        /// Second-reader flag, the middle check box at y 59.
        /// </summary>
        private CheckBox DoisLeitores(bool valor)
        {
            CheckBox leitores = CheckBoxGeral(new Size(86, 17), new Point(51, 59));
            leitores.Text = @"Dois leitores:";
            leitores.UseVisualStyleBackColor = true;
            leitores.Checked = valor;

            return leitores;
        }

        /// <summary>
        /// Direction flag at y 82. It receives a boolean already converted by
        /// PainelEquipamentoCatraca.
        /// </summary>
        private CheckBox Invertida(bool valor)
        {
            CheckBox sentido = CheckBoxGeral(new Size(86, 17), new Point(51, 82));
            sentido.Text = @"Invertida:";
            sentido.UseVisualStyleBackColor = true;
            sentido.Checked = valor;

            return sentido;
        }

        /// <summary>
        /// The turnstile variant's activation rows sit 43 pixels lower than in PainelEquipamento
        /// (105 versus 62 for this caption), because the three check boxes occupy y 35 to 99.
        /// </summary>
        private Label Acionamento1Catraca()
        {
            Label acionamento1 = LabelGeral(new Size(121, 20), new Point(2, 105));
            acionamento1.Text = @"Acionamento 1:";
            acionamento1.TextAlign = ContentAlignment.MiddleRight;

            return acionamento1;
        }

        /// <summary>
        /// Value cell at y 103, two pixels above its caption. It keeps the 124/200 value geometry
        /// of the equipment panel.
        /// </summary>
        private Label Acionamento1Catraca(string conteudo)
        {
            Label acionamento1 = LabelGeral(new Size(200, 20), new Point(124, 103));
            acionamento1.Text = conteudo;
            acionamento1.TextAlign = ContentAlignment.MiddleLeft;
            acionamento1.BorderStyle = BorderStyle.Fixed3D;

            return acionamento1;
        }

        private Label TempoAcionamento1Catraca()
        {
            Label tempoAcionamento1 = LabelGeral(new Size(121, 20), new Point(2, 129));
            tempoAcionamento1.Text = @"Tempo acionamento 1:";
            tempoAcionamento1.TextAlign = ContentAlignment.MiddleRight;

            return tempoAcionamento1;
        }

        private Label TempoAcionamento1Catraca(string conteudo)
        {
            Label tempoAcionamento1 = LabelGeral(new Size(200, 20), new Point(124, 128));
            tempoAcionamento1.Text = conteudo;
            tempoAcionamento1.TextAlign = ContentAlignment.MiddleLeft;
            tempoAcionamento1.BorderStyle = BorderStyle.Fixed3D;

            return tempoAcionamento1;
        }

        private Label Acionamento2Catraca()
        {
            Label acionamento2 = LabelGeral(new Size(121, 20), new Point(2, 154));
            acionamento2.Text = @"Acionamento 2:";
            acionamento2.TextAlign = ContentAlignment.MiddleRight;

            return acionamento2;
        }

        /// <summary>
        /// Second activation value at y 153, 25 pixels below the first time row.
        /// </summary>
        private Label Acionamento2Catraca(string conteudo)
        {
            Label acionamento2 = LabelGeral(new Size(200, 20), new Point(124, 153));
            acionamento2.Text = conteudo;
            acionamento2.TextAlign = ContentAlignment.MiddleLeft;
            acionamento2.BorderStyle = BorderStyle.Fixed3D;

            return acionamento2;
        }

        private Label TempoAcionamento2Catraca()
        {
            Label tempoAcionamento2 = LabelGeral(new Size(121, 20), new Point(2, 178));
            tempoAcionamento2.Text = @"Tempo acionamento 2:";
            tempoAcionamento2.TextAlign = ContentAlignment.MiddleRight;

            return tempoAcionamento2;
        }

        /// <summary>
        /// Lowest value cell of the turnstile panel, at y 179 and ending at y 199, inside the
        /// 219-pixel height. It leaves alignment as LabelGeral sets it.
        /// </summary>
        private Label TempoAcionamento2Catraca(string conteudo)
        {
            Label tempoAcionamento2 = LabelGeral(new Size(200, 20), new Point(124, 179));
            tempoAcionamento2.Text = conteudo;
            tempoAcionamento2.BorderStyle = BorderStyle.Fixed3D;

            return tempoAcionamento2;
        }
        #endregion
        #region mostra todos os dados obtidos
        /// <summary>
        /// Turnstile alternative to PainelEquipamento, with the same size and position: 340 by 219
        /// at (438, 23). If both were added to one container, they would cover the same area. This
        /// variant has no external-button row and does not check TipoEquipamento.
        /// </summary>
        public GroupPanel PainelEquipamentoCatraca(DispositivoInner dispositivo)
        {
            GroupPanel grpEquipamento = PainelGeral(new Size(340, 219), new Point(438, 23));

            #region Controles
            grpEquipamento.Controls.Add(TempoAcionamento2Catraca(dispositivo.TempoAcionamento2.ToString()));
            grpEquipamento.Controls.Add(TempoAcionamento2Catraca());
            grpEquipamento.Controls.Add(Acionamento2Catraca(dispositivo.Acionamento2));
            grpEquipamento.Controls.Add(Acionamento2Catraca());
            grpEquipamento.Controls.Add(Acionamento1Catraca(dispositivo.Acionamento1));
            grpEquipamento.Controls.Add(Acionamento1Catraca());
            grpEquipamento.Controls.Add(TempoAcionamento1Catraca());
            grpEquipamento.Controls.Add(TempoAcionamento1Catraca(dispositivo.TempoAcionamento1.ToString()));
            grpEquipamento.Controls.Add(PossuiUrna(dispositivo.Urna));
            // Invertida passes through Convert.ToBoolean, while Urna and DoisLeitores are used
            // directly. That call gives true for a non-zero number. For a string it accepts "True"
            // or "False" in any case and throws FormatException for other text, so an unexpected
            // value stops the whole panel from being built.
            grpEquipamento.Controls.Add(Invertida(Convert.ToBoolean(dispositivo.Invertida)));
            grpEquipamento.Controls.Add(DoisLeitores(dispositivo.DoisLeitores));
            // The top row uses the Equipamento pair shared with PainelEquipamento, at (2, 10) and
            // (124, 10).
            grpEquipamento.Controls.Add(Equipamento(dispositivo.TipoEquipamento));
            grpEquipamento.Controls.Add(Equipamento());
            #endregion

            return grpEquipamento;
        }
        #endregion
        #endregion

        #region ************ PainelDados ************

        #region Dados referentes ao funcionamento.
        /// <summary>
        /// The only check box in the operation panel, in the top row at y 9. Its right edge is at
        /// 35 + 116 = 151. Unlike the other check boxes here, it leaves UseVisualStyleBackColor as
        /// CheckBoxGeral sets it.
        /// </summary>
        private CheckBox HabilitaTeclado(bool valor)
        {
            CheckBox teclado = CheckBoxGeral(new Size(116, 17), new Point(35, 9));
            teclado.Text = @"Teclado habilitado:";
            teclado.Checked = valor;
            
            return teclado;
        }

        /// <summary>
        /// Caption at y 131, one pixel below its value cell.
        /// </summary>
        private Label TempoAguardaSenha()
        {
            Label tempoSenha = LabelGeral(new Size(134, 20), new Point(1, 131));
            tempoSenha.Text = @"Tempo aguarda senha:";
            tempoSenha.TextAlign = ContentAlignment.MiddleRight;

            return tempoSenha;
        }

        /// <summary>
        /// Value cells in this panel reuse the device panel's geometry (x 137, width 273). Rows run
        /// at y 30, 55, 80, 105, 130, 156 and 181 under the keyboard check box. The wait time
        /// arrives as text from ToString in PainelDados and keeps LabelGeral's alignment.
        /// </summary>
        private Label TempoAguardaSenha(string conteudo)
        {
            Label tempoSenha = LabelGeral(new Size(273, 20), new Point(137, 130));
            tempoSenha.Text = conteudo;
            tempoSenha.BorderStyle = BorderStyle.Fixed3D;

            return tempoSenha;
        }

        private Label TempoAguardaFuncao()
        {
            Label tempoSenha = LabelGeral(new Size(134, 20), new Point(1, 156));
            tempoSenha.Text = @"Tempo aguarda Função:";
            tempoSenha.TextAlign = ContentAlignment.MiddleRight;

            return tempoSenha;
        }

        /// <summary>
        /// The y 156 row breaks the 25-pixel step by one pixel (130 to 156); its caption uses the
        /// same y.
        /// </summary>
        private Label TempoAguardaFuncao(string conteudo)
        {
            Label tempoSenha = LabelGeral(new Size(273, 20), new Point(137, 156));
            tempoSenha.Text = conteudo;
            tempoSenha.BorderStyle = BorderStyle.Fixed3D;

            return tempoSenha;
        }

        /// <summary>
        /// Caption for the last row at y 181. The row ends at y 201, well inside the panel's final
        /// 250 height.
        /// </summary>
        private Label Funcoes()
        {
            Label funcoes = LabelGeral(new Size(134, 20), new Point(1, 181));
            funcoes.Text = @"Funções:";
            funcoes.TextAlign = ContentAlignment.MiddleRight;

            return funcoes;
        }

        private Label Funcoes(string conteudo)
        {
            Label funcoes = LabelGeral(new Size(273, 20), new Point(137, 181));
            funcoes.Text = conteudo;
            funcoes.BorderStyle = BorderStyle.Fixed3D;

            return funcoes;
        }

        /// <summary>
        /// Caption at y 106, one pixel below its value at y 105.
        /// </summary>
        private Label SolicitarSenha()
        {
            Label solicitarSenha = LabelGeral(new Size(134, 20), new Point(1, 106));
            solicitarSenha.Text = @"Solicitar senha:";
            solicitarSenha.TextAlign = ContentAlignment.MiddleRight;

            return solicitarSenha;
        }

        /// <summary>
        /// SolicitarSenha is shown as given, with no code translation of the kind BotaoExterno
        /// applies.
        /// </summary>
        private Label SolicitarSenha(string conteudo)
        {
            Label solicitarSenha = LabelGeral(new Size(273, 20), new Point(137, 105));
            solicitarSenha.Text = conteudo;
            solicitarSenha.BorderStyle = BorderStyle.Fixed3D;

            return solicitarSenha;
        }

        /// <summary>
        /// Card standard value at y 80. Its caption at y 82 sits two pixels lower.
        /// </summary>
        private Label PadraoCartao(string conteudo)
        {
            Label padraoCartao = LabelGeral(new Size(273,20), new Point(137, 80));
            padraoCartao.Text = conteudo;
            padraoCartao.TextAlign = ContentAlignment.MiddleLeft;
            padraoCartao.BorderStyle = BorderStyle.Fixed3D;

            return padraoCartao;
        }

        private Label PadraoCartao()
        {
            Label padraoCartao = LabelGeral(new Size(134, 20), new Point(1, 82));
            padraoCartao.Text = @"Padrão do cartão:";
            padraoCartao.TextAlign = ContentAlignment.MiddleRight;

            return padraoCartao;
        }

        /// <summary>
        /// Receives the digit count as text made by ToString in PainelDados.
        /// </summary>
        private Label QuantidadeDigitos(string conteudo)
        {
            Label quantidade = LabelGeral(new Size(273,20), new Point(137, 55));
            quantidade.Text = conteudo;
            quantidade.TextAlign = ContentAlignment.MiddleLeft;
            quantidade.BorderStyle = BorderStyle.Fixed3D;

            return quantidade;
        }

        private Label QuantidadeDigitos()
        {
            Label quantidade = LabelGeral(new Size(134, 20), new Point(1, 55));
            quantidade.Text = @"Quantidade de dígitos:";
            quantidade.TextAlign = ContentAlignment.MiddleRight;

            return quantidade;
        }

        /// <summary>
        /// First text row at y 30, directly under the keyboard check box, which spans y 9 to 26.
        /// </summary>
        private Label FormatoCartao(string conteudo)
        {
            Label formato = LabelGeral(new Size(273, 20), new Point(137, 30));
            formato.Text = conteudo;
            formato.TextAlign = ContentAlignment.MiddleLeft;
            formato.BorderStyle = BorderStyle.Fixed3D;

            return formato;
        }

        private Label FormatoCartao()
        {
            Label formato = LabelGeral(new Size(134, 20), new Point(1, 30));
            formato.Text = @"Formato do cartão:";
            formato.TextAlign = ContentAlignment.MiddleRight;

            return formato;
        }
        #endregion
        #region mostra todos os dados obtidos
        /// <summary>
        /// Builds the lower-left operation panel. PainelGeral is first given 353 by 219 at (438,
        /// 23). The end of the method then assigns 426 by 250 at (11, 245) and the name "grpDados".
        /// Those last assignments are what the caller receives, so editing only the PainelGeral
        /// arguments does not change the returned panel's final size or position.
        /// </summary>
        public GroupPanel PainelDados(DispositivoInner dispositivo)
        {
            GroupPanel grpDados = PainelGeral(new Size(353, 219), new Point(438, 23));
            grpDados.BackColor = Color.Transparent;
            grpDados.CanvasColor = SystemColors.Control;
            grpDados.ColorSchemeStyle = eDotNetBarStyle.Office2007;
            grpDados.Controls.Add(HabilitaTeclado(dispositivo.HabilitaTeclado));
            grpDados.Controls.Add(TempoAguardaSenha(dispositivo.TempoAguardaSenha.ToString()));
            grpDados.Controls.Add(TempoAguardaSenha());
            grpDados.Controls.Add(TempoAguardaFuncao(dispositivo.TempoAguardaFuncao.ToString()));
            grpDados.Controls.Add(TempoAguardaFuncao());
            grpDados.Controls.Add(Funcoes(dispositivo.Funcoes));
            grpDados.Controls.Add(Funcoes());
            grpDados.Controls.Add(SolicitarSenha(dispositivo.SolicitarSenha));
            grpDados.Controls.Add(SolicitarSenha());
            grpDados.Controls.Add(PadraoCartao(dispositivo.PadraoCartao));
            grpDados.Controls.Add(QuantidadeDigitos(dispositivo.QuantidadeDigitos.ToString()));
            grpDados.Controls.Add(FormatoCartao(dispositivo.FormatoCartao));
            grpDados.Controls.Add(PadraoCartao());
            grpDados.Controls.Add(QuantidadeDigitos());
            grpDados.Controls.Add(FormatoCartao());
            // The panel starts at y 245, three pixels below the device panel's bottom edge (23 +
            // 219 = 242). It matches that panel's 426 width, so the two stack as a left column.
            grpDados.Location = new Point(11, 245);
            grpDados.Name = "grpDados";
            grpDados.Size = new Size(426, 250);

            return grpDados;
        }

        #endregion
        #endregion

        #region ************ PainelBiometricos ************

        #region Dados referentes ao funcionamento.

        /// <summary>
        /// Biometric check boxes line up on a right edge at x 137, like the turnstile flags: 55 +
        /// 82, 47 + 90, 13 + 124 and 59 + 78 all equal 137. Widening one box's text therefore means
        /// lowering its x by the same amount.
        /// </summary>
        private CheckBox Verificacao(bool valor)
        {
            CheckBox verificacao = CheckBoxGeral(new Size(82, 17), new Point(55, 83));
            verificacao.Text = @"Verificação:";
            verificacao.UseVisualStyleBackColor = true;
            verificacao.Checked = valor;
            
            return verificacao;
        }

        /// <summary>
        /// Identification flag at y 58, above the verification flag at y 83.
        /// </summary>
        private CheckBox Identificacao(bool valor)
        {
            CheckBox identificacao = CheckBoxGeral(new Size(90, 17), new Point(47, 58));
            identificacao.Text = @"Identificação:";
            identificacao.UseVisualStyleBackColor = true;
            identificacao.Checked = valor;

            return identificacao;
        }

        /// <summary>
        /// Widest box (124) with the smallest x (13), because its caption text is the longest.
        /// </summary>
        private CheckBox UmaDigital(bool valor)
        {
            CheckBox umaDigital = CheckBoxGeral(new Size(124, 17), new Point(13, 105));
            umaDigital.Text = @"Somente uma digital:";
            umaDigital.UseVisualStyleBackColor = true;
            umaDigital.Checked = valor;

            return umaDigital;
        }

        /// <summary>
        /// Top row of the biometric panel at y 9, above the technology row at y 30.
        /// </summary>
        private CheckBox Biometrico(bool valor)
        {
            CheckBox biometrico = CheckBoxGeral(new Size(78, 17), new Point(59, 9));
            biometrico.Text = @"Biométrico:";
            biometrico.UseVisualStyleBackColor = true;
            biometrico.Checked = valor;

            return biometrico;
        }

        /// <summary>
        /// Technology value uses the equipment panel's value geometry (x 124, width 200). It shows
        /// whatever text the caller's ToString produced.
        /// </summary>
        private  Label TecnologiaBiometrica(string valor)
        {
            Label tecnologia = LabelGeral(new Size(200, 20), new Point(124, 30));
            tecnologia.Text = valor;
            tecnologia.BorderStyle = BorderStyle.Fixed3D;

            return tecnologia;
        }

        /// <summary>
        /// Caption at (3, 30). Unlike most captions, it sets no TextAlign.
        /// </summary>
        private Label TecnologiaBiometrica()
        {
            Label tecnologia = LabelGeral(new Size(124, 20), new Point(3, 30));
            tecnologia.Text = @"Tecnologia biométrica:";

            return tecnologia;
        }
        #endregion
        #region mostra todos os dados obtidos
        /// <summary>
        /// Builds the lower-right panel, 340 by 250 at (438, 245). It shares the operation panel's
        /// top and height, so the four panels form a two-by-two grid. Rows from top to bottom are
        /// the biometric flag (y 9), technology (30), identification (58), verification (83) and
        /// one fingerprint per person (105).
        /// </summary>
        public GroupPanel PainelBiometrico(DispositivoInner dispositivo)
        {
            GroupPanel grpBio = PainelGeral(new Size(340, 250), new Point(438, 245));
            grpBio.Controls.Add(Verificacao(dispositivo.VerificacaoBio));
            grpBio.Controls.Add(Identificacao(dispositivo.IdentificacaoBio));
            grpBio.Controls.Add(Biometrico(dispositivo.Biometrico));
            grpBio.Controls.Add(TecnologiaBiometrica(dispositivo.TecnologiaBio.ToString()));
            grpBio.Controls.Add(TecnologiaBiometrica());
            // Added last but shown lowest, at y 105. As elsewhere, add order and screen order
            // differ, because each control carries its own position.
            grpBio.Controls.Add(UmaDigital(dispositivo.UmaDigitalPorPessoa));

            return grpBio;
        }
        #endregion
        #endregion

    }
}
