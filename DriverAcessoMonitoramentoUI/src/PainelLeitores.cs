/*
 * Turns one Leitor into read-only group panels placed at fixed positions. Each public method
 * creates its group through Grupo. Most fill it with Campo rows (a caption and a value label) and
 * Opcao rows (a check box). PainelPessoasAutorizadas holds a grid instead. Campo steps 25 pixels
 * per row and Opcao steps 22, so the same row index lands at different heights, and callers pick
 * indexes that keep the two apart. Nothing is kept between calls, so each call builds new controls
 * from the reader's current values.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar.Controls;

using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoMonitoramento.UI
{
    /// <summary>
    /// Builds the read-only groups that show one reader's settings, as PainelEquipamentos does for a
    /// device. Left column (x = 11, 426 wide): reader, access levels, authorised person types. Right
    /// column (x = 438, 340 wide): working-day rules and access validations.
    /// </summary>
    public class PainelLeitores : Painel
    {
        #region ************ Campos ************

        /// <summary>
        /// One row of a group: a right-aligned caption of 134 at x = 1 and a bordered value box from
        /// x = 137 to the group's right edge, 25 pixels per row from Y = 20.
        /// </summary>
        private void Campo(GroupPanel grupo, int linha, string legenda, string conteudo)
        {
            Label rotulo = LabelGeral(new Size(134, 20), new Point(1, 20 + 25 * linha));
            rotulo.Text = legenda;
            rotulo.TextAlign = ContentAlignment.MiddleRight;

            // The width is the group's width less 147, so the box ends 10 pixels inside the right
            // edge. In a 426-wide group the box is 279 wide and ends at x = 416.
            Label valor = LabelGeral(new Size(grupo.Width - 147, 20), new Point(137, 20 + 25 * linha));
            valor.Text = conteudo;
            valor.TextAlign = ContentAlignment.MiddleLeft;
            valor.BorderStyle = BorderStyle.Fixed3D;

            grupo.Controls.Add(rotulo);
            grupo.Controls.Add(valor);
        }

        /// <summary>
        /// A read-only check box whose box ends at x = 190, one row of 22 pixels from Y = 20.
        /// </summary>
        private void Opcao(GroupPanel grupo, int linha, string legenda, bool valor)
        {
            // Rows step by 22 here against 25 in Campo, so a check box row and a Campo row with
            // the same index sit at different heights.
            CheckBox opcao = CheckBoxGeral(new Size(185, 17), new Point(5, 20 + 22 * linha));
            opcao.Text = legenda;
            opcao.Checked = valor;

            grupo.Controls.Add(opcao);
        }

        private GroupPanel Grupo(string titulo, Size tamanho, Point posicao)
        {
            GroupPanel grupo = PainelGeral(tamanho, posicao);
            grupo.Text = titulo;

            return grupo;
        }
        #endregion

        #region ************ Paineis ************

        public GroupPanel PainelLeitor(Leitor leitor)
        {
            // Five Campo rows, the last at y = 120 to 140, fit inside the 150-high group.
            GroupPanel grpLeitor = Grupo("Leitor", new Size(426, 150), new Point(11, 23));
            Campo(grpLeitor, 0, @"Descrição:", leitor.Descricao);
            Campo(grpLeitor, 1, @"Número:", leitor.Numero.ToString());
            Campo(grpLeitor, 2, @"Tecnologia:", leitor.Tecnologia);
            Campo(grpLeitor, 3, @"Direção:", leitor.Direcao);
            Campo(grpLeitor, 4, @"Sensor de urna:", leitor.SensorUrna.ToString());

            return grpLeitor;
        }

        public GroupPanel PainelNivelAcesso(Leitor leitor)
        {
            // The check box sits at y = 20, so the Campo rows start at index 1 (y = 45 and 70).
            // Row 2 ends at 90, inside the 95-high group.
            GroupPanel grpNivel = Grupo("Nível de acesso", new Size(426, 95), new Point(11, 178));
            Opcao(grpNivel, 0, @"Valida nível de acesso", leitor.ValidaNivelAcesso);
            Campo(grpNivel, 1, @"Nível anterior:", leitor.NivelAnterior.ToString());
            Campo(grpNivel, 2, @"Próximo nível:", leitor.ProximoNivel.ToString());

            return grpNivel;
        }

        public GroupPanel PainelJornada(Leitor leitor)
        {
            // The Validações group starts at y = 98, 5 pixels below this group's bottom at 23 + 70
            // = 93.
            GroupPanel grpJornada = Grupo("Jornada", new Size(340, 70), new Point(438, 23));
            Opcao(grpJornada, 0, @"Valida interjornada", leitor.ValidaInterJornada);
            Opcao(grpJornada, 1, @"Valida intervalo de almoço", leitor.ValidaIntervaloDeAlmoco);

            return grpJornada;
        }

        public GroupPanel PainelValidacoes(Leitor leitor)
        {
            GroupPanel grpValidacoes = Grupo("Validações", new Size(340, 297), new Point(438, 98));
            Opcao(grpValidacoes, 0, @"Faixa horária da permissão", leitor.ValidaFaixaHorariaPermissao);
            Opcao(grpValidacoes, 1, @"Faixa horária da pessoa", leitor.ValidaFaixaHorariaPessoa);
            Opcao(grpValidacoes, 2, @"Permissão", leitor.ValidaPermissao);
            Opcao(grpValidacoes, 3, @"Afastamento", leitor.ValidaAfastamento);
            Opcao(grpValidacoes, 4, @"Situação do crachá", leitor.ValidaSituacaoCracha);
            Opcao(grpValidacoes, 5, @"Validade do crachá", leitor.ValidaValidacaoCracha);
            Opcao(grpValidacoes, 6, @"Antidupla", leitor.ValidaAntidupla);
            // Campo row 6 sits at y = 170, just under check box row 6 (y = 152, 17 high, ending at
            // 169), so both row 6s share the group without overlap. The last Campo row 9 ends at y
            // = 265, inside the 297-high group.
            Campo(grpValidacoes, 6, @"Tempo antidupla:", leitor.TempoAntidupla.ToString());
            Campo(grpValidacoes, 7, @"Autorizador:", leitor.ValidaAutorizador);
            Campo(grpValidacoes, 8, @"Máximo de escoltados:", leitor.MaximoPessoasEscoltadas.ToString());
            Campo(grpValidacoes, 9, @"Crédito de acesso:", leitor.ValidaCreditoAcesso);

            return grpValidacoes;
        }

        /// <summary>
        /// The authorised person types of the reader, one row each (type and direction).
        /// </summary>
        public GroupPanel PainelPessoasAutorizadas(Leitor leitor)
        {
            GroupPanel grpPessoas = Grupo("Pessoas autorizadas", new Size(426, 217), new Point(11, 278));
            // The grid spans x = 8 to 418 and y = 20 to 210, inside the 426 by 217 group.
            DataGridViewX grid = gridGeral(new Size(410, 190), new Point(8, 20));
            grid.AllowUserToAddRows = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // The anonymous type's property names become the column headers. ToList is needed
            // because a DataGridView only binds to a list (IList or IListSource), not a bare
            // query.
            grid.DataSource = leitor.PessoasAutorizadas.Select(a => new { Tipo = a.Tipo, Direção = a.Direção }).ToList();
            grpPessoas.Controls.Add(grid);

            return grpPessoas;
        }
        #endregion
    }
}
