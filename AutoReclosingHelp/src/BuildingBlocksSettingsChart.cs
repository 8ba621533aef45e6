/*
 * Shows the building blocks as grid rows, each with one combo box cell that holds a shot number as
 * a string from "0" to "5". The host reads and writes all rows at once with getShotNumbers and
 * setShotNumbers. A user's choice arrives through either the dirty-state handler or the combo box
 * commit handler; each writes the cell, raises shotNumberValueChanged and then clears the current
 * cell. The grid's size is fixed by InitBlockSettingsChart.GetAutoSize, and the row captions are
 * drawn by hand after each row paints.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace AutoReclosingHelp
{
    /// <summary>
    /// Grid of the seven cycle building blocks (rows CBB1-CBB7) with one combo box column: the shot
    /// number each block takes, 0-5. 0 means the block takes no shot; 1-5 are the five shot
    /// columns of the initiation and blocking charts.
    /// </summary>
    public class BuildingBlocksSettingsChart : DataGridView
    {
        private string[] columnCaptions;
        private string[] rowCaptions;
        private string[] rowHeaderTooltips;
        /// <summary>
        /// Sized to the row count and refilled by getShotNumbers, which returns this same array, so
        /// a later call overwrites what an earlier caller holds.
        /// </summary>
        private int[] shotNumbers;

        /// <summary>
        /// Raised after each user choice, with the grid as source.
        /// </summary>
        public event ShotNumberValueChanged shotNumberValueChanged;

        public int ColumnWidthSum
        {
            get
            {
                // Starts from the row header width, so with one 50-pixel column and an 80-pixel
                // header the sum is 130.
                int sum = RowHeadersWidth;
                for (int i = 0; i < Columns.Count; i++)
                    sum += Columns[i].Width;
                return sum;
            }
        }

        public BuildingBlocksSettingsChart(ResourceManager resourceManager, string[] columnCaptions, string[] rowCaptions, string[] rowHeaderTooltips)
        {
            this.columnCaptions = columnCaptions;
            this.rowCaptions = rowCaptions;
            this.rowHeaderTooltips = rowHeaderTooltips;
            // rowHeaderTooltips must have at least as many entries as rowCaptions, and
            // columnCaptions must have at least one.
            shotNumbers = new int[rowCaptions.Length];
            ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            RowHeadersDefaultCellStyle.BackColor = Color.LightGray;
            this.DoubleBuffered = true;
            AutoGenerateColumns = false;
            this.AutoSize = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToOrderColumns = false;
            AllowUserToResizeColumns = false;
            AllowUserToResizeRows = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            CurrentCellDirtyStateChanged += new EventHandler(BuildingBlocksSettingsChart_CurrentCellDirtyStateChanged);
            EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(BuildingBlocksSettingsChart_EditingControlShowing);
            RowPostPaint += new DataGridViewRowPostPaintEventHandler(BuildingBlocksSettingsChart_RowPostPaint);
            this.LostFocus += new EventHandler(BuildingBlocksSettingsChart_LostFocus);

            // Row header and column are as wide as the widest caption plus 20 pixels of padding.
            Graphics graphics = this.CreateGraphics();
            int rowHeaderWidth = 0;
            for (int i = 0; i < rowCaptions.Length; i++)
                rowHeaderWidth = Math.Max(rowHeaderWidth, (int)(graphics.MeasureString(rowCaptions[i], this.Font).Width + 20f));
            RowHeadersWidth = rowHeaderWidth;

            DataGridViewComboBoxColumn comboBoxColumn = new DataGridViewComboBoxColumn();
            // The column is never narrower than 50 pixels, even for a short caption.
            comboBoxColumn.Width = Math.Max((int)(graphics.MeasureString(columnCaptions[0], this.Font).Width + 20f), 50);
            graphics.Dispose();
            comboBoxColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            comboBoxColumn.Name = columnCaptions[0];
            comboBoxColumn.Items.AddRange(new string[] { "0", "1", "2", "3", "4", "5" });
            Columns.Add(comboBoxColumn);

            for (int i = 0; i < rowCaptions.Length; i++)
            {
                // Values are stored as strings because the combo box items are strings, and a cell
                // value must match one of them.
                Rows.Add(new object[] { "0" });
                Rows[i].HeaderCell.ToolTipText = rowHeaderTooltips[i];
            }
            // Set after the rows: under Mono a grid whose handle exists (CreateGraphics above) would
            // start editing the first cell as each row is added and lose its value.
            EditMode = DataGridViewEditMode.EditOnEnter;
        }

        public int[] getShotNumbers()
        {
            for (int row = 0; row < shotNumbers.Length; row++)
                shotNumbers[row] = int.Parse(Rows[row].Cells[0].Value.ToString());
            return shotNumbers;
        }

        public void setShotNumbers(int[] shotNumbers)
        {
            // The loop follows the passed array, so a shorter array leaves the later rows
            // unchanged.
            for (int row = 0; row < shotNumbers.Length; row++)
                Rows[row].Cells[0].Value = shotNumbers[row].ToString();
            this.Invalidate();
        }

        /// <summary>
        /// Sets every block back to 0 without raising shotNumberValueChanged.
        /// </summary>
        public void clear()
        {
            for (int row = 0; row < Rows.Count; row++)
                Rows[row].Cells[0].Value = "0";
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // The requested width and height are ignored, so the control always takes the size
            // GetAutoSize computes.
            Size size = InitBlockSettingsChart.GetAutoSize(this);
            base.SetBoundsCore(x, y, size.Width, size.Height, specified);
        }

        private void BuildingBlocksSettingsChart_LostFocus(object sender, EventArgs e)
        {
            // Leaves no highlighted cell once focus moves elsewhere.
            ClearSelection();
        }

        private void BuildingBlocksSettingsChart_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits the choice at once, so the simulation follows without leaving the cell.
            if (IsCurrentCellDirty)
            {
                // Committing first puts the new value in the cell before the listener reads it
                // through getShotNumbers.
                CommitEdit(DataGridViewDataErrorContexts.Commit);
                shotNumberValueChanged(this);
                // Clearing the current cell ends the edit, so the next choice starts a new one.
                CurrentCell = null;
            }
        }

        private void BuildingBlocksSettingsChart_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Mono raises no CurrentCellDirtyStateChanged for a combo box choice, so the choice is
            // taken when the user commits it in the combo box.
            ComboBox comboBox = (ComboBox)e.Control;
            // Removing before adding keeps exactly one subscription when the grid hands back the
            // same combo box for another edit.
            comboBox.SelectionChangeCommitted -= new EventHandler(comboBox_SelectionChangeCommitted);
            comboBox.SelectionChangeCommitted += new EventHandler(comboBox_SelectionChangeCommitted);
        }

        private void comboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (CurrentCell != null)
            {
                // Writes the chosen item string straight into the cell, without waiting for a
                // commit by the grid.
                CurrentCell.Value = ((ComboBox)sender).SelectedItem;
                shotNumberValueChanged(this);
                CurrentCell = null;
            }
        }

        private void BuildingBlocksSettingsChart_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            e.PaintCells(e.ClipBounds, DataGridViewPaintParts.All);
            e.PaintHeader(DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);
            // The caption is drawn 10 pixels from the row's left edge and centred vertically; for
            // a 22-pixel row and 13-pixel text the offset is 4.5 pixels.
            SizeF size = e.Graphics.MeasureString(rowCaptions[e.RowIndex], this.Font);
            using (Brush brush = new SolidBrush(RowHeadersDefaultCellStyle.ForeColor))
                e.Graphics.DrawString(rowCaptions[e.RowIndex], this.Font, brush, (float)(e.RowBounds.Location.X + 10), e.RowBounds.Location.Y + (e.RowBounds.Height - size.Height) / 2f);
        }

        public delegate void ShotNumberValueChanged(object source);
    }
}
