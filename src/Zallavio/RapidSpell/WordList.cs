using System.IO;

namespace Zallavio.RapidSpell
{
	/// <summary>
	/// Reads the built-in word lists ("wordlist" and "reverselist") embedded in this assembly.
	/// </summary>
	internal class WordList
	{
		/// <summary>
		/// Returns a new copy of the resource's bytes on every call, because decoding changes the
		/// array in place.
		/// </summary>
		public static byte[] ReadAll(string name)
		{
			using (Stream stream = typeof(WordList).Assembly.GetManifestResourceStream(name))
			{
				byte[] bytes = new byte[stream.Length];
				int read = 0;
				while (read < bytes.Length)
				{
					read += stream.Read(bytes, read, bytes.Length - read);
				}
				return bytes;
			}
		}
	}
}
