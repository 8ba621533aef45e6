/*
 * Edits fourteen rows of signal settings, each with six on/off flags in check box columns and the
 * same flags as one number from 0 to 63 in a leading combo box column. The first seven rows hold
 * init signal flags and the next seven block signal flags. Clicking a check box toggles it and
 * recomputes the row's number, and choosing a number rewrites the six check boxes from its bits;
 * either path raises settingsValueChanged. Clicking a check box column header opens a dialog whose
 * comment is appended to that header's caption and reported through columnHeaderTextChanged. The
 * getters and setters copy flags between the cells and two 7-by-6 arrays.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AutoReclosingHelp
{
    public class InitBlockSettingsChart : DataGridView
    {
        private string[] columnCaptions;
        private string[] rowCaptions;
        private string[] rowHeaderTooltips;
        private string[] columnHeaderTooltips;
        private string[] columnHeaderComments;
        /// <summary>
        /// Flags of grid rows 0 to 6, indexed [row][signal]. The getter refreshes this array from
        /// the cells and the setter replaces it with the caller's array, so after a set the getter
        /// writes into and returns the caller's own array.
        /// </summary>
        private bool[][] initSignalCheckBoxValues;
        /// <summary>
        /// Flags of the block rows, indexed [row][signal], where row r is grid row r + 7; shared
        /// with callers in the same way as the init array.
        /// </summary>
        private bool[][] blockSignalCheckBoxValues;
        /// <summary>
        /// Widest row caption plus 20 pixels, measured once in the constructor.
        /// </summary>
        private int rowHeaderWidth;
        /// <summary>
        /// Width given to all seven columns; see calculateColumnWidth.
        /// </summary>
        private int columnWidth;

        public event SettingsValueChanged settingsValueChanged;
        public event ColumnHeaderTextChanged columnHeaderTextChanged;

        /// <summary>
        /// Row header width plus every column's width, without the 2-pixel border that GetAutoSize
        /// adds.
        /// </summary>
        public int ColumnWidthSum
        {
            get
            {
                int sum = RowHeadersWidth;
                for (int i = 0; i < Columns.Count; i++)
                    sum += Columns[i].Width;
                return sum;
            }
        }

        private Color Green = Color.Green;
        private Color Red = Color.Red;

        /// <summary>
        /// Indexes columnCaptions up to 6 (combo box caption first), six column comments and
        /// tooltips, and rows up to 13, so it needs at least that many entries. Widths are measured
        /// before any column exists, so the column width depends only on the captions and maxWidth.
        /// </summary>
        public InitBlockSettingsChart(string[] columnCaptions, string[] columnHeaderComments, string[] columnHeaderTooltips, string[] rowCaptions, string[] rowHeaderTooltips, int maxWidth)
        {
            this.columnCaptions = columnCaptions;
            this.columnHeaderComments = columnHeaderComments;
            this.rowCaptions = rowCaptions;
            this.columnHeaderTooltips = columnHeaderTooltips;
            this.rowHeaderTooltips = rowHeaderTooltips;
            setRowHeaderWidth();
            calculateColumnWidth(maxWidth, rowHeaderWidth);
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
            // A double click goes to the same handler as a single click.
            CellDoubleClick += new DataGridViewCellEventHandler(InitBlockSettingsChart_CellClick);
            CellClick += new DataGridViewCellEventHandler(InitBlockSettingsChart_CellClick);
            // Mono raises no CellClick for a header cell, only ColumnHeaderMouseClick: on Mono that
            // is handed on to the same handler as a header click (row -1), and the header is then
            // repainted, which Mono leaves undone after the modal comment dialog.
            if (Type.GetType("Mono.Runtime") != null)
                ColumnHeaderMouseClick += delegate(object sender, DataGridViewCellMouseEventArgs e)
                {
                    InitBlockSettingsChart_CellClick(sender, new DataGridViewCellEventArgs(e.ColumnIndex, -1));
                    InvalidateColumn(e.ColumnIndex);
                };
            CurrentCellDirtyStateChanged += new EventHandler(InitBlockSettingsChart_CurrentCellDirtyStateChanged);
            EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(InitBlockSettingsChart_EditingControlShowing);
            RowPostPaint += new DataGridViewRowPostPaintEventHandler(InitBlockSettingsChart_RowPostPaint);
            this.LostFocus += new EventHandler(InitBlockSettingsChart_LostFocus);

            // Items are the strings "0" to "63", every value six flags can encode; cell values are
            // always written as such strings so they match an item.
            string[] comboBoxItems = new string[64];
            for (int i = 0; i < 64; i++)
                comboBoxItems[i] = i.ToString();

            DataGridViewComboBoxColumn comboBoxColumn = new DataGridViewComboBoxColumn();
            comboBoxColumn.Width = columnWidth;
            comboBoxColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            comboBoxColumn.Name = columnCaptions[0];
            comboBoxColumn.Items.AddRange(comboBoxItems);
            comboBoxColumn.DisplayMember = "0";
            comboBoxColumn.ValueMember = "0";
            Columns.Add(comboBoxColumn);

            Graphics graphics = this.CreateGraphics();
            for (int i = 1; i < 7; i++)
            {
                DataGridViewCheckBoxColumn checkBoxColumn = new DataGridViewCheckBoxColumn();
                checkBoxColumn.Width = columnWidth;
                checkBoxColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                // The click handler later treats whatever follows columnCaptions[i] in the header
                // text as the comment.
                checkBoxColumn.Name = columnCaptions[i] + columnHeaderComments[i - 1];
                checkBoxColumn.DefaultCellStyle.NullValue = false;
                // The click handler toggles the value itself; read-only keeps Mono's own toggle and
                // its later commit from undoing it.
                checkBoxColumn.ReadOnly = true;
                Columns.Add(checkBoxColumn);
                // A header wider than its column is left-aligned so the caption's start, not its
                // middle, stays visible.
                if (graphics.MeasureString(Columns[i].HeaderText, this.Font).Width > Columns[i].Width)
                    Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                else
                    Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
            graphics.Dispose();

            for (int i = 0; i < rowCaptions.Length; i++)
            {
                // Each row starts at number "0" with all flags off; rows 0 to 6 get green headers
                // and later rows red, the same colors RowPostPaint draws the captions in.
                Rows.Add(new object[] { "0", false, false, false, false, false, false });
                if (i < 7)
                    Rows[i].HeaderCell.Style.ForeColor = Green;
                else
                    Rows[i].HeaderCell.Style.ForeColor = Red;
            }

            // Set after the rows: under Mono a grid whose handle exists (CreateGraphics above) would
            // start editing the first cell as each row is added and lose its value.
            EditMode = DataGridViewEditMode.EditOnEnter;
            // Runs after the rows exist, since it reads both flag arrays back from the cells.
            initCheckBoxValues();
            setHeaderToolTips();
        }

        /// <summary>
        /// Reads the six check boxes of rows 0 to 6 into the cached array and returns that array
        /// itself, not a copy.
        /// </summary>
        public bool[][] getInitSignalCheckBoxValues()
        {
            for (int row = 0; row < 7; row++)
            {
                for (int col = 0; col < 6; col++)
                    initSignalCheckBoxValues[row][col] = (bool)Rows[row].Cells[col + 1].Value;
            }
            return initSignalCheckBoxValues;
        }

        /// <summary>
        /// Writes array row r to grid row r and flag c to column c + 1, then recomputes each
        /// written row's number; no event is raised.
        /// </summary>
        public void setInitSignalCheckBoxValues(bool[][] initSignalCheckBoxValues)
        {
            this.initSignalCheckBoxValues = initSignalCheckBoxValues;
            for (int row = 0; row < initSignalCheckBoxValues.Length; row++)
            {
                for (int col = 0; col < initSignalCheckBoxValues[row].Length; col++)
                    Rows[row].Cells[col + 1].Value = initSignalCheckBoxValues[row][col];
            }
            for (int row = 0; row < initSignalCheckBoxValues.Length; row++)
                setComboBoxValuesBasedOnCheckBoxes(row);
            this.Invalidate();
        }

        /// <summary>
        /// Reads grid rows 7 to 13 into the block array and returns that array itself.
        /// </summary>
        public bool[][] getBlockSignalCheckBoxValues()
        {
            for (int row = 0; row < 7; row++)
            {
                for (int col = 0; col < 6; col++)
                    blockSignalCheckBoxValues[row][col] = (bool)Rows[row + 7].Cells[col + 1].Value;
            }
            return blockSignalCheckBoxValues;
        }

        /// <summary>
        /// Writes array row r to grid row r + 7, recomputes those rows' numbers and raises no
        /// event.
        /// </summary>
        public void setBlockSignalCheckBoxValues(bool[][] blockSignalCheckBoxValues)
        {
            this.blockSignalCheckBoxValues = blockSignalCheckBoxValues;
            for (int row = 0; row < blockSignalCheckBoxValues.Length; row++)
            {
                for (int col = 0; col < blockSignalCheckBoxValues[row].Length; col++)
                    Rows[row + 7].Cells[col + 1].Value = blockSignalCheckBoxValues[row][col];
            }
            for (int row = 0; row < blockSignalCheckBoxValues.Length; row++)
                setComboBoxValuesBasedOnCheckBoxes(row + 7);
            this.Invalidate();
        }

        /// <summary>
        /// Turns off every flag in all rows and sets each number to "0" without raising
        /// settingsValueChanged; the cached arrays keep their old values until a getter refreshes
        /// them.
        /// </summary>
        public void clear()
        {
            for (int row = 0; row < Rows.Count; row++)
            {
                for (int col = 1; col < Columns.Count; col++)
                    Rows[row].Cells[col].Value = false;
                setComboBoxValuesBasedOnCheckBoxes(row);
            }
        }

        /// <summary>
        /// The size AutoSize gives a grid on .NET: row header and columns wide, column header and
        /// rows high, with the border. Mono ignores AutoSize, so each chart sets this size itself.
        /// </summary>
        internal static Size GetAutoSize(DataGridView grid)
        {
            // The 2 pixels on each axis are the border; e.g. a 60-pixel row header and seven
            // 50-pixel columns give a width of 412.
            Size size = new Size(grid.RowHeadersWidth + 2, grid.ColumnHeadersHeight + 2);
            foreach (DataGridViewColumn column in grid.Columns)
                size.Width += column.Width;
            foreach (DataGridViewRow row in grid.Rows)
                size.Height += row.Height;
            return size;
        }

        /// <summary>
        /// Whatever bounds a caller or layout asks for, width and height are replaced by the
        /// content size and only the position is kept.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            Size size = GetAutoSize(this);
            base.SetBoundsCore(x, y, size.Width, size.Height, specified);
        }

        private void setHeaderToolTips()
        {
            // Tooltip i goes to check box column i + 1, followed by that column's current header
            // text; row tooltips go to the first rows in order.
            for (int i = 0; i < columnHeaderTooltips.Length; i++)
                Columns[i + 1].HeaderCell.ToolTipText = columnHeaderTooltips[i] + " \n " + Columns[i + 1].HeaderText;
            for (int i = 0; i < rowHeaderTooltips.Length; i++)
                Rows[i].HeaderCell.ToolTipText = rowHeaderTooltips[i];
        }

        /// <summary>
        /// Creates both cache arrays and fills them from rows 0 to 13: rows below 7 go to the init
        /// array, the rest to the block array at row - 7.
        /// </summary>
        private void initCheckBoxValues()
        {
            initSignalCheckBoxValues = new bool[7][];
            blockSignalCheckBoxValues = new bool[7][];
            for (int row = 0; row < 14; row++)
            {
                if (row < 7)
                    initSignalCheckBoxValues[row] = new bool[6];
                else
                    blockSignalCheckBoxValues[row - 7] = new bool[6];
                for (int col = 0; col < 6; col++)
                {
                    if (row < 7)
                        initSignalCheckBoxValues[row][col] = (bool)Rows[row].Cells[col + 1].Value;
                    else
                        blockSignalCheckBoxValues[row - 7][col] = (bool)Rows[row].Cells[col + 1].Value;
                }
            }
        }

        /// <summary>
        /// Expands the number into the row's six check boxes, highest bit first, bit b setting
        /// column b + 1. E.g. 37: 37 ≥ 32 sets bit 5 and leaves 5, 5 ≥ 4 sets bit 2 and leaves 1, 1
        /// ≥ 1 sets bit 0, so columns 1, 3 and 6 are checked. A value above 63 checks all six.
        /// </summary>
        private void setCheckBoxValuesBasedOnComboBox(int rowIndex, int comboBoxValue)
        {
            bool[] checkBoxValues = new bool[6];
            int remaining = comboBoxValue;
            for (int bit = 5; bit >= 0; bit--)
            {
                if (remaining >= Math.Pow(2d, bit))
                {
                    remaining -= (int)Math.Pow(2d, bit);
                    checkBoxValues[bit] = true;
                }
                else
                {
                    checkBoxValues[bit] = false;
                }
            }
            for (int i = 0; i < 6; i++)
                Rows[rowIndex].Cells[i + 1].Value = checkBoxValues[i];
        }

        /// <summary>
        /// Checked column i + 1 adds 2^i, so columns 1, 3 and 6 give 1 + 4 + 32 = 37, stored as the
        /// string "37" to match a combo box item.
        /// </summary>
        private void setComboBoxValuesBasedOnCheckBoxes(int rowIndex)
        {
            int value = 0;
            for (int i = 0; i < 6; i++)
            {
                if ((bool)Rows[rowIndex].Cells[i + 1].Value)
                    value += (int)Math.Pow(2d, i);
            }
            Rows[rowIndex].Cells[0].Value = value.ToString();
        }

        /// <summary>
        /// The 20 pixels pad the caption, which RowPostPaint draws 10 pixels in from the header's
        /// left edge.
        /// </summary>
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
        /// Splits what maxWidth leaves after the row header evenly over all captions using integer
        /// division, but never below the widest caption plus 20. E.g. maxWidth 800, header 100 and
        /// seven captions give 700 / 7 = 100, raised to 130 if a caption measures 110.
        /// </summary>
        private void calculateColumnWidth(int maxWidth, int rowHeaderWidth)
        {
            Graphics graphics = this.CreateGraphics();
            int minColumnWidth = 0;
            for (int i = 0; i < columnCaptions.Length; i++)
            {
                SizeF size = graphics.MeasureString(columnCaptions[i], this.Font);
                if (minColumnWidth < (int)(size.Width + 20f))
                    minColumnWidth = (int)(size.Width + 20f);
            }
            graphics.Dispose();
            columnWidth = (maxWidth - rowHeaderWidth) / columnCaptions.Length;
            if (minColumnWidth > columnWidth)
                columnWidth = minColumnWidth;
        }

        /// <summary>
        /// Reports the header texts of the six check box columns, comments included, in column
        /// order.
        /// </summary>
        private void sendColumnHeaderTextChangedEvent()
        {
            string[] columnHeaders = new string[6];
            for (int i = 0; i < columnHeaders.Length; i++)
                columnHeaders[i] = Columns[i + 1].HeaderText;
            columnHeaderTextChanged(this, columnHeaders);
        }

        /// <summary>
        /// Dropping the selection keeps no cell highlighted once the grid loses focus.
        /// </summary>
        private void InitBlockSettingsChart_LostFocus(object sender, EventArgs e)
        {
            ClearSelection();
        }

        /// <summary>
        /// A click on a check box column header (row -1) edits that column's comment; otherwise, if
        /// the current cell is a check box, its flag is toggled. Column 0's header and combo box
        /// cells have no effect here.
        /// </summary>
        private void InitBlockSettingsChart_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 && e.ColumnIndex > 0)
            {
                // The dialog gets the header text after the caption, which is the current comment
                // with its leading comma, and opens at the top-left corner of the data cells on
                // screen.
                ColumnHeaderCommentDialog dialog = new ColumnHeaderCommentDialog(Columns[e.ColumnIndex].HeaderText.Substring(columnCaptions[e.ColumnIndex].Length), this.PointToScreen(new Point(RowHeadersWidth, ColumnHeadersHeight)));
                dialog.ShowDialog(this);
                // A non-blank comment gets a comma separator unless it already starts with one, so
                // an unchanged ",abc" yields caption + ",abc" and not a doubled comma. A null
                // comment leaves the bare caption.
                if (dialog.Comment != null && !dialog.Comment.Trim().Equals("") && !dialog.Comment.StartsWith(","))
                    Columns[e.ColumnIndex].HeaderText = columnCaptions[e.ColumnIndex] + "," + dialog.Comment;
                else
                    Columns[e.ColumnIndex].HeaderText = columnCaptions[e.ColumnIndex] + dialog.Comment;
                // Alignment is measured again because the header text has changed.
                Graphics graphics = this.CreateGraphics();
                if (graphics.MeasureString(Columns[e.ColumnIndex].HeaderText, this.Font).Width > Columns[e.ColumnIndex].Width)
                    Columns[e.ColumnIndex].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                else
                    Columns[e.ColumnIndex].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                graphics.Dispose();
                CurrentCell = null;
                // The tooltip keeps this column's fixed text and shows the new header text.
                Columns[e.ColumnIndex].HeaderCell.ToolTipText = columnHeaderTooltips[e.ColumnIndex - 1] + " \n " + Columns[e.ColumnIndex].HeaderText;
                sendColumnHeaderTextChangedEvent();
            }
            else if (CurrentCell != null && CurrentCell.ColumnIndex > 0)
            {
                // Toggles the flag, recomputes the row's number, notifies subscribers and leaves
                // no current cell.
                ClearSelection();
                if ((bool)CurrentCell.Value)
                    CurrentCell.Value = false;
                else
                    CurrentCell.Value = true;
                setComboBoxValuesBasedOnCheckBoxes(CurrentCell.RowIndex);
                settingsValueChanged(this);
                CurrentCell = null;
                ClearSelection();
            }
        }

        /// <summary>
        /// The edit is committed first so CurrentCell.Value holds the chosen string before it is
        /// parsed; only column 0 is expanded into flags.
        /// </summary>
        private void InitBlockSettingsChart_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (IsCurrentCellDirty)
            {
                CommitEdit(DataGridViewDataErrorContexts.Commit);
                if (CurrentCell.ColumnIndex == 0)
                    setCheckBoxValuesBasedOnComboBox(CurrentCell.RowIndex, int.Parse(CurrentCell.Value.ToString()));
                settingsValueChanged(this);
                CurrentCell = null;
            }
        }

        private void InitBlockSettingsChart_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Mono raises no CurrentCellDirtyStateChanged for a combo box choice, so the choice is
            // taken when the user commits it in the combo box.
            ComboBox comboBox = e.Control as ComboBox;
            if (comboBox != null)
            {
                // Removing before adding keeps a single subscription if the same editing control
                // is shown again.
                comboBox.SelectionChangeCommitted -= new EventHandler(comboBox_SelectionChangeCommitted);
                comboBox.SelectionChangeCommitted += new EventHandler(comboBox_SelectionChangeCommitted);
            }
        }

        /// <summary>
        /// The cell takes the combo box's selected item before it is parsed into flags; subscribers
        /// are then notified and the current cell is cleared, as in the dirty-state handler.
        /// </summary>
        private void comboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (CurrentCell != null && CurrentCell.ColumnIndex == 0)
            {
                CurrentCell.Value = ((ComboBox)sender).SelectedItem;
                setCheckBoxValuesBasedOnComboBox(CurrentCell.RowIndex, int.Parse(CurrentCell.Value.ToString()));
                settingsValueChanged(this);
                CurrentCell = null;
            }
        }

        /// <summary>
        /// Paints the row's cells and header, then draws the caption over the header in green for
        /// rows 0 to 6 and red for later rows, 10 pixels from the left and centered vertically;
        /// e.g. a 20-pixel row with 14-pixel text puts the text 3 pixels below the row's top.
        /// </summary>
        private void InitBlockSettingsChart_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            e.PaintCells(e.ClipBounds, DataGridViewPaintParts.All);
            e.PaintHeader(DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);
            SizeF size = e.Graphics.MeasureString(rowCaptions[e.RowIndex], this.Font);
            Brush brush;
            if (e.RowIndex < 7)
                brush = new SolidBrush(Green);
            else
                brush = new SolidBrush(Red);
            e.Graphics.DrawString(rowCaptions[e.RowIndex], this.Font, brush, (float)(e.RowBounds.Location.X + 10), e.RowBounds.Location.Y + (e.RowBounds.Height - size.Height) / 2f);
            brush.Dispose();
        }

        public delegate void ColumnHeaderTextChanged(object source, string[] columnHeaders);

        public delegate void SettingsValueChanged(object source);
    }
}
