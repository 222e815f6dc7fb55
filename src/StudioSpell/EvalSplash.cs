using System.Windows.Forms;
using Microsoft.Win32;

namespace StudioSpell
{
	/// <summary>
	/// The evaluation notice, shown while no valid licence key is stored.
	/// </summary>
	public class EvalSplash : System.Windows.Forms.Form
	{
		private Label messageLabel;
		private Button okButton;

		public EvalSplash()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Reads the value LicenseKey under HKLM\SOFTWARE\Zallavio\StudioSpell; null when there is
		/// none.
		/// </summary>
		public string getCurrentLicenseKey()
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Zallavio\\StudioSpell");
			if(key == null)
				return null;
			string licenseKey = (string)key.GetValue("LicenseKey");
			key.Close();
			return licenseKey;
		}

		/// <summary>
		/// Says whether key is a valid licence. No key scheme ships, so no key is valid and the
		/// splash shows on every run.
		/// </summary>
		public bool processKey(string key)
		{
			return false;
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
			this.SuspendLayout();
			// 
			// messageLabel
			// 
			this.messageLabel.Location = new System.Drawing.Point(16, 16);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new System.Drawing.Size(288, 48);
			this.messageLabel.Text = "This is an evaluation version of StudioSpell.";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(124, 72);
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
			// 
			// EvalSplash
			// 
			this.AcceptButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(320, 108);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EvalSplash";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "StudioSpell Evaluation";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
