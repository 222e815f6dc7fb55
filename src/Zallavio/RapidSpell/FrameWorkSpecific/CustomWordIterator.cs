/*
 * Wraps another SimpleTextBoundary and forwards calls to it. When email mode is on and the offset
 * is at a letter, Following and Preceding instead walk the inner iterator's boundaries across runs
 * joined by '@' or '.'. A run that holds an '@' comes back as one word. SetText must run first,
 * because both methods read the stored text.
 */
using System;

namespace Zallavio.RapidSpell.FrameWorkSpecific
{
    /// <summary>
    /// This class chunks a text into words using a word boundary iterator. The algorithm can treat entire emails as single words by setting
    /// SetTreatEmailsAsWords to true.
    /// </summary>
    internal class CustomWordIterator : SimpleTextBoundary
    {
        /// <summary>
        /// Supplies every basic boundary; this class only chooses which of them to return.
        /// </summary>
        private SimpleTextBoundary iterator;
        /// <summary>
        /// Copy of the text given to SetText, read to inspect characters near an offset.
        /// </summary>
        private string text;
		private bool treatEmailsAsWords = false;

        public CustomWordIterator(SimpleTextBoundary iterator)
        {
            Init(iterator, false);
        }

        public CustomWordIterator(SimpleTextBoundary iterator, bool treatEmailsAsWords)
        {
            Init(iterator, treatEmailsAsWords);
        }

        private void Init(SimpleTextBoundary iterator, bool treatEmailsAsWords)
        {
            this.iterator = iterator;
            this.treatEmailsAsWords = treatEmailsAsWords;
        }

        /**
         * Set whether or not to treat emails as words - if this is set to true, they will be treated as one word.
         */
        public void SetTreatEmailsAsWords(bool v)
        {
            treatEmailsAsWords = v;
        }

        public bool GetTreatEmailsAsWords()
        {
            return treatEmailsAsWords;
        }

        public override void SetText(string t)
        {
            text = t;
            iterator.SetText(t);
        }

        public override int Last()
        {
            return iterator.Last();
        }

        public override int Following(int offset)
        {
            // The length check keeps text[offset] in range, so an offset at or past the end goes
            // straight to the inner iterator.
            if (treatEmailsAsWords && offset < text.Length && Char.IsLetter(text[offset]))
            {
                return followingEmailSpaceBreak(offset);
            }

            return iterator.Following(offset);
        }

        public int followingEmailSpaceBreak(int i)
        {
            int n = i;

            bool hasAtSign = false;
            // Because && binds tighter than ||, the loop goes on at any non-whitespace character,
            // or at a single '@' or '.' followed by a non-joiner.
            while (n + 1 <= text.Length && (isEmailJoiner(text[n]) && n + 1 < text.Length && !isEmailJoiner(text[n + 1]) || !Char.IsWhiteSpace(text[n])))
            {
                if (text[n] == '@' && n + 1 < text.Length && !Char.IsWhiteSpace(text[n + 1]))
                {
                    hasAtSign = true;
                }

                // Only characters at the inner iterator's boundaries are inspected.
                n = iterator.Following(n);
            }

            if (hasAtSign)
            {
                return n;
            }

            // Without '@' the run is not an email, so the ordinary next boundary is returned.
            return iterator.Following(i);
        }

        /// <summary>
        /// Mirrors followingEmailSpaceBreak backward; only an '@' after a non-whitespace character
        /// makes it return where the walk stopped.
        /// </summary>
        public int precedingEmailSpaceBreak(int i)
        {
            int n = i;
            Console.WriteLine("::i=" + n + " tl=" + text.Length);
            bool hasAtSign = false;
            bool hasDot = false;
            // The n > 0 and n < Length - 1 guards keep text[n - 1] and text[n + 1] in range, so
            // the walk ends before the first or last character.
            while (n > 0 && n < text.Length - 1 && ((!Char.IsWhiteSpace(text[n+1]) && isEmailJoiner(text[n]) && !isEmailJoiner(text[n-1]) && !Char.IsWhiteSpace(text[n-1]))
                                            || (!Char.IsWhiteSpace(text[n]) && (!Char.IsWhiteSpace(text[n - 1]) || isEmailJoiner(text[n - 1])))))
            {
                if (text[n] == '@' && !Char.IsWhiteSpace(text[n - 1]))
                {
                    hasAtSign = true;
                }

                if (text[n] == '.' && !Char.IsWhiteSpace(text[n - 1]) && !Char.IsWhiteSpace(text[n+1]))
                {
                    hasDot = true;
                }

                
                n = iterator.Preceding(n);
                if (n > 0)
                    Console.WriteLine("p=" + n + "char=" + text[n] + " " + !Char.IsWhiteSpace(text[n+1]) + " "+isEmailJoiner(text[n]) + " " + !isEmailJoiner(text[n-1]) + " " + (!Char.IsWhiteSpace(text[n])));
                else Console.WriteLine("p out");
            }

            if (hasAtSign)
            {
                return n;
            }

            if (hasDot)
            {
                return iterator.Preceding(i); // contains only "." and no "@", so it is not to be considered as an email.
            }

            return iterator.Preceding(i);
        }

        private bool isEmailJoiner(char c)
        {
            return c == '@' || c == '.';
        }

        public override int Preceding(int offset)
        {
            if (treatEmailsAsWords && offset < text.Length && Char.IsLetter(text[offset]))
            {
                return precedingEmailSpaceBreak(offset);
            }

            return iterator.Preceding(offset);
        }

        /// <summary>
        /// Only the inner iterator decides this, so email mode does not change it.
        /// </summary>
        public override bool IsBoundary(int offset)
        {
            return iterator.IsBoundary(offset) ;
        }
    }
}
