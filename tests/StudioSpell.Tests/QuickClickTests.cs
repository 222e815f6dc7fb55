using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zallavio.RapidSpell;

namespace StudioSpell.Tests
{
    public class QuickClickTests
    {
        /// <summary>
        /// Started through Connect.continuousSpell, which joins the window to the active document
        /// (nothing in the add-in calls it). The suggestions menu runs a loop of its own until it
        /// closes, so it is opened and worked through BeginInvoke, and closed as Mono closes it
        /// after a mouse click.
        /// </summary>
        [Fact]
        public void QuickClickListsTheBadWordsAndPutsAPickedSuggestionInPlace()
        {
            using (Session s = new Session("a.cs", "a.cs", "var s = \"wrold teh\";"))
            {
                RapidSpellGUIQuickClick q = s.On(() =>
                {
                    typeof(Connect).GetMethod("continuousSpell", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(s.Ide.Connect, null);
                    return Application.OpenForms.OfType<RapidSpellGUIQuickClick>().Single();
                });
                Func<Control[]> links = () => s.On(() => Session.Find(q, "badWordsPanel").Controls.Cast<Control>().ToArray());
                Assert.Equal(new[] { "wrold", "teh" }, links().Select(c => c.Text));
                ContextMenu menu = (ContextMenu)typeof(RapidSpellGUIQuickClick).GetField("suggestionsMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(q);
                LinkLabel teh = (LinkLabel)links()[1];
                bool closed = false;
                q.BeginInvoke(new MethodInvoker(() =>
                {
                    typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(teh, new object[] { new LinkLabelLinkClickedEventArgs(teh.Links[0]) });
                    closed = true;
                }));
                Session.Until("teh to be selected in the editor", () => s.Selected == "teh");
                MenuItem the = s.On(() => menu.MenuItems.Cast<MenuItem>().FirstOrDefault(i => i.Text == "the"));
                Assert.NotNull(the);

                q.BeginInvoke(new MethodInvoker(the.PerformClick));
                Session.Until("the to be put in", () => s.Content == "var s = \"wrold the\";");
                Assert.Equal(new[] { "wrold" }, links().Select(c => c.Text));
                q.BeginInvoke(new MethodInvoker(() => typeof(ContextMenu).GetMethod("Hide", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, null)));
                Session.Until("the menu to close", () => closed);
            }
        }
    }
}
