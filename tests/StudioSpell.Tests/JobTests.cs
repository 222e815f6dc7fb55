/*
 * Runs the add-in end to end through Session. Each test builds a project folder of small files
 * with known misspellings and starts the command. It then presses buttons and answers prompts in
 * the add-in's forms, and checks the summary lines, editor text, dictionary files and saved
 * options. Summary lines read "file : word, word" after the Found heading, so each expected array
 * fixes both the files and their words in order. Several tests run twice in one session and change
 * options between runs, so later asserts depend on what earlier steps stored.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using Xunit;

namespace StudioSpell.Tests
{
    /// <summary>
    /// One test for each job the add-in offers, run as a user runs it: through the Tools menu of
    /// the IDE stand-in, the evaluation splash and the add-in's own windows.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// This is the heading line of a summary with errors; a project with none gives the single
        /// line asserted in AddedWordsAreKeptInTheUserDictionaryAndAccepted instead.
        /// </summary>
        const string Found = "Documents with spelling errors.";

        [Fact]
        public void LoadingAddsTheToolsCommandThatRunsExec()
        {
            using (Session s = new Session(null, "a.cs", "var s = \"wrold\";"))
            {
                // Reads the first menu and its first drop-down entry, so the command is expected
                // first in both.
                Assert.Equal("Tools > StudioSpell", s.On(() => s.Ide.Menu.Items[0].Text + " > " + ((ToolStripMenuItem)s.Ide.Menu.Items[0]).DropDownItems[0].Text));
                // Both results start as Unsupported, so the asserts show QueryStatus answered for
                // the add-in's own command and left the other name alone.
                vsCommandStatus ours = vsCommandStatus.vsCommandStatusUnsupported, other = ours;
                object text = null;
                s.Ide.Connect.QueryStatus("StudioSpell.Connect.StudioSpell", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref ours, ref text);
                s.Ide.Connect.QueryStatus("StudioSpell.Connect.Other", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref other, ref text);
                Assert.Equal(vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported, ours);
                Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, other);

                s.Run();
                Assert.Equal(new[] { Found, "a.cs : wrold" }, s.Summary());
            }
        }

        [Fact]
        public void RunShowsTheSplashThenLoadsTheProjectsOptions()
        {
            using (Session s = new Session(null, "a.cs", "var s = \"wrold\";", "page.htm", "<p>tekst</p>"))
            {
                // This project's options check only htm, so a.cs and its wrold stay out of the
                // expected summary.
                Session.Options(s.Dir, "FileExtensions=htm");
                s.Menu();
                Form splash = s.Wait("EvalSplash");
                Assert.Equal("This is an evaluation version of StudioSpell.", s.Text(splash, "messageLabel"));
                Assert.True(s.On(() => splash.Modal));
                // While the splash is up, no window with the summary's list box exists yet.
                Assert.False(s.On(() => Application.OpenForms.Cast<Form>().Any(x => Session.Find(x, "listBox1") != null)));
                s.Press(splash, "OK");
                Assert.Equal(new[] { Found, "page.htm : tekst" }, s.Summary());
            }
        }

        [Fact]
        public void SummaryListsTheProjectsErrorsAndStopsAndRefreshes()
        {
            // Makes twenty-one made-up words, zqa to zqu, which is one more than the summary lists
            // for a file; all expects the first 20 and then " ...".
            string many = string.Join(" ", Enumerable.Range(0, 21).Select(i => "zq" + (char)('a' + i)));
            using (Session s = new Session("b.cs", "a.htm", null, "b.cs", "var s = \"wrold\";", "d.cs", "var s = \"wrold\";",
                "e.txt", "wrold", "f.cs", "var s = \"" + many + "\";", "sub/c.htm", "<p>helo pagge helo</p>"))
            {
                // b.cs is open with unsaved edits; d.cs is in the project but no longer on disk;
                // a.htm is a pipe, so its check waits until the test feeds it.
                s.On(() => { s.Ide.ActiveDoc.Replace(10, 15, "gud wurd gud"); return 0; });
                File.Delete(s.Dir + "d.cs");
                s.Run();
                Form f = s.SummaryForm;
                Func<int> progress = () => s.On(() => ((ProgressBar)Session.Find(f, "progressBar1")).Value);
                Func<System.Threading.Thread> summaryWorker = () => (System.Threading.Thread)typeof(Connect).GetField("summaryCreatorThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s.Ide.Connect);
                // The check is held on the a.htm pipe, with the bar at 4, until the pipe is fed,
                // and Stop is pressed while it waits.
                Session.Until("progress while a.htm is read", () => progress() == 4);
                s.Press(f, "Stop");
                Assert.Equal("Checking interrupted.", s.Text(f, "label1"));
                Session.Feed(s.Dir + "a.htm", "<p>tekst</p>");
                Session.Until("a.htm to be read", () => progress() > 4);
                // The check's thread is taken from Connect's private summaryCreatorThread before
                // waiting, so a thread started later by Refresh is not mistaken for it.
                System.Threading.Thread worker = summaryWorker();
                Session.Until("the stopped check to end", () => !worker.IsAlive);
                // Nothing the stopped check found after the read is listed.
                Assert.Equal(new[] { "Checking interrupted." }, s.Summary());

                string[] all = { Found, "a.htm : tekst", "b.cs : gud, wurd", "c.htm : helo, pagge",
                    "f.cs : " + string.Join(", ", many.Split(' ').Take(20)) + " ..." };
                s.Press(f, "Refresh");
                // Each read of a.htm needs its own Feed.
                Session.Feed(s.Dir + "a.htm", "<p>tekst</p>");
                Assert.Equal(all, s.Summary());

                // Open waits for the next results; a refresh during a check stops that check and
                // then checks afresh.
                s.Press(f, "Refresh");
                // While the check runs, neither Open nor the list can be used.
                Assert.False(s.On(() => Session.Find(f, "Open").Enabled || Session.Find(f, "listBox1").Enabled));
                Session.Until("progress while a.htm is read", () => progress() == 4);
                worker = summaryWorker();
                s.Press(f, "Refresh");
                // Two Feeds are needed. The first lets the check stopped by the second Refresh
                // finish its read and end, and the second serves the fresh check's own read.
                Session.Feed(s.Dir + "a.htm", "<p>tekst</p>");
                Session.Until("the stopped check to end", () => !worker.IsAlive);
                Session.Feed(s.Dir + "a.htm", "<p>tekst</p>");
                Assert.Equal(all, s.Summary());
            }
        }

        [Fact]
        public void OpeningFromTheSummaryChecksTheFileInTheDialog()
        {
            using (Session s = new Session(null, "a.cs", "var s = \"wrold\";", "b.cs", "var t = \"teh\";"))
            {
                s.Run();
                s.Summary();
                Form f = s.SummaryForm;
                s.Press(f, "Open");
                Form d = s.Dialog("wrold");
                Assert.Equal("var s = \"wrold\";", s.On(() => s.Ide.ActiveDoc.FullName == s.Dir + "a.cs" ? s.Ide.View.Text : null));
                Assert.False(s.On(() => d.Modal));
                // By default the dialog is modeless and takes the focus from the summary.
                Assert.False(s.On(() => f.ContainsFocus));
                Session.Until("wrold to be selected in the editor", () => s.Selected == "wrold");
                s.Press(d, "Ignore");
                s.Gone("RapidSpellDialog");
                Session.Until("the summary to be focused again", () => s.On(() => f.ContainsFocus));

                s.Click(f, "Options");
                Form o = s.Wait("OptionsForm");
                s.Set(o, "modalDialogCheckBox", true);
                s.Press(o, "OK");
                s.Closed(o);
                // BeginInvoke posts the double-click because, with the dialog now modal, a
                // synchronous call would not return until the dialog closed. OnDoubleClick is
                // protected, so it is called by reflection.
                s.Ide.Form.BeginInvoke(new MethodInvoker(() =>
                {
                    ListBox list = (ListBox)Session.Find(f, "listBox1");
                    list.SelectedIndex = 1;
                    typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
                }));
                d = s.Dialog("teh");
                Assert.True(s.On(() => d.Modal && d.Enabled));
                Assert.Equal(s.Dir + "b.cs", s.On(() => s.Ide.ActiveDoc.FullName));
                Session.Until("teh to be selected in the editor", () => s.Selected == "teh");
                s.Press(d, "Ignore");
                s.Gone("RapidSpellDialog");
                // After the modal dialog closes, the summary and the IDE window are enabled again.
                Assert.True(s.On(() => f.Enabled && s.Ide.Form.Enabled));

                s.Click(f, "Options");
                o = s.Wait("OptionsForm");
                s.Set(o, "modalDialogCheckBox", false);
                s.Press(o, "OK");
                s.Closed(o);
                s.Press(f, "Open");
                // With modal off again, Open reuses the same dialog object.
                Assert.Same(d, s.Dialog("teh"));
                Assert.True(s.On(() => !d.Modal && d.Enabled));
            }
        }

        /// <summary>
        /// d.vb is pre-checked and checked before e.xml: its VB rules must not carry over to e.xml.
        /// </summary>
        [Fact]
        public void DialogModeChecksTheActiveFileThenOffersTheOthers()
        {
            using (Session s = new Session("a.cs", "a.cs", "var s = \"wrold\";", "b.cs", "var s = \"teh\";", "c.cs", "var s = \"fine\";",
                "d.vb", "Dim s = \"blarg\"", "e.xml", "<item key=\"fine\">some wrold</item>", "f.txt", "wrold"))
            {
                // With the summary off, Run goes straight to the dialog on the open a.cs.
                Session.Options(null, "ShowSummary=False");
                s.Run();
                s.Press(s.Dialog("wrold"), "Ignore");
                // The other files are then offered in order, c.cs too even though it has no
                // errors. f.txt is never offered because txt is not a default extension.
                s.Answer("Spell check: b.cs?", "Yes");
                s.Press(s.Dialog("teh"), "Ignore");
                Assert.Equal(s.Dir + "b.cs", s.On(() => s.Ide.ActiveDoc.FullName));
                s.Answer("Spell check: c.cs?", "No");
                s.Answer("Spell check: d.vb?", "No");
                s.Answer("Spell check: e.xml?", "No");
                // Answering No to the last file ends in FinishedDialog, and Cancel in its options
                // leaves them unchanged.
                s.Click(s.Wait("FinishedDialog"), "Options");
                s.Press(s.Wait("OptionsForm"), "Cancel");
                Session.Until("the command to end", () => s.Done);

                Session.Options(null, "ShowSummary=False;PreCheckDocument=True");
                s.Run();
                // The check starts at b.cs, the document left active by the first run. a.cs is
                // offered after it because Ignore kept nothing, while c.cs, which has no errors,
                // is skipped.
                s.Press(s.Dialog("teh"), "Ignore");
                s.Answer("Spell check: a.cs? It has errors.", "No");
                s.Answer("Spell check: d.vb? It has errors.", "Yes");
                s.Press(s.Dialog("blarg"), "Ignore");
                s.Answer("Spell check: e.xml? It has errors.", "Yes");
                // Cancel in the dialog ends the command without FinishedDialog.
                s.Press(s.Dialog("wrold"), "Cancel");
                Session.Until("the command to end", () => s.Done);
                Assert.False(s.Showing("FinishedDialog"));
            }
        }

        [Fact]
        public void TheDialogChangesIgnoresAndAddsEachBadWord()
        {
            using (Session s = new Session("a.cs", "a.cs", "var s = \"wrold teh cat teh dog is is fnord zork fnord qwzx wrold\";"))
            {
                Session.Options(null, "ShowSummary=False;CycleDocs=False");
                s.Run();
                Form d = s.Dialog("wrold");
                Assert.True(s.On(() => d.Modal));
                Assert.Equal("wrold", s.Selected);
                Assert.Contains("world", s.On(() => ((ListBox)Session.Find(d, "suggestionsList")).Items.Cast<string>().ToArray()));
                s.Set(d, "changeToText", "world");
                s.Press(d, "Change");
                s.Dialog("teh");
                s.Set(d, "changeToText", "the");
                s.Press(d, "Change All");
                s.Dialog("is");
                Assert.Equal("Repeated word:", s.Text(d, "reasonLabel"));
                s.Press(d, "Change");
                s.Press(s.Dialog("fnord"), "Ignore All");
                s.Press(s.Dialog("zork"), "Add");
                s.Press(s.Dialog("qwzx"), "Ignore");
                s.Dialog("wrold");
                Assert.Equal("wrold", s.Selected);
                s.Click(d, "Options");
                s.Press(s.Wait("OptionsForm"), "Cancel");
                s.Gone("OptionsForm");
                s.Press(d, "Cancel");
                Session.Until("the command to end", () => s.Done);
                Assert.True(s.On(() => s.Ide.Form.Enabled));
                // Change fixed only the first wrold, Change All fixed both teh, and Change on the
                // repeated is removed one of the pair. Ignore All, Add and Ignore changed no text,
                // so the last wrold, where Cancel was pressed, remains.
                Assert.Equal("var s = \"world the cat the dog is fnord zork fnord qwzx wrold\";", s.Content);
                Assert.False(s.Showing("FinishedDialog"));

                // Closing the window cancels too, and the same dialog is kept for the next check.
                s.Run();
                // fnord (Ignore All) and zork (Add) are not offered again, so the second run stops
                // first at qwzx, in the first run's dialog object.
                Assert.Same(d, s.Dialog("qwzx"));
                Assert.True(s.On(() => d.Enabled));
                s.On(() => { d.Close(); return 0; });
                Session.Until("the command to end", () => s.Done);
                // Closing ends the command as Cancel does, re-enables the IDE and leaves the
                // dialog undisposed.
                Assert.True(s.On(() => s.Ide.Form.Enabled && !d.IsDisposed));
                Assert.False(s.Showing("FinishedDialog"));
            }
        }

        [Fact]
        public void OptionsAreSavedToTheRegistryOrTheProjectAndLoadedNextRun()
        {
            using (Session s = new Session(null, "a.txt", "a wrold", "b.cs", "var s = \"teh\";"))
            {
                s.Run();
                Assert.Equal(new[] { Found, "b.cs : teh" }, s.Summary());
                Form f = s.SummaryForm;
                string settings = s.Dir + "StudioSpellSettings.xml";

                s.Click(f, "Options");
                Form o = s.Wait("OptionsForm");
                Assert.Equal("aspx, cs, vb, jsl, ascx, htm, html, asp, cpp, resx, xml", s.Text(o, "fileExtensionsText"));
                s.Set(o, "fileExtensionsText", "cs, txt");
                s.Press(o, "OK");
                s.Closed(o);
                Assert.Equal("cs, txt", Session.Reg("FileExtensions"));
                // While options are not stored in the project, OK writes them to the registry and
                // creates no settings file.
                Assert.False(File.Exists(settings));

                s.Click(f, "Options");
                o = s.Wait("OptionsForm");
                s.Set(o, "storeOptionsInProjectCheckBox", true);
                s.Set(o, "showSummaryCheckBox", false);
                s.Press(o, "OK");
                s.Closed(o);
                // With store-in-project on, the same OK writes the project's
                // StudioSpellSettings.xml.
                Assert.Contains("<ShowSummary>False</ShowSummary>", File.ReadAllText(settings));

                s.Click(f, "Options");
                o = s.Wait("OptionsForm");
                s.Set(o, "showSummaryCheckBox", true);
                s.Press(o, "Cancel");
                s.Closed(o);
                Assert.Contains("<ShowSummary>False</ShowSummary>", File.ReadAllText(settings));

                s.Run();
                // The next run uses both stored values. The summary is off, so it prompts, and
                // a.txt is offered because txt was added; Cancel there ends the command.
                s.Answer("Spell check: a.txt?", "Cancel");
                Session.Until("the command to end", () => s.Done);
            }
        }

        [Fact]
        public void AddedWordsAreKeptInTheUserDictionaryAndAccepted()
        {
            using (Session s = new Session(null, "a.cs", "var s = \"zallavia fnord\";", "b.cs", "var s = \"fine\";"))
            {
                s.Run();
                Assert.Equal(new[] { Found, "a.cs : zallavia, fnord" }, s.Summary());
                Form f = s.SummaryForm;
                s.Press(f, "Open");
                s.Press(s.Dialog("zallavia"), "Add");
                s.Press(s.Dialog("fnord"), "Ignore All");
                s.Gone("RapidSpellDialog");
                // The project's default dictionary file holds the added word as it is and the
                // Ignore All word with a leading *, in the order pressed.
                Assert.Equal(new[] { "zallavia", "*fnord" }, File.ReadAllLines(s.Dir + "StudioSpell Custom Dictionary.txt"));
                s.Press(f, "Refresh");
                Assert.Equal(new[] { "No spelling errors were found in this project." }, s.Summary());

                string dictionary = s.Dir + "words/mine.txt";
                Directory.CreateDirectory(s.Dir + "words");
                // The dictionary moves to words/mine.txt and Ignore Alls are no longer stored. The
                // new file holds neither earlier word, so a.cs's errors come back below.
                Session.Options(null, "StoreUserDictionaryInProject=False;StoreIgnoreAlls=False;UserDictionaryPath=" + dictionary);
                File.WriteAllText(s.Dir + "b.cs", "var s = \"wurd blarg\";");
                s.Run();
                s.Press(f, "Refresh");
                Assert.Equal(new[] { Found, "a.cs : zallavia, fnord", "b.cs : wurd, blarg" }, s.Summary());
                s.On(() => ((ListBox)Session.Find(f, "listBox1")).SelectedIndex = 1);
                s.Press(f, "Open");
                s.Press(s.Dialog("wurd"), "Add");
                s.Press(s.Dialog("blarg"), "Ignore All");
                s.Gone("RapidSpellDialog");
                // Only the added word is written. blarg, ignored with Ignore All, is not stored,
                // and the refresh reports it again.
                Assert.Equal(new[] { "wurd" }, File.ReadAllLines(dictionary));
                s.Press(f, "Refresh");
                Assert.Equal(new[] { Found, "a.cs : zallavia, fnord", "b.cs : blarg" }, s.Summary());
            }
        }

        /// <summary>
        /// b.vb is checked before d.resx and e.xml: its VB rules must not carry over to them.
        /// </summary>
        [Fact]
        public void EachFileKindHasItsOwnRules()
        {
            using (Session s = new Session(null,
                "a.cs", "/// <summary>docu wrold</summary>\nclass A { string s = \"strng\"; int komment; } // blarg",
                "b.vb", "''' <summary>vbdoc</summary>\nDim s = \"C:\\\" & komment & \"helo\" ' blarg",
                "c.aspx", "<p>pagge</p><script>var blarg = \"scriptt\";</script>",
                "d.resx", "<root><resheader name=\"a\"><value>blarg</value></resheader><data name=\"b\"><value>helo</value></data></root>",
                "e.xml", "<item key=\"valyu\">some wrold</item>"))
            {
                s.Run();
                // In a.cs the doc comment and the string count, but not the identifier komment or
                // the // comment. In b.vb the ''' comment and the strings count, where the
                // backslash does not escape the quote. In c.aspx the markup text and the script
                // string count. In d.resx only data values count, not resheader, and in e.xml
                // element text counts, not the attribute value.
                Assert.Equal(new[] { Found, "a.cs : docu, wrold, strng", "b.vb : vbdoc, helo", "c.aspx : pagge, scriptt", "d.resx : helo", "e.xml : wrold" }, s.Summary());

                Session.Options(null, "CheckOnlyAPIComments=True");
                s.Run();
                s.Press(s.SummaryForm, "Refresh");
                // With CheckOnlyAPIComments, only the documentation comments of a.cs and b.vb are
                // checked, and the other kinds give nothing.
                Assert.Equal(new[] { Found, "a.cs : docu, wrold", "b.vb : vbdoc" }, s.Summary());
            }
        }
    }
}
