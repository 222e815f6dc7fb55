using System.Windows.Forms;

namespace StudioSpell
{
	/// <summary>
	/// Tells the user that the spelling check is complete, with a way into the options.
	/// </summary>
	public class FinishedDialog : System.Windows.Forms.Form
	{
		private Label messageLabel;
		private Button okButton;
		private Button optionsButton;

		public FinishedDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows the dialog modally; returns true when Options was pressed.
		/// </summary>
		public static bool ShowMesgDialog()
		{
			FinishedDialog dialog = new FinishedDialog();
			// The Options button closes the dialog with Yes.
			bool showOptions = dialog.ShowDialog() == DialogResult.Yes;
			dialog.Dispose();
			return showOptions;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.messageLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.optionsButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// messageLabel
			// 
			this.messageLabel.Location = new System.Drawing.Point(16, 16);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new System.Drawing.Size(224, 24);
			this.messageLabel.Text = "The spelling check is complete.";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(48, 48);
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
			// 
			// optionsButton
			// 
			this.optionsButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.optionsButton.Location = new System.Drawing.Point(136, 48);
			this.optionsButton.Name = "optionsButton";
			this.optionsButton.Text = "Options";
			// 
			// FinishedDialog
			// 
			this.AcceptButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(256, 84);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.optionsButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FinishedDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "StudioSpell";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
