/*
 * Defines a misspelled or repeated word occurrence tagged with a reason code, REASON_SPELLING or
 * REASON_DUPLICATE.
 */
namespace Zallavio.RapidSpell
{
	public class BadWord : WordOccurrence
	{
		private int reason;
		public static int REASON_DUPLICATE = 1;
		public static int REASON_SPELLING = 2;

		public int GetReason()
		{
			return reason;
		}
        public int Reason
        {
            get
            {
                return reason;
            }
        }

        /// <summary>
        /// Without an explicit reason, the word counts as a spelling error, which is reason 2.
        /// </summary>
        public BadWord(string word, int caretStart, int caretEnd)
          :base(word, caretStart, caretEnd)
        {
            reason = REASON_SPELLING;
        }

        public BadWord(string word, int caretStart, int caretEnd, int reason)
            : base(word, caretStart, caretEnd)
        {
            this.reason = reason;
        }

	}
}
