using System;

namespace Zallavio.RapidSpell.Event
{
	/// <summary>
	/// Arguments passed to the ChangeWord delegate function when it is raised in RapidSpell.
	/// </summary>
	public class ChangeWordEventArgs:System.EventArgs
	{
		private string _oldWord;
		private string _newWord;
		private int _index;
		
		/// <summary>
		/// Values are stored once and exposed read-only, so every handler sees the same word pair
		/// and index.
		/// </summary>
		public ChangeWordEventArgs(string oldWord, string newWord, int index)
		{
			_oldWord = oldWord;
			_newWord = newWord;
			_index = index;
		}

		/// <summary>
		/// Word in the form field that was changed.
		/// </summary>
		public string OldWord
		{
			get{return _oldWord;}
		}
				
		/// <summary>
		/// New word chosen to correct the mispelling.
		/// </summary>
		public string NewWord
		{
			get{return _newWord;}
		}		

		/// <summary>
		/// Location of the misspelled word.
		/// </summary>
		public int Index
		{
			get{return _index;}
		}
		

	}
}
