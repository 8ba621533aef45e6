/*
 * Builds the main window of an auto-reclosing help tool: a shot-number grid for seven building
 * blocks, an allow-shot-jump check box, a matrix of initiation and blocking signals, six
 * simulation buttons with a graph panel, two result charts and a free comment box. Every edit is
 * routed to valuesChanged, which re-runs the graph panel and both charts from the current control
 * values. The settings can be written to and read from binary sample files in a Samples folder,
 * using one field order that saveSample and openSampleFile share. The text users add to the signal
 * column headers is stored in a separate settings file, which is read at start and written when
 * the form is disposed. Printing walks a block counter through seven sections that may span
 * several pages.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Resources;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Text;

namespace AutoReclosingHelp
{
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Caps the form width and is also used to size the signal chart and to centre the window
        /// in Form_Load.
        /// </summary>
        private const int MAX_WINDOW_WIDTH = 740;
        private const int MARGIN_WIDTH = 10;
        private const int MARGIN_HEIGHT = 10;
        /// <summary>
        /// Print layout values in the print graphics' units: the vertical gap left after a printed
        /// section, and the margin applied to all four page edges.
        /// </summary>
        private const float SPACE_BETWEEN_PRINT_CONTROLS = 50;
        private const int PRINT_MARGIN = 75;

        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem openSamplesMenuItem;
        private System.Windows.Forms.MenuItem deleteMenuItem;
        private System.Windows.Forms.MenuItem alwaysOnTopMenuItem;

        private InitBlockSettingsChart initSettingsChart;
        private System.Windows.Forms.Label initSettingsLabel;
        /// <summary>
        /// Resource captions. The column captions array has seven entries; entries 1 to 6 name the
        /// six signal columns that the six simulation buttons and the rows of the two result charts
        /// mirror.
        /// </summary>
        private string[] initSettingsRowCaptions;
        private string[] initSettingsColumnCaptions;
        /// <summary>
        /// Six entries, one per signal column 1 to 6, so entry i belongs to simulation button i.
        /// </summary>
        private string[] initSettingsColumnHeaderTooltips;

        private BuildingBlocksSettingsChart buildingBlocksSettingsChart;
        private System.Windows.Forms.Label buildingBlocksSettingsLabel;
        private string[] buildingBlockSettingsColumnCaptions;
        private string[] buildingBlockSettingsRowCaptions;

        private System.Windows.Forms.CheckBox allowShotJumpCheckBox;

        private SimulationGraphPanel simulationGraphPanel;
        /// <summary>
        /// Holds the Checked value of each of the six simulation buttons. The same array instance
        /// is handed to the graph panel and both result charts and is rewritten in place, so every
        /// holder sees the new values.
        /// </summary>
        private bool[] simulationInitButtonStates;
        private System.Windows.Forms.CheckBox[] simulationInitButtons;
        private System.Windows.Forms.ToolTip simulationInitButtonsToolTip;
        private System.Windows.Forms.TabControl simulationTab;
        private System.Windows.Forms.TabPage simulationPanelTabPage;
        private System.Windows.Forms.TabPage chartsTabPage;

        private InitiationBlockingChart initiationChart;
        private InitiationBlockingChart blockingChart;
        private System.Windows.Forms.Label initiationChartLabel;
        private System.Windows.Forms.Label blockingChartLabel;
        private string[] initiationAndBlockingChartColumnCaptions;
        private string[] initiationChartRowCaptions;
        private string[] blockingChartRowCaptions;

        private System.Windows.Forms.GroupBox commentBox;
        private System.Windows.Forms.TextBox commentTextBox;

        private System.Windows.Forms.ToolStrip toolBar;
        private System.Windows.Forms.ToolStripButton newButton;
        private System.Windows.Forms.ToolStripDropDownButton openSamplesDropDownButton;
        private System.Windows.Forms.ToolStripButton saveSampleButton;
        private System.Windows.Forms.ToolStripButton printButton;
        private System.Windows.Forms.ToolStripButton gettingStartedButton;
        /// <summary>
        /// Set by a right-click on a sample in the toolbar drop-down and read by
        /// deleteSampleFromDropDown_Click, which deletes that entry.
        /// </summary>
        private int openSamplesButtonIndexInToolbar = 0;
        private int sampleMenuItemSelectedToBeRemoved = 0;

        private System.Windows.Forms.ContextMenu deleteSampleContextMenu;
        private System.Windows.Forms.MenuItem deleteSampleMenuItem;
        private System.Drawing.Color simulationButtonUncheckedBackColor;
        private System.Drawing.Color simulationButtonCheckedBackColor;

        /// <summary>
        /// The full form height worked out in the constructor; Form_Load uses it to centre the
        /// window vertically.
        /// </summary>
        private int maxWindowHeight;

        private string applicationFolder;
        private string samplesFolder;
        private string savedSettingsFolder;
        private string savedCommentsFile;

        /// <summary>
        /// Offered as the default name in the save dialog. It is updated after a sample is fully
        /// read or written.
        /// </summary>
        private string lastOpenedSampleName = "";

        private ResourceManager resourceManager;

        private PrintDocument printDocument;
        private DataGridViewPrinter dataGridViewPrinter;
        private TextBoxPrinter textBoxPrinter;
        /// <summary>
        /// printCounter is the print section in progress (0 to 6). printerInited records whether
        /// that section's printer object already exists, so a section split over pages continues
        /// with the same object instead of starting again.
        /// </summary>
        private int printCounter = 0;
        private bool printerInited = false;

        /// <summary>
        /// Taken from the first and second command-line arguments: a document path and the page to
        /// open it at.
        /// </summary>
        private string darrecDocPath;
        private string darrecDocPageNumber;

        public MainForm(string[] args)
        {
            // Every caption, message, icon and image of the form is read through this manager.
            resourceManager = new ResourceManager("AutoReclosingHelp.Dyn_AutoReclosingHelp",
                    System.Reflection.Assembly.GetExecutingAssembly());

            printDocument = new PrintDocument();
            printDocument.PrintPage += new PrintPageEventHandler(this.printDocument_PrintPage);
            // Every job, the preview's own print button's too, starts at the first block.
            printDocument.BeginPrint += delegate { printCounter = 0; };
            printDocument.DefaultPageSettings.Margins = new Margins(PRINT_MARGIN, PRINT_MARGIN, PRINT_MARGIN, PRINT_MARGIN);

            simulationButtonUncheckedBackColor = Color.LightGray;
            simulationButtonCheckedBackColor = Color.LightGreen;

            // Joins the data directory from PCMDATADIR with "AutoReclosing Help", adding a
            // separator only when the variable lacks a trailing one, so "D:\Data\" and "D:\Data"
            // both give "D:\Data\AutoReclosing Help".
            if (Environment.GetEnvironmentVariable("PCMDATADIR").EndsWith(Path.DirectorySeparatorChar.ToString()))
                applicationFolder = Environment.GetEnvironmentVariable("PCMDATADIR") + "AutoReclosing Help";
            else
                applicationFolder = Environment.GetEnvironmentVariable("PCMDATADIR") + Path.DirectorySeparatorChar + "AutoReclosing Help";

            samplesFolder = applicationFolder + Path.DirectorySeparatorChar + "Samples";
            savedSettingsFolder = applicationFolder + Path.DirectorySeparatorChar + "SavedSettings";

            // File name only; it is joined with savedSettingsFolder when read or written.
            savedCommentsFile = "ColumnHeaderComments";

            // A single argument sets only the document path. Any arguments beyond the second are
            // ignored.
            if (args != null)
            {
                if (args.Length > 0)
                    darrecDocPath = args[0];

                if (args.Length > 1)
                    darrecDocPageNumber = args[1];
            }

            DoubleBuffered = true; // flicker fix

            this.Text = resourceManager.GetString("title");
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resourceManager.GetObject("PCM_Icon");

            // Width is the smaller of MAX_WINDOW_WIDTH and the working-area width, e.g. 740 on a
            // 1920-pixel screen and 640 on a 640-pixel one.
            if (Screen.GetWorkingArea(this).Width > MAX_WINDOW_WIDTH)
                this.Width = MAX_WINDOW_WIDTH;
            else
                this.Width = Screen.GetWorkingArea(this).Width;

            this.MaximizeBox = false;
            // Starts on top, which matches the Always on top menu item being created checked.
            this.TopMost = true;

            this.Load += new EventHandler(Form_Load);
            this.Shown += new EventHandler(this.MainForm_Shown);

            // The order matters. The menu bar must exist before the toolbar, because
            // setSamplesToMenu fills the Open submenu and toggles deleteMenuItem. The
            // building-block chart's width and height place the check box and the signal chart,
            // the signal captions are needed by the simulation tabs, and the tab control's bottom
            // places the comment box.
            createMenuBar();
            createToolBar();
            createBuildingBlocksSettingsChart();
            createAllowShotJumpCheckBox();
            createInitSettingsChart();
            createSimulationTabs();
            createCommentBox();

            // Sums the caption bar, the toolbar, the bottom edge of the tab control, a 20-pixel
            // gap and the comment box.
            maxWindowHeight = SystemInformation.CaptionHeight + toolBar.Height + simulationTab.Location.Y + simulationTab.Height + 20 + commentBox.Height;
            this.Height = maxWindowHeight;

            // Runs the first simulation so the graph and charts reflect the default control values
            // before the form is shown.
            this.valuesChanged(this);
        }

        /// <summary>
        /// Builds the File, Window and Help menus. Their handlers are the same methods the toolbar
        /// buttons call, so both routes behave identically.
        /// </summary>
        private void createMenuBar()
        {
            mainMenu = new MainMenu();

            MenuItem fileMenuItem = mainMenu.MenuItems.Add(resourceManager.GetString("fileMenuItem"));

            MenuItem newMenuItem = new MenuItem(resourceManager.GetString("newMenuItem"), new EventHandler(new_Click), Shortcut.CtrlN);

            // Kept as a field because setSamplesToMenu refills its submenu with one entry per
            // sample file.
            openSamplesMenuItem = new MenuItem(resourceManager.GetString("openMenuItem"));

            MenuItem saveMenuItem = new MenuItem(resourceManager.GetString("saveMenuItem"), new EventHandler(saveSample_Click), Shortcut.CtrlS);

            // Kept as a field so that it can be disabled whenever the Samples folder is empty.
            deleteMenuItem = new MenuItem(resourceManager.GetString("deleteMenuItem"), new EventHandler(deleteSampleMenuItem_Click), Shortcut.CtrlD);

            MenuItem printMenuItem = new MenuItem(resourceManager.GetString("printMenuItem"), new EventHandler(print_Click), Shortcut.CtrlP);
            MenuItem printPreviewMenuItem = new MenuItem(resourceManager.GetString("printPreviewMenuItem"), new EventHandler(printPreview_Click), Shortcut.CtrlW);

            MenuItem exitMenuItem = new MenuItem(resourceManager.GetString("exitMenuItem"), new EventHandler(exit_Click), Shortcut.CtrlX);

            fileMenuItem.MenuItems.Add(newMenuItem);
            fileMenuItem.MenuItems.Add(new MenuItem("-"));
            fileMenuItem.MenuItems.Add(openSamplesMenuItem);
            fileMenuItem.MenuItems.Add(saveMenuItem);
            fileMenuItem.MenuItems.Add(deleteMenuItem);
            fileMenuItem.MenuItems.Add(new MenuItem("-"));
            fileMenuItem.MenuItems.Add(printMenuItem);
            fileMenuItem.MenuItems.Add(printPreviewMenuItem);
            fileMenuItem.MenuItems.Add(new MenuItem("-"));
            fileMenuItem.MenuItems.Add(exitMenuItem);

            MenuItem windowMenuItem = mainMenu.MenuItems.Add(resourceManager.GetString("windowMenuItem"));
            alwaysOnTopMenuItem = new MenuItem(resourceManager.GetString("alwaysOnTopMenuItem"), new EventHandler(alwaysOnTop_Click), Shortcut.CtrlT);
            alwaysOnTopMenuItem.Checked = true;
            windowMenuItem.MenuItems.Add(alwaysOnTopMenuItem);

            MenuItem helpMenu = mainMenu.MenuItems.Add(resourceManager.GetString("helpMenuItem"));
            MenuItem gettingStartedItem = new MenuItem(resourceManager.GetString("gettingStartedMenuItem"), new EventHandler(this.gettingStarted_Click), Shortcut.F1);
            MenuItem darrecDocMenuItem = new MenuItem(resourceManager.GetString("DarrecDocMenuItem"), new EventHandler(this.darrecDoc_Click), Shortcut.F2);

            // darrecDocPath is already set, because the constructor reads the arguments before
            // calling createMenuBar. Without an existing file at that path, the documentation
            // entry stays disabled.
            if (darrecDocPath == null || !File.Exists(darrecDocPath))
                darrecDocMenuItem.Enabled = false;

            MenuItem aboutMenuItem = new MenuItem(resourceManager.GetString("aboutMenuItem"), new EventHandler(this.about_Click));
            helpMenu.MenuItems.Add(gettingStartedItem);
            helpMenu.MenuItems.Add(darrecDocMenuItem);
            helpMenu.MenuItems.Add(new MenuItem("-"));
            helpMenu.MenuItems.Add(aboutMenuItem);

            // Assigning the menu to the form is what makes it appear.
            Menu = mainMenu;
        }

        /// <summary>
        /// Adds the New, Open samples, Save, Print and Getting started buttons. The drop-down is
        /// filled straight away from the Samples folder.
        /// </summary>
        private void createToolBar()
        {
            toolBar = new ToolStrip();

            newButton = new ToolStripButton(resourceManager.GetString("newButtonText"), (Image)resourceManager.GetObject("newIcon"));
            newButton.Click += new EventHandler(new_Click);
            toolBar.Items.Add(newButton);

            openSamplesDropDownButton = new ToolStripDropDownButton(resourceManager.GetString("openSamplesDropDownButtonText"), (Image)resourceManager.GetObject("openSamplesIcon"));
            openSamplesDropDownButton.Name = "openSamplesDropDownButton";
            // Also fills openSamplesMenuItem and sets the enabled state of both lists and of
            // deleteMenuItem, all of which createMenuBar has created already.
            setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);

            // A one-entry context menu that sampleMenuItem_MouseUp shows when a drop-down sample
            // is right-clicked.
            deleteSampleContextMenu = new ContextMenu();
            deleteSampleMenuItem = new MenuItem(resourceManager.GetString("deleteSampleMenuItem"));
            deleteSampleMenuItem.Click += new EventHandler(deleteSampleFromDropDown_Click);
            deleteSampleContextMenu.MenuItems.Add(deleteSampleMenuItem);

            toolBar.Items.Add(openSamplesDropDownButton);

            saveSampleButton = new ToolStripButton(resourceManager.GetString("saveSampleButtonText"), (Image)resourceManager.GetObject("saveIcon"));
            saveSampleButton.Click += new EventHandler(saveSample_Click);
            toolBar.Items.Add(saveSampleButton);

            printButton = new ToolStripButton(resourceManager.GetString("printButtonText"), (Image)resourceManager.GetObject("printIcon"));
            printButton.Click += new EventHandler(print_Click);
            toolBar.Items.Add(printButton);

            gettingStartedButton = new ToolStripButton(resourceManager.GetString("gettingStartedButtonText"), (Image)resourceManager.GetObject("helpIcon"));
            gettingStartedButton.Click += new EventHandler(this.gettingStarted_Click);
            toolBar.Items.Add(gettingStartedButton);

            this.Controls.Add(toolBar);
        }

        /// <summary>
        /// The building-block grid sits under its label at the left margin, just below the toolbar.
        /// </summary>
        private void createBuildingBlocksSettingsChart()
        {
            buildingBlocksSettingsLabel = new Label();
            buildingBlocksSettingsLabel.Text = resourceManager.GetString("buildingBlockSettingsLabelText");
            buildingBlocksSettingsLabel.Location = new Point(MARGIN_WIDTH, toolBar.Height + MARGIN_HEIGHT);
            // The label height is measured from its own text in the form font, so the grid placed
            // below it starts right under the text.
            Graphics g = this.CreateGraphics();
            buildingBlocksSettingsLabel.Height = (int)g.MeasureString(buildingBlocksSettingsLabel.Text, this.Font).Height;
            g.Dispose();
            this.Controls.Add(buildingBlocksSettingsLabel);

            buildingBlockSettingsColumnCaptions = new string[1];
            buildingBlockSettingsColumnCaptions[0] = resourceManager.GetString("buildingBlockSettingsColumnCaption");

            // Seven rows, whose captions and tooltips come from resource keys numbered 1 to 7.
            buildingBlockSettingsRowCaptions = new string[7];
            for (int x = 0; x < buildingBlockSettingsRowCaptions.Length; x++)
                buildingBlockSettingsRowCaptions[x] = resourceManager.GetString("buildingBlockSettingsRowCaption" + (x + 1));

            string[] buildingBlocksRowHeaderTooltips = new string[7];
            for (int x = 0; x < buildingBlocksRowHeaderTooltips.Length; x++)
                buildingBlocksRowHeaderTooltips[x] = resourceManager.GetString("buildingBlockSettingsRowHeaderTooltip" + (x + 1));

            buildingBlocksSettingsChart = new BuildingBlocksSettingsChart(resourceManager, buildingBlockSettingsColumnCaptions, buildingBlockSettingsRowCaptions, buildingBlocksRowHeaderTooltips);
            buildingBlocksSettingsChart.Location = new Point(MARGIN_WIDTH, toolBar.Height + buildingBlocksSettingsLabel.Height + MARGIN_HEIGHT);
            buildingBlocksSettingsChart.Width = 0;
            buildingBlocksSettingsChart.BorderStyle = BorderStyle.None;
            buildingBlocksSettingsChart.BackgroundColor = this.BackColor;
            // Every shot-number edit re-runs the simulation through valuesChanged.
            buildingBlocksSettingsChart.shotNumberValueChanged += new BuildingBlocksSettingsChart.ShotNumberValueChanged(this.valuesChanged);
            this.Controls.Add(buildingBlocksSettingsChart);

            // The label is made as wide as the grid's columns so that the two line up.
            buildingBlocksSettingsLabel.Width = buildingBlocksSettingsChart.ColumnWidthSum;
        }

        /// <summary>
        /// Places the check box directly below the building-block grid and gives it the grid's
        /// column width.
        /// </summary>
        private void createAllowShotJumpCheckBox()
        {
            allowShotJumpCheckBox = new CheckBox();
            allowShotJumpCheckBox.Text = resourceManager.GetString("allowShotJump");
            allowShotJumpCheckBox.Width = buildingBlocksSettingsChart.ColumnWidthSum;
            allowShotJumpCheckBox.Location = new Point(MARGIN_WIDTH, toolBar.Height + buildingBlocksSettingsLabel.Height + buildingBlocksSettingsChart.Height + MARGIN_HEIGHT);
            // Doubles the default height, leaving room for the text to run over two lines within
            // the narrow width.
            allowShotJumpCheckBox.Height = 2 * allowShotJumpCheckBox.Height;
            allowShotJumpCheckBox.TextAlign = ContentAlignment.MiddleLeft;
            // Checked is the default; new_Click restores this same value.
            allowShotJumpCheckBox.Checked = true;
            allowShotJumpCheckBox.Click += new EventHandler(this.allowShotJump_Click);
            this.Controls.Add(allowShotJumpCheckBox);
            allowShotJumpCheckBox.BringToFront();
        }

        /// <summary>
        /// The signal grid and its label sit to the right of the building-block grid, one extra
        /// margin past its columns.
        /// </summary>
        private void createInitSettingsChart()
        {
            initSettingsLabel = new Label();
            initSettingsLabel.Text = resourceManager.GetString("initSettingsLabelText");
            initSettingsLabel.Location = new Point((2 * MARGIN_WIDTH) + buildingBlocksSettingsChart.ColumnWidthSum, toolBar.Height + MARGIN_HEIGHT);
            Graphics g = this.CreateGraphics();
            initSettingsLabel.Height = (int)g.MeasureString(initSettingsLabel.Text, this.Font).Height;
            g.Dispose();
            this.Controls.Add(initSettingsLabel);

            // Seven column captions, but only six tooltips: the tooltips cover columns 1 to 6, the
            // signal columns.
            initSettingsColumnCaptions = new string[7];
            for (int x = 0; x < initSettingsColumnCaptions.Length; x++)
                initSettingsColumnCaptions[x] = resourceManager.GetString("initSettingsColumnCaption" + (x + 1));

            // Comments read from the settings file are passed to the grid, which shows them after
            // the fixed column captions.
            string[] savedColumnHeaderComments = getSavedColumnHeaderComments();

            initSettingsColumnHeaderTooltips = new string[6];
            for (int x = 0; x < initSettingsColumnHeaderTooltips.Length; x++)
                initSettingsColumnHeaderTooltips[x] = resourceManager.GetString("initSettingsColumnHeaderTooltip" + (x + 1));

            initSettingsRowCaptions = new string[14];
            for (int x = 0; x < initSettingsRowCaptions.Length; x++)
                initSettingsRowCaptions[x] = resourceManager.GetString("initSettingsRowCaption" + (x + 1));

            string[] initSettingsRowHeaderTooltips = new string[14];
            for (int x = 0; x < initSettingsRowHeaderTooltips.Length; x++)
                initSettingsRowHeaderTooltips[x] = resourceManager.GetString("initSettingsRowHeaderTooltip" + (x + 1));

            // The grid's available width is what remains of MAX_WINDOW_WIDTH after the
            // building-block columns and 40 pixels. For example, 200-pixel columns leave 500.
            initSettingsChart = new InitBlockSettingsChart(initSettingsColumnCaptions, savedColumnHeaderComments,
                                                           initSettingsColumnHeaderTooltips, initSettingsRowCaptions,
                                                           initSettingsRowHeaderTooltips, MAX_WINDOW_WIDTH - (40 + buildingBlocksSettingsChart.ColumnWidthSum));
            initSettingsChart.Location = new Point((2 * MARGIN_WIDTH) + buildingBlocksSettingsChart.ColumnWidthSum, toolBar.Height + initSettingsLabel.Height + MARGIN_HEIGHT);
            initSettingsChart.BorderStyle = BorderStyle.None;
            initSettingsChart.BackgroundColor = this.BackColor;
            initSettingsChart.settingsValueChanged += new InitBlockSettingsChart.SettingsValueChanged(this.valuesChanged);
            // Header edits are forwarded so that the simulation buttons and the result-chart rows
            // show the same text.
            initSettingsChart.columnHeaderTextChanged += new InitBlockSettingsChart.ColumnHeaderTextChanged(this.initSettingsChart_columnHeaderTextChanged);
            this.Controls.Add(initSettingsChart);

            initSettingsLabel.Width = initSettingsChart.ColumnWidthSum;

            // Keeps the grid above any control it overlaps.
            initSettingsChart.BringToFront();
        }

        /// <summary>
        /// Builds two tab pages. The first holds the six simulation buttons beside the graph panel;
        /// the second holds the initiation and blocking charts side by side.
        /// </summary>
        private void createSimulationTabs()
        {
            simulationTab = new TabControl();
            simulationTab.SelectedIndex = 0;
            // The tab control spans the form width less three margins, e.g. 740 - 30 = 710.
            simulationTab.Width = this.Width - (3 * MARGIN_WIDTH);

            simulationPanelTabPage = new TabPage();
            simulationPanelTabPage.BackColor = BackColor;
            simulationPanelTabPage.Padding = new Padding(3);
            simulationPanelTabPage.TabIndex = 0;
            simulationPanelTabPage.Text = resourceManager.GetString("simulationPanelTabPageTitle");

            chartsTabPage = new TabPage();
            chartsTabPage.BackColor = BackColor;
            chartsTabPage.Padding = new Padding(3);
            chartsTabPage.TabIndex = 1;
            chartsTabPage.Text = resourceManager.GetString("chartsTabPageTitle");

            simulationTab.Controls.Add(simulationPanelTabPage);
            simulationTab.Controls.Add(chartsTabPage);

            int simulationButtonTotalHeigthForGraphPanel = 0;
            int simulationButtonWidth = 0;
            // One toggle button per signal column 1 to 6.
            simulationInitButtons = new CheckBox[6];
            simulationInitButtonStates = new bool[6];

            simulationInitButtonsToolTip = new ToolTip();

            // Reads the settings file again, because the button texts and chart rows need the same
            // saved comments as the grid headers.
            string[] savedColumnHeaderComments = getSavedColumnHeaderComments();

            for (int i = 0; i < 6; i++)
            {
                simulationInitButtons[i] = new CheckBox();
                simulationInitButtons[i].Appearance = Appearance.Button;
                simulationInitButtons[i].BackColor = simulationButtonUncheckedBackColor;
                // Button i shows signal column i+1's caption followed by its saved comment. A null
                // comment, left when the file could not be read, adds nothing to the string.
                simulationInitButtons[i].Text = initSettingsColumnCaptions[i+1] + savedColumnHeaderComments[i];
                // The buttons are stacked with a 5-pixel gap.
                simulationInitButtons[i].Location = new Point(MARGIN_WIDTH, MARGIN_HEIGHT + (i * (simulationInitButtons[i].Height + 5)));
                // Five buttons add their height plus the gap and the last adds only its height.
                // With 24-pixel buttons the sum is 5 * 29 + 24 = 169, which becomes the graph
                // panel's height so that it spans from the top of the first button to the bottom
                // of the last.
                if (i < 5)
                    simulationButtonTotalHeigthForGraphPanel += simulationInitButtons[i].Height + 5;
                else
                {
                    simulationButtonTotalHeigthForGraphPanel += simulationInitButtons[i].Height;
                    // The width is taken from the last button; all six are created with the same
                    // default width.
                    simulationButtonWidth = simulationInitButtons[i].Width;
                }
                simulationInitButtons[i].TextAlign = ContentAlignment.MiddleCenter;
                simulationInitButtons[i].Click += new EventHandler(this.simulationInitButton_Click);
                simulationInitButtons[i].MouseEnter += new EventHandler(this.simulationInitButton_MouseEnter);
                simulationInitButtons[i].MouseLeave += new EventHandler(this.simulationInitButton_MouseLeave);

                simulationPanelTabPage.Controls.Add(simulationInitButtons[i]);

                // When the text is wider than the button it is left-aligned, so its start stays
                // visible; otherwise it is centred.
                Graphics g = this.CreateGraphics();
                if (g.MeasureString(simulationInitButtons[i].Text, this.Font).Width > simulationInitButtons[i].Width)
                    simulationInitButtons[i].TextAlign = ContentAlignment.MiddleLeft;
                else
                    simulationInitButtons[i].TextAlign = ContentAlignment.MiddleCenter;
                g.Dispose();

                // A new CheckBox is unchecked, so all six states start false.
                simulationInitButtonStates[i] = simulationInitButtons[i].Checked;
            }

            // The panel receives the initial values and the shared states array. Later updates go
            // through its simulate method.
            simulationGraphPanel = new SimulationGraphPanel(resourceManager, buildingBlocksSettingsChart.getShotNumbers(),
                                                            initSettingsChart.getInitSignalCheckBoxValues(),
                                                            initSettingsChart.getBlockSignalCheckBoxValues(),
                                                            allowShotJumpCheckBox.Checked, simulationInitButtonStates);

            // The panel starts one margin to the right of the buttons and fills the rest of the
            // tab width.
            simulationGraphPanel.Location = new Point(2 * MARGIN_WIDTH + simulationButtonWidth, MARGIN_HEIGHT);
            simulationGraphPanel.Size = new Size(simulationTab.Width - (4 * MARGIN_WIDTH + simulationButtonWidth), simulationButtonTotalHeigthForGraphPanel);
            simulationGraphPanel.BorderStyle = BorderStyle.FixedSingle;

            simulationPanelTabPage.Controls.Add(simulationGraphPanel);


            // The initiation chart and its label occupy the left half of the charts page.
            initiationChartLabel = new Label();
            initiationChartLabel.Text = resourceManager.GetString("initiationChartTitle");
            initiationChartLabel.Location = new Point(MARGIN_WIDTH, MARGIN_HEIGHT);
            Graphics g1 = this.CreateGraphics();
            initiationChartLabel.Height = (int)g1.MeasureString(initiationChartLabel.Text, this.Font).Height;
            g1.Dispose();
            chartsTabPage.Controls.Add(initiationChartLabel);

            initiationAndBlockingChartColumnCaptions = new string[5];
            for (int i = 0; i < initiationAndBlockingChartColumnCaptions.Length; i++)
                initiationAndBlockingChartColumnCaptions[i] = resourceManager.GetString("initiationAndBlockingChartColumnCaption" + (i + 1));

            // The chart rows reuse signal column captions 1 to 6, so row i matches simulation
            // button i.
            initiationChartRowCaptions = new string[6];
            for (int i = 0; i < initiationChartRowCaptions.Length; i++)
                initiationChartRowCaptions[i] = initSettingsColumnCaptions[i + 1];

            // Both charts get (tab width - 30) / 2, e.g. (710 - 30) / 2 = 340, so that two fit
            // side by side.
            initiationChart = new InitiationBlockingChart(initiationAndBlockingChartColumnCaptions, initiationChartRowCaptions, initSettingsColumnHeaderTooltips,
                                                          savedColumnHeaderComments, simulationInitButtonStates, (simulationTab.Width - 30) / 2);
            initiationChart.Location = new Point(MARGIN_WIDTH, MARGIN_HEIGHT + initiationChartLabel.Height);
            initiationChart.BorderStyle = BorderStyle.None;
            initiationChart.BackgroundColor = this.BackColor;

            chartsTabPage.Controls.Add(initiationChart);


            blockingChartLabel = new Label();
            blockingChartLabel.Text = resourceManager.GetString("blockingChartTitle");
            // The blocking chart begins 5 pixels past the middle of the tab width.
            blockingChartLabel.Location = new Point((simulationTab.Width / 2) + 5, MARGIN_HEIGHT);
            Graphics g2 = this.CreateGraphics();
            blockingChartLabel.Height = (int)g2.MeasureString(blockingChartLabel.Text, this.Font).Height;
            g2.Dispose();
            chartsTabPage.Controls.Add(blockingChartLabel);

            blockingChartRowCaptions = new string[6];
            for (int i = 0; i < blockingChartRowCaptions.Length; i++)
                blockingChartRowCaptions[i] = initSettingsColumnCaptions[i + 1];

            blockingChart = new InitiationBlockingChart(initiationAndBlockingChartColumnCaptions, blockingChartRowCaptions, initSettingsColumnHeaderTooltips,
                                                        savedColumnHeaderComments, simulationInitButtonStates, (simulationTab.Width - 30) / 2);
            blockingChart.Location = new Point((simulationTab.Width / 2) + 5, blockingChartLabel.Height + MARGIN_HEIGHT);
            blockingChart.BorderStyle = BorderStyle.None;
            blockingChart.BackgroundColor = this.BackColor;

            chartsTabPage.Controls.Add(blockingChart);

            blockingChart.BringToFront();

            // The tab control sits 2 pixels below the bottom of the signal grid.
            simulationTab.Location = new Point(MARGIN_WIDTH, toolBar.Height + MARGIN_HEIGHT + initSettingsLabel.Height + initSettingsChart.Height + 2);

            // The page area is made as tall as the taller content: the graph panel, or the
            // initiation chart with its label.
            if(simulationGraphPanel.Height <= initiationChartLabel.Height + initiationChart.Height)
                simulationTab.Height = MARGIN_HEIGHT + initiationChartLabel.Height + initiationChart.Height;
            else
                simulationTab.Height = MARGIN_HEIGHT + simulationGraphPanel.Height;
            // The tab strip above the pages takes its own share of the height.
            simulationTab.Height += simulationTab.Font.Height + 2 * MARGIN_HEIGHT;

            this.Controls.Add(simulationTab);
            simulationTab.BringToFront();
        }

        /// <summary>
        /// Places a group box with a multi-line comment field directly under the tab control.
        /// </summary>
        private void createCommentBox()
        {
            commentBox = new GroupBox();
            commentBox.Text = resourceManager.GetString("commentBoxText");
            // The top is one margin below the bottom of the tab control.
            commentBox.Location = new Point(MARGIN_WIDTH, simulationTab.Location.Y + simulationTab.Height + MARGIN_HEIGHT);
            commentBox.ForeColor = Color.Black;
            commentBox.Width = this.Width - (3 * MARGIN_WIDTH);

            commentTextBox = new TextBox();
            commentTextBox.Multiline = true;
            commentTextBox.AcceptsReturn = true;
            commentTextBox.AcceptsTab = true;
            commentTextBox.WordWrap = true;
            commentTextBox.BackColor = Color.FromArgb(240, 240, 240);
            commentTextBox.ScrollBars = ScrollBars.Vertical;
            commentTextBox.Location = new Point(MARGIN_WIDTH, 20);
            // The text field is inset one margin on each side and is 35 pixels high; it scrolls
            // vertically for longer text.
            commentTextBox.Size = new Size(commentBox.Width - (2 * MARGIN_WIDTH), 35);
            commentBox.Controls.Add(commentTextBox);

            // 30 pixels of frame and caption plus the 35-pixel field gives a box height of 65.
            commentBox.Height = (MARGIN_HEIGHT + 20) + commentTextBox.Height;
            this.Controls.Add(commentBox);
        }

        /// <summary>
        /// Reads the fields in exactly the order saveSample writes them, each array preceded by its
        /// length. Exceptions are not caught here, so sample_Click reports them, and any value
        /// already applied before a failure stays on screen.
        /// </summary>
        private void openSampleFile(BinaryReader reader)
        {
            // READ BUILDING BLOCK DATA
            int[] buildingBlockData = new int[reader.ReadInt32()];
            // The shot-number array takes its length from the file, not from the grid's row count.
            for (int i = 0; i < buildingBlockData.Length; i++)
                buildingBlockData[i] = reader.ReadInt32();
            buildingBlocksSettingsChart.setShotNumbers(buildingBlockData);
            // Setting Checked in code does not raise the check box's Click event, so the
            // simulation is re-run once at the end instead.
            allowShotJumpCheckBox.Checked = reader.ReadBoolean();

            // READ INIT AND BLOCK SETTINGS DATA
            bool[][] initSettingsData = new bool[reader.ReadInt32()][];
            // The jagged arrays store each inner array's length before its values, so rows of any
            // length round-trip.
            for (int i = 0; i < initSettingsData.Length; i++)
            {
                initSettingsData[i] = new bool[reader.ReadInt32()];
                for (int j = 0; j < initSettingsData[i].Length; j++)
                    initSettingsData[i][j] = reader.ReadBoolean();
            }
            initSettingsChart.setInitSignalCheckBoxValues(initSettingsData);

            bool[][] blockSettingsData = new bool[reader.ReadInt32()][];
            for (int i = 0; i < blockSettingsData.Length; i++)
            {
                blockSettingsData[i] = new bool[reader.ReadInt32()];
                for (int j = 0; j < blockSettingsData[i].Length; j++)
                    blockSettingsData[i][j] = reader.ReadBoolean();
            }
            initSettingsChart.setBlockSignalCheckBoxValues(blockSettingsData);

            // READ SIMULATION BUTTON DATA
            int simulationInitButtonsLength = reader.ReadInt32();
            // The stored count indexes the six-element button arrays. A count above six throws,
            // and sample_Click catches that and reports it.
            for (int i = 0; i < simulationInitButtonsLength; i++)
            {
                // The states array, the button's Checked value and its colour are set together,
                // keeping the three in step just as a click does.
                simulationInitButtonStates[i] = reader.ReadBoolean();
                simulationInitButtons[i].Checked = simulationInitButtonStates[i];
                if (simulationInitButtons[i].Checked)
                    simulationInitButtons[i].BackColor = simulationButtonCheckedBackColor;
                else
                    simulationInitButtons[i].BackColor = simulationButtonUncheckedBackColor;
            }

            // READ COMMENT TEXT
            commentTextBox.Text = reader.ReadString();


            // Runs only after every field is loaded, so the simulation sees a complete sample. The
            // charts are then given the button states.
            this.valuesChanged(this);
            initiationChart.setSimulationInitButtonStates(simulationInitButtonStates);
            blockingChart.setSimulationInitButtonStates(simulationInitButtonStates);
            this.Invalidate();
        }

        /// <summary>
        /// Writes the shot numbers, the shot-jump flag, the initiation matrix, the blocking matrix,
        /// the six button states and the comment, with each array preceded by its length. With six
        /// buttons the section is the integer 6 followed by six booleans.
        /// </summary>
        private void saveSample(BinaryWriter writer)
        {
            // WRITE BUILDING BLOCK DATA
            int[] buildingBlockData = buildingBlocksSettingsChart.getShotNumbers();
            writer.Write(buildingBlockData.Length);
            for (int i = 0; i < buildingBlockData.Length; i++)
                writer.Write(buildingBlockData[i]);
            writer.Write(allowShotJumpCheckBox.Checked);

            // WRITE INIT AND BLOCK SETTINGS DATA
            bool[][] initSettingsData = initSettingsChart.getInitSignalCheckBoxValues();
            writer.Write(initSettingsData.Length);
            for (int i = 0; i < initSettingsData.Length; i++)
            {
                writer.Write(initSettingsData[i].Length);
                for (int j = 0; j < initSettingsData[i].Length; j++)
                    writer.Write(initSettingsData[i][j]);
            }
            bool[][] blockSettingsData = initSettingsChart.getBlockSignalCheckBoxValues();
            writer.Write(blockSettingsData.Length);
            for (int i = 0; i < blockSettingsData.Length; i++)
            {
                writer.Write(blockSettingsData[i].Length);
                for (int j = 0; j < blockSettingsData[i].Length; j++)
                    writer.Write(blockSettingsData[i][j]);
            }

            // WRITE SIMULATION BUTTON DATA
            writer.Write(simulationInitButtonStates.Length);
            for(int i = 0; i < simulationInitButtonStates.Length; i++)
                writer.Write(simulationInitButtonStates[i]);

             // WRITE COMMENT TEXT
             writer.Write(commentTextBox.Text);
        }

        /// <summary>
        /// Returns true when File.Delete returns normally. File.Delete does not throw for a missing
        /// file, so a file that is already gone also counts as deleted.
        /// </summary>
        private bool deleteSampleFile(string fileName)
        {
            try
            {
                File.Delete(samplesFolder + Path.DirectorySeparatorChar + fileName);
                return true;
            }
            catch (Exception)
            {
                MessageBox.Show(this, resourceManager.GetString("deleteSampleError"),
                                resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                // After a failure, the lists are rebuilt from the folder so they show what is
                // actually on disk.
                setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds both sample lists from the folder contents. It creates the folder first, so
        /// listing it cannot fail for lack of the folder.
        /// </summary>
        private void setSamplesToMenu(ToolStripDropDownButton openSamplesDropDownButton, MenuItem openSamplesMenuItem)
        {
            createSamplesFolder();
            openSamplesDropDownButton.DropDownItems.Clear();
            openSamplesMenuItem.MenuItems.Clear();
            ArrayList samples = getSampleFileNames();

            // With no samples, the Open drop-down, the Open submenu and the Delete item are all
            // disabled.
            if (samples.Count > 0)
            {
                openSamplesDropDownButton.Enabled = true;
                openSamplesMenuItem.Enabled = true;
                deleteMenuItem.Enabled = true;
            }
            else
            {
                openSamplesDropDownButton.Enabled = false;
                openSamplesMenuItem.Enabled = false;
                deleteMenuItem.Enabled = false;
            }

            // Both lists are filled from the same list in the same order, so an index in the
            // drop-down points to the same sample in the submenu; deleteSampleFromDropDown_Click
            // depends on this.
            for (int i = 0; i < samples.Count; i++)
            {
                ToolStripMenuItem stripMenuItem = new ToolStripMenuItem((string)samples[i]);
                stripMenuItem.Click += new EventHandler(sample_Click);
                // Only the toolbar items get the right-click handler that offers deletion.
                stripMenuItem.MouseUp += new MouseEventHandler(this.sampleMenuItem_MouseUp);
                openSamplesDropDownButton.DropDownItems.Add(stripMenuItem);

                MenuItem menuItem = new MenuItem((string)samples[i]);
                menuItem.Click += new EventHandler(sample_Click);
                openSamplesMenuItem.MenuItems.Add(menuItem);
            }
        }

        /// <summary>
        /// Lists every file in the Samples folder as a bare file name, in the order
        /// Directory.GetFiles returns them. An empty folder gives an empty list.
        /// </summary>
        private ArrayList getSampleFileNames()
        {
            string[] folderContent = Directory.GetFiles(samplesFolder);

            ArrayList samples = new ArrayList();
            for (int i = 0; i < folderContent.Length; i++)
            {
                // Keeps only the text after the last directory separator, turning a full path into
                // a file name.
                if (folderContent[i].IndexOf(Path.DirectorySeparatorChar) >= 0)
                    folderContent[i] = folderContent[i].Substring(folderContent[i].LastIndexOf(Path.DirectorySeparatorChar) + 1);
                samples.Add(folderContent[i]);
            }

            return samples;
        }

        private void showAboutDialog(string title)
        {
            MessageBox.Show(this, resourceManager.GetString("startTextLine1") + Environment.NewLine +
                                  resourceManager.GetString("startTextLine2") + Assembly.GetAssembly(this.GetType()).GetName().Version.ToString() + Environment.NewLine +
                                  resourceManager.GetString("startTextLine3") + Environment.NewLine + Environment.NewLine +
                                  resourceManager.GetString("startTextLine4") + Environment.NewLine +
                                  resourceManager.GetString("startTextLine5") + Environment.NewLine +
                                  resourceManager.GetString("startTextLine6") + Environment.NewLine + Environment.NewLine +
                                  resourceManager.GetString("startTextLine7") + Environment.NewLine +
                                  resourceManager.GetString("startTextLine8") + Environment.NewLine +
                                  resourceManager.GetString("startTextLine9") + Environment.NewLine +
                                  resourceManager.GetString("startTextLine10") + Environment.NewLine +
                                  resourceManager.GetString("startTextLine11"), title);
        }

        /// <summary>
        /// Always returns a six-element array. If the file is missing or shorter than six strings,
        /// the exception is swallowed; entries read before it keep their text and the rest stay
        /// null.
        /// </summary>
        private string[] getSavedColumnHeaderComments()
        {
            FileStream fileStream = null;
            BinaryReader reader = null;
            string[] savedColumnHeaderComments = new string[6];

            try
            {
                // Creating the folder first means the open can fail only when the file itself is
                // missing.
                createSavedSettingsFolder();
                fileStream = File.OpenRead(savedSettingsFolder + Path.DirectorySeparatorChar + savedCommentsFile);
                reader = new BinaryReader(fileStream);

                // ReadString reads each length-prefixed string in the order
                // saveColumnHeaderComments wrote them.
                for (int i = 0; i < 6; i++)
                {
                    string s = reader.ReadString();
                    if (s != null)
                        savedColumnHeaderComments[i] = s;
                    else
                        savedColumnHeaderComments[i] = "";
                }
                // Streams are closed on both paths. On failure the catch block closes whatever was
                // opened.
                reader.Close();
                fileStream.Close();
            }
            catch
            {
                if (reader != null)
                    reader.Close();
                if (fileStream != null)
                    fileStream.Close();
            }

            return savedColumnHeaderComments;
        }

        /// <summary>
        /// Saves, for each signal column 1 to 6, the part of the grid header that follows its fixed
        /// caption. For a caption of 5 characters and a header of 12, the last 7 characters are
        /// written. Any failure is ignored and leaves the previous file as it was or partly
        /// written.
        /// </summary>
        private void saveColumnHeaderComments()
        {
            FileStream fileStream = null;
            BinaryWriter writer = null;

            try
            {
                createSavedSettingsFolder();
                fileStream = File.OpenWrite(savedSettingsFolder + Path.DirectorySeparatorChar + savedCommentsFile);
                writer = new BinaryWriter(fileStream);

                for (int i = 0; i < 6; i++)
                    writer.Write(initSettingsChart.Columns[i + 1].HeaderText.Substring(initSettingsColumnCaptions[i + 1].Length));
                writer.Close();
                fileStream.Close();
            }
            catch
            {
                if (writer != null)
                    writer.Close();
                if (fileStream != null)
                    fileStream.Close();
            }
        }

        /// <summary>
        /// Creates the Samples folder when it is missing; a folder that already exists is left
        /// untouched.
        /// </summary>
        private void createSamplesFolder()
        {
            if (!Directory.Exists(samplesFolder))
            {
                Directory.CreateDirectory(samplesFolder);
            }
        }

        /// <summary>
        /// Creates the SavedSettings folder when it is missing, before the comments file is opened.
        /// </summary>
        private void createSavedSettingsFolder()
        {
            if (!Directory.Exists(savedSettingsFolder))
            {
                Directory.CreateDirectory(savedSettingsFolder);
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "MainForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The header comments are written each time the form is disposed, so they are available to
        /// the next start.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            saveColumnHeaderComments();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears the current cell of all four grids, so that no cell appears selected when the
        /// window opens. Then shows the start dialog with an empty caption.
        /// </summary>
        private void MainForm_Shown(object sender, System.EventArgs e)
        {
            this.buildingBlocksSettingsChart.CurrentCell = null;
            this.initSettingsChart.CurrentCell = null;
            this.initiationChart.CurrentCell = null;
            this.blockingChart.CurrentCell = null;
            showAboutDialog("");
        }

        /// <summary>
        /// Centres the window on the working area, or pins it to the left and top edges when the
        /// screen is too small. For example, on 1920 x 1040 with a 700-pixel form: X = 960 - 370 =
        /// 590 and Y = 520 - 350 = 170.
        /// </summary>
        private void Form_Load(object sender, EventArgs e)
        {
            Point p = new Point();
            // Half of MAX_WINDOW_WIDTH centres a window of full width horizontally.
            if (Screen.GetWorkingArea(this).Width > MAX_WINDOW_WIDTH)
                p.X = Screen.GetWorkingArea(this).Width / 2 - MAX_WINDOW_WIDTH / 2;
            else
                p.X = 0;

            // The constructor sets Height to maxWindowHeight, so the first branch applies only if
            // the height was reduced afterwards. In that case the actual height is centred.
            if (this.Height < maxWindowHeight)
                p.Y = Screen.GetWorkingArea(this).Height / 2 - this.Height / 2;
            else
            {
                // When the full height does not fit the working area, the window is placed at the
                // top edge.
                if (Screen.GetWorkingArea(this).Height > maxWindowHeight)
                    p.Y = Screen.GetWorkingArea(this).Height / 2 - maxWindowHeight / 2;
                else
                    p.Y = 0;
            }

            this.Location = p;
        }

        /// <summary>
        /// Shows the signal column's tooltip above the button's current text. The fallback to text
        /// alone covers a sender that is not one of the six buttons.
        /// </summary>
        private void simulationInitButton_MouseEnter(object sender, System.EventArgs e)
        {
            int tooltipIndex = -1;
            for (int i = 0; i < simulationInitButtons.Length; i++)
                if (simulationInitButtons[i].Equals((CheckBox)sender))
                {
                    tooltipIndex = i;
                    break;
                }

            if (tooltipIndex >= 0)
                simulationInitButtonsToolTip.SetToolTip((CheckBox)sender, initSettingsColumnHeaderTooltips[tooltipIndex] + "\n" + ((CheckBox)sender).Text);
            else
                simulationInitButtonsToolTip.SetToolTip((CheckBox)sender, ((CheckBox)sender).Text);
        }

        /// <summary>
        /// Clears the tooltip so it is built again from the current text the next time the mouse
        /// enters.
        /// </summary>
        private void simulationInitButton_MouseLeave(object sender, System.EventArgs e)
        {
            simulationInitButtonsToolTip.SetToolTip((CheckBox)sender, "");
        }

        /// <summary>
        /// Remembers which drop-down sample was right-clicked and opens the delete context menu
        /// near it. The position is worked out by hand from item sizes.
        /// </summary>
        private void sampleMenuItem_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                openSamplesButtonIndexInToolbar = toolBar.Items.IndexOf(openSamplesDropDownButton);
                sampleMenuItemSelectedToBeRemoved = ((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).DropDownItems.IndexOf((ToolStripMenuItem)sender);

                int cursorX = 0;
                for (int i = 0; i < openSamplesButtonIndexInToolbar; i++)
                    cursorX += toolBar.Items[i].Width;
                // X is the summed width of the toolbar items before the drop-down button, plus the
                // mouse offset and one margin. With 50 pixels of items before it and e.X = 12, X =
                // 72.
                cursorX = cursorX + e.X + MARGIN_WIDTH;
                // Y is the button height plus the item index times one item's height plus the
                // mouse offset. Index 2 with 22-pixel items, a 25-pixel button and e.Y = 8 gives
                // 25 + 44 + 8 = 77.
                int cursorY = toolBar.Items[openSamplesButtonIndexInToolbar].Height + (sampleMenuItemSelectedToBeRemoved * ((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).DropDownItems[sampleMenuItemSelectedToBeRemoved].Height) + e.Y;

                deleteSampleContextMenu.Show(this, new Point(cursorX, cursorY));
            }
        }

        /// <summary>
        /// A CheckBox toggles its Checked value before raising Click, so the value read here is
        /// already the new one. new_Click also calls this handler, passing null event arguments.
        /// </summary>
        private void simulationInitButton_Click(object sender, EventArgs e)
        {
            CheckBox b = (CheckBox)sender;
            if (b.Checked)
                b.BackColor = simulationButtonCheckedBackColor;
            else
                b.BackColor = simulationButtonUncheckedBackColor;

            // Copies all six states into the shared array in place rather than replacing it,
            // because the graph panel and charts hold this same instance.
            for (int i = 0; i < simulationInitButtonStates.Length; i++)
                simulationInitButtonStates[i] = simulationInitButtons[i].Checked;

            this.valuesChanged(this);
            initiationChart.setSimulationInitButtonStates(simulationInitButtonStates);
            blockingChart.setSimulationInitButtonStates(simulationInitButtonStates);
        }

        /// <summary>
        /// Opens the sample named by the clicked item. Both the classic submenu and the toolbar
        /// drop-down route here; any other sender is ignored.
        /// </summary>
        private void sample_Click(object sender, EventArgs e)
        {
            string name = null;
            if (sender is MenuItem)
                name = ((MenuItem)sender).Text;
            else
                if (sender is ToolStripMenuItem)
                    name = ((ToolStripMenuItem)sender).Text;
                else return;

            FileStream fileStream = null;
            BinaryReader reader = null;

            try
            {
                // The name is the item text, which setSamplesToMenu took from the file name.
                fileStream = File.OpenRead(samplesFolder + Path.DirectorySeparatorChar + name);
                reader = new BinaryReader(fileStream);
                openSampleFile(reader);
                reader.Close();
                fileStream.Close();
                // Recorded only after the whole file has been read, so a failed read keeps the
                // previous default save name.
                lastOpenedSampleName = name;
            }
            catch (Exception)
            {
                MessageBox.Show(this, resourceManager.GetString("openSamplesError"),
                                resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                if (reader != null)
                    reader.Close();
                if (fileStream != null)
                    fileStream.Close();
                // The lists are rebuilt after a failure, which drops entries for files that no
                // longer exist.
                setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);
            }
        }

        /// <summary>
        /// Opens the delete dialog with the current file names and the folder. It is anchored at
        /// the top centre of the form in screen coordinates, and afterwards the lists are rebuilt
        /// whatever the dialog did.
        /// </summary>
        private void deleteSampleMenuItem_Click(object sender, EventArgs e)
        {
            DeleteSampleDialog deleteSampleDialog = new DeleteSampleDialog(getSampleFileNames(), samplesFolder, this.PointToScreen(new Point(this.Width / 2, toolBar.Height + MARGIN_HEIGHT)));
            deleteSampleDialog.ShowDialog(this);
            setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);
        }

        /// <summary>
        /// Deletes the sample chosen by the last right-click after a yes/no confirmation, then
        /// removes it from both lists without re-reading the folder. Any exception is swallowed.
        /// </summary>
        private void deleteSampleFromDropDown_Click(object sender, EventArgs e)
        {
            try
            {
                if (openSamplesButtonIndexInToolbar >= 0 && sampleMenuItemSelectedToBeRemoved >= 0)
                {
                    // The file name comes from ToString of the drop-down item, which for a
                    // ToolStripItem gives its text, the sample's file name.
                    string deleteFileName = ((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).DropDownItems[sampleMenuItemSelectedToBeRemoved].ToString();

                    DialogResult dialogResult = MessageBox.Show(this, resourceManager.GetString("confirmSampleFileDeleteText") + " '" + deleteFileName + "'" + resourceManager.GetString("questionMark"),
                                  resourceManager.GetString("confirmSampleFileDeleteCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    // The list item is removed only when deleteSampleFile deleted the file.
                    if (dialogResult == DialogResult.Yes && deleteSampleFile(deleteFileName))
                    {
                        ((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).DropDownItems.RemoveAt(sampleMenuItemSelectedToBeRemoved);
                        if (((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).DropDownItems.Count == 0)
                        {
                            ((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).HideDropDown();
                            ((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).Enabled = false;
                        }
                        // The same index is removed from the classic submenu, since both lists
                        // were filled in the same order.
                        openSamplesMenuItem.MenuItems.RemoveAt(sampleMenuItemSelectedToBeRemoved);
                        // Once the last sample is gone, Open and Delete in the File menu are
                        // disabled, just as the drop-down was above.
                        if (openSamplesMenuItem.MenuItems.Count == 0)
                        {
                            openSamplesMenuItem.Enabled = false;
                            deleteMenuItem.Enabled = false;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Asks for a name until it is either new or confirmed for overwrite, then writes the
        /// sample. Cancel or a blank name ends without writing.
        /// </summary>
        private void saveSample_Click(object sender, EventArgs e)
        {
            createSamplesFolder();
            SaveSampleDialog saveSampleDialog = null;

            bool overwriteConfirmed = false;
            do
            {
                saveSampleDialog = new SaveSampleDialog(lastOpenedSampleName, this.PointToScreen(new Point(this.Width / 2, toolBar.Height + MARGIN_HEIGHT)));
                saveSampleDialog.ShowDialog(this);

                if (saveSampleDialog.Canceled || saveSampleDialog.FileName == null || saveSampleDialog.FileName.Trim().Equals(""))
                {
                    return;
                }
                ArrayList sampleFileNames = getSampleFileNames();
                // The exact name is compared with the existing file names. Answering No shows the
                // name dialog again, pre-filled with lastOpenedSampleName.
                if (sampleFileNames.Contains(saveSampleDialog.FileName))
                {
                    if (MessageBox.Show(this, "'" + saveSampleDialog.FileName + "' " + resourceManager.GetString("sampleAlreadyExistsConfirmation1") + "\n" +
                                                         resourceManager.GetString("sampleAlreadyExistsConfirmation2"),
                                        resourceManager.GetString("saveSampleDialogTitle"), MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                        overwriteConfirmed = true;
                }
                else
                    overwriteConfirmed = true;
            } while (!overwriteConfirmed);

            FileStream fileStream = null;
            BinaryWriter writer = null;

            try
            {
                fileStream = File.OpenWrite(samplesFolder + Path.DirectorySeparatorChar + saveSampleDialog.FileName);
                writer = new BinaryWriter(fileStream);
                saveSample(writer);
                writer.Close();
                fileStream.Close();
                lastOpenedSampleName = saveSampleDialog.FileName;
                // The lists are rebuilt so that a newly created sample appears in both.
                setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);
            }
            catch (Exception)
            {

                MessageBox.Show(this, resourceManager.GetString("saveSampleError"),
                                resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                if (writer != null)
                    writer.Close();
                if (fileStream != null)
                    fileStream.Close();
                setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);
            }
        }

        /// <summary>
        /// Click fires after the box toggles, so the simulation sees the new value.
        /// </summary>
        private void allowShotJump_Click(object sender, EventArgs e)
        {
            this.valuesChanged(this);
        }

        /// <summary>
        /// Resets every input to its default. Each button is routed through its click handler,
        /// which also resets its colour and the shared states array.
        /// </summary>
        private void new_Click(object sender, EventArgs e)
        {
            buildingBlocksSettingsChart.clear();
            initSettingsChart.clear();

            for (int i = 0; i < simulationInitButtons.Length; i++)
            {
                simulationInitButtons[i].Checked = false;
                simulationInitButton_Click(simulationInitButtons[i], null);
            }
            // Setting Checked here does not raise Click, so the final valuesChanged call is what
            // brings this value and the cleared grids into the simulation.
            allowShotJumpCheckBox.Checked = true;

            commentTextBox.Text = "";

            this.valuesChanged(this);
        }

        /// <summary>
        /// Prints the whole document to a printer chosen in the dialog; page ranges, selection and
        /// printing to a file are turned off. Cancelling returns after restoring the cursor.
        /// </summary>
        private void print_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // Resetting the counter also happens in the BeginPrint handler, so each job starts at
            // section 0.
            printCounter = 0;

            try
            {
                PrintDialog printDialog = new PrintDialog();
                printDialog.AllowCurrentPage = false;
                printDialog.AllowPrintToFile = false;
                printDialog.AllowSelection = false;
                printDialog.AllowSomePages = false;
                printDialog.PrintToFile = false;
                printDialog.ShowHelp = false;
                printDialog.ShowNetwork = false;
                printDialog.UseEXDialog = true;
                printDialog.Document = printDocument;

                if (printDialog.ShowDialog() != DialogResult.OK)
                {
                    Cursor = Cursors.Default;
                    return;
                }

                this.printDocument.DocumentName = resourceManager.GetString("title");
                this.printDocument.PrinterSettings = printDialog.PrinterSettings;
                // Mono's print preview leaves its preview controller on the document, which would
                // keep a later print from reaching the printer.
                this.printDocument.PrintController = new StandardPrintController();
                this.printDocument.Print();
            }
            catch
            {
                // Any failure while showing the dialog or printing is reported as one error with a
                // hint to check the printer settings.
                MessageBox.Show(resourceManager.GetString("printError") + "\n" + resourceManager.GetString("checkPrinterSettings"),
                    resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The preview is opened at the form's size and renders the same PrintPage sequence as a
        /// real print. The dialog is disposed once it closes.
        /// </summary>
        private void printPreview_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            printCounter = 0;

            try
            {
                PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();
                printPreviewDialog.Width = this.Width;
                printPreviewDialog.Height = this.Height;
                printPreviewDialog.Document = printDocument;

                printPreviewDialog.ShowDialog(this);
                printPreviewDialog.Dispose();
            }
            catch
            {
                MessageBox.Show(resourceManager.GetString("printPreviewError") + "\n" + resourceManager.GetString("checkPrinterSettings"),
                    resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

            Cursor = Cursors.Default;
        }

        private void exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Keeps the menu check mark and the form's TopMost setting in step, switching both
        /// together.
        /// </summary>
        private void alwaysOnTop_Click(object sender, EventArgs e)
        {
            if (alwaysOnTopMenuItem.Checked)
            {
                alwaysOnTopMenuItem.Checked = false;
                this.TopMost = false;
            }
            else
            {
                alwaysOnTopMenuItem.Checked = true;
                this.TopMost = true;
            }
        }

        /// <summary>
        /// Opens the getting-started dialog modelessly, passing the settings folder and the
        /// working-area size as a point.
        /// </summary>
        private void gettingStarted_Click(object sender, EventArgs e)
        {
            GettingStartedDialog gettingStartedDialog = new GettingStartedDialog(savedSettingsFolder,
                new Point(Screen.GetWorkingArea(this).Width, Screen.GetWorkingArea(this).Height));
            gettingStartedDialog.Show();
        }

        /// <summary>
        /// Opens the documentation file given on the command line at the given page, or at page 1
        /// when none was given. If starting the reader fails, the path is opened directly; only if
        /// that fails too is an error shown.
        /// </summary>
        private void darrecDoc_Click(object sender, EventArgs e)
        {
            if (darrecDocPath != null)
            {
                try
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = "AcroRd32.exe";
                    // Quotes are stripped from the page and the path so neither can close the
                    // quoted arguments early. Page 5 and file doc.pdf give: /A "page=5" "doc.pdf".
                    if (darrecDocPageNumber != null)
                        startInfo.Arguments = "/A \"page=" + darrecDocPageNumber.Replace("\"", "") + "\" \"" + darrecDocPath.Replace("\"", "") + "\"";
                    else
                        startInfo.Arguments = "/A \"page=1\" \"" + darrecDocPath.Replace("\"", "") + "\"";
                    Process.Start(startInfo);
                }
                catch (Exception)
                {
                    try
                    {
                        // Second attempt: the path itself is passed to Process.Start, leaving the
                        // choice of program to the system.
                        Process.Start(darrecDocPath);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(this, resourceManager.GetString("darrecDocOpenFailed"),
                            resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the same start text as at launch, this time with a caption.
        /// </summary>
        private void about_Click(object sender, EventArgs e)
        {
            this.showAboutDialog(resourceManager.GetString("aboutDialogTitle"));
        }

        /// <summary>
        /// The one place that re-runs the simulation. The graph panel gets every input; the
        /// initiation chart gets the shot numbers with the initiation matrix; the blocking chart
        /// gets the shot numbers with the blocking matrix. It needs all these controls to exist,
        /// which is why the constructor calls it last.
        /// </summary>
        private void valuesChanged(object source)
        {
            simulationGraphPanel.simulate(buildingBlocksSettingsChart.getShotNumbers(),
                initSettingsChart.getInitSignalCheckBoxValues(), initSettingsChart.getBlockSignalCheckBoxValues(),
                allowShotJumpCheckBox.Checked, simulationInitButtonStates);

            initiationChart.simulate(buildingBlocksSettingsChart.getShotNumbers(), initSettingsChart.getInitSignalCheckBoxValues());
            blockingChart.simulate(buildingBlocksSettingsChart.getShotNumbers(), initSettingsChart.getBlockSignalCheckBoxValues());
        }

        /// <summary>
        /// columnHeaders holds one text per simulation button, in button order. Each button gets
        /// the new text with the same fit-based alignment used at creation, and both result charts
        /// get the texts as row captions.
        /// </summary>
        private void initSettingsChart_columnHeaderTextChanged(object source, string[] columnHeaders)
        {
            for (int i = 0; i < columnHeaders.Length; i++)
            {
                Graphics g = this.CreateGraphics();
                SizeF size = g.MeasureString(columnHeaders[i], this.Font);
                g.Dispose();
                if (size.Width > simulationInitButtons[i].Width)
                    simulationInitButtons[i].TextAlign = ContentAlignment.MiddleLeft;
                else
                    simulationInitButtons[i].TextAlign = ContentAlignment.MiddleCenter;
                simulationInitButtons[i].Text = columnHeaders[i];
            }

            initiationChart.RowCaptions = columnHeaders;
            blockingChart.RowCaptions = columnHeaders;
        }

        /// <summary>
        /// Each call draws one page, passing down the sections by printCounter: 0 the
        /// building-block grid with the main caption, 1 the signal grid, 2 the shot-jump line, 3
        /// the simulation buttons and graph, 4 the initiation chart, 5 the blocking chart, 6 the
        /// comment. Once a section finishes, the next one is tried on the same page. A section that
        /// does not fit sets HasMorePages and returns, so the next page retries it from the top
        /// margin.
        /// </summary>
        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            float y = e.MarginBounds.Top;
            // For Mono's printer, not its preview: its DrawString takes points whatever the
            // PageUnit and drops a text drawn into a rectangle, while lines follow the PageUnit.
            // Points scaled to 1/100 inch make texts and lines meet, with fonts at 72%. The
            // printer keeps one Graphics for all pages, so the scale is set, not multiplied.
            if (Type.GetType("Mono.Runtime") != null && !printDocument.PrintController.IsPreview)
            {
                e.Graphics.PageUnit = GraphicsUnit.Point;
                e.Graphics.Transform = new System.Drawing.Drawing2D.Matrix(0.72f, 0, 0, 0.72f, 0, 0);
            }

            // Section 0: the caption is drawn only while the grid printer does not yet exist, so a
            // continuation page resumes the grid without a second caption.
            if (printCounter == 0)
            {
                if (!printerInited)
                {
                    // Requires room for the caption, its 30-pixel gap and half the grid height. If
                    // at least half the grid fits it is started here, and the grid printer carries
                    // the rest to later pages.
                    float captionHeight = e.Graphics.MeasureString(resourceManager.GetString("printCaption1"), new Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point)).Height + 30;
                    if (e.MarginBounds.Bottom - y < captionHeight + (buildingBlocksSettingsChart.Height / 2))
                    {
                        e.HasMorePages = true;
                        return;
                    }

                    e.Graphics.DrawString(resourceManager.GetString("printCaption1"), new Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point),
                        new SolidBrush(Color.Black), new Point(e.MarginBounds.Left, (int)y));
                    y = y + captionHeight;

                    dataGridViewPrinter = new DataGridViewPrinter(this.buildingBlocksSettingsChart, printDocument, false, true, "AR sequence",
                                                                  new Font("Tahoma", 12, FontStyle.Bold, GraphicsUnit.Point),
                                                                  Color.Black, false, buildingBlockSettingsRowCaptions, buildingBlockSettingsColumnCaptions);
                    printerInited = true;
                }

                // The grid printer is told where to start on this page: below the caption on the
                // first page, or at the top margin on a continuation page.
                dataGridViewPrinter.CurrentY = y;

                if (e.MarginBounds.Bottom - y < buildingBlocksSettingsChart.Height / 2)
                {
                    e.HasMorePages = true;
                    return;
                }

                // True means the grid did not finish on this page. printCounter stays unchanged,
                // so no later section runs on this page and the next page continues this grid.
                bool more = dataGridViewPrinter.drawDataGridView(e.Graphics);
                if (more == true)
                    e.HasMorePages = true;
                else
                {
                    printCounter++;
                    y = dataGridViewPrinter.CurrentY + SPACE_BETWEEN_PRINT_CONTROLS;
                    printerInited = false;
                }
            }


            // Section 1: the signal grid follows under the same rules.
            if (printCounter == 1)
            {
                if (!printerInited)
                {
                    // These captions are read from the live column headers, so any comments typed
                    // into the headers are printed as well.
                    string[] rowCaptions = new string[initSettingsColumnCaptions.Length];
                    for (int i = 0; i < rowCaptions.Length; i++)
                        rowCaptions[i] = initSettingsChart.Columns[i].HeaderText;

                    dataGridViewPrinter = new DataGridViewPrinter(this.initSettingsChart, printDocument, false, true, "Signals to initiate or block sequence inputs",
                                                                  new Font("Tahoma", 12, FontStyle.Bold, GraphicsUnit.Point),
                                                                  Color.Black, false, initSettingsRowCaptions, rowCaptions);
                    printerInited = true;
                }

                dataGridViewPrinter.CurrentY = y;

                if (e.MarginBounds.Bottom - y < initSettingsChart.Height / 2)
                {
                    e.HasMorePages = true;
                    return;
                }

                bool more = dataGridViewPrinter.drawDataGridView(e.Graphics);
                if (more == true)
                    e.HasMorePages = true;
                else
                {
                    printCounter++;
                    y = dataGridViewPrinter.CurrentY + SPACE_BETWEEN_PRINT_CONTROLS;
                    printerInited = false;
                }
            }


            // Section 2: one line drawn at the check box's screen height, made of a checked or
            // unchecked icon with the text 5 pixels to its right. It is never split across pages.
            if (printCounter == 2)
            {
                if (e.MarginBounds.Bottom - y < allowShotJumpCheckBox.Height)
                {
                    e.HasMorePages = true;
                    return;
                }

                if (allowShotJumpCheckBox.Checked)
                {
                    Image img = (Image)resourceManager.GetObject("checkedIcon");
                    e.Graphics.DrawImage(img, (float)e.MarginBounds.Left, y);
                    e.Graphics.DrawString(allowShotJumpCheckBox.Text, allowShotJumpCheckBox.Font,
                                          new SolidBrush(allowShotJumpCheckBox.ForeColor), e.MarginBounds.Left + img.Width + 5, y, new StringFormat());
                }
                else
                {
                    Image img = (Image)resourceManager.GetObject("uncheckedIcon");
                    e.Graphics.DrawImage(img, (float)e.MarginBounds.Left, y);
                    e.Graphics.DrawString(allowShotJumpCheckBox.Text, allowShotJumpCheckBox.Font,
                                          new SolidBrush(allowShotJumpCheckBox.ForeColor), e.MarginBounds.Left + img.Width + 5, y, new StringFormat());
                }

                printCounter++;
                y = y + allowShotJumpCheckBox.Height + SPACE_BETWEEN_PRINT_CONTROLS;
                printerInited = false;
            }


            // Section 3: the caption, button column and graph must fit on one page together,
            // because the graph is drawn as one image.
            if (printCounter == 3)
            {
                float captionHeight = e.Graphics.MeasureString(resourceManager.GetString("printCaption2"), new Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point)).Height + 30;
                if (e.MarginBounds.Bottom - y < captionHeight + simulationGraphPanel.Height)
                {
                    e.HasMorePages = true;
                    return;
                }

                e.Graphics.DrawString(resourceManager.GetString("printCaption2"), new Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point),
                  new SolidBrush(Color.Black), new Point(e.MarginBounds.Left, (int)y));
                y = y + captionHeight;

                if (e.MarginBounds.Bottom - y < simulationGraphPanel.Height)
                {
                    e.HasMorePages = true;
                    return;
                }

                // The buttons are painted by hand at the same 5-pixel spacing used on screen. Each
                // gets a frame in its checked or normal state, filled with its own back colour
                // (green when checked, gray when not) and inset by 1 pixel.
                int simulationButtonWidth = 0;
                StringFormat stringFormat = new StringFormat();
                for (int i = 0; i < simulationInitButtons.Length; i++)
                {
                    simulationButtonWidth = simulationInitButtons[i].Width;
                    if (simulationInitButtons[i].Checked)
                    {
                        ControlPaint.DrawButton(e.Graphics, e.MarginBounds.Left, (int)(y + (i * (simulationInitButtons[i].Height + 5))),
                                            simulationInitButtons[i].Width, simulationInitButtons[i].Height, ButtonState.Checked);
                    }
                    else
                    {
                        ControlPaint.DrawButton(e.Graphics, e.MarginBounds.Left, (int)(y + (i * (simulationInitButtons[i].Height + 5))),
                                            simulationInitButtons[i].Width, simulationInitButtons[i].Height, ButtonState.Normal);
                    }

                    e.Graphics.FillRectangle(new SolidBrush(simulationInitButtons[i].BackColor), e.MarginBounds.Left + 1,
                        (int)(y + (i * (simulationInitButtons[i].Height + 5))) + 1, simulationInitButtons[i].Width - 2, simulationInitButtons[i].Height - 2);

                    SizeF stringSize = e.Graphics.MeasureString(simulationInitButtons[i].Text, simulationInitButtons[i].Font);

                    // The text rectangle is centred vertically on the button. As on screen, text
                    // wider than the button starts at the left edge; otherwise it is centred.
                    RectangleF rect = new RectangleF(e.MarginBounds.Left, (int)(y + (i * (simulationInitButtons[i].Height + 5))) + (simulationInitButtons[i].Height / 2 - stringSize.Height / 2), simulationInitButtons[i].Width, stringSize.Height);
                    if (stringSize.Width > simulationInitButtons[i].Width)
                        stringFormat.Alignment = StringAlignment.Near;
                    else
                        stringFormat.Alignment = StringAlignment.Center;
                    e.Graphics.DrawString(simulationInitButtons[i].Text, simulationInitButtons[i].Font,
                                          new SolidBrush(simulationInitButtons[i].ForeColor), rect, stringFormat);
                }

                // The graph panel is captured through DrawToBitmap at its screen size and drawn
                // one margin to the right of the buttons, level with the first one.
                Bitmap bitmap = new Bitmap(simulationGraphPanel.Width, simulationGraphPanel.Height);
                simulationGraphPanel.DrawToBitmap(bitmap, new Rectangle(0, 0, simulationGraphPanel.Width, simulationGraphPanel.Height));
                e.Graphics.DrawImage(bitmap, (float)(e.MarginBounds.Left + simulationInitButtons[0].Width + MARGIN_WIDTH), y);
                bitmap.Dispose();

                printCounter++;
                y = y + simulationGraphPanel.Height + SPACE_BETWEEN_PRINT_CONTROLS;
            }

            // Sections 4 and 5 print the initiation and blocking charts with the same half-height
            // fit rule as the grids. Their rows are the captions stored when the tabs were built.
            if (printCounter == 4)
            {
                if (!printerInited)
                {
                    dataGridViewPrinter = new DataGridViewPrinter(this.initiationChart, printDocument, false, true, "Initiation chart",
                                                                  new Font("Tahoma", 12, FontStyle.Bold, GraphicsUnit.Point),
                                                                  Color.Black, false, initiationChartRowCaptions, initiationAndBlockingChartColumnCaptions);
                    printerInited = true;
                }

                dataGridViewPrinter.CurrentY = y;

                if (e.MarginBounds.Bottom - y < initiationChart.Height / 2)
                {
                    e.HasMorePages = true;
                    return;
                }

                bool more = dataGridViewPrinter.drawDataGridView(e.Graphics);
                if (more == true)
                    e.HasMorePages = true;
                else
                {
                    printCounter++;
                    y = dataGridViewPrinter.CurrentY + SPACE_BETWEEN_PRINT_CONTROLS;
                    printerInited = false;
                }
            }


            if (printCounter == 5)
            {
                if (!printerInited)
                {
                    dataGridViewPrinter = new DataGridViewPrinter(this.blockingChart, printDocument, false, true, "Blocking chart",
                                                                  new Font("Tahoma", 12, FontStyle.Bold, GraphicsUnit.Point),
                                                                  Color.Black, false, blockingChartRowCaptions, initiationAndBlockingChartColumnCaptions);
                    printerInited = true;
                }

                dataGridViewPrinter.CurrentY = y;

                if (e.MarginBounds.Bottom - y < blockingChart.Height / 2)
                {                  
                    e.HasMorePages = true;
                    return;
                }

                bool more = dataGridViewPrinter.drawDataGridView(e.Graphics);
                if (more == true)
                    e.HasMorePages = true;
                else
                {
                    printCounter++;
                    // After the blocking chart, 100 units are left before the comment section
                    // instead of SPACE_BETWEEN_PRINT_CONTROLS.
                    y = dataGridViewPrinter.CurrentY + 100;
                    printerInited = false;
                }
            }


            // Section 6: the caption needs room for itself plus one section gap. The comment
            // printer is created once with the starting y and then continues the text across as
            // many pages as it needs.
            if (printCounter == 6)
            {
                if (!printerInited)
                {
                    float captionHeight = e.Graphics.MeasureString(resourceManager.GetString("printCaption3"), new Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point)).Height + 30;
                    if (e.MarginBounds.Bottom - y < captionHeight + SPACE_BETWEEN_PRINT_CONTROLS)
                    {
                        e.HasMorePages = true;
                        return;
                    }
                    e.Graphics.DrawString(resourceManager.GetString("printCaption3"), new Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point),
                         new SolidBrush(Color.Black), new Point(e.MarginBounds.Left, (int)y));
                    y = y + captionHeight;

                    textBoxPrinter = new TextBoxPrinter(commentTextBox, printDocument, y);
                    printerInited = true;
                }

                // When Print reports no more text, HasMorePages keeps its default of false and the
                // job ends.
                bool more = textBoxPrinter.Print(e.Graphics);
                if (more == true)
                    e.HasMorePages = true;
                else
                {
                    printCounter++;
                    printerInited = false;
                }   
            }
        }


        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Visual styles and text rendering must be set before the first window is created;
            // then the form runs with the raw command-line arguments.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args));
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Close();
        }
    }
}
