namespace Zallavio.RapidSpell
{
	/// <summary>
	/// A word found in the text, with its start and (exclusive) end position.
	/// </summary>
	public class WordOccurrence
	{
		private string word;
		private int startPosition;
		private int endPosition;

		public WordOccurrence(string word, int caretStart, int caretEnd)
		{
			this.word = word;
			startPosition = caretStart;
			endPosition = caretEnd;
		}

		public string GetWord()
		{
			return word;
		}

		public string Word
		{
			get { return word; }
		}

		public int StartPosition
		{
			get { return startPosition; }
		}

		public int EndPosition
		{
			get { return endPosition; }
		}
	}
}
