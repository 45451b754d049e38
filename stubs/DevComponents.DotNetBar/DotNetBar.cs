// Stand-in for DevComponents DotNetBar (commercial controls, not served here): namespace
// DevComponents.DotNetBar. Only the types, members and enum values the monitoring window and the
// connection window use; each control is the plain WinForms control it is built on.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eDotNetBarStyle { Office2007, StyleManagerControlled }

    public enum eStyleBorderType { Solid }

    public enum eColorSchemePart { PanelBorder, PanelText, PanelBackground, PanelBackground2, BarDockedBorder, BarCaptionText }

    public enum eCornerType { Square, Rounded }

    public enum eStyleTextAlignment { Near, Center }

    /// <summary>Look of a panel (colours, borders, corners, text alignment), as the screens set it.</summary>
    public class ElementStyle
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public int BackColorGradientAngle { get; set; }
        public eColorSchemePart BackColorSchemePart { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public eColorSchemePart BorderColorSchemePart { get; set; }
        public eColorSchemePart TextColorSchemePart { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public eStyleBorderType BorderLeft { get; set; }
        public eStyleBorderType BorderRight { get; set; }
        public eStyleBorderType BorderTop { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public int BorderTopWidth { get; set; }
        public string Class { get; set; }
        public int CornerDiameter { get; set; }
        public eCornerType CornerType { get; set; }
        public Color TextColor { get; set; }
        public eStyleTextAlignment TextAlignment { get; set; }
        public eStyleTextAlignment TextLineAlignment { get; set; }
    }

    /// <summary>A label whose text is placed by two StringAlignment values (across, down).</summary>
    public class LabelX : Label
    {
        private StringAlignment textAlignment = StringAlignment.Near;
        private StringAlignment textLineAlignment = StringAlignment.Center;

        public StringAlignment TextAlignment
        {
            get { return textAlignment; }
            set { textAlignment = value; Alinhar(); }
        }

        public StringAlignment TextLineAlignment
        {
            get { return textLineAlignment; }
            set { textLineAlignment = value; Alinhar(); }
        }

        private void Alinhar()
        {
            int linha = textLineAlignment == StringAlignment.Near ? 0 : textLineAlignment == StringAlignment.Center ? 4 : 8;
            int coluna = textAlignment == StringAlignment.Near ? 0 : textAlignment == StringAlignment.Center ? 1 : 2;
            TextAlign = (ContentAlignment)(1 << (linha + coluna));
        }
    }

    public class PanelEx : Panel
    {
    }

    public class TabControlPanel : Panel
    {
    }

    public class TabItem : Component
    {
    }
}

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>A captioned group (Text is the caption) with the style objects the screens set.</summary>
    public class GroupPanel : GroupBox
    {
        private readonly ElementStyle style = new ElementStyle();
        private readonly ElementStyle styleMouseDown = new ElementStyle();
        private readonly ElementStyle styleMouseOver = new ElementStyle();

        public Color CanvasColor { get; set; }

        public eDotNetBarStyle ColorSchemeStyle { get; set; }

        public ElementStyle Style { get { return style; } }

        public ElementStyle StyleMouseDown { get { return styleMouseDown; } }

        public ElementStyle StyleMouseOver { get { return styleMouseOver; } }
    }

    public class MaskedTextBoxAdv : MaskedTextBox
    {
    }

    public class DataGridViewX : DataGridView
    {
        public bool PaintEnhancedSelection { get; set; }

        public bool SelectAllSignVisible { get; set; }
    }

    public class DataGridViewButtonXColumn : DataGridViewButtonColumn
    {
    }
}

namespace DevComponents.Editors
{
    /// <summary>An item of a combo box, shown by its Text.</summary>
    public class ComboItem
    {
        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>A box for an IPv4 address; Value is the address as text, the same as Text.</summary>
    public class IpAddressInput : TextBox
    {
        public string Value
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
