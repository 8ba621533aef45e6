/*
 * Asks the user for a file name in a small fixed-size top-most dialog whose title, icon, label and
 * button captions come from the assembly's resource table. The constructor fills the text box with
 * the suggested name and hooks the Load handler, which centres the dialog horizontally on the
 * given screen point and focuses the box. Callers read Canceled to learn whether Save was clicked,
 * and FileName for the name. FileName reads the text box itself, so it gives whatever was typed,
 * after a cancel as well.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;


namespace AutoReclosingHelp
{
	/// <summary>
	/// Dialog for entering the name a sample is saved under.
	/// </summary>
	public class SaveSampleDialog : System.Windows.Forms.Form
	{
		private System.Resources.ResourceManager resourceManager;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label fileNameLabel;
		private System.Windows.Forms.TextBox fileNameTextBox;
		private System.Drawing.Point locationOnScreen;

		private bool canceled;

		public bool Canceled
		{
			get
			{
				return this.canceled;
			}
		}

		public string FileName
		{
			get
			{
				return this.fileNameTextBox.Text;
			}
		}

		public SaveSampleDialog(string suggestedName, Point locationOnScreen)
		{
			// Runs first because the lines below set texts on the controls it creates.
			this.InitializeComponent();

			// Starts as true, so closing the dialog any other way than Save counts as a cancel.
			this.canceled = true;
			this.locationOnScreen = locationOnScreen;

			resourceManager = new ResourceManager("AutoReclosingHelp.Dyn_AutoReclosingHelp",
				System.Reflection.Assembly.GetExecutingAssembly());
			this.Icon = (Icon)resourceManager.GetObject("PCM_Icon");
			this.Text = resourceManager.GetString("saveSampleDialogTitle");

			this.Load += new System.EventHandler(this.saveSampleDialog_Load);

			this.saveButton.Text = resourceManager.GetString("saveButtonText");
			this.cancelButton.Text = resourceManager.GetString("cancelButtonText");
			this.fileNameLabel.Text = resourceManager.GetString("saveSampleLabelText");
			// Filled in so that Enter alone accepts the suggestion, since Save is the accept
			// button.
			this.fileNameTextBox.Text = suggestedName;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.saveButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.fileNameLabel = new System.Windows.Forms.Label();
			this.fileNameTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// saveButton
			// 
			this.saveButton.Location = new System.Drawing.Point(260, 12);
			this.saveButton.Name = "saveButton";
			this.saveButton.Size = new System.Drawing.Size(75, 23);
			this.saveButton.TabIndex = 1;
			this.saveButton.UseVisualStyleBackColor = true;
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(260, 41);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// fileNameLabel
			// 
			this.fileNameLabel.AutoSize = true;
			this.fileNameLabel.Location = new System.Drawing.Point(12, 17);
			this.fileNameLabel.Name = "fileNameLabel";
			this.fileNameLabel.Size = new System.Drawing.Size(0, 13);
			this.fileNameLabel.TabIndex = 3;
			// 
			// fileNameTextBox
			// 
			this.fileNameTextBox.Location = new System.Drawing.Point(15, 43);
			this.fileNameTextBox.Name = "fileNameTextBox";
			this.fileNameTextBox.Size = new System.Drawing.Size(230, 20);
			this.fileNameTextBox.TabIndex = 0;
			// 
			// SaveSampleDialog
			// 
			this.AcceptButton = this.saveButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(347, 76);
			this.Controls.Add(this.fileNameTextBox);
			this.Controls.Add(this.fileNameLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.saveButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveSampleDialog";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void saveSampleDialog_Load(object sender, System.EventArgs e)
		{
			// Centres the dialog horizontally on the given point; Y is used as is.
			this.locationOnScreen.X = this.locationOnScreen.X - this.Width / 2;
			// Example: a point at X 600 and a form 350 wide put the left edge at 600 - 175 = 425.
			this.Location = this.locationOnScreen;
			// Puts the caret in the name box so the user can type at once.
			this.fileNameTextBox.Focus();
		}

		private void saveButton_Click(object sender, System.EventArgs e)
		{
			// The only place canceled becomes false.
			this.canceled = false;
			this.Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// Escape also lands here, since this button is the form's CancelButton.
			this.canceled = true;
			this.Close();
		}
	}
}
