/*
 * Builds preconfigured WinForms and DotNetBar controls for subclasses: a transparent black label,
 * a disabled checkbox, a rounded-border group panel and a read-only grid. Each protected method
 * takes only a size and a location, creates a new control on every call and returns it without
 * adding it to any container, so the caller must place it in a parent's Controls before it
 * appears. No state is kept between calls, so the methods can be called in any order.
 */
using System.Windows.Forms;
using DevComponents.DotNetBar.Controls;
using System.Drawing;
using DevComponents.DotNetBar;

namespace DriverAcessoMonitoramento.UI
{
    public class Painel
    {
        /// <summary>
        /// Label text uses the same 8.25-point regular Microsoft Sans Serif as the grid cells, so
        /// labels and grids match.
        /// </summary>
        protected Label LabelGeral(Size tamanho, Point posicao)
        {
            return new Label() { Size = tamanho, Location = posicao, BackColor = Color.Transparent, 
                Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                ForeColor = Color.Black
            };
        }
        /// <summary>
        /// The checkbox is created disabled, so the user cannot toggle it and it only shows a state
        /// that code sets; CheckAlign MiddleRight draws the box to the right of its text.
        /// </summary>
        protected CheckBox CheckBoxGeral(Size tamanho, Point posicao)
        {
            return new CheckBox() { CheckAlign = ContentAlignment.MiddleRight, BackColor = Color.Transparent, Location = posicao, Size = tamanho, UseVisualStyleBackColor = false, Enabled = false};
        }
        /// <summary>
        /// The panel gets a 1-pixel solid border on all four sides, corners rounded with a diameter
        /// of 4, and its caption centred horizontally at the top; border and caption colours come
        /// from the colour scheme, not fixed values.
        /// </summary>
        protected GroupPanel PainelGeral(Size tamanho, Point posicao)
        {
            GroupPanel painel = new GroupPanel();

            painel.Size = tamanho;
            painel.Location = posicao;
            painel.CanvasColor = System.Drawing.Color.Transparent;
            painel.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            painel.BackColor = Color.Transparent;
            painel.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            painel.Style.BorderBottomWidth = 1;
            painel.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            painel.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            painel.Style.BorderLeftWidth = 1;
            painel.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            painel.Style.BorderRightWidth = 1;
            painel.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            painel.Style.BorderTopWidth = 1;
            painel.Style.Class = "";
            painel.Style.CornerDiameter = 4;
            painel.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            painel.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            painel.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarCaptionText;
            painel.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            return painel;
        }
        /// <summary>
        /// The grid is read-only and EditMode is EditProgrammatically, so cell values change only
        /// through code; FullRowSelect highlights whole rows.
        /// </summary>
        protected DataGridViewX gridGeral(Size tamanho, Point posicao)
        {
            DataGridViewX grid = new DataGridViewX();

            grid.AllowUserToAddRows = true;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = true;
            grid.AutoGenerateColumns = true;
            grid.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(215)))), ((int)(((byte)(229)))));
            // Every grid this method returns carries this same Name.
            grid.Name = "gridPessoasAutorizadas";
            grid.PaintEnhancedSelection = false;
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.SelectAllSignVisible = false;
            grid.ShowCellErrors = false;
            grid.ShowCellToolTips = false;
            grid.ShowEditingIcon = false;
            grid.ShowRowErrors = false;
            grid.Size = tamanho;
            grid.Location = posicao;
            grid.EditMode = DataGridViewEditMode.EditProgrammatically;
            // StandardTab makes Tab move focus to the next control instead of between cells;
            // TabIndex is fixed at 78 for every grid.
            grid.StandardTab = true;
            grid.TabIndex = 78;

            DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
            dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle.ForeColor = System.Drawing.Color.Black;
            // Selected rows get a light grey background with unchanged black text, against the
            // white cell background.
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle.SelectionForeColor = System.Drawing.Color.Black;
            // Long cell text wraps onto several lines instead of being cut off.
            dataGridViewCellStyle.WrapMode = DataGridViewTriState.True;
            grid.DefaultCellStyle = dataGridViewCellStyle;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            return grid;
        }
    }

}
