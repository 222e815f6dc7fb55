using System.Windows.Forms;

namespace Zallavio.RapidSpell
{
	/// <summary>
	/// A link showing one bad word in the quick-click window; clicking it raises BadWordClicked
	/// with the word.
	/// </summary>
	public class BadWordUI : LinkLabel
	{
		public delegate void BadWordUIEventHandler(object sender, BadWordUIEventArgs e);
		public event BadWordUIEventHandler BadWordClicked;
		private BadWord badWord;

		public BadWordUI(BadWord badWord)
		{
			this.badWord = badWord;
			AutoSize = true;
			Text = badWord.Word;
		}

		protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
		{
			base.OnLinkClicked(e);
			if(BadWordClicked != null)
				BadWordClicked(this, new BadWordUIEventArgs(badWord));
		}
	}
}
