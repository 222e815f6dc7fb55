/*
 * Makes a Metaphone key in two passes. The first keeps only the letters A to Z, upper-cased, drops
 * each repeat of the letter just kept, and then rewrites a few opening pairs. The second walks
 * that cleaned word and codes each letter from its neighbours, keeping vowels only in first place.
 */
using System.Text;

namespace Zallavio.RapidSpell
{
	/// <summary>
	/// Phonetic codes for the phonetic suggestion method.
	/// </summary>
	public class PhoneticsProcessor
	{
		/// <summary>
		/// Returns the word's code by Lawrence Philips' original Metaphone rules, where "0" stands
		/// for "th" and "X" for "sh". Characters other than the letters A to Z are skipped.
		/// </summary>
		public static string MetaPhone(string word)
		{
			StringBuilder sb = new StringBuilder(word.Length);
			// The repeat test looks at the last letter kept, so skipped characters don't split a
			// pair. "LETTER" becomes "LETER" and codes as "LTR", and "A-A" becomes "A".
			foreach (char ch in word.ToUpperInvariant())
			{
				// Doubled letters count once, except C.
				if (ch >= 'A' && ch <= 'Z' && (sb.Length == 0 || ch != sb[sb.Length - 1] || ch == 'C'))
					sb.Append(ch);
			}
			string w = sb.ToString();
			if (w.Length > 1 && (w.StartsWith("KN") || w.StartsWith("GN") || w.StartsWith("PN") || w.StartsWith("AE") || w.StartsWith("WR")))
				w = w.Substring(1);
			else if (w.StartsWith("X"))
				w = "S" + w.Substring(1);
			else if (w.StartsWith("WH"))
				w = "W" + w.Substring(2);

			StringBuilder code = new StringBuilder(w.Length);
			for (int i = 0; i < w.Length; i++)
			{
				char c = w[i];
				char prev = i > 0 ? w[i - 1] : '\0';
				char next = i + 1 < w.Length ? w[i + 1] : '\0';
				char next2 = i + 2 < w.Length ? w[i + 2] : '\0';
				bool frontVowelNext = next == 'E' || next == 'I' || next == 'Y';
				switch (c)
				{
					case 'A': case 'E': case 'I': case 'O': case 'U':
						if (i == 0) code.Append(c);
						break;
					case 'B':
						if (prev != 'M' || next != '\0') code.Append('B');
						break;
					case 'C':
						if (next == 'H')
							code.Append(prev == 'S' ? 'K' : 'X');
						else if (next == 'I' && next2 == 'A')
							code.Append('X');
						else if (frontVowelNext)
						{
							if (prev != 'S') code.Append('S');
						}
						else
							code.Append('K');
						break;
					case 'D':
						code.Append(next == 'G' && (next2 == 'E' || next2 == 'I' || next2 == 'Y') ? 'J' : 'T');
						break;
					case 'G':
						// GH before a consonant is silent. In "NIGHT" the G is dropped here and
						// the H after it too, since G is in "CGPST", giving "NT".
						if (next == 'H' && next2 != '\0' && !isVowel(next2))
							break;
						if (next == 'N' && (next2 == '\0' || w.Substring(i + 1) == "NED"))
							break;
						if (prev == 'D' && frontVowelNext)
							break;
						code.Append(frontVowelNext ? 'J' : 'K');
						break;
					case 'H':
						// At the start prev is '\0', which is neither a vowel nor in "CGPST", so a
						// leading H is kept: "HAT" gives "HT".
						if ((!isVowel(prev) || isVowel(next)) && "CGPST".IndexOf(prev) < 0)
							code.Append('H');
						break;
					case 'K':
						if (prev != 'C') code.Append('K');
						break;
					case 'P':
						code.Append(next == 'H' ? 'F' : 'P');
						break;
					case 'Q':
						code.Append('K');
						break;
					case 'S':
						// && binds before ||, so this gives X for SH and for SIO or SIA.
						code.Append(next == 'H' || next == 'I' && (next2 == 'O' || next2 == 'A') ? 'X' : 'S');
						break;
					case 'T':
						if (next == 'I' && (next2 == 'O' || next2 == 'A'))
							code.Append('X');
						else if (next == 'H')
							code.Append('0');
						else if (next != 'C' || next2 != 'H')
							code.Append('T');
						break;
					case 'V':
						code.Append('F');
						break;
					case 'W': case 'Y':
						if (isVowel(next)) code.Append(c);
						break;
					case 'X':
						code.Append("KS");
						break;
					case 'Z':
						code.Append('S');
						break;
					default:
						code.Append(c);
						break;
				}
			}
			return code.ToString();
		}

		private static bool isVowel(char c)
		{
			return "AEIOU".IndexOf(c) >= 0;
		}
	}
}
