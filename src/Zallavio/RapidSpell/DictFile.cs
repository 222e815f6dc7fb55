using System.IO;

namespace Zallavio.RapidSpell
{
	/// <summary>
	/// A compiled dictionary: a UTF-8 text whose first line is the word count N, followed by the
	/// N words in sorted order and then the same N words in reverse-sorted order (sorted by
	/// their reversed spelling), one a line.
	/// </summary>
	public class DictFile
	{
		public const int WordList = 0;
		public const int ReverseList = 1;

		private MemoryStream stream;
		private int[][] dimensions = new int[2][];

		public DictFile(string path) : this(new MemoryStream(File.ReadAllBytes(path)))
		{
		}

		public DictFile(Stream dictStream)
		{
			stream = new MemoryStream();
			dictStream.CopyTo(stream);
			byte[] bytes = stream.ToArray();
			int headerEnd = nextLine(bytes, 0);
			int count = int.Parse(System.Text.Encoding.UTF8.GetString(bytes, 0, headerEnd).Trim().TrimStart('\uFEFF'));
			int reverseStart = headerEnd;
			for (int i = 0; i < count; i++)
			{
				reverseStart = nextLine(bytes, reverseStart);
			}
			dimensions[WordList] = new int[] { headerEnd, count };
			dimensions[ReverseList] = new int[] { reverseStart, count };
		}

		/// <summary>
		/// The position just after the line break that ends the line starting at start.
		/// </summary>
		private int nextLine(byte[] bytes, int start)
		{
			int end = System.Array.IndexOf(bytes, (byte)'\n', start);
			return end < 0 ? bytes.Length : end + 1;
		}

		public Stream GetDecodedFileStream()
		{
			return stream;
		}

		/// <summary>
		/// {byte offset, line count} of the list of the given type.
		/// </summary>
		public int[] GetStreamDimensions(int type)
		{
			return dimensions[type];
		}
	}
}
