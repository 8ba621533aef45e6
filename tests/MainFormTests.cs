/*
 * Drives the auto-reclosing helper's main window the way a user would. Each test starts from a
 * fresh data folder and builds a MainForm, then sets grid cells and calls the form's event
 * handlers by name, or moves the real mouse where a click position matters. Dialogs the form opens
 * are answered by handlers registered with Answer, so each registration has to come before the
 * step that opens its dialog. The tests then check what the form saves, whether on exit, as sample
 * files on disk, in printed output or in started processes, against what the window showed.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AutoReclosingHelp;
using Xunit;
using static Tests.UiDriver;

namespace Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// Runs the message loop for the given time and sleeps 10 ms between rounds. This lets
        /// shown forms paint, open their dialogs and run the registered answers, none of which a
        /// plain Sleep would process.
        /// </summary>
        private static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static void PickShot(MainForm form, int row, string shot)
        {
            // Column 0 of row r holds the shot number of building block r. PickInEditingComboBox
            // then expects the grid to be editing this cell with a combo box.
            BuildingBlocksSettingsChart chart = Get<BuildingBlocksSettingsChart>(form, "buildingBlocksSettingsChart");
            chart.CurrentCell = chart.Rows[row].Cells[0];
            PickInEditingComboBox(chart, shot);
        }

        /// <summary>Picks an item in the combo box that the grid edits its current cell with.</summary>
        private static void PickInEditingComboBox(DataGridView chart, string item)
        {
            // If the grid has no editing control, the cast gives null and the next line throws, so
            // the current cell must already be in edit mode.
            ComboBox comboBox = (ComboBox)chart.EditingControl;
            comboBox.SelectedItem = item;
            // Setting SelectedItem from code does not raise SelectionChangeCommitted, which fires
            // only for user picks, so the handler is called by name.
            Call(chart, "comboBox_SelectionChangeCommitted", comboBox, EventArgs.Empty);
        }

        private static void ClickCell(InitBlockSettingsChart chart, int column, int row)
        {
            // The current cell is moved first, so the grid's state matches the cell that the
            // handler is then told was clicked.
            chart.CurrentCell = chart.Rows[row].Cells[column];
            Call(chart, "InitBlockSettingsChart_CellClick", chart, new DataGridViewCellEventArgs(column, row));
        }

        /// <summary>Clicks a column header of the shown grid with the real mouse.</summary>
        private static void ClickHeader(DataGridView grid, int column)
        {
            // Row index -1 gives the header cell's rectangle in grid coordinates. Its centre is
            // turned into screen coordinates for the external tool that moves and clicks the
            // pointer, so the form must be shown on the display.
            System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(column, -1, false);
            System.Drawing.Point point = grid.PointToScreen(new System.Drawing.Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2));
            System.Diagnostics.Process.Start("xdotool", "mousemove " + point.X + " " + point.Y + " click 1").WaitForExit();
            // The tool's click arrives through the message loop, so the loop is pumped long enough
            // for the comment dialog to open and be answered.
            Pump(1500);
        }

        private static void ClickSimulationButton(MainForm form, int index)
        {
            CheckBox button = Get<CheckBox[]>(form, "simulationInitButtons")[index];
            // Calling the click handler directly does not toggle the check box, so Checked is
            // flipped first, as a real click would do.
            button.Checked = !button.Checked;
            Call(form, "simulationInitButton_Click", button, EventArgs.Empty);
        }

        [Fact]
        public void OpensWithAboutBoxAndRecomputesOnEveryChange()
        {
            NewDataFolder();
            MainForm form = new MainForm(new string[0]);
            bool aboutShown = false;
            // The about box is expected when the window first opens on a fresh data folder, and it
            // is answered with OK.
            Answer(f => f.GetType().Name == "MessageBoxForm", f => { aboutShown = true; Click(f, "OK"); });
            form.Show();
            Pump(1500);
            Assert.True(aboutShown);

            InitBlockSettingsChart settings = Get<InitBlockSettingsChart>(form, "initSettingsChart");
            InitiationBlockingChart initiation = Get<InitiationBlockingChart>(form, "initiationChart");
            InitiationBlockingChart blocking = Get<InitiationBlockingChart>(form, "blockingChart");
            SimulationGraphPanel graph = Get<SimulationGraphPanel>(form, "simulationGraphPanel");

            PickShot(form, 0, "1");
            PickShot(form, 2, "3");
            // Each building-block row maps to one entry of the graph's shot array. Picking 1 in
            // row 0 and 3 in row 2 gives {1, 0, 3, 0, 0, 0, 0}, which shows the graph took both
            // picks.
            Assert.Equal(new[] { 1, 0, 3, 0, 0, 0, 0 }, Get<int[]>(graph, "shotNumberCBB"));

            // INIT_1 starts CBB1 at shot 1; the number 5 (INIT_1 and INIT_3) starts CBB3 at shot 3.
            ClickCell(settings, 1, 0);
            Assert.Equal("CBB 1", initiation.Rows[0].Cells[0].Value);
            // Row 2 is set through its number column rather than by a click, and the next assert
            // checks that this ticked the cell in column 3.
            settings.CurrentCell = settings.Rows[2].Cells[0];
            PickInEditingComboBox(settings, "5");
            Assert.True((bool)settings.Rows[2].Cells[3].Value);
            Assert.Equal("CBB 3", initiation.Rows[2].Cells[2].Value);
            Assert.Equal("CBB 3", initiation.Rows[0].Cells[2].Value);

            // A block row fills the blocking chart.
            ClickCell(settings, 2, 7);
            // A settings column c lands in chart row c-1: column 2 fills row 1 here, as column 1
            // filled row 0 above.
            Assert.Equal("CBB 1", blocking.Rows[1].Cells[0].Value);

            // Pressing the first simulation button sets the first entry of the graph's states and
            // paints the first initiation row red.
            ClickSimulationButton(form, 0);
            Assert.True(Get<bool[]>(graph, "simulationInitButtonStates")[0]);
            Assert.Equal(System.Drawing.Color.Red, initiation.Rows[0].DefaultCellStyle.ForeColor);

            CheckBox shotJump = Get<CheckBox>(form, "allowShotJumpCheckBox");
            // The check box is cleared before its handler runs, and the graph is then expected to
            // hold false for shot jump.
            shotJump.Checked = false;
            Call(form, "allowShotJump_Click", shotJump, EventArgs.Empty);
            Assert.False(Get<bool>(graph, "shotJump"));

            // A panel too narrow for its labels still simulates, with the smallest font.
            SimulationGraphPanel narrow = new SimulationGraphPanel(Get<System.Resources.ResourceManager>(form, "resourceManager"), new int[7],
                settings.getInitSignalCheckBoxValues(), settings.getBlockSignalCheckBoxValues(), true, new bool[6]);
            // A width of 40 leaves no room for the labels. The simulation is expected to finish
            // with the font shrunk to size 1 instead of failing.
            narrow.Width = 40;
            narrow.simulate(new int[7], settings.getInitSignalCheckBoxValues(), settings.getBlockSignalCheckBoxValues(), true, new bool[6]);
            Assert.Equal(1f, Get<System.Drawing.Font>(narrow, "drawFont").Size);
            form.Dispose();
        }

        [Fact]
        public void HeaderCommentShowsEverywhereAndComesBackAtNextStart()
        {
            NewDataFolder();
            MainForm form = new MainForm(new string[0]);
            InitBlockSettingsChart settings = Get<InitBlockSettingsChart>(form, "initSettingsChart");
            // The start-up message box is answered before Show, so showing the form is not held up
            // by it.
            AnswerMessageBox("OK");
            form.Show();
            Pump(1000);

            Answer(f => f is ColumnHeaderCommentDialog, f => { TextBox(f).Text = "feeder A"; Click(f, "OK"); });
            ClickHeader(settings, 2);
            // The dialog text is added after the column's own name and a comma. The same caption
            // reaches the simulation button and the chart row whose index is one less than the
            // column index.
            Assert.Equal("INIT_2,feeder A", settings.Columns[2].HeaderText);
            Assert.Equal("INIT_2,feeder A", Get<CheckBox[]>(form, "simulationInitButtons")[1].Text);
            Assert.Equal("INIT_2,feeder A", Get<InitiationBlockingChart>(form, "blockingChart").RowCaptions[1]);

            // Cancel keeps the comment the header had.
            Answer(f => f is ColumnHeaderCommentDialog, f => { TextBox(f).Text = "other"; Click(f, "Cancel"); });
            ClickHeader(settings, 2);
            Assert.Equal("INIT_2,feeder A", settings.Columns[2].HeaderText);

            // The comment is expected to be stored by the exit handler, since the next form reads
            // it back from the same data folder without being shown.
            Call(form, "exit_Click", null, EventArgs.Empty);
            form.Dispose();

            MainForm next = new MainForm(new string[0]);
            Assert.Equal("INIT_2,feeder A", Get<InitBlockSettingsChart>(next, "initSettingsChart").Columns[2].HeaderText);
            Assert.Equal("INIT_2,feeder A", Get<CheckBox[]>(next, "simulationInitButtons")[1].Text);
            Assert.Equal("INIT_2,feeder A", Get<InitiationBlockingChart>(next, "initiationChart").RowCaptions[1]);
            next.Dispose();
        }

        private static void Save(MainForm form, string name)
        {
            // The answer is registered before the handler runs, so the save dialog gets the name
            // and the Save click as soon as it opens.
            Answer(f => f is SaveSampleDialog, f => { TextBox(f).Text = name; Click(f, "Save"); });
            Call(form, "saveSample_Click", null, EventArgs.Empty);
        }

        [Fact]
        public void SamplesAreSavedOpenedDeletedAndClearedByNew()
        {
            string folder = NewDataFolder();
            // Each sample is one file in this folder, named after the name given in the save
            // dialog.
            string samples = Path.Combine(folder, "AutoReclosing Help", "Samples");
            MainForm form = new MainForm(new string[0]);
            TextBox comment = Get<TextBox>(form, "commentTextBox");
            BuildingBlocksSettingsChart chart = Get<BuildingBlocksSettingsChart>(form, "buildingBlocksSettingsChart");
            MenuItem openMenu = Get<MenuItem>(form, "openSamplesMenuItem");
            ToolStripDropDownButton openButton = Get<ToolStripDropDownButton>(form, "openSamplesDropDownButton");
            // With no samples saved yet, the open menu is disabled.
            Assert.False(openMenu.Enabled);

            PickShot(form, 1, "2");
            comment.Text = "first";
            Save(form, "line 1");
            Assert.True(File.Exists(Path.Combine(samples, "line 1")));
            Assert.Equal("line 1", openMenu.MenuItems[0].Text);
            Assert.Equal("line 1", openButton.DropDownItems[0].Text);

            // An existing name asks first: No asks for a name again, Yes overwrites.
            comment.Text = "second";
            // The outer answer says No to the overwrite question. The form is then expected to
            // open the save dialog again, and the nested answer cancels that second dialog, so the
            // file still holds "first" until the Yes run below writes "second".
            Answer(f => f is SaveSampleDialog, f =>
            {
                AnswerMessageBox("No");
                Answer(g => g is SaveSampleDialog && g != f, g => Click(g, "Cancel"));
                Click(f, "Save");
            });
            Call(form, "saveSample_Click", null, EventArgs.Empty);
            Answer(f => f is SaveSampleDialog, f => { AnswerMessageBox("Yes"); Click(f, "Save"); });
            Call(form, "saveSample_Click", null, EventArgs.Empty);

            // A blank name saves nothing.
            Save(form, "  ");
            // A blank name leaves just the one sample file.
            Assert.Single(Directory.GetFiles(samples));

            // new_Click is expected to empty the comment and set all seven shot numbers to 0.
            Call(form, "new_Click", null, EventArgs.Empty);
            Assert.Equal("", comment.Text);
            Assert.Equal(new int[7], chart.getShotNumbers());

            // The menu entry and the toolbar entry are each expected to load the saved file. The
            // new_Click between them shows that the second load really restores the comment.
            openMenu.MenuItems[0].PerformClick();
            Assert.Equal("second", comment.Text);
            Assert.Equal(2, chart.getShotNumbers()[1]);
            Call(form, "new_Click", null, EventArgs.Empty);
            openButton.DropDownItems[0].PerformClick();
            Assert.Equal("second", comment.Text);

            // Right-click in the toolbar list, then Yes.
            AnswerMessageBox("OK");
            // The form is shown so the toolbar exists on screen, and the start-up message box is
            // answered first.
            form.Show();
            Pump(1000);
            Save(form, "line 2");
            // Mono's context menu holds the thread while it is open, so the right-click on the
            // second sample is recorded as sampleMenuItem_MouseUp records it.
            typeof(MainForm).GetField("openSamplesButtonIndexInToolbar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(form, 1);
            typeof(MainForm).GetField("sampleMenuItemSelectedToBeRemoved", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(form, 1);
            AnswerMessageBox("Yes");
            Get<MenuItem>(form, "deleteSampleMenuItem").PerformClick();
            Assert.False(File.Exists(Path.Combine(samples, "line 2")));
            Assert.Single(openMenu.MenuItems.Cast<MenuItem>());

            // The delete dialog, then Yes.
            Answer(f => f is DeleteSampleDialog, f =>
            {
                // The list is a direct child of the delete dialog. Deleting its only remaining
                // entry removes the last file, and the open menu is then disabled again.
                Controls<ListBox>(f).SetSelected(0, true);
                AnswerMessageBox("Yes");
                Click(f, "Delete");
            });
            Call(form, "deleteSampleMenuItem_Click", null, EventArgs.Empty);
            Assert.Empty(Directory.GetFiles(samples));
            Assert.False(openMenu.Enabled);
            form.Dispose();
        }

        private static T Controls<T>(Form form) where T : Control
        {
            // Only direct children are searched, and First throws if the form has no control of
            // type T.
            return form.Controls.OfType<T>().First();
        }

        [Fact]
        public void PrintsAllBlocksToThePrinterAndInPreview()
        {
            NewDataFolder();
            MainForm form = new MainForm(new string[0]);
            PickShot(form, 0, "1");
            ClickCell(Get<InitBlockSettingsChart>(form, "initSettingsChart"), 1, 0);
            // Three hundred copies of the sentence make the comment run over more than one page.
            Get<TextBox>(form, "commentTextBox").Text = string.Join(" ", Enumerable.Repeat("A long comment that wraps over lines.", 300));
            PrintDocument document = Get<PrintDocument>(form, "printDocument");
            int pages = 0;
            // Counts the pages each print run produces. The counter is reset to 0 before every
            // run.
            document.PrintPage += delegate { pages++; };

            // The preview is pumped so it renders the document before it is closed. After a full
            // run the form's counter is expected at 7.
            Answer(f => f.GetType().Name == "PrintPreviewDialog", f => { Pump(2000); f.Close(); });
            Call(form, "printPreview_Click", null, EventArgs.Empty);
            Assert.Equal(7, Get<int>(form, "printCounter"));
            Assert.True(pages > 1);

            // The preview's own print button prints the document again, from the first block.
            pages = 0;
            // The preview controller renders pages in memory, so this second run needs no printer.
            document.PrintController = new PreviewPrintController();
            document.Print();
            Assert.True(pages > 1);

            // The default printer is expected to write its PDF output into this folder under the
            // home directory. The files already there are kept aside so the new file can be told
            // apart.
            string pdfFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PDF");
            Directory.CreateDirectory(pdfFolder);
            string[] before = Directory.GetFiles(pdfFolder);
            pages = 0;
            // Every form other than the main one that opens during printing is answered with OK.
            Answer(f => !(f is MainForm), f => Click(f, "OK"));
            Call(form, "print_Click", null, EventArgs.Empty);
            Assert.Equal(7, Get<int>(form, "printCounter"));
            Assert.True(pages > 1);

            // The printed PDF holds the texts of every block, each title above its block.
            string text = "";
            DateTime end = DateTime.Now.AddSeconds(30);
            // The PDF appears in the background, so the folder is polled every half second for up
            // to 30 seconds. Polling stops once a new file's text holds the comment.
            while (!text.Contains("wraps over lines") && DateTime.Now < end)
            {
                Thread.Sleep(500);
                string pdf = Directory.GetFiles(pdfFolder).Except(before).FirstOrDefault();
                if (pdf != null)
                    text = PdfText(pdf);
            }
            Assert.Contains("A long comment that wraps over lines.", text);
            Assert.Contains("INIT_1", text);
            // Each pair of IndexOf calls checks that a block's title comes before that block's
            // content in the extracted text.
            Assert.True(text.IndexOf("AR sequence") < text.IndexOf("CBB1 ") && text.IndexOf("CBB1 ") < text.IndexOf("CBB1 init"));
            Assert.True(text.IndexOf("Initiation chart") < text.IndexOf("CBB 1") && text.IndexOf("CBB 1") < text.IndexOf("Blocking chart"));
            Assert.True(text.IndexOf("Allow shot jump") < text.IndexOf("Simulation") && text.IndexOf("Comment") < text.IndexOf("A long comment"));
            form.Dispose();
        }

        private static string PdfText(string pdf)
        {
            // Runs the external text extractor with its layout option and "-" as the output, so
            // the text comes on standard output. That output is read to the end before the process
            // is disposed.
            System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start))
                return process.StandardOutput.ReadToEnd();
        }

        [Fact]
        public void HelpWindowMenusAndExit()
        {
            string folder = NewDataFolder();
            MainForm withoutDocument = new MainForm(new string[0]);
            // Menu 2 is the help menu. Its entry 1 opens the document and stays disabled when the
            // form gets no command-line arguments.
            MenuItem helpMenu = withoutDocument.Menu.MenuItems[2];
            Assert.False(helpMenu.MenuItems[1].Enabled);
            withoutDocument.Dispose();

            // The document entry starts AcroRd32.exe with the page and the file.
            string manual = Path.Combine(folder, "manual.pdf");
            File.WriteAllText(manual, "%PDF-1.4");
            string bin = Path.Combine(folder, "bin");
            Directory.CreateDirectory(bin);
            string reader = Path.Combine(bin, "AcroRd32.exe");
            // A shell script under the reader's executable name writes the arguments it receives
            // into the file "opened". Put first on PATH, it is found before any real reader.
            File.WriteAllText(reader, "#!/bin/sh\necho \"$@\" > \"" + Path.Combine(folder, "opened") + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + reader + "\"").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            // The arguments are the manual path and a page number, the same pair the plug-in tests
            // pass when starting the helper.
            MainForm form = new MainForm(new[] { manual, "154" });
            Assert.True(form.Menu.MenuItems[2].MenuItems[1].Enabled);
            form.Menu.MenuItems[2].MenuItems[1].PerformClick();
            // The reader runs as a separate process, so the file is polled for up to 10 seconds,
            // and PATH is restored before the assert.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!File.Exists(Path.Combine(folder, "opened")) && DateTime.Now < end)
                Thread.Sleep(100);
            Environment.SetEnvironmentVariable("PATH", path);
            Assert.Contains("/A page=154 " + manual, File.ReadAllText(Path.Combine(folder, "opened")));

            Call(form, "gettingStarted_Click", null, EventArgs.Empty);
            GettingStartedDialog gettingStarted = Application.OpenForms.OfType<GettingStartedDialog>().Single();
            // The getting-started dialog's text box is expected to show the saved-settings folder
            // under the data folder.
            Assert.EndsWith(Path.Combine(folder, "AutoReclosing Help", "SavedSettings"), TextBox(gettingStarted).Text);
            gettingStarted.Close();

            bool aboutShown = false;
            Answer(f => f.GetType().Name == "MessageBoxForm", f => { aboutShown = f.Text == "About AutoReclosing Help"; Click(f, "OK"); });
            form.Menu.MenuItems[2].MenuItems[3].PerformClick();
            Assert.True(aboutShown);

            // The form starts top-most, and menu 1's entry 0 turns that off.
            Assert.True(form.TopMost);
            form.Menu.MenuItems[1].MenuItems[0].PerformClick();
            Assert.False(form.TopMost);

            AnswerMessageBox("OK");
            form.Show();
            Pump(1000);
            // Menu 0's entry 9 is exit. After it the form is either disposed or no longer visible.
            form.Menu.MenuItems[0].MenuItems[9].PerformClick();
            Assert.True(form.IsDisposed || !form.Visible);
        }
    }
}
