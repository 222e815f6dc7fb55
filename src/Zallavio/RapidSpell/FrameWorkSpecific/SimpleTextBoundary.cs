using System;

namespace Zallavio.RapidSpell.FrameWorkSpecific
{
    /// <summary>
    /// Word boundary iterator. The text is cut into words and the runs of separators between them;
    /// each boundary is the start of one of these spans, and the text length is the last.
    /// </summary>
    public class SimpleTextBoundary
    {
        public const int ENGLISH = 0;
        /// <summary>
        /// An apostrophe ends a word and belongs to it, so "l'homme" gives "l'" and "homme".
        /// </summary>
        public const int FRENCH = 1;

        /// <summary>
        /// The characters that V2Parser keeps inside a word: those that lookup splits words at,
        /// and those after which suggestions offer a space. Markup brackets are left out, so a
        /// tag inside a word is handled by the markup-aware iterators.
        /// </summary>
        private const string joiners = "/\\-,.!@#$%^&+|;:'\"?~`\u2019\u201D";

        protected string theText;

        /// <summary>
        /// With V2Parser (the default), punctuation standing between two letters or digits stays
        /// inside the word, so "and/or", "www.example.com" and "12/05/99" are one word each.
        /// Without it, only apostrophes and hyphens join.
        /// </summary>
        public bool V2Parser { get; set; } = true;

        /// <summary>
        /// Makes a hyphen a word boundary.
        /// </summary>
        public bool SeparateHyphenWords { get; set; }

        public int LanguageParsing { get; set; }

        public virtual void SetText(string t)
        {
            theText = t;
        }

        /// <summary>
        /// Returns the boundary after offset: the end of the word, or of the run of separators,
        /// that starts there. At or past the end of the text it returns the text length.
        /// </summary>
        public virtual int Following(int offset)
        {
            return nextBoundary(offset);
        }

        /// <summary>
        /// Returns the last boundary before offset, or 0.
        /// </summary>
        public virtual int Preceding(int offset)
        {
            int pos = 0, next;
            while (pos < theText.Length && (next = nextBoundary(pos)) < offset)
                pos = next;
            return pos;
        }

        public virtual int Last()
        {
            return theText.Length;
        }

        public virtual bool IsBoundary(int offset)
        {
            return Preceding(offset + 1) == offset;
        }

        protected virtual bool isAtNonWhiteSpace(int position)
        {
            return !Char.IsWhiteSpace(theText[position]);
        }

        private bool isWordChar(int position)
        {
            return Char.IsLetterOrDigit(theText[position]) && isAtNonWhiteSpace(position);
        }

        private int nextBoundary(int offset)
        {
            if (offset >= theText.Length)
                return theText.Length;
            int i = offset;
            if (!isWordChar(i))
            {
                while (++i < theText.Length && !isWordChar(i)) ;
                return i;
            }
            while (++i < theText.Length)
            {
                if (isWordChar(i))
                    continue;
                // A single joining character is kept only with a letter or digit on each side.
                char c = theText[i];
                bool apostrophe = c == '\'' || c == '\u2019';
                if (i + 1 == theText.Length || !isWordChar(i + 1) || !isAtNonWhiteSpace(i)
                    || c == '-' && SeparateHyphenWords || (V2Parser ? joiners.IndexOf(c) < 0 : !apostrophe && c != '-'))
                    return i;
                if (apostrophe && LanguageParsing == FRENCH)
                    return i + 1;
                i++;
            }
            return i;
        }
    }
}
