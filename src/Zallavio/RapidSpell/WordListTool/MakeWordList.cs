using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Build tool: writes the engine's built-in "wordlist" and "reverselist" resources from a plain
/// word file, one word a line. Both are sorted the way the checker searches them, joined by '\n'
/// with none after the last, and stored as ResourceDecoder reads them.
/// Usage: MakeWordList WORDFILE WORDLIST REVERSELIST
/// </summary>
class MakeWordList
{
    class InvariantComparer : IComparer
    {
        protected CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;

        public virtual int Compare(object a, object b)
        {
            return compareInfo.Compare((string)a, (string)b);
        }
    }

    class ReverseComparer : InvariantComparer
    {
        public override int Compare(object a, object b)
        {
            return compareInfo.Compare(Reverse((string)a), Reverse((string)b));
        }

        static string Reverse(string s)
        {
            char[] chars = s.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }
    }

    static void Main(string[] args)
    {
        ArrayList words = new ArrayList();
        foreach (string line in File.ReadAllLines(args[0], Encoding.UTF8))
        {
            string word = line.Trim();
            if (word.Length > 0)
                words.Add(word);
        }
        words.Sort(new InvariantComparer());
        write(words, args[1]);
        words.Sort(new ReverseComparer());
        write(words, args[2]);
    }

    /// <summary>
    /// UTF-16 bytes, each raised by 50 (mod 256), as ResourceDecoder expects.
    /// </summary>
    static void write(ArrayList words, string path)
    {
        byte[] bytes = Encoding.Unicode.GetBytes(string.Join("\n", (string[])words.ToArray(typeof(string))));
        for (int i = 0; i < bytes.Length; i++)
            bytes[i] = (byte)((bytes[i] + 50) % 256);
        File.WriteAllBytes(path, bytes);
    }
}
