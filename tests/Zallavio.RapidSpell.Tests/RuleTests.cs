/*
 * Pins down which words a check reports as bad, across parsers, lookup options and the kinds of
 * file whose checkable regions differ. Each test builds a checker, sets options, and compares the
 * complete ordered list of bad words that BadWords collects for a sample text, so a word missing
 * or extra fails the test. Some tests reuse one checker across several texts and change options
 * between calls; the sample texts are built so that each flagged word shows one rule and each
 * unflagged misspelling shows a region or pattern that is skipped.
 */
using System.Collections;
using Xunit;
using Zallavio.RapidSpell;

namespace Zallavio.RapidSpell.Tests
{
    /// <summary>
    /// The rules that finding bad words rests on: word boundaries, lookup options and the
    /// regions checked in each kind of file.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Runs one full Check and gathers every bad word in order until NextBadWord returns null;
        /// the checker keeps its options and state between calls.
        /// </summary>
        static object[] BadWords(RapidSpellChecker c, string text)
        {
            ArrayList words = new ArrayList();
            c.Check(text);
            for (BadWord w = c.NextBadWord(); w != null; w = c.NextBadWord())
                words.Add(w.Word);
            return words.ToArray();
        }

        [Fact]
        public void V2ParserKeepsInnerPunctuationInWords()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            // Parentheses and quotes are stripped, while "and/or", "well-known", "don't", the
            // address and the date pass; "word,next" stays one word because the comma is inside
            // it.
            Assert.Equal(new object[] { "Helo", "word,next", "qick-brwn" },
                BadWords(c, "(Helo), use and/or for well-known don't at www.example.com on 12/05/99: word,next \"qick-brwn\"."));
        }

        [Fact]
        public void PlainParserJoinsOnlyApostrophesAndHyphens()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            c.V2Parser = false;
            // Here "word,next/brwn" splits at the comma and slash, so only "brwn" is flagged,
            // while "qick-brwn" stays joined by its hyphen.
            Assert.Equal(new object[] { "Helo", "brwn", "qick-brwn" },
                BadWords(c, "(Helo), use and/or for well-known don't: word,next/brwn \"qick-brwn\"."));
        }

        [Fact]
        public void HyphensAndApostrophesFollowTheOptions()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            c.LookIntoHyphenatedText = false;
            // Without looking into hyphenated text, "cat-dog" is checked as one word and fails
            // although both parts are known.
            Assert.Equal(new object[] { "cat-dog" }, BadWords(c, "a cat-dog"));
            c.SetSeparateHyphenWords(true);
            // Separated hyphen words are checked part by part, so "cat-dog" passes and only "brwn"
            // is reported from "fox-brwn".
            Assert.Equal(new object[] { "brwn" }, BadWords(c, "a cat-dog and fox-brwn"));
            c.LanguageParser = LanguageType.FRENCH;
            // The French parser splits "l'homme" after the apostrophe into two words, both
            // reported.
            Assert.Equal(new object[] { "l'", "homme" }, BadWords(c, "l'homme"));
        }

        [Fact]
        public void XmlMarkupAndEntitiesAreNotChecked()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            c.IgnoreXML = true;
            // Tag and attribute names, attribute values and "&nbsp;" are skipped; "wo<b>rd</b>"
            // gives no bad word, and "&amp;" splits "Tom" from "Jery".
            Assert.Equal(new object[] { "Helo", "wrold", "Jery" },
                BadWords(c, "<notee attrib=\"x\">Helo &nbsp; <b>wrold</b> wo<b>rd</b> Tom&amp;Jery</notee>"));
        }

        [Fact]
        public void IgnorePatternsCoverAddressesDatesAndAddedPatterns()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            c.IgnoreWordsWithDigits = false;
            const string text = "Mail jo@example.com or www.example.org on 12/05/99 at 10:30:15 or 12/05 zzqux";
            // With digits allowed, "12/05" is flagged, but the full date and the time are still
            // ignored, as are the addresses.
            Assert.Equal(new object[] { "12/05", "zzqux" }, BadWords(c, text));
            c.IgnoreURLsAndEmailAddresses = false;
            c.AddIgnorePattern("^zz");
            // Addresses are now reported, and the added pattern "^zz" stops "zzqux" being flagged.
            Assert.Equal(new object[] { "jo@example.com", "www.example.org", "12/05" }, BadWords(c, text));
        }

        [Fact]
        public void CapitalsAndMixedCase()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            // All-capitals and initial-capital forms of a known word pass; "HELO" and "HeLLo"
            // fail.
            Assert.Equal(new object[] { "HELO", "HeLLo" }, BadWords(c, "HELLO or Hello HELO HeLLo"));
            // A new checker, since words once flagged stay flagged for the checker's life.
            c = new RapidSpellChecker();
            c.SetIgnoreCapitalizedWords(true);
            c.AllowMixedCase = true;
            // Ignoring capitalised words and allowing mixed case clears both.
            Assert.Equal(new object[0], BadWords(c, "HELLO or Hello HELO HeLLo"));
        }

        [Fact]
        public void WordsWithDigits()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            Assert.Equal(new object[0], BadWords(c, "abc123 in 2024"));
            c.IgnoreWordsWithDigits = false;
            // "2024" is still not reported with the option off; only the word mixing letters and
            // digits is.
            Assert.Equal(new object[] { "abc123" }, BadWords(c, "abc123 in 2024"));
        }

        [Fact]
        public void DuplicatesNeedASpaceAndNoStopBetween()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            c.Check("the the end. End, end 7 7");
            BadWord w = c.NextBadWord();
            // The second "the", at offset 4, is the duplicate; "end. End" is split by a full stop,
            // "End, end" by a comma, and "7 7" is not reported.
            Assert.Equal(new object[] { "the", 4, BadWord.REASON_DUPLICATE }, new object[] { w.Word, w.StartPosition, w.Reason });
            Assert.Null(c.NextBadWord());
            c.WarnDuplicates = false;
            Assert.Equal(new object[0], BadWords(c, "the the"));
        }

        [Fact]
        public void CodeFileChecksOnlyLiteralsAndDocumentationComments()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            c.IsCodeFile = true;
            // Plain comments and identifiers such as "badnaem" are skipped; "\n" is read as an
            // escape, so "Helo" and "wrold" are separate words, and verbatim literals are checked
            // too.
            Assert.Equal(new object[] { "Documnt", "Helo", "wrold", "Verbatum" }, BadWords(c,
                "// a mispeled comment\n/// <summary>Documnt \"it\" or \"so\"</summary>\nstring s = \"Helo\\nwrold \\\"quoted\\\"\"; int badnaem = 0; s = @\"Verbatum\";"));
        }

        [Fact]
        public void VBCodeFileHasNoBackslashEscapes()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            c.IsCodeFileVB = true;
            // The backslash before the quote does not escape it, so the literal ends there and
            // "nmae" is code; the ''' comment is checked but the ' comment is not.
            Assert.Equal(new object[] { "Documnt", "Helo" }, BadWords(c,
                "''' <summary>Documnt it</summary>\nDim s = \"path\\\" & nmae & \"Helo\" ' mispeled"));
        }

        [Fact]
        public void WebPageChecksTextOutsideScriptsAndScriptLiterals()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            c.IsWebPage = true;
            // Attribute values and script code are skipped, while page text and the script's
            // string literal are checked.
            Assert.Equal(new object[] { "Helo", "wrold", "Messge", "txt" }, BadWords(c,
                "<html><body><p class=\"mian\">Helo wrold</p><script>var mispeled = \"Messge\";</script><p>Fine txt</p></body></html>"));
        }

        [Fact]
        public void ResxFileChecksOnlyDataValues()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            c.IsRESXFile = true;
            // Only values inside data elements are checked; the resheader value and the name
            // attributes are not.
            Assert.Equal(new object[] { "Helo", "wrold" }, BadWords(c,
                "<root><resheader name=\"Mispeled\"><value>Mispeled</value></resheader><data name=\"Gretting\" xml:space=\"preserve\"><value>Helo wrold</value></data></root>"));
        }

        [Fact]
        public void OnlyApiCommentsAreChecked()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            c.CheckOnlyAPIComments = true;
            // Only /// comments are checked; the plain comment and the string literal are skipped.
            Assert.Equal(new object[] { "Documnt", "Paramter" }, BadWords(c,
                "/// <summary>Documnt it</summary>\n// Plain coment\nstring s = \"Helo\";\n/// <param name=\"x\">Paramter</param>"));
        }

        [Fact]
        public void PhoneticSuggestionsShareTheMetaphoneCode()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            // The default hashing method offers "bone" for "fone".
            Assert.Contains("bone", c.FindSuggestions("fone").ToArray());
            c.SetSuggestionsMethod(RapidSpellChecker.PHONETIC_SUGGESTIONS);
            ArrayList fone = c.FindSuggestions("fone");
            Assert.Contains("phone", fone.ToArray());
            Assert.Contains("vine", fone.ToArray());
            // The phonetic method offers words sharing the code of "fone", such as "phone" and
            // "vine", and drops "bone".
            Assert.DoesNotContain("bone", fone.ToArray());
            Assert.Contains("knight", c.FindSuggestions("nite").ToArray());
            Assert.Contains("school", c.FindSuggestions("skool").ToArray());
        }

        [Fact]
        public void CompoundWordsOfKnownWordsAreAccepted()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            const string text = "bluehouse redcathouse bluehxuse";
            Assert.Equal(new object[] { "bluehouse", "redcathouse", "bluehxuse" }, BadWords(c, text));
            c.CheckCompoundWords = true;
            // Once compound checking is on, "bluehouse" and "redcathouse" pass as runs of known
            // words, but "bluehxuse" does not.
            Assert.Equal(new object[] { "bluehxuse" }, BadWords(c, text));
            // German capitalises the rest of a split; a known word leaves no rest.
            c.LanguageParser = LanguageType.GERMAN;
            Assert.Equal("house", c.FindSuggestions("house")[0]);
        }
    }
}
