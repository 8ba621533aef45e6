/*
 * Shows a read-only scrollable help text in a fixed-size top-most window, with title, icon, button
 * caption and text from the assembly's resource table and the saved settings folder appended to
 * the text. The Load handler places the window in the given screen area, and the single button
 * closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;


namespace AutoReclosingHelp
{
	/// <summary>
	/// Modeless window that tells how to use the tool.
	/// </summary>
	public class GettingStartedDialog : System.Windows.Forms.Form
	{
		private System.Resources.ResourceManager resourceManager;
		private System.Windows.Forms.TextBox gettingStartedTextBox;
		private System.Windows.Forms.Button closeButton;
		/// <summary>
		/// Read only by the Load handler; X is a width and Y a height, not a position.
		/// </summary>
		private System.Drawing.Point screenSize;

		/// <summary>
		/// screenSize is the width and height of the working area the window is placed in.
		/// </summary>
		public GettingStartedDialog(string savedSettingsFolder, Point screenSize)
		{
			this.InitializeComponent();

			this.screenSize = screenSize;

			resourceManager = new ResourceManager("AutoReclosingHelp.Dyn_AutoReclosingHelp",
				System.Reflection.Assembly.GetExecutingAssembly());
			this.Icon = (Icon)resourceManager.GetObject("PCM_Icon");
			this.Text = resourceManager.GetString("gettingStartedDialogTitle");

			this.Load += new System.EventHandler(this.gettingStartedDialog_Load);

			this.closeButton.Text = resourceManager.GetString("okButtonText");
			// The folder path follows the resource text directly, with nothing put between them
			// here.
			this.gettingStartedTextBox.Text = resourceManager.GetString("gettingStartedText") + savedSettingsFolder;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.gettingStartedTextBox = new System.Windows.Forms.TextBox();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// gettingStartedTextBox
			// 
			this.gettingStartedTextBox.Location = new System.Drawing.Point(12, 12);
			this.gettingStartedTextBox.Multiline = true;
			this.gettingStartedTextBox.Name = "gettingStartedTextBox";
			this.gettingStartedTextBox.ReadOnly = true;
			this.gettingStartedTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.gettingStartedTextBox.Size = new System.Drawing.Size(456, 240);
			this.gettingStartedTextBox.TabIndex = 1;
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(393, 262);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 23);
			this.closeButton.TabIndex = 0;
			this.closeButton.UseVisualStyleBackColor = true;
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// GettingStartedDialog
			// 
			this.ClientSize = new System.Drawing.Size(480, 297);
			this.Controls.Add(this.gettingStartedTextBox);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GettingStartedDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// StartPosition is Manual, so this position is the one used. Example: an area 1920 by 1040
		/// and a window 486 by 326 give (717, 357).
		/// </summary>
		private void gettingStartedDialog_Load(object sender, System.EventArgs e)
		{
			// Centres the window in the given screen size, keeping it inside when it is larger.
			this.Location = new Point(Math.Max(0, (this.screenSize.X - this.Width) / 2), Math.Max(0, (this.screenSize.Y - this.Height) / 2));
		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
