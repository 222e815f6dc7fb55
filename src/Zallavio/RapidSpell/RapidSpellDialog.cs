using System;
using System.Collections;
using System.Windows.Forms;
using Zallavio.RapidSpell.Event;

namespace Zallavio.RapidSpell
{
	/// <summary>
	/// The spell-check dialog. Check steps through the bad words of a text component, selecting
	/// each one in it, and the buttons change, ignore or add the word. The settings are passed
	/// to the dialog's own checker. Closing only hides the dialog, so it can check again.
	/// </summary>
	public class RapidSpellDialog : System.Windows.Forms.Form
	{
		public delegate void SpellCheckEventHandler(object sender, SpellCheckEventArgs e);
		public event SpellCheckEventHandler SpellCheckFinished;
		public event EventHandler OptionsButtonClicked;

		private Label reasonLabel;
		private TextBox badWordText;
		private Label changeToLabel;
		private TextBox changeToText;
		private ListBox suggestionsList;
		private Button ignoreButton;
		private Button ignoreAllButton;
		private Button addButton;
		private Button changeButton;
		private Button changeAllButton;
		private Button optionsButton;
		private Button cancelButton;

		private RapidSpellChecker checker = new RapidSpellChecker();
		private ISpellCheckableTextComponent component;
		/// <summary>
		/// The words given to Change All in this check, with their replacements.
		/// </summary>
		private Hashtable changeAlls = new Hashtable();
		private bool running;
		private bool cancelled;

		/// <summary>
		/// With Modal, Check shows the dialog with ShowDialog and returns when the check ends;
		/// otherwise it shows it with Show and returns at once.
		/// </summary>
		public new bool Modal = true;
		public bool ShowFinishedBoxAtEnd = true;

		public RapidSpellDialog()
		{
			InitializeComponent();
		}

		public ISpellCheckableTextComponent ThirdPartyTextComponentToCheck
		{
			get { return component; }
			set { component = value; }
		}

		public bool IsCodeFile { get { return checker.IsCodeFile; } set { checker.IsCodeFile = value; } }
		public bool IsCodeFileVB { get { return checker.IsCodeFileVB; } set { checker.IsCodeFileVB = value; } }
		public bool IsRESXFile { get { return checker.IsRESXFile; } set { checker.IsRESXFile = value; } }
		public bool IsWebPage { get { return checker.IsWebPage; } set { checker.IsWebPage = value; } }
		public bool IgnoreXML { get { return checker.IgnoreXML; } set { checker.IgnoreXML = value; } }
		public string UserDictionaryFile { set { checker.SetUserDictionary(value); } }
		public bool IncludeUserDictionaryInSuggestions { get { return checker.GetIncludeUserDictionaryInSuggestions(); } set { checker.SetIncludeUserDictionaryInSuggestions(value); } }
		public bool IgnoreCapitalizedWords { get { return checker.GetIgnoreCapitalizedWords(); } set { checker.SetIgnoreCapitalizedWords(value); } }
		public bool IgnoreURLsAndEmailAddresses { get { return checker.IgnoreURLsAndEmailAddresses; } set { checker.IgnoreURLsAndEmailAddresses = value; } }
		public bool AllowMixedCase { get { return checker.AllowMixedCase; } set { checker.AllowMixedCase = value; } }
		public bool WarnDuplicates { get { return checker.WarnDuplicates; } set { checker.WarnDuplicates = value; } }
		public bool IgnoreWordsWithDigits { get { return checker.IgnoreWordsWithDigits; } set { checker.IgnoreWordsWithDigits = value; } }
		public bool StoreIgnoreAlls { get { return checker.StoreIgnoreAlls; } set { checker.StoreIgnoreAlls = value; } }
		public bool IgnoreNonSenseStrings { get { return checker.IgnoreWordsWithNoSuggestions; } set { checker.IgnoreWordsWithNoSuggestions = value; } }
		public bool CheckOnlyAPIComments { get { return checker.CheckOnlyAPIComments; } set { checker.CheckOnlyAPIComments = value; } }

		/// <summary>
		/// Checks the component's text and shows the first bad word. Returns true when the user
		/// cancelled; a check without bad words ends at once without showing the dialog.
		/// </summary>
		public bool Check()
		{
			if(component == null)
				throw new NoTextComponentException("No text component to check, set ThirdPartyTextComponentToCheck first.");
			changeAlls.Clear();
			cancelled = false;
			running = true;
			checker.Check(component.Text);
			showNextBadWord();
			if(running)
			{
				if(Modal)
					ShowDialog();
				else
				{
					Show();
					// The caller may move the caret once Check returns, so the word is selected
					// again after that.
					BeginInvoke(new MethodInvoker(selectBadWord));
				}
			}
			return cancelled;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.reasonLabel = new System.Windows.Forms.Label();
			this.badWordText = new System.Windows.Forms.TextBox();
			this.changeToLabel = new System.Windows.Forms.Label();
			this.changeToText = new System.Windows.Forms.TextBox();
			this.suggestionsList = new System.Windows.Forms.ListBox();
			this.ignoreButton = new System.Windows.Forms.Button();
			this.ignoreAllButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.changeButton = new System.Windows.Forms.Button();
			this.changeAllButton = new System.Windows.Forms.Button();
			this.optionsButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// reasonLabel
			// 
			this.reasonLabel.Location = new System.Drawing.Point(8, 8);
			this.reasonLabel.Name = "reasonLabel";
			this.reasonLabel.Size = new System.Drawing.Size(248, 16);
			this.reasonLabel.Text = "Not in dictionary:";
			// 
			// badWordText
			// 
			this.badWordText.Location = new System.Drawing.Point(8, 24);
			this.badWordText.Name = "badWordText";
			this.badWordText.ReadOnly = true;
			this.badWordText.Size = new System.Drawing.Size(248, 20);
			// 
			// changeToLabel
			// 
			this.changeToLabel.Location = new System.Drawing.Point(8, 56);
			this.changeToLabel.Name = "changeToLabel";
			this.changeToLabel.Size = new System.Drawing.Size(248, 16);
			this.changeToLabel.Text = "Change to:";
			// 
			// changeToText
			// 
			this.changeToText.Location = new System.Drawing.Point(8, 72);
			this.changeToText.Name = "changeToText";
			this.changeToText.Size = new System.Drawing.Size(248, 20);
			// 
			// suggestionsList
			// 
			this.suggestionsList.Location = new System.Drawing.Point(8, 100);
			this.suggestionsList.Name = "suggestionsList";
			this.suggestionsList.Size = new System.Drawing.Size(248, 134);
			this.suggestionsList.SelectedIndexChanged += new System.EventHandler(this.suggestionsList_SelectedIndexChanged);
			this.suggestionsList.DoubleClick += new System.EventHandler(this.changeButton_Click);
			// 
			// ignoreButton
			// 
			this.ignoreButton.Location = new System.Drawing.Point(272, 22);
			this.ignoreButton.Name = "ignoreButton";
			this.ignoreButton.Size = new System.Drawing.Size(96, 23);
			this.ignoreButton.Text = "Ignore";
			this.ignoreButton.Click += new System.EventHandler(this.ignoreButton_Click);
			// 
			// ignoreAllButton
			// 
			this.ignoreAllButton.Location = new System.Drawing.Point(272, 50);
			this.ignoreAllButton.Name = "ignoreAllButton";
			this.ignoreAllButton.Size = new System.Drawing.Size(96, 23);
			this.ignoreAllButton.Text = "Ignore All";
			this.ignoreAllButton.Click += new System.EventHandler(this.ignoreAllButton_Click);
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(272, 78);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(96, 23);
			this.addButton.Text = "Add";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// changeButton
			// 
			this.changeButton.Location = new System.Drawing.Point(272, 114);
			this.changeButton.Name = "changeButton";
			this.changeButton.Size = new System.Drawing.Size(96, 23);
			this.changeButton.Text = "Change";
			this.changeButton.Click += new System.EventHandler(this.changeButton_Click);
			// 
			// changeAllButton
			// 
			this.changeAllButton.Location = new System.Drawing.Point(272, 142);
			this.changeAllButton.Name = "changeAllButton";
			this.changeAllButton.Size = new System.Drawing.Size(96, 23);
			this.changeAllButton.Text = "Change All";
			this.changeAllButton.Click += new System.EventHandler(this.changeAllButton_Click);
			// 
			// optionsButton
			// 
			this.optionsButton.Location = new System.Drawing.Point(272, 178);
			this.optionsButton.Name = "optionsButton";
			this.optionsButton.Size = new System.Drawing.Size(96, 23);
			this.optionsButton.Text = "Options";
			this.optionsButton.Click += new System.EventHandler(this.optionsButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(272, 210);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(96, 23);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// RapidSpellDialog
			// 
			this.ClientSize = new System.Drawing.Size(376, 244);
			this.Controls.Add(this.reasonLabel);
			this.Controls.Add(this.badWordText);
			this.Controls.Add(this.changeToLabel);
			this.Controls.Add(this.changeToText);
			this.Controls.Add(this.suggestionsList);
			this.Controls.Add(this.ignoreButton);
			this.Controls.Add(this.ignoreAllButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.changeButton);
			this.Controls.Add(this.changeAllButton);
			this.Controls.Add(this.optionsButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RapidSpellDialog";
			this.ShowInTaskbar = false;
			this.Text = "Spell Check";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Skips the words given to Change All, changing them, and shows the next bad word;
		/// ends the check when there is none.
		/// </summary>
		private void showNextBadWord()
		{
			BadWord badWord;
			while((badWord = checker.NextBadWord()) != null && changeAlls.ContainsKey(badWord.Word))
			{
				changeBadWord((string)changeAlls[badWord.Word]);
			}
			if(badWord == null)
			{
				finish(false);
				return;
			}
			selectBadWord();
			badWordText.Text = badWord.Word;
			suggestionsList.Items.Clear();
			changeToText.Text = "";
			if(badWord.Reason == BadWord.REASON_DUPLICATE)
			{
				reasonLabel.Text = "Repeated word:";
			}
			else
			{
				reasonLabel.Text = "Not in dictionary:";
				suggestionsList.Items.AddRange(checker.FindSuggestions().ToArray());
				if(suggestionsList.Items.Count > 0)
					suggestionsList.SelectedIndex = 0;
				else
					changeToText.Text = badWord.Word;
			}
		}

		/// <summary>
		/// Selects the checker's current bad word in the component; the checker's positions are
		/// indices in the component's text.
		/// </summary>
		private void selectBadWord()
		{
			component.SelectionStart = checker.CurrentBadWord.StartPosition;
			component.SelectionLength = checker.CurrentBadWord.EndPosition - checker.CurrentBadWord.StartPosition;
		}

		/// <summary>
		/// Puts newWord in place of the bad word, in the component and in the checker. The word is
		/// selected again first, since the caret may have moved while the dialog was open. A
		/// repeated word is removed instead, with the space before it, and the checker goes on
		/// from there in the changed text.
		/// </summary>
		private void changeBadWord(string newWord)
		{
			BadWord badWord = checker.CurrentBadWord;
			if(badWord.Reason == BadWord.REASON_DUPLICATE)
			{
				component.SelectionStart = badWord.StartPosition - 1;
				component.SelectionLength = badWord.EndPosition - badWord.StartPosition + 1;
				component.SelectedText = "";
				checker.Check(component.Text, badWord.StartPosition - 1);
			}
			else
			{
				selectBadWord();
				component.SelectedText = newWord;
				checker.ChangeBadWord(newWord);
			}
		}

		/// <summary>
		/// Hides the dialog and reports the end of the check. A modal dialog is ended by its
		/// DialogResult, which closes it and so enables again the windows ShowDialog disabled.
		/// </summary>
		private void finish(bool cancel)
		{
			running = false;
			cancelled = cancel;
			if(base.Modal)
				DialogResult = cancel ? DialogResult.Cancel : DialogResult.OK;
			Hide();
			if(ShowFinishedBoxAtEnd && !cancel)
				MessageBox.Show("The spelling check is complete.");
			if(SpellCheckFinished != null)
				SpellCheckFinished(this, new SpellCheckEventArgs(cancel));
		}

		/// <summary>
		/// Closing the window cancels a running check; the dialog is hidden, not disposed. Only a
		/// modal dialog is let close, as ShowDialog then hides it.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if(e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = !base.Modal;
				if(running)
					finish(true);
			}
		}

		/// <summary>
		/// ShowDialog disables every open form, this one too when it was shown before with Show.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if(Visible && base.Modal)
				Enabled = true;
		}

		private void suggestionsList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(suggestionsList.SelectedItem != null)
				changeToText.Text = (string)suggestionsList.SelectedItem;
		}

		private void changeButton_Click(object sender, System.EventArgs e)
		{
			changeBadWord(changeToText.Text);
			showNextBadWord();
		}

		private void changeAllButton_Click(object sender, System.EventArgs e)
		{
			changeAlls[checker.CurrentBadWord.Word] = changeToText.Text;
			changeBadWord(changeToText.Text);
			showNextBadWord();
		}

		private void ignoreButton_Click(object sender, System.EventArgs e)
		{
			showNextBadWord();
		}

		private void ignoreAllButton_Click(object sender, System.EventArgs e)
		{
			if(StoreIgnoreAlls)
				checker.AddWord(checker.CurrentBadWord.Word, true);
			else
				checker.IgnoreAll(checker.CurrentBadWord.Word);
			showNextBadWord();
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			checker.AddWord(checker.CurrentBadWord.Word);
			showNextBadWord();
		}

		private void optionsButton_Click(object sender, System.EventArgs e)
		{
			if(OptionsButtonClicked != null)
				OptionsButtonClicked(this, e);
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			finish(true);
		}
	}
}
