using System.Collections;
using System.IO;
using System.Text;

namespace Zallavio.RapidSpell
{
	/// <summary>
	/// A user dictionary kept in a plain text file, one entry a line. The file is made when the
	/// first word is added. An entry made by Ignore All is written with a leading '*'.
	/// </summary>
	public class UserDictionary
	{
		private string filePath;
		private const string IgnoreAllMark = "*";

		public UserDictionary(string filePath)
		{
			this.filePath = filePath;
		}

		/// <summary>
		/// Refills list with the file's words, taking the Ignore All entries only when
		/// includeIgnoreAlls is true. A missing file gives an empty list.
		/// </summary>
		public void ReadAll(ArrayList list, bool includeIgnoreAlls)
		{
			list.Clear();
			if (!File.Exists(filePath))
				return;
			foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8))
			{
				if (line.StartsWith(IgnoreAllMark))
				{
					if (includeIgnoreAlls)
						list.Add(line.Substring(IgnoreAllMark.Length));
				}
				else if (line.Length > 0)
				{
					list.Add(line);
				}
			}
		}

		/// <summary>
		/// Whether words can be kept: the file's folder exists.
		/// </summary>
		public bool IsValid()
		{
			return Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(filePath)));
		}

		/// <summary>
		/// Appends the word; isIgnoreAll marks an entry made by Ignore All.
		/// </summary>
		public bool AddWord(string word, bool isIgnoreAll)
		{
			File.AppendAllText(filePath, (isIgnoreAll ? IgnoreAllMark : "") + word + "\n", Encoding.UTF8);
			return true;
		}
	}
}
