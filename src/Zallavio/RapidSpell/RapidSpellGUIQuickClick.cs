using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zallavio.RapidSpell
{
	/// <summary>
	/// A small window listing the bad words of a text component. Clicking a word selects it in
	/// the component and offers its suggestions; picking one puts it in place of the word.
	/// </summary>
	public class RapidSpellGUIQuickClick : System.Windows.Forms.Form
	{
		private FlowLayoutPanel badWordsPanel;
		private ContextMenu suggestionsMenu;
		private RapidSpellChecker checker = new RapidSpellChecker();
		private ISpellCheckableTextComponent component;

		public RapidSpellGUIQuickClick()
		{
			InitializeComponent();
		}

		public ISpellCheckableTextComponent ThirdPartyTextComponentToCheck
		{
			get { return component; }
			set { component = value; }
		}

		/// <summary>
		/// Checks the component's text and lists its bad words.
		/// </summary>
		public void Check()
		{
			badWordsPanel.Controls.Clear();
			checker.Check(component.Text);
			BadWord badWord;
			while((badWord = checker.NextBadWord()) != null)
			{
				BadWordUI badWordUI = new BadWordUI(badWord);
				badWordUI.BadWordClicked += new BadWordUI.BadWordUIEventHandler(badWordUI_BadWordClicked);
				badWordsPanel.Controls.Add(badWordUI);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.badWordsPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.suggestionsMenu = new System.Windows.Forms.ContextMenu();
			this.SuspendLayout();
			// 
			// badWordsPanel
			// 
			this.badWordsPanel.AutoScroll = true;
			this.badWordsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.badWordsPanel.Name = "badWordsPanel";
			// 
			// RapidSpellGUIQuickClick
			// 
			this.ClientSize = new System.Drawing.Size(240, 120);
			this.Controls.Add(this.badWordsPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "RapidSpellGUIQuickClick";
			this.ShowInTaskbar = false;
			this.Text = "Spelling Errors";
			this.ResumeLayout(false);

		}
		#endregion

		private void badWordUI_BadWordClicked(object sender, BadWordUIEventArgs e)
		{
			component.SelectionStart = e.BadWord.StartPosition;
			component.SelectionLength = e.BadWord.EndPosition - e.BadWord.StartPosition;
			suggestionsMenu.MenuItems.Clear();
			foreach(string suggestion in checker.FindSuggestions(e.BadWord.Word))
			{
				suggestionsMenu.MenuItems.Add(suggestion, new EventHandler(suggestion_Click));
			}
			suggestionsMenu.Show((Control)sender, new Point(0, ((Control)sender).Height));
		}

		/// <summary>
		/// Puts the suggestion in place of the selected word, then checks again, as the later
		/// words have moved.
		/// </summary>
		private void suggestion_Click(object sender, EventArgs e)
		{
			component.SelectedText = ((MenuItem)sender).Text;
			Check();
		}
	}
}
