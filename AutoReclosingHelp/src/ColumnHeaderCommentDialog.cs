/*
 * Asks the user for a comment in a small fixed-size top-most dialog whose title, icon, label and
 * button captions come from the assembly's resource table. The constructor stores the starting
 * comment and a screen point, fills the text box and hooks the Load handler, which places the
 * dialog on that point and focuses the text box. OK copies the text box into the comment that
 * Comment returns and closes. Cancel, Escape or closing the window leave the starting comment in
 * place.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;


namespace AutoReclosingHelp
{
	/// <summary>
	/// Dialog for entering the comment shown after an input's column caption.
	/// </summary>
	public class ColumnHeaderCommentDialog : System.Windows.Forms.Form
	{
		private System.Resources.ResourceManager resourceManager;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label commentLabel;
		private System.Windows.Forms.TextBox commentTextBox;
		private System.Drawing.Point locationOnScreen;

		/// <summary>
		/// Holds the starting comment until an OK click replaces it with the text box contents.
		/// </summary>
		private string comment;

		/// <summary>
		/// The text the user confirmed, or the comment the dialog was given when the user
		/// cancelled.
		/// </summary>
		public string Comment
		{
			get
			{
				return this.comment;
			}
		}

		public ColumnHeaderCommentDialog(string comment, Point locationOnScreen)
		{
			// Runs first because the lines below set texts on the controls it creates.
			this.InitializeComponent();

			this.comment = comment;
			this.locationOnScreen = locationOnScreen;

			resourceManager = new ResourceManager("AutoReclosingHelp.Dyn_AutoReclosingHelp",
				System.Reflection.Assembly.GetExecutingAssembly());
			this.Icon = (Icon)resourceManager.GetObject("PCM_Icon");
			this.Text = resourceManager.GetString("columnHeaderCommentDialogTitle");

			this.Load += new System.EventHandler(this.columnHeaderCommentDialog_Load);

			this.okButton.Text = resourceManager.GetString("okButtonText");
			this.cancelButton.Text = resourceManager.GetString("cancelButtonText");
			this.commentLabel.Text = resourceManager.GetString("columnHeaderCommentLabelText");
			// Filled from the argument, so an OK click without edits returns the same comment.
			this.commentTextBox.Text = comment;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.commentLabel = new System.Windows.Forms.Label();
			this.commentTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(260, 12);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 1;
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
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
			// commentLabel
			// 
			this.commentLabel.AutoSize = true;
			this.commentLabel.Location = new System.Drawing.Point(12, 17);
			this.commentLabel.Name = "commentLabel";
			this.commentLabel.Size = new System.Drawing.Size(0, 13);
			this.commentLabel.TabIndex = 3;
			// 
			// commentTextBox
			// 
			this.commentTextBox.Location = new System.Drawing.Point(15, 43);
			this.commentTextBox.Name = "commentTextBox";
			this.commentTextBox.Size = new System.Drawing.Size(230, 20);
			this.commentTextBox.TabIndex = 0;
			// 
			// ColumnHeaderCommentDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(347, 76);
			this.Controls.Add(this.commentTextBox);
			this.Controls.Add(this.commentLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ColumnHeaderCommentDialog";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void columnHeaderCommentDialog_Load(object sender, System.EventArgs e)
		{
			// Centres the dialog horizontally on the given point; Y is used as is.
			this.locationOnScreen.X = this.locationOnScreen.X - this.Width / 2;
			// Example: a point at X 500 and a form 350 wide put the left edge at 500 - 175 = 325.
			this.Location = this.locationOnScreen;
			// Puts the caret in the text box so the user can type at once; Enter then clicks OK
			// through AcceptButton.
			this.commentTextBox.Focus();
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// The only place the comment changes.
			this.comment = this.commentTextBox.Text;
			this.Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// Leaves the comment untouched, so Comment still returns the value the dialog was
			// given.
			this.Close();
		}
	}
}
