using System;

namespace Zallavio.RapidSpell
{
	/// <summary>
	/// A text component that the spell check dialogs can read, select in and change.
	/// </summary>
	public interface ISpellCheckableTextComponent
	{
		bool HideSelection { get; set; }

		string Text { get; set; }

		int SelectionStart { get; set; }

		int SelectionLength { get; set; }

		string SelectedText { get; set; }

		event EventHandler GotFocus;
	}
}
