/*
 * Exercises each job a program asks of RapidSpellChecker, each test on fresh checkers: stepping
 * through bad words with their positions, suggestions, correcting and amending text, user
 * dictionaries, compiled dictionary files and streams, dictionary sharing and the command-line
 * entry point. A test drives the engine only through its public calls, in the order a program
 * would: set options or dictionaries, Check, then NextBadWord, correcting or suggesting along the
 * way. Tests in the assembly run one at a time, since one here swaps the process-wide Console.Out
 * and another relies on a list that checkers share.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Xunit;
using Zallavio.RapidSpell;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zallavio.RapidSpell.Tests
{
    /// <summary>
    /// One test for each job the engine offers a program.
    /// </summary>
    public class EngineJobTests
    {
        /// <summary>
        /// The offsets in the checks below come from this text: "This " is 5 characters, so
        /// "sentance" spans 5 to 13 with the end exclusive, "speling" starts at 20, and the second
        /// "and" starts at 38.
        /// </summary>
        const string Text = "This sentance has a speling error and and a duplicate.";

        /// <summary>
        /// A compiled dictionary: the count, the sorted words, then the words sorted by their
        /// reversed spelling.
        /// </summary>
        internal static byte[] CompiledDictionary()
        {
            // Reversed spellings sort as ananab, elppa, oivallaz, yrrehc, which gives the second
            // list banana, apple, zallavio, cherry.
            return Encoding.UTF8.GetBytes("4\napple\nbanana\ncherry\nzallavio\nbanana\napple\nzallavio\ncherry\n");
        }

        [Fact]
        public void CheckStepsThroughBadWordsWithPositions()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            c.Check(Text);
            BadWord first = c.NextBadWord();
            // NextBadWord both returns the word and makes it the current one.
            Assert.Same(first, c.CurrentBadWord);
            BadWord second = c.NextBadWord();
            BadWord third = c.NextBadWord();
            // Only three words are flagged, so a null return marks the end of the text.
            Assert.Null(c.NextBadWord());

            Assert.Equal(new object[] { "sentance", 5, 13, BadWord.REASON_SPELLING }, new object[] { first.Word, first.StartPosition, first.EndPosition, first.Reason });
            Assert.Equal(new object[] { "speling", 20, 27, BadWord.REASON_SPELLING }, new object[] { second.Word, second.StartPosition, second.EndPosition, second.Reason });
            // Only the second "and" is reported as the duplicate, not the first.
            Assert.Equal(new object[] { "and", 38, 41, BadWord.REASON_DUPLICATE }, new object[] { third.Word, third.StartPosition, third.EndPosition, third.Reason });
            Assert.True(c.LookUp("sentence"));
            // The built-in list knows "sentence", so LookUp works apart from Check.
            Assert.False(c.LookUp("sentance"));

            // Starting at 14 skips "sentance", which ends at 13, so the first bad word found is
            // "speling".
            c.Check(Text, 14);
            Assert.Equal("speling", c.NextBadWord().Word);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FindSuggestionsOffersTheWordNearTheTop(bool phonetic)
        {
            string dictPath = Path.GetTempFileName();
            File.WriteAllText(dictPath, "zallavio\n");
            RapidSpellChecker c = new RapidSpellChecker();
            c.SetSuggestionsMethod(phonetic ? RapidSpellChecker.PHONETIC_SUGGESTIONS : RapidSpellChecker.HASHING_SUGGESTIONS);
            c.SetUserDictionary(dictPath);
            // Without this option "zallavio" from the user dictionary could not be offered for
            // "zallavoi".
            c.SetIncludeUserDictionaryInSuggestions(true);
            c.Check(Text);

            c.NextBadWord();
            // The correct spelling only has to be among the first three suggestions, not first.
            Assert.Contains("sentence", c.FindSuggestions().GetRange(0, 3).ToArray());
            c.NextBadWord();
            Assert.Contains("spelling", c.FindSuggestions().GetRange(0, 3).ToArray());
            // Splitting a run-together word into two known words is also a suggestion.
            Assert.Contains("the cat", c.FindSuggestions("thecat").ToArray());
            // "teh" and "the" differ in Metaphone code, so only the anagram search finds it.
            Assert.Contains("the", c.FindSuggestions("teh").ToArray());
            Assert.Contains("zallavio", c.FindSuggestions("zallavoi").ToArray());
            File.Delete(dictPath);
        }

        [Fact]
        public void CorrectTheTextAndAddToUserDictionary()
        {
            RapidSpellChecker c = new RapidSpellChecker();
            // Stored Ignore Alls need a user dictionary only once one is set.
            c.StoreIgnoreAlls = true;
            ArrayList changes = new ArrayList();
            // Each change is logged as old>new@index, where the index is the word's offset in the
            // text.
            c.ChangeWord += (s, e) => changes.Add(e.OldWord + ">" + e.NewWord + "@" + e.Index);
            c.Check("A speling test with Zallavio, and speling agian.");
            c.NextBadWord();
            c.ChangeBadWord("spelling");
            Assert.Equal("A spelling test with Zallavio, and speling agian.", c.GetAmendedText());
            // Only the current occurrence changes; the second "speling" stays, at offset 2 for the
            // first.
            Assert.Equal(new object[] { "speling>spelling@2" }, changes.ToArray());

            Assert.Equal("Zallavio", c.NextBadWord().Word);
            // IgnoreAll skips the later "speling", so checking moves on to "agian".
            c.IgnoreAll("speling");
            Assert.Equal("agian", c.NextBadWord().Word);
            // Going back to the start shows "spelling" now passes and "Zallavio" is still unknown.
            c.SetPosition(0);
            Assert.Equal("Zallavio", c.NextBadWord().Word);

            string dictPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            c.SetUserDictionary(dictPath);
            // The file named by a fresh Guid does not exist yet, so after AddWord it holds exactly
            // the one word.
            Assert.True(c.AddWord("Zallavio"));
            Assert.Equal(new[] { "Zallavio" }, File.ReadAllLines(dictPath));
            RapidSpellChecker next = new RapidSpellChecker();
            next.SetUserDictionary(dictPath);
            // A second checker reading the same file accepts the word, so AddWord wrote it to
            // disk.
            next.Check("Zallavio ships.");
            Assert.Null(next.NextBadWord());
            File.Delete(dictPath);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CompiledDictionaryIsTheOneLookedUp(bool asStream)
        {
            RapidSpellChecker c = new RapidSpellChecker();
            string dictPath = Path.GetTempFileName();
            File.WriteAllBytes(dictPath, CompiledDictionary());
            if (asStream)
                c.SetDictFileStream(new MemoryStream(CompiledDictionary()));
            else
            {
                // Phonetic codes made from the built-in list must not outlive it.
                c.SetSuggestionsMethod(RapidSpellChecker.PHONETIC_SUGGESTIONS);
                // This builds phonetic codes from the built-in list before the dictionary is
                // replaced.
                c.FindSuggestions("wrold");
                c.DictFilePath = dictPath;
                // "zallavio" is only in the compiled file, so a first-place hit shows the codes
                // were rebuilt from it.
                Assert.Equal("zallavio", c.FindSuggestions("zallavoi")[0]);
                c.SetSuggestionsMethod(RapidSpellChecker.HASHING_SUGGESTIONS);
            }
            // The file is gone before the lookups, so the dictionary must already be loaded in
            // memory.
            File.Delete(dictPath);

            Assert.True(c.LookUp("zallavio"));
            // "word" passes with the built-in list, so its rejection shows the compiled file
            // replaced that list rather than joining it.
            Assert.False(c.LookUp("word"));
            // The hashing search reads both of the file's lists.
            Assert.Equal("zallavio", c.FindSuggestions("zallavoi")[0]);
        }

        [Fact]
        public void ShareDictionaryLetsInstancesUseOneList()
        {
            // Finalizers of checkers left over from earlier tests run now, not partway through
            // this one.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            RapidSpellChecker owner = new RapidSpellChecker();
            owner.ShareDictionary = true;
            owner.SetDictFileStream(new MemoryStream(CompiledDictionary()));
            RapidSpellChecker sharer = new RapidSpellChecker();
            sharer.ShareDictionary = true;

            // The sharer takes the list already loaded, not its own built-in one.
            Assert.True(sharer.LookUp("zallavio"));
            Assert.False(sharer.LookUp("word"));
            // A checker that does not share still gets its own built-in list.
            Assert.True(new RapidSpellChecker().LookUp("word"));

            // A sharer that loads another dictionary leaves the shared list as it is.
            string dictPath = Path.GetTempFileName();
            File.WriteAllBytes(dictPath, CompiledDictionary());
            sharer.DictFilePath = dictPath;
            File.Delete(dictPath);
            Assert.True(owner.LookUp("zallavio"));
            // Keeps owner reachable until after the last check on the shared list.
            GC.KeepAlive(owner);
        }

        [Fact]
        public void MainPrintsWhetherWordIsKnown()
        {
            TextWriter old = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                RapidSpellChecker.Main(new string[0]);
            }
            finally
            {
                Console.SetOut(old);
            }
            // With no arguments Main prints a single True.
            Assert.Equal("True", output.ToString().Trim());
        }
    }
}
