/*
 * Refines the word boundaries of its base class so that, with IgnoreXML on, markup inside or
 * beside a word is handled: "<%...%>" blocks, "<...>" tags with nested angle brackets, and "&...;"
 * entities. Following and Preceding each start from the base class's boundary, then search the
 * span between it and offset for markup. They either stop at the edge of that markup or recurse
 * past it when it is an inline formatting tag, such as one naming font or strong, or an amp
 * entity. Both consult the isAtNonWhiteSpace override, which reports false for '&' under IgnoreXML
 * and for backslashes and escaped characters under ignoreNonLiterals. With IgnoreXML off, both
 * return the base results unchanged.
 */
using System;

namespace Zallavio.RapidSpell.FrameWorkSpecific
{
    public class AdvancedTextBoundary2 : SimpleTextBoundary
    {
        /// <summary>
        /// Backing field for IgnoreXML. Preceding reads it directly while Following and
        /// isAtNonWhiteSpace go through the property; both see the same value.
        /// </summary>
        private bool ignoreXML;
        /// <summary>
        /// When true, isAtNonWhiteSpace reports false for backslashes and for characters escaped by
        /// one. Nothing in this class assigns it, so it starts false.
        /// </summary>
        protected bool ignoreNonLiterals;

        public bool IgnoreXML
        {
            get { return ignoreXML; }
            set { ignoreXML = value; }
        }

        /// <summary>
        /// Finds the '&gt;' that closes the '&lt;' near offset, allowing for nested brackets. It
        /// counts '&lt;' minus '&gt;' over offset through expectedCloserOffset inclusive, and while
        /// opens remain it retries with the next '&gt;' after the candidate. For "&lt;a
        /// &lt;b&gt;&gt;" from 0, the '&gt;' at 5 leaves a count of 1, so the '&gt;' at 6 is tried;
        /// that balances to 0, giving 6. It returns -1 when no balancing '&gt;' exists.
        /// </summary>
        private int findPosOfCloser(int offset, int expectedCloserOffset)
        {
            int result = expectedCloserOffset;
            if (result > -1)
            {
                int openerCounter = 0;
                for (int i = offset; i <= result; i++)
                {
                    if (theText[i] == '<')
                        openerCounter++;

                    if (theText[i] == '>')
                        openerCounter--;
                }
                if (openerCounter > 0)
                    result = findPosOfCloser(offset, theText.IndexOf('>',result+1));
            }
            return result;
        }

        /// <summary>
        /// Starts the search at the first '&gt;' at or after offset.
        /// </summary>
        private int findPosOfCloser(int offset)
        {
            return findPosOfCloser(offset, theText.IndexOf('>', offset));
        }

        /// <summary>
        /// Returns the end of the word at offset. Markup kinds are tried in order, and only the
        /// first kind found in [offset, baseEnd) is handled: "&lt;%" first, then '&lt;', then
        /// '&amp;', and last a tag starting exactly at baseEnd.
        /// </summary>
        public override int Following(int offset)
        {
            if (IgnoreXML)
            {
                int j;
                // The base boundary limits every markup search below and is the result when no
                // markup applies.
                int baseEnd = base.Following(offset);
                int markupStart;

                // The search covers [offset, baseEnd). A base boundary before offset would make
                // the count negative, and IndexOf would throw.
                if ((markupStart = theText.IndexOf("<%", offset, baseEnd - offset)) > -1)
                {//Check if inside <%%>
                    // Without a later "%>", the block is not treated as markup and the base
                    // boundary stands.
                    if ((j = theText.IndexOf("%>", markupStart)) > -1)
                    {
                        // From a word character the block is spanned or cut. From whitespace the
                        // scan restarts at the '%' of "%>" to find the word after the block.
                        if (isAtNonWhiteSpace(offset))
                        {
                            // The test looks at j + 1, the '>' of "%>". Formatting names are
                            // searched in [markupStart, j), which stops before "%>".
                            if (j < theText.Length - 1 && isAtNonWhiteSpace(j + 1))
                            {
                                if (theText.ToLower().IndexOf("font", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("strong", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("basefont", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<big>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</big>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<small>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</small>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<tt>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</tt>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<em>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</em>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<pre>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</pre>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<b>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</b>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<s>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</s>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<i>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</i>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<u>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</u>", markupStart, j - markupStart) > -1)
                                {
                                    // A block holding a formatting name is passed over: the scan
                                    // resumes at the '>' of "%>" and the word runs on.
                                    return Following(j + 1);
                                }
                                // Otherwise the boundary is j + 2, just past the '>' of "%>".
                                if (j < theText.Length)
                                    return j + 2;
                                else
                                    return j;
                            }
                            // The same end just past "%>" applies when the character at j + 1
                            // fails the non-white test.
                            if (j < theText.Length)
                                return j + 2;
                            else
                                return j;
                        }
                        else
                        {
                            return Following(j);
                        }
                    }
                    else
                        return baseEnd;
                }
                else
                {
                    // Reached only when no "<%" lies in the span; this looks for a plain tag start
                    // in [offset, baseEnd).
                    if ((markupStart = theText.IndexOf('<', offset, baseEnd - offset)) > -1)
                    {//Check if inside <>
                        // Because findPosOfCloser allows for nested brackets, "<a <b>>" ends at
                        // its last '>'. With no balancing '>', the base boundary is kept.
                        if ((j = findPosOfCloser(markupStart))>-1)
                        {
                            if (isAtNonWhiteSpace(offset))
                            {
                                if (j < theText.Length - 1 && isAtNonWhiteSpace(j + 1))
                                {
                                    // Names are searched in [markupStart, j), which excludes the
                                    // closing '>'. Take "x<font size=2>y" with the base boundary
                                    // past the '<': the match on "font" resumes the scan at "y",
                                    // so the boundary lands after "y" and the tag stays inside one
                                    // word.
                                    if (theText.ToLower().IndexOf("font", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("strong", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("basefont", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<big>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</big>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<small>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</small>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<tt>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</tt>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<em>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</em>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<pre>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</pre>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<b>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</b>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<s>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</s>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<i>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</i>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("<u>", markupStart, j - markupStart) > -1 || theText.ToLower().IndexOf("</u>", markupStart, j - markupStart) > -1)
                                    {
                                        return Following(j + 1);
                                    }
                                    // Any other tag ends the word just after its '>'.
                                    if (j < theText.Length)
                                        return j + 1;
                                    else
                                        return j;
                                }
                                if (j < theText.Length)
                                    return j + 1;
                                else
                                    return j;
                            }
                            else
                            {
                                // From whitespace, the scan restarts at the tag's '>' to find the
                                // next word.
                                return Following(j);
                            }
                        }
                        else
                            return baseEnd;
                    }
                    else
                    {
                        // For an entity that holds "amp" and has text right after its ';', the
                        // scan continues past it, so "R&amp;D" is not split at the entity.
                        if ((markupStart = theText.IndexOf('&', offset, baseEnd - offset)) > -1)
                        {
                            // A '&' with no ';' anywhere after it is not taken as an entity, so
                            // the base boundary stands.
                            if ((j = theText.IndexOf(';', markupStart)) > -1)
                            {
                                if (isAtNonWhiteSpace(offset))
                                {
                                    if (j < theText.Length - 1 && isAtNonWhiteSpace(j + 1))
                                    {
                                        if (theText.ToLower().IndexOf("amp", markupStart, j - markupStart) > -1)
                                        {
                                            return Following(j + 1);
                                        }
                                        // Other entities, such as "&lt;", end the word just after
                                        // their ';'.
                                        if (j < theText.Length)
                                            return j + 1;
                                        else
                                            return j;
                                    }
                                    if (j < theText.Length)
                                        return j + 1;
                                    else
                                        return j;
                                }
                                else
                                {
                                    // From whitespace, the scan restarts at the entity's ';'.
                                    return Following(j);
                                }
                            }
                            else
                                return baseEnd;
                        }
                        else
                        {
                            if (baseEnd < theText.Length && isAtNonWhiteSpace(offset))
                            { //This is to handle html or xml directly abutted work boundaries e.g. one word and [TAG] word two

                                // Reached only when no markup lies inside the span; a tag that
                                // starts exactly at baseEnd is examined here.
                                if (theText[baseEnd] == '<')
                                {
                                    markupStart = baseEnd;
                                    if (markupStart > -1)
                                        j = theText.IndexOf('>', markupStart);
                                    else
                                        j = -1;

                                    if (j > -1)
                                    {
                                        // If the tag's '>' is the last character or is followed by
                                        // a non-word character, the word ends before the tag, at
                                        // baseEnd.
                                        if (j >= theText.Length - 1 || !isAtNonWhiteSpace(j + 1))
                                        {
                                            return baseEnd;
                                        }
                                    }

                                    if (markupStart > -1 && j > -1)
                                    {
                                        // Here the range includes the '>' (length j - markupStart
                                        // + 1), so whole tags such as "<b>" can match. For
                                        // "bo<b>ld" with baseEnd at the '<', the match continues
                                        // the scan at "ld" and the tag stays inside the word.
                                        if (theText.ToLower().IndexOf("font", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("strong", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("basefont", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("<big>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("</big>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("<small>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("</small>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("<tt>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("</tt>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("<em>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("</em>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("<pre>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("</pre>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("<b>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("</b>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("<s>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("</s>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("<i>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("</i>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("<u>", markupStart, j - markupStart + 1) > -1 || theText.ToLower().IndexOf("</u>", markupStart, j - markupStart + 1) > -1)
                                        {
                                            if (j < theText.Length - 1 && isAtNonWhiteSpace(j + 1))
                                            {
                                                return Following(j + 1);
                                            }
                                            if (j < theText.Length)
                                                return j + 1;
                                            else
                                                return j;
                                        }
                                    }

                                    if (baseEnd < theText.Length && isAtNonWhiteSpace(offset))
                                    {
                                        if (theText[baseEnd] == '&')
                                        {
                                            markupStart = baseEnd;
                                            if (markupStart > -1)
                                                j = theText.IndexOf(';', markupStart);
                                            else
                                                j = -1;

                                            if (markupStart > -1 && j > -1 && theText.ToLower().IndexOf("amp", markupStart, j - markupStart + 1) > -1)
                                                return Following(j + 1);
                                            if (j < theText.Length)
                                                return j + 1;
                                            else
                                                return j;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached when no branch above returned, including when a tag at baseEnd is not a
                // formatting tag.
                return baseEnd;
            }
            else
                return base.Following(offset);
        }

        /// <summary>
        /// True when pos lies after a '&lt;' with no '&gt;' between them and the index of the next
        /// '&lt;' from pos is greater than that of the next '&gt;'. In "x &lt;tag&gt; &lt;b&gt;",
        /// position 4 gives 2, -1, 8 and 6, which is inside. LastIndexOf includes pos itself, and
        /// positions 0 and at or past the end return false.
        /// </summary>
        private bool isInsideXMLTag(int pos)
        {
            if (pos <= 0 || pos >= theText.Length) return false; // an end of text condition
            int idxSt, idxEnd, idxNext, idxNextClose;
            idxSt = theText.LastIndexOf('<', pos);
            idxEnd = theText.LastIndexOf('>', pos);
            idxNext = theText.IndexOf('<', pos);
            idxNextClose = theText.IndexOf('>', pos);
            return ((idxSt > -1 && idxNextClose > -1 && idxEnd < idxSt && idxNext > idxNextClose));
        }

        /// <summary>
        /// Returns the start of the word at offset, mirroring Following backwards. It handles, in
        /// turn, a tag inside the base span, an offset inside a tag, and a formatting tag just
        /// before baseStart. Recursion continues left past formatting tags.
        /// </summary>
        public override int Preceding(int offset)
        {
            if (ignoreXML)
            {
                int k;
                // A baseStart of 0 has nothing before it, so the span check and the abutted-tag
                // check both require baseStart > 0.
                int baseStart = base.Preceding(offset);
                int markupEnd;
                if (baseStart > 0)
                {
                    // A '>' between the base start and offset means a tag sits inside the word.
                    // The count requires that offset is not before baseStart.
                    if ((markupEnd = theText.IndexOf('>', baseStart, offset-baseStart)) > -1)
                    {//Check if inside <>
                        // Searching back from the '>' finds the '<' that opens that tag. Without
                        // one, the base start stands.
                        if ((k = theText.LastIndexOf('<', markupEnd)) > -1)
                        {
                            if (isAtNonWhiteSpace(offset))
                            {
                                // The test is on k + 1, the first character inside the tag. Names
                                // are searched in [k, markupEnd), which stops before the '>'.
                                if (k < theText.Length - 1 && isAtNonWhiteSpace(k + 1))
                                {
                                    if (theText.ToLower().IndexOf("font", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("strong", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("basefont", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("<big>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("</big>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("<small>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("</small>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("<tt>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("</tt>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("<em>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("</em>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("<pre>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("</pre>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("<b>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("</b>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("<s>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("</s>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("<i>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("</i>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("<u>", k, markupEnd - k) > -1 || theText.ToLower().IndexOf("</u>", k, markupEnd - k) > -1)
                                    {
                                        // Formatting tags are passed over: the scan continues left
                                        // from the '<', so text before the tag joins the word.
                                        return Preceding(k);
                                    }
                                    // Other tags give k - 1, the index just before the '<', or k
                                    // when the tag opens the text.
                                    if (k > 0)
                                        return k - 1;
                                    else return k;
                                }
                                if (k > 0)
                                    return k - 1;
                                return k;
                            }
                            else
                            {
                                // From whitespace, the search restarts at the tag's '<'.
                                return Preceding(k);
                            }
                        }
                        else
                            return baseStart;
                    }
                }
                // When offset falls within a tag, the base boundary is asked for from that tag's
                // '<' instead of from offset.
                if (isInsideXMLTag(offset))
                {
                    return base.Preceding(theText.LastIndexOf('<', offset));
                }

                if (baseStart > 0 && isAtNonWhiteSpace(offset))
                { //This is to handle html or xml directly abutted work boundaries e.g. one word and [TAG] word two

                    // A '>' right before baseStart means a tag abuts the word. k is its '<', and k
                    // through baseStart inclusive is searched for names. For "bo<b>ld" with
                    // baseStart at "l", the match and the word character "o" before the '<' make
                    // the scan continue from the '<'.
                    if (theText[baseStart - 1] == '>')
                    {
                        markupEnd = baseStart;
                        if (markupEnd > -1)
                            k = theText.LastIndexOf('<', markupEnd);
                        else
                            k = -1;

                        if (k > -1 && markupEnd > -1)
                        {
                            if (theText.ToLower().IndexOf("font", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("strong", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("basefont", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("<big>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("</big>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("<small>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("</small>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("<tt>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("</tt>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("<em>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("</em>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("<pre>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("</pre>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("<b>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("</b>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("<s>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("</s>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("<i>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("</i>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("<u>", k, markupEnd - k + 1) > -1 || theText.ToLower().IndexOf("</u>", k, markupEnd - k + 1) > -1)
                            {
                                if (k > 0 && isAtNonWhiteSpace(k - 1))
                                {
                                    return Preceding(k);
                                }
                                // Without a word character before the tag, the result is just
                                // before the '<'.
                                if (k > 0)
                                    return k - 1;
                                return k;
                            }
                        }
                    }
                }
                // No markup applies, so the base start stands.
                return baseStart;
            }
            else
                return base.Preceding(offset);
        }

        /// <summary>
        /// Narrows the base test. With IgnoreXML on, '&amp;' never counts as non-white; with
        /// ignoreNonLiterals on, neither does a backslash or a character escaped by one. Everything
        /// else defers to the base class, and Following and Preceding rely on this at offset and
        /// beside markup.
        /// </summary>
        protected override bool isAtNonWhiteSpace(int position)
        {
            if (theText[position] != '&' && IgnoreXML || !IgnoreXML)
            {
                if (!charIsEscaped(theText, position) && theText[position] != '\\' || !ignoreNonLiterals)
                    return base.isAtNonWhiteSpace(position);
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// A character is escaped when the one before it is a backslash that is not itself escaped,
        /// so pairs cancel. In the characters \ n, the n is escaped; in \ \ n, the second backslash
        /// is escaped and the n is not. Recursion depth equals the run of backslashes before
        /// offset.
        /// </summary>
        private bool charIsEscaped(string text, int offset)
        {
            if (offset > 0 && text[offset - 1] == '\\' && !charIsEscaped(text, offset - 1))
                return true;
            return false;
        }
    }
}
