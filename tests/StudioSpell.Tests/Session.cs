using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using VisualStudio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StudioSpell.Tests
{
    /// <summary>
    /// The IDE stand-in over a new project folder, run on a UI thread of its own, and a user who
    /// works it from the test thread: clicks go through BeginInvoke, so a click that opens a modal
    /// dialog returns at once and the dialog is then found among the open forms.
    /// </summary>
    sealed class Session : IDisposable
    {
        const string Key = @"SOFTWARE\Zallavio\StudioSpell";
        const string Defaults = "ShowSummary=True;ModalDialog=False;PreCheckDocument=False;CycleDocs=True;StoreUserDictionaryInProject=True;UserDictionaryPath=;FileExtensions=aspx, cs, vb, jsl, ascx, htm, html, asp, cpp, resx, xml;StoreIgnoreAlls=True;IgnoreWordsWithDigits=True;IgnoreURLs=True;IgnoreCapitalized=False;AllowMixedCase=False;WarnDuplicates=True;IgnoreNonSenseStrings=False;CheckOnlyAPIComments=False";
        public readonly string Dir;
        public Ide Ide;
        readonly Thread ui;

        readonly List<string> fifos = new List<string>();
        volatile bool done;

        /// <summary>
        /// Writes the files (name, text pairs; "\n" becomes CRLF, a null text makes a pipe that
        /// blocks its reader until Feed) and starts the IDE with open as the active document.
        /// </summary>
        public Session(string open, params string[] files)
        {
            ClearRegistry();
            Dir = Path.Combine(Path.GetTempPath(), "proj" + Guid.NewGuid().ToString("N").Substring(0, 8)) + "/";
            Directory.CreateDirectory(Dir);
            for (int i = 0; i < files.Length; i += 2)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Dir + files[i]));
                if (files[i + 1] == null)
                {
                    fifos.Add(Dir + files[i]);
                    Process.Start("mkfifo", Dir + files[i]).WaitForExit();
                }
                else
                {
                    File.WriteAllText(Dir + files[i], files[i + 1].Replace("\n", "\r\n"));
                }
            }
            Exception error = null;
            ui = new Thread(delegate()
            {
                try
                {
                    Ide = Ide.Start(Dir, open == null ? null : Dir + open);
                }
                catch (Exception e)
                {
                    error = e;
                    return;
                }
                Application.Run(Ide.Form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Until("the IDE", () => error != null || (Ide != null && Ide.Form.IsHandleCreated));
            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>Empties the add-in's registry key, keeping the key.</summary>
        public static void ClearRegistry()
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
            {
                foreach (string name in k.GetValueNames())
                {
                    k.DeleteValue(name);
                }
            }
        }

        /// <summary>
        /// Stores every option, the defaults with changes ("Name=Value;..."), in the settings file
        /// of the project folder dir, or with a null dir in the registry.
        /// </summary>
        public static void Options(string dir, string changes)
        {
            Dictionary<string, string> all = new Dictionary<string, string>();
            foreach (string pair in (Defaults + ";" + changes).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                all[pair.Split('=')[0]] = pair.Split('=')[1];
            }
            if (dir != null)
            {
                File.WriteAllText(dir + "StudioSpellSettings.xml", "<Settings>" + string.Concat(all.Select(p => "<" + p.Key + ">" + p.Value + "</" + p.Key + ">")) + "</Settings>");
                return;
            }
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
            {
                foreach (KeyValuePair<string, string> p in all)
                {
                    k.SetValue(p.Key, p.Value);
                }
            }
        }

        public static string Reg(string name)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Key))
            {
                return (string)k.GetValue(name);
            }
        }

        /// <summary>Polls cond until it holds; fails after 30 s.</summary>
        public static void Until(string what, Func<bool> cond)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!cond())
            {
                Assert.True(DateTime.Now < end, "Timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>Runs f on the UI thread and returns its result.</summary>
        public T On<T>(Func<T> f)
        {
            IAsyncResult call = Ide.Form.BeginInvoke(f);
            Assert.True(call.AsyncWaitHandle.WaitOne(30000), "The UI thread did not answer");
            return (T)Ide.Form.EndInvoke(call);
        }

        /// <summary>Clicks Tools > StudioSpell and answers the evaluation splash, which every run shows.</summary>
        public void Run()
        {
            Menu();
            Press(Wait("EvalSplash"), "OK");
        }

        /// <summary>Clicks Tools > StudioSpell; Done tells when the command has returned.</summary>
        public void Menu()
        {
            done = false;
            Ide.Form.BeginInvoke(new MethodInvoker(delegate
            {
                ((ToolStripMenuItem)Ide.Menu.Items[0]).DropDownItems[0].PerformClick();
                done = true;
            }));
        }

        public bool Done
        {
            get { return done; }
        }

        /// <summary>Waits for the visible form of that type name, or the message box with that caption.</summary>
        public Form Wait(string type)
        {
            return Wait(type, f => f.Visible && (f.GetType().Name == type || f.Text == type && f.GetType().Name == "MessageBoxForm"));
        }

        /// <summary>Waits for an open form that matches.</summary>
        public Form Wait(string what, Func<Form, bool> match)
        {
            Form found = null;
            Until(what, () => (found = On(() => Application.OpenForms.Cast<Form>().FirstOrDefault(match))) != null);
            return found;
        }

        public bool Showing(string type)
        {
            return On(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.GetType().Name == type));
        }

        /// <summary>Waits until that form has gone.</summary>
        public void Gone(string type)
        {
            Until(type + " to close", () => !Showing(type));
        }

        /// <summary>Waits until the form has been disposed, as the options are once saved.</summary>
        public void Closed(Form f)
        {
            Until(f.Name + " to be disposed", () => On(() => f.IsDisposed));
        }

        /// <summary>Waits for the error summary's window.</summary>
        public Form SummaryForm
        {
            get { return Wait("the summary window", x => Find(x, "listBox1") != null); }
        }

        /// <summary>The error summary once checked: its status text, then its list.</summary>
        public string[] Summary()
        {
            string[] lines = null;
            Until("the summary", () => (lines = On(() =>
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && Find(x, "listBox1") != null);
                string status = f == null ? "Checking project items..." : Find(f, "label1").Text;
                return status == "Checking project items..." ? null
                    : new[] { status }.Concat(((ListBox)Find(f, "listBox1")).Items.Cast<object>().Select(o => o.ToString())).ToArray();
            })) != null);
            return lines;
        }

        /// <summary>The control of that name, or the button with that text.</summary>
        public static Control Find(Control c, string name)
        {
            if (c.Name == name || c is Button && c.Text == name)
            {
                return c;
            }
            return c.Controls.Cast<Control>().Select(k => Find(k, name)).FirstOrDefault(k => k != null);
        }

        public string Text(Form f, string name)
        {
            return On(() => Find(f, name).Text);
        }

        public void Set(Form f, string name, object value)
        {
            On(() => value is bool ? (object)(((CheckBox)Find(f, name)).Checked = (bool)value) : Find(f, name).Text = (string)value);
        }

        /// <summary>
        /// Clicks a button and returns when its handler has, and when the click ends a modal form,
        /// once its ShowDialog has returned; not for buttons that open a modal dialog.
        /// </summary>
        public void Press(Form f, string button)
        {
            bool closed = false;
            FormClosedEventHandler close = delegate { closed = true; };
            On(() => { f.FormClosed += close; ((Button)Find(f, button)).PerformClick(); f.FormClosed -= close; return 0; });
            Until(f.Name + "'s ShowDialog to return", () => !closed || !On(() => f.Modal));
        }

        /// <summary>Clicks a button later, for one that opens a modal dialog.</summary>
        public void Click(Form f, string button)
        {
            f.BeginInvoke(new MethodInvoker(((Button)Find(f, button)).PerformClick));
        }

        /// <summary>A message box's text, which Mono draws rather than putting in a label.</summary>
        public string Message(Form box)
        {
            return On(() => (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
        }

        /// <summary>Waits for the spell-check dialog and asserts the word it shows.</summary>
        public Form Dialog(string word)
        {
            Form d = Wait("RapidSpellDialog");
            Assert.Equal(word, Text(d, "badWordText"));
            return d;
        }

        /// <summary>Answers the "Continue Checking?" box, which must ask message.</summary>
        public void Answer(string message, string button)
        {
            Form box = Wait("Continue Checking?");
            Assert.Equal(message, Message(box));
            Press(box, button);
        }

        public string Content
        {
            get { return On(() => Ide.ActiveDoc.Content); }
        }

        public string Selected
        {
            get { return On(() => Ide.View.SelectedText); }
        }

        /// <summary>Lets the reader of a pipe made for a null text read text, from another process.</summary>
        public static void Feed(string pipe, string text)
        {
            Process.Start("timeout", "30 sh -c \"printf '" + text + "' > '" + pipe + "'\"");
        }

        public void Dispose()
        {
            foreach (string pipe in fifos)
            {
                // Ends a read still waiting for the pipe; fails at once when none is.
                Process.Start("sh", "-c \"dd if=/dev/null conv=notrunc oflag=nonblock of='" + pipe + "' 2>/dev/null\"").WaitForExit();
            }
            if (Ide != null)
            {
                // A test that failed may leave modal dialogs open, and closing one may open another.
                for (int i = 0; i < 100 && On(() => Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToArray().Select(f => { f.Close(); return f; }).Count()) > 0; i++)
                {
                    Thread.Sleep(100);
                }
                Ide.Form.BeginInvoke(new MethodInvoker(delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != Ide.Form).ToArray())
                    {
                        f.Dispose();
                    }
                    Ide.Form.Close();
                    Application.ExitThread();
                }));
                ui.Join(10000);
            }
            Directory.Delete(Dir, true);
            ClearRegistry();
        }
    }
}
