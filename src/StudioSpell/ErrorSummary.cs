/*
 * Shows the progress and results of a project spell check, and raises events for opening a
 * document or refreshing. A caller sets progress, calls ShowCheckingMessage, updates
 * progress.Value while checking, and then calls SetErrors with a table that maps documents to
 * error lists. Meanwhile a background thread copies progress.Value onto the bar through Invoke
 * until SetErrors or Dispose clears waitingForErrors. Each result row is a DocumentAndErrors,
 * whose ToString gives the list text.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace StudioSpell
{
	/// <summary>
	/// Summary description for ErrorSummary.
	/// </summary>
	public class ErrorSummary : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel titlePanel;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel listBoxPanel;
		private Label label1;
		private ListBox listBox1;
		private Button openButton;
		public Button cancelButton;
		private Panel panel1;
		public Button optionsButton;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Button refreshButton;
		private ProgressBar progressBar1;

		public event EventHandler RefreshClicked;

		public delegate void CheckDocumentEventHandler(object sender, CheckDocumentEventArgs e);
		public event CheckDocumentEventHandler CheckDocumentClicked;
		/// <summary>
		/// Stored and returned only; nothing in this control reads it.
		/// </summary>
		private UserOptions options;
		private Panel panel3;

		public UserOptions UserOptions
		{
			set
			{
				options = value;
			}
			get
			{
				return options;
			}
		}

		public ErrorSummary()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}
		public class Progress
		{
			/// <summary>
			/// Shared between the checking code, which writes it, and the polling thread, which
			/// reads it; SetErrors sets it to 100, the bar's default maximum.
			/// </summary>
			public int Value;
			public Progress()
			{
			}
		}
		public Progress progress;

		/// <summary>
		/// Clears old results, disables Open and the list, and starts a background thread that
		/// polls progress until SetErrors clears waitingForErrors.
		/// </summary>
		public void ShowCheckingMessage()
		{
			label1.Text = "Checking project items...";
			listBox1.Items.Clear();
			listBox1.Enabled = false;
			openButton.Enabled = false;
			waitingForErrors = true;
			progressUpdaterThread = new System.Threading.Thread(new System.Threading.ThreadStart(progressUpdater));
			progressUpdaterThread.Start();
		
		}

		private System.Threading.Thread progressUpdaterThread;

		private bool waitingForErrors = false;

		public delegate void ProgressUpdater(int value);

		private void progressUpdater()
		{
			// Polls every 100 ms. Invoke runs UpdateProgress on the UI thread, because the bar may
			// only be touched there, and failures such as a destroyed handle are swallowed so the
			// thread ends quietly. A last update after the loop shows the final value.
			while(waitingForErrors)
			{
				System.Threading.Thread.Sleep(100);				
				try 
				{
					this.Invoke(new ProgressUpdater(this.UpdateProgress), new object[] {progress.Value});
				}
				catch(Exception)
				{}
			}
			try 
			{
				this.Invoke(new ProgressUpdater(this.UpdateProgress), new object[] {progress.Value});
			}
			catch(Exception)
			{}

		}

		private void UpdateProgress(int value)
		{
			progressBar1.Value = progress.Value;
		}

		/// <summary>
		/// Resets both the bar and the shared value to zero without clearing waitingForErrors, so a
		/// running poller keeps going.
		/// </summary>
		public void ShowInterrupt()
		{
			progressBar1.Value = 0;
			progress.Value = 0;
			label1.Text = "Checking interrupted.";

		}

		public void SetErrors(Hashtable errors)
		{
			waitingForErrors = false;
			progress.Value = 100;
			progressBar1.Value = progress.Value;
			ArrayList docs = new ArrayList();
			// Keys are sorted by ProjectItem name, so every key must be a ProjectItem, and each
			// value must be an ArrayList of strings.
			docs.AddRange(errors.Keys);
			docs.Sort(new DocumentComparer());
			foreach (Object doc in docs)
			{
				listBox1.Items.Add(new DocumentAndErrors(doc, (ArrayList)errors[doc]));
			}

			if (errors.Keys.Count > 0)
			{
				label1.Text = "Documents with spelling errors.";				
				listBox1.Enabled = true;
				// Selecting the first row ensures that OnCheckDocumentClicked has an item to read.
				listBox1.SelectedIndex = 0;
				openButton.Enabled = true;
			}
			else
			{
				label1.Text = "No spelling errors were found in this project.";
				listBox1.SelectedIndex = -1;
				openButton.Enabled = false;
			}
			progressBar1.Value = 0;
			progress.Value = 0;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Clearing the flag lets the polling thread leave its loop when the control goes away.
			waitingForErrors = false;
			listBox1.Dispose();
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.titlePanel = new System.Windows.Forms.Panel();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.refreshButton = new System.Windows.Forms.Button();
			this.optionsButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.openButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.listBoxPanel = new System.Windows.Forms.Panel();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.titlePanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.listBoxPanel.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// titlePanel
			// 
			this.titlePanel.Controls.Add(this.panel3);
			this.titlePanel.Controls.Add(this.panel1);
			this.titlePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.titlePanel.Name = "titlePanel";
			this.titlePanel.Size = new System.Drawing.Size(712, 24);
			this.titlePanel.TabIndex = 0;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(248, 8);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(136, 8);
			this.progressBar1.TabIndex = 3;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.refreshButton);
			this.panel1.Controls.Add(this.optionsButton);
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Controls.Add(this.openButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(392, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(320, 24);
			this.panel1.TabIndex = 2;

			// 
			// refreshButton
			// 
			this.refreshButton.Name = "refreshButton";
			this.refreshButton.TabIndex = 3;
			this.refreshButton.Text = "Refresh";
			this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
			// 
			// optionsButton
			// 
			this.optionsButton.Location = new System.Drawing.Point(80, 0);
			this.optionsButton.Name = "optionsButton";
			this.optionsButton.TabIndex = 2;
			this.optionsButton.Text = "Options";
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(240, 0);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Stop";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// openButton
			// 
			this.openButton.Enabled = false;
			this.openButton.Location = new System.Drawing.Point(160, 0);
			this.openButton.Name = "openButton";
			this.openButton.TabIndex = 0;
			this.openButton.Text = "Open";
			this.openButton.Click += new System.EventHandler(this.openButton_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(232, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Checking project items...";

			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.listBoxPanel);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 24);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(712, 283);
			this.panel2.TabIndex = 1;
			// 
			// listBoxPanel
			// 
			this.listBoxPanel.Controls.Add(this.listBox1);
			this.listBoxPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBoxPanel.Name = "listBoxPanel";
			this.listBoxPanel.Size = new System.Drawing.Size(712, 283);
			this.listBoxPanel.TabIndex = 1;
			// 
			// listBox1
			// 
			this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBox1.Enabled = false;
			this.listBox1.Name = "listBox1";
			this.listBox1.ScrollAlwaysVisible = true;
			this.listBox1.Size = new System.Drawing.Size(712, 277);
			this.listBox1.TabIndex = 0;
			this.listBox1.DoubleClick += new System.EventHandler(this.listBox1_DoubleClick);
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.progressBar1);
			this.panel3.Controls.Add(this.label1);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(392, 24);
			this.panel3.TabIndex = 4;
			// 
			// ErrorSummary
			// 
			this.AutoScroll = true;
			this.AutoScrollMinSize = new System.Drawing.Size(640, 200);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.titlePanel);
			this.Name = "ErrorSummary";
			this.Size = new System.Drawing.Size(712, 307);
			this.titlePanel.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.listBoxPanel.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void cancelButton_Click(object sender, System.EventArgs e)
		{

		}

		private void openButton_Click(object sender, System.EventArgs e)
		{			
			OnCheckDocumentClicked();
		}

		private void listBox1_DoubleClick(object sender, System.EventArgs e)
		{
			OnCheckDocumentClicked();			
		}

		/// <summary>
		/// Assumes an item is selected. Open and the list are enabled only after SetErrors has
		/// selected the first entry, and ShowCheckingMessage disables them again.
		/// </summary>
		protected void OnCheckDocumentClicked()
		{
			if (CheckDocumentClicked != null)
			{
				CheckDocumentClicked(this, new CheckDocumentEventArgs(((DocumentAndErrors)listBox1.SelectedItem).doc));
			}
		}

		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{

		}

		private void refreshButton_Click(object sender, EventArgs e)
		{
			if (RefreshClicked != null)
			{
				RefreshClicked(this, null);
			}
		}

	}
}
