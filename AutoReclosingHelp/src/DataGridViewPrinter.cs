/*
 * Draws a DataGridView onto printed pages, one page per call of drawDataGridView, inside the
 * margins of the document's default page settings. Each call works out the printout's column
 * widths, with the row header width first, and scales them to fit the margin width. It then prints
 * the title on the first call only, the column captions, and the rows from where the previous call
 * stopped. The row index, page count and title flag stay in fields across calls, so one instance
 * serves one print run. CurrentY is shared with the caller, who sets where drawing starts and
 * moves it to the top of each new page.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace AutoReclosingHelp
{
    /// <summary>
    /// Prints a grid inside the page margins of the document: the title, the column captions and
    /// each row's caption and cell values, scaled down when the grid is wider than the margins.
    /// A grid that does not fit on the page goes on where it stopped on the next one.
    /// </summary>
    public class DataGridViewPrinter
    {
        private DataGridView dataGridView;
        private PrintDocument printDocument;
        /// <summary>
        /// When set, the scaled grid is centred between the margins instead of starting at the left
        /// margin.
        /// </summary>
        private bool centerOnPage;
        private bool withTitle;
        private string title;
        private Font titleFont;
        private Color titleColor;
        /// <summary>
        /// When set, the page count is drawn at the bottom margin line at the end of each call.
        /// </summary>
        private bool withPaging;
        /// <summary>
        /// Captions by row index; rows past the end of the array get an empty header cell.
        /// </summary>
        private string[] rowCaptions;
        /// <summary>
        /// Captions by grid column index; columns past the end of the array get an empty caption
        /// cell.
        /// </summary>
        private string[] columnCaptions;

        /// <summary>
        /// Vertical drawing position in page units, set by the caller before each call; on a true
        /// result it is left at the row that did not fit.
        /// </summary>
        private float currentY;
        /// <summary>
        /// Index of the next row to print; it carries over between calls so each page continues the
        /// grid.
        /// </summary>
        private int currentRow = 0;
        /// <summary>
        /// Counts calls, and so pages, for the page number.
        /// </summary>
        private int pageNumber = 0;
        /// <summary>
        /// Keeps the title to the first page of the grid.
        /// </summary>
        private bool titlePrinted = false;

        public float CurrentY
        {
            get { return currentY; }
            set { currentY = value; }
        }

        public DataGridViewPrinter(DataGridView dataGridView, PrintDocument printDocument, bool centerOnPage, bool withTitle, string title,
                                   Font titleFont, Color titleColor, bool withPaging, string[] rowCaptions, string[] columnCaptions)
        {
            this.dataGridView = dataGridView;
            this.printDocument = printDocument;
            this.centerOnPage = centerOnPage;
            this.withTitle = withTitle;
            this.title = title;
            this.titleFont = titleFont;
            this.titleColor = titleColor;
            this.withPaging = withPaging;
            this.rowCaptions = rowCaptions;
            this.columnCaptions = columnCaptions;
        }

        /// <summary>
        /// Draws from CurrentY on. Returns true when the page is full and the rest goes on the next
        /// page, false when the grid is done, with CurrentY just below it.
        /// </summary>
        public bool drawDataGridView(Graphics g)
        {
            PageSettings pageSettings = printDocument.DefaultPageSettings;
            float left = pageSettings.Margins.Left;
            float bottom = pageSettings.Bounds.Height - pageSettings.Margins.Bottom;
            // Example: a page 850 by 1100 hundredths of an inch with margins of 100 gives a bottom
            // line at 1000 and a margin width of 650.
            float marginWidth = pageSettings.Bounds.Width - pageSettings.Margins.Left - pageSettings.Margins.Right;
            Font font = dataGridView.Font;
            // Counted on every call, so after a true result the next call numbers the following
            // page.
            pageNumber++;

            // Column 0 of the printout is the row caption column.
            float[] widths = new float[dataGridView.Columns.Count + 1];
            // Widths come from the grid on screen, so the printout keeps its column proportions.
            widths[0] = dataGridView.RowHeadersWidth;
            for (int i = 0; i < dataGridView.Columns.Count; i++)
                widths[i + 1] = dataGridView.Columns[i].Width;
            float gridWidth = 0;
            foreach (float width in widths)
                gridWidth += width;
            // Never above 1, so a narrow grid prints at screen size and a wide one shrinks: a
            // margin width of 650 and a grid 800 wide give 0.8125. Only widths are scaled; row and
            // caption heights stay as on screen.
            float scale = Math.Min(1f, marginWidth / gridWidth);
            // Centring uses the scaled width; when the scale is below 1 the grid already fills the
            // margins and the shift is 0.
            if (centerOnPage)
                left += (marginWidth - gridWidth * scale) / 2;

            if (withTitle && !titlePrinted)
            {
                g.DrawString(title, titleFont, new SolidBrush(titleColor), left, currentY);
                // Leaves a 5-unit gap between the title and the caption row.
                currentY += g.MeasureString(title, titleFont).Height + 5;
                titlePrinted = true;
            }

            // Shared format: text is centred vertically in its cell, kept to one line and cut with
            // an ellipsis when too wide.
            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            format.Trimming = StringTrimming.EllipsisCharacter;
            format.FormatFlags = StringFormatFlags.NoWrap;

            // The column captions head the grid on every page it spans.
            float headerHeight = dataGridView.ColumnHeadersHeight;
            float x = left;
            for (int i = 0; i < widths.Length; i++)
            {
                RectangleF cell = new RectangleF(x, currentY, widths[i] * scale, headerHeight);
                g.FillRectangle(Brushes.LightGray, cell);
                g.DrawRectangle(Pens.Black, cell.X, cell.Y, cell.Width, cell.Height);
                // Index 0 is the row caption column, which has no caption; i - 1 maps the other
                // columns onto columnCaptions.
                if (i > 0 && i - 1 < columnCaptions.Length)
                    g.DrawString(columnCaptions[i - 1], font, Brushes.Black, cell, format);
                x += widths[i] * scale;
            }
            currentY += headerHeight;

            // Starts from the row the previous call stopped at; the loop counter is the field
            // itself, so its value survives the return.
            for (; currentRow < dataGridView.Rows.Count; currentRow++)
            {
                DataGridViewRow row = dataGridView.Rows[currentRow];
                // A row that does not fit below the current position ends the page before any of
                // it is drawn.
                if (currentY + row.Height > bottom)
                {
                    // currentRow still points at the row that did not fit, so the next call begins
                    // with it.
                    drawPageNumber(g, left, bottom);
                    return true;
                }

                x = left;
                RectangleF header = new RectangleF(x, currentY, widths[0] * scale, row.Height);
                g.FillRectangle(Brushes.LightGray, header);
                g.DrawRectangle(Pens.Black, header.X, header.Y, header.Width, header.Height);
                if (currentRow < rowCaptions.Length)
                    g.DrawString(rowCaptions[currentRow], font, new SolidBrush(row.HeaderCell.InheritedStyle.ForeColor), header, format);
                x += widths[0] * scale;

                // Cell i of the row sits in printout column i + 1, after the row caption column.
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    DataGridViewCell cell = row.Cells[i];
                    RectangleF rect = new RectangleF(x, currentY, widths[i + 1] * scale, row.Height);
                    g.DrawRectangle(Pens.Black, rect.X, rect.Y, rect.Width, rect.Height);
                    if (cell is DataGridViewCheckBoxCell)
                    {
                        // The box is at most 13 units square and keeps 2 units free above and
                        // below in short rows: a row 15 high gives 11.
                        int side = (int)Math.Min(13, rect.Height - 4);
                        // Drawn checked only when the value is the boolean true; null and other
                        // values give an empty box.
                        ControlPaint.DrawCheckBox(g, (int)(rect.X + (rect.Width - side) / 2), (int)(rect.Y + (rect.Height - side) / 2), side, side,
                                                  cell.Value is bool && (bool)cell.Value ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
                    }
                    else if (cell.Value != null)
                    {
                        // A copy, so the centred alignment stays out of the shared format used for
                        // the captions.
                        StringFormat cellFormat = new StringFormat(format);
                        cellFormat.Alignment = StringAlignment.Center;
                        g.DrawString(cell.Value.ToString(), font, new SolidBrush(cell.InheritedStyle.ForeColor), rect, cellFormat);
                    }
                    x += widths[i + 1] * scale;
                }
                currentY += row.Height;
            }

            // Drawn here as well as at a page break, so the last page also gets its number.
            drawPageNumber(g, left, bottom);
            return false;
        }

        /// <summary>
        /// Draws the number from the bottom margin line downward, so it lies in the bottom margin
        /// under the grid.
        /// </summary>
        private void drawPageNumber(Graphics g, float left, float bottom)
        {
            if (withPaging)
                g.DrawString(pageNumber.ToString(), dataGridView.Font, Brushes.Black, left, bottom);
        }
    }
}
