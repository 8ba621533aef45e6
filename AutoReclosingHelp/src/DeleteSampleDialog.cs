/*
 * Shows a modal list of sample file names and deletes the ones the user selects from the samples
 * folder after a Yes/No confirmation. The constructor fills the list and loads localized texts and
 * the icon from a resource set. The Load handler positions the form and focuses the list. The
 * Canceled flag tells the caller, after the dialog closes, whether the delete path ran to its end.
 * A file that fails to delete shows an error box, and the remaining files are still processed.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Resources;
using System.Reflection;


namespace AutoReclosingHelp
{
	/// <summary>
	/// Dialog for selecting and deleting sample files.
	/// </summary>
	public class DeleteSampleDialog : System.Windows.Forms.Form
	{
		private System.Resources.ResourceManager resourceManager;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label samplesLabel;
		
        /// <summary>
        /// Stays true until the delete button's handler finishes; answering No keeps the dialog
        /// open and leaves this unchanged.
        /// </summary>
        private bool canceled;

		private System.Windows.Forms.ListBox samplesListBox;
		private System.Drawing.Point locationOnScreen;
		private string samplesFolder;
		
		public bool Canceled
		{
			get
			{
				return this.canceled;
			}
			set
			{
				this.canceled = value;
			}
		}
		
		public DeleteSampleDialog(ArrayList sampleFiles, string samplesFolder, Point locationOnScreen)
		{
			this.InitializeComponent();

            // Starting as canceled means closing by the title bar or Escape reports cancellation.
            this.canceled = true;
			this.samplesFolder = samplesFolder;
			this.locationOnScreen = locationOnScreen;

			// Load resources.
			resourceManager = new ResourceManager("AutoReclosingHelp.Dyn_AutoReclosingHelp",
				System.Reflection.Assembly.GetExecutingAssembly());
			this.Icon = (Icon)resourceManager.GetObject("PCM_Icon");
			this.Text = resourceManager.GetString("deleteSampleDialogTitle");

			this.Load += new System.EventHandler(this.deleteSampleDialog_Load);

			this.deleteButton.Text = resourceManager.GetString("deleteButtonText");
			this.cancelButton.Text = resourceManager.GetString("cancelButtonText");
			this.samplesLabel.Text = resourceManager.GetString("selectSamplesToBeDeleted");
			
			// Fill the listboxes.
			for (int count = 0; count < sampleFiles.Count; count++)
				this.samplesListBox.Items.Add((string)sampleFiles[count]);
		}
		
		/// <summary>
		/// The full path is the folder, a separator and the name; any exception shows an error box
		/// and returns, so the caller's loop goes on with the next file.
		/// </summary>
		private void deleteSampleFile(string fileName)
		{
			try
			{
				File.Delete(samplesFolder + Path.DirectorySeparatorChar + fileName);
			}
			catch (Exception)
			{
				MessageBox.Show(this, resourceManager.GetString("deleteSampleError"), resourceManager.GetString("error"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.deleteButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.samplesLabel = new System.Windows.Forms.Label();
			this.samplesListBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// deleteButton
			// 
			this.deleteButton.Location = new System.Drawing.Point(260, 12);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new System.Drawing.Size(75, 23);
			this.deleteButton.TabIndex = 1;
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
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
			// samplesLabel
			// 
			this.samplesLabel.AutoSize = true;
			this.samplesLabel.Location = new System.Drawing.Point(12, 17);
			this.samplesLabel.Name = "samplesLabel";
			this.samplesLabel.Size = new System.Drawing.Size(0, 13);
			this.samplesLabel.TabIndex = 3;
			// 
			// samplesListBox
			// 
			this.samplesListBox.FormattingEnabled = true;
			this.samplesListBox.Location = new System.Drawing.Point(15, 41);
			this.samplesListBox.Name = "samplesListBox";
			this.samplesListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
			this.samplesListBox.Size = new System.Drawing.Size(230, 95);
			this.samplesListBox.TabIndex = 4;
			// 
			// DeleteSampleDialog
			// 
			this.AcceptButton = this.deleteButton;
			this.AutoScroll = true;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(347, 148);
			this.Controls.Add(this.samplesListBox);
			this.Controls.Add(this.samplesLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.deleteButton);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DeleteSampleDialog";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void deleteSampleDialog_Load(object sender, System.EventArgs e)
		{
			// Moving left by half the form width centers the form horizontally on the given point;
			// for X 500 and width 360, the left edge is 320.
			this.locationOnScreen.X = this.locationOnScreen.X - this.Width / 2;
			this.Location = this.locationOnScreen;
			this.samplesListBox.Focus();
		}

		private void deleteButton_Click(object sender, System.EventArgs e)
		{
			if (samplesListBox.SelectedItems.Count > 0)
			{
				// With one selection the prompt names the file; with several it uses a general
				// question.
				if (samplesListBox.SelectedItems.Count == 1)
				{
					if (MessageBox.Show(this,
						resourceManager.GetString("confirmSampleFileDeleteText") + " '" + (string)this.samplesListBox.SelectedItem + "'" +
						resourceManager.GetString("questionMark"),
						resourceManager.GetString("confirmSampleFileDeleteCaption"), 
						MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
						return;
				}
				else
				{
					if (MessageBox.Show(this,
						resourceManager.GetString("confirmSampleFilesDeleteText") + 
						resourceManager.GetString("questionMark"),
						resourceManager.GetString("confirmSampleFilesDeleteCaption"), 
						MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
						return;
				}
				
				// Delete the sample files.
				foreach (string selItem in this.samplesListBox.SelectedItems)
					this.deleteSampleFile(selItem);
			}
			
            // Also reached when nothing is selected, so false here does not mean a file was
            // deleted.
            this.canceled = false;
			
			// Closing, not hiding, ends the modal dialog: under Mono a hidden one left the main
			// window disabled.
			this.Close();
		}

		/// <summary>
		/// Escape also lands here, because this button is the form's CancelButton.
		/// </summary>
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.canceled = true;
			this.Close();
		}
	}
}
