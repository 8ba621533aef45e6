using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace AutoReclosingHelp
{
    /// <summary>
    /// Prints the text of a text box word-wrapped in its font inside the page margins, from the
    /// given y on the first page and from the top margin on the pages after it.
    /// </summary>
    public class TextBoxPrinter
    {
        private TextBox textBox;
        private PrintDocument printDocument;
        private float y;
        private List<string> lines;
        private int currentLine = 0;

        public TextBoxPrinter(TextBox textBox, PrintDocument printDocument, float y)
        {
            this.textBox = textBox;
            this.printDocument = printDocument;
            this.y = y;
        }

        /// <summary>
        /// Returns true while text remains for the next page.
        /// </summary>
        public bool Print(Graphics g)
        {
            PageSettings pageSettings = printDocument.DefaultPageSettings;
            float left = pageSettings.Margins.Left;
            float bottom = pageSettings.Bounds.Height - pageSettings.Margins.Bottom;
            float width = pageSettings.Bounds.Width - pageSettings.Margins.Left - pageSettings.Margins.Right;
            // GetHeight follows the PageUnit but not the world scale that Mono's print path sets.
            float lineHeight = textBox.Font.GetHeight(g) / g.Transform.Elements[0];

            if (lines == null)
                lines = wrap(g, width);

            for (; currentLine < lines.Count; currentLine++)
            {
                if (y + lineHeight > bottom)
                {
                    y = pageSettings.Margins.Top;
                    return true;
                }
                g.DrawString(lines[currentLine], textBox.Font, new SolidBrush(textBox.ForeColor), left, y);
                y += lineHeight;
            }
            return false;
        }

        /// <summary>
        /// Breaks each paragraph of the text into lines no wider than width, between words; a word
        /// wider than a line stands alone on its line.
        /// </summary>
        private List<string> wrap(Graphics g, float width)
        {
            List<string> result = new List<string>();
            foreach (string paragraph in textBox.Text.Replace("\r\n", "\n").Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && g.MeasureString(candidate, textBox.Font).Width > width)
                    {
                        result.Add(line);
                        line = word;
                    }
                    else
                        line = candidate;
                }
                result.Add(line);
            }
            return result;
        }
    }
}
