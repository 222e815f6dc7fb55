using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace StudioSpell.Tests
{
    /// <summary>
    /// The rules the jobs rest on, where a fault would not show in a plain run.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void OptionsComeFromTheProjectFileElseTheRegistryElseTheDefaults()
        {
            string dir = Path.Combine(Path.GetTempPath(), "opts" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            string defaults = "aspx, cs, vb, jsl, ascx, htm, html, asp, cpp, resx, xml";
            UserOptions o = new UserOptions();
            Func<object[]> read = () => new object[] { o.ShowSummary, o.ModalDialog, o.FileExtensions, o.StoreOptionsInProject };
            try
            {
                Session.ClearRegistry();
                o.Load(dir);
                Assert.Equal(new object[] { true, false, defaults, false }, read());

                // Turning the summary off forces the modal dialog.
                Session.Options(null, "ShowSummary=False;ModalDialog=False;FileExtensions=cs");
                o.Load(dir);
                Assert.Equal(new object[] { false, true, "cs", false }, read());

                Session.Options(dir, "FileExtensions=txt");
                o.Load(dir);
                Assert.Equal(new object[] { true, false, "txt", true }, read());

                // A settings file that lacks an option gives the defaults, not the registry's.
                File.WriteAllText(dir + "StudioSpellSettings.xml", "<Settings><ShowSummary>False</ShowSummary></Settings>");
                o.Load(dir);
                Assert.Equal(new object[] { true, false, defaults, false }, read());
            }
            finally
            {
                Directory.Delete(dir, true);
                Session.ClearRegistry();
            }
        }

        /// <summary>
        /// The editor counts a line break as one character, the checked text as two: the bad word
        /// on line 3 must still be selected and changed exactly, and the caret put back.
        /// </summary>
        [Fact]
        public void ABadWordOnALaterLineIsSelectedAndChangedExactly()
        {
            using (Session s = new Session("a.cs", "a.cs", "class A\n{\n    string s = \"a wrold\";\n    string t;\n}\n"))
            {
                Session.Options(null, "ShowSummary=False;CycleDocs=False");
                int caret = s.On(() => s.Ide.ActiveDoc.Anchor.Pos = s.Ide.ActiveDoc.Active.Pos = s.Ide.ActiveDoc.Content.IndexOf("t;") + 1);
                s.Run();
                Form d = s.Dialog("wrold");
                Assert.Equal("wrold", s.Selected);
                s.Set(d, "changeToText", "world");
                s.Press(d, "Change");
                s.Press(s.Wait("FinishedDialog"), "OK");
                Session.Until("the command to end", () => s.Done);
                Assert.Equal("class A\n{\n    string s = \"a world\";\n    string t;\n}\n", s.Content);
                Assert.Equal(new[] { caret, caret }, s.On(() => new[] { s.Ide.ActiveDoc.Anchor.Pos, s.Ide.ActiveDoc.Active.Pos }));
            }
        }
    }
}
