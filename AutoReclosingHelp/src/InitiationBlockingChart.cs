/*
 * Shows, for six signal rows, which CBBs act at each shot: simulate takes each CBB's shot number
 * and six signal flags and writes the CBB's number into the flagged signals' rows under that
 * shot's column. The grid is read-only, and every simulate call clears and refills its text cells.
 * Rows whose simulation init button state is set get red cell text and a red header caption. The
 * constructor appends comments to the row captions, and RowPostPaint shortens them to fit the
 * header while the tooltip keeps the full caption.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AutoReclosingHelp
{
    public class InitiationBlockingChart : DataGridView
    {
        private string[] columnCaptions;
        private string[] rowCaptions;
        private string[] rowHeaderTooltips;
        private string[] columnHeaderComments;
        /// <summary>
        /// One flag per row; a set flag turns that row's cell text and header caption red.
        /// </summary>
        private bool[] simulationInitButtonStates;
        /// <summary>
        /// Shot number of each of the seven CBBs: 0 leaves the CBB out, and n puts it in column n -
        /// 1.
        /// </summary>
        private int[] shotNumberCBB;
        /// <summary>
        /// Indexed [cbb][signal], seven by six, the same shape as the settings chart's flag arrays.
        /// </summary>
        private bool[][] initBlockSettingsCheckBoxValues;
        /// <summary>
        /// Row 0's cell text color before any row turns red, used to restore rows whose flag is
        /// cleared.
        /// </summary>
        private Color defaultCellColor;
        private int rowHeaderWidth;
        private int columnWidth;

        /// <summary>
        /// New captions refresh the tooltips and repaint; the constructor's comments are not
        /// appended to them.
        /// </summary>
        public string[] RowCaptions
        {
            get { return rowCaptions; }
            set
            {
                rowCaptions = value;
                setRowHeaderTooltips();
                this.Invalidate();
            }
        }

        /// <summary>
        /// The row header width is measured before comments are appended to the captions, so longer
        /// captions are shortened when painted. The caption array passed in is changed in place,
        /// and the rows must exist before setSimulationInitButtonStates indexes them.
        /// </summary>
        public InitiationBlockingChart(string[] columnCaptions, string[] rowCaptions, string[] rowHeaderTooltips, string[] columnHeaderComments, bool[] simulationInitButtonStates, int maxWidth)
        {
            this.columnCaptions = columnCaptions;
            this.rowCaptions = rowCaptions;
            this.rowHeaderTooltips = rowHeaderTooltips;
            this.columnHeaderComments = columnHeaderComments;
            setRowHeaderWidth();
            calculateColumnWidth(maxWidth, rowHeaderWidth);
            ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            RowHeadersDefaultCellStyle.BackColor = Color.LightGray;
            this.DoubleBuffered = true;
            ReadOnly = true;
            AutoGenerateColumns = false;
            this.AutoSize = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToOrderColumns = false;
            AllowUserToResizeColumns = false;
            AllowUserToResizeRows = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            RowPostPaint += new DataGridViewRowPostPaintEventHandler(InitiationBlockingChart_RowPostPaint);
            this.LostFocus += new EventHandler(InitiationBlockingChart_LostFocus);

            for (int i = 0; i < columnCaptions.Length; i++)
            {
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                column.Width = columnWidth;
                Graphics graphics = this.CreateGraphics();
                SizeF size = graphics.MeasureString(columnCaptions[i], this.Font);
                graphics.Dispose();
                if (size.Width > columnWidth)
                    column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                else
                    column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column.Name = columnCaptions[i];
                Columns.Add(column);
            }

            for (int i = 0; i < rowCaptions.Length; i++)
            {
                // Five empty text cells per row; simulate and clearTable assume six rows of five
                // columns.
                Rows.Add(new object[] { "", "", "", "", "" });
                Rows[i].HeaderCell.Style.ForeColor = RowHeadersDefaultCellStyle.ForeColor;
            }

            defaultCellColor = Rows[0].DefaultCellStyle.ForeColor;
            setSimulationInitButtonStates(simulationInitButtonStates);

            for (int i = 0; i < rowCaptions.Length; i++)
                rowCaptions[i] = rowCaptions[i] + columnHeaderComments[i];

            setRowHeaderTooltips();
        }

        /// <summary>
        /// Clears all cells, then for each signal and each CBB whose flag is set and whose shot is
        /// above 0 writes into row signal, column shot - 1. E.g. CBB 1 and CBB 3 both flag signal 0
        /// at shot 2: cell [0,1] becomes "CBB 1" and then "CBB 1,3"; if that is too wide, the
        /// prefix is cut to leave " 1,3", and later numbers are appended without further trimming.
        /// </summary>
        public void simulate(int[] shotNumberCBB, bool[][] initBlockSettingsCheckBoxValues)
        {
            this.shotNumberCBB = shotNumberCBB;
            this.initBlockSettingsCheckBoxValues = initBlockSettingsCheckBoxValues;
            clearTable();
            for (int signal = 0; signal < 6; signal++)
            {
                for (int cbb = 0; cbb < 7; cbb++)
                {
                    if (initBlockSettingsCheckBoxValues[cbb][signal] && shotNumberCBB[cbb] > 0)
                    {
                        DataGridViewCell cell = Rows[signal].Cells[shotNumberCBB[cbb] - 1];
                        if (cell.Value == null || cell.Value.ToString().Trim().Equals(""))
                        {
                            cell.Value = "CBB " + (cbb + 1);
                        }
                        else
                        {
                            cell.Value = string.Concat(cell.Value, ",", cbb + 1);
                            Graphics graphics = this.CreateGraphics();
                            int width = Columns[shotNumberCBB[cbb] - 1].Width;
                            SizeF size = graphics.MeasureString(cell.Value.ToString(), this.Font);
                            graphics.Dispose();
                            if (width < (int)size.Width && cell.Value.ToString().StartsWith("CBB"))
                                cell.Value = cell.Value.ToString().Substring("CBB".Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the first simulationInitButtonStates.Length rows are recolored; the array is kept
        /// for RowPostPaint.
        /// </summary>
        public void setSimulationInitButtonStates(bool[] simulationInitButtonStates)
        {
            this.simulationInitButtonStates = simulationInitButtonStates;
            for (int i = 0; i < simulationInitButtonStates.Length; i++)
            {
                if (simulationInitButtonStates[i])
                    Rows[i].DefaultCellStyle.ForeColor = Color.Red;
                else
                    Rows[i].DefaultCellStyle.ForeColor = defaultCellColor;
            }
            this.Invalidate();
        }

        /// <summary>
        /// Fixes the size to the content size, using the settings chart's calculation.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            Size size = InitBlockSettingsChart.GetAutoSize(this);
            base.SetBoundsCore(x, y, size.Width, size.Height, specified);
        }

        /// <summary>
        /// The tooltip ends with the full caption, which RowPostPaint may show shortened.
        /// </summary>
        private void setRowHeaderTooltips()
        {
            for (int i = 0; i < rowHeaderTooltips.Length; i++)
                Rows[i].HeaderCell.ToolTipText = rowHeaderTooltips[i] + "\n" + rowCaptions[i];
        }

        private void clearTable()
        {
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 5; col++)
                    Rows[row].Cells[col].Value = "";
            }
        }

        private void setRowHeaderWidth()
        {
            rowHeaderWidth = 0;
            Graphics graphics = this.CreateGraphics();
            for (int i = 0; i < rowCaptions.Length; i++)
            {
                SizeF size = graphics.MeasureString(rowCaptions[i], this.Font);
                if (rowHeaderWidth < (int)(size.Width + 20f))
                    rowHeaderWidth = (int)(size.Width + 20f);
            }
            graphics.Dispose();
            RowHeadersWidth = rowHeaderWidth;
        }

        /// <summary>
        /// No minimum here: e.g. maxWidth 600, a 100-pixel header and five captions give 100 per
        /// column even if a caption is wider; such headers were left-aligned in the constructor.
        /// </summary>
        private void calculateColumnWidth(int maxWidth, int rowHeaderWidth)
        {
            columnWidth = (maxWidth - rowHeaderWidth) / columnCaptions.Length;
        }

        private void InitiationBlockingChart_LostFocus(object sender, EventArgs e)
        {
            ClearSelection();
        }

        /// <summary>
        /// Drops one character at a time from the caption's end until its width plus 2 pixels fits
        /// the row header, then centers it both ways in red or the default header color and sets
        /// the header cell's color to match.
        /// </summary>
        private void InitiationBlockingChart_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            e.PaintCells(e.ClipBounds, DataGridViewPaintParts.All);
            e.PaintHeader(DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);
            string caption = rowCaptions[e.RowIndex];
            SizeF size = e.Graphics.MeasureString(caption, this.Font);
            while (size.Width + 2f > RowHeadersWidth)
            {
                caption = caption.Substring(0, caption.Length - 1);
                size = e.Graphics.MeasureString(caption, this.Font);
            }
            Brush brush;
            if (simulationInitButtonStates[e.RowIndex])
            {
                brush = new SolidBrush(Color.Red);
                Rows[e.RowIndex].HeaderCell.Style.ForeColor = Color.Red;
            }
            else
            {
                brush = new SolidBrush(RowHeadersDefaultCellStyle.ForeColor);
                Rows[e.RowIndex].HeaderCell.Style.ForeColor = RowHeadersDefaultCellStyle.ForeColor;
            }
            e.Graphics.DrawString(caption, this.Font, brush, e.RowBounds.Location.X + (RowHeadersWidth / 2 - size.Width / 2f), e.RowBounds.Location.Y + (e.RowBounds.Height - size.Height) / 2f);
            brush.Dispose();
        }
    }
}
