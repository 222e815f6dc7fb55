// Stands in for Visual Studio: the IDE's main window and automation root, commands, menus and windows.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.Win32;

namespace VisualStudio
{
	/// <summary>
	/// The IDE with one project open: the _DTE object the add-in is connected to, and a main window
	/// with the menus the add-in fills and a read-only view of the active document.
	/// </summary>
	public class Ide : Stub
	{
		protected override Type Interface { get { return typeof(_DTE); } }
		public readonly Form Form = new Form();
		public readonly MenuStrip Menu = new MenuStrip();
		public readonly TextBox View = new TextBox();
		public readonly Win Editor = new Win(null, null);
		public StudioSpell.Connect Connect;
		public Doc ActiveDoc;
		private readonly Proj project;

		private Ide(string folder)
		{
			project = new Proj(this, folder);
			Commands = new Cmds(this);
			CommandBars = new Bars(Menu);
			Windows = new Wins(Form);
			Form.Text = "Visual Studio";
			Form.Size = new Size(800, 600);
			View.Multiline = true;
			View.ReadOnly = true;
			View.HideSelection = false;
			View.WordWrap = false;
			View.ScrollBars = ScrollBars.Both;
			View.Dock = DockStyle.Fill;
			Form.Controls.Add(View);
			Form.Controls.Add(Menu);
			Form.MainMenuStrip = Menu;
		}

		[STAThread]
		public static void Main(string[] args)
		{
			Application.Run(Start(args[0], args.Length > 1 ? args[1] : null).Form);
		}

		/// <summary>
		/// Opens the folder as the selected project, opens file (if any) as the active document,
		/// creates the add-in by its ProgID and connects it, as Visual Studio does after startup.
		/// </summary>
		public static Ide Start(string folder, string file)
		{
			// Installing the add-in makes its registry key.
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Zallavio\StudioSpell").Close();
			Ide ide = new Ide(folder);
			if (file != null)
			{
				string path = Path.GetFullPath(file);
				Item item = ide.project.ProjectItems.Find(path) ?? new Item(ide, new Proj(ide, null), path);
				item.Open(Constants.vsViewKindTextView);
				item.Document.Activate();
			}
			foreach (Type type in typeof(StudioSpell.Connect).Assembly.GetTypes())
			{
				foreach (ProgIdAttribute id in type.GetCustomAttributes(typeof(ProgIdAttribute), false))
				{
					if (id.Value == "StudioSpell.Connect")
					{
						ide.Connect = (StudioSpell.Connect)Activator.CreateInstance(type);
					}
				}
			}
			Array custom = new object[0];
			((IDTExtensibility2)ide.Connect).OnConnection(ide.P, ext_ConnectMode.ext_cm_AfterStartup, new AddInStub().P, ref custom);
			return ide;
		}

		/// <summary>Runs a command as its menu item does: QueryStatus, then Exec if enabled.</summary>
		public void Run(string command)
		{
			IDTCommandTarget target = Connect;
			vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
			object text = null, varIn = null, varOut = null;
			bool handled = false;
			target.QueryStatus(command, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
			if ((status & vsCommandStatus.vsCommandStatusEnabled) != 0)
			{
				target.Exec(command, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
			}
		}

		/// <summary>Shows the active document's text and selection; callable from any thread.</summary>
		public void ShowDocument()
		{
			if (Form.InvokeRequired)
			{
				Form.BeginInvoke(new MethodInvoker(ShowDocument));
				return;
			}
			Doc doc = ActiveDoc;
			Form.Text = "Visual Studio - " + doc.FullName + (doc.Saved ? "" : " *");
			string text = doc.Content.Replace("\n", "\r\n");
			if (View.Text != text)
			{
				View.Text = text;
			}
			int top = viewIndex(doc, Math.Min(doc.Anchor.Pos, doc.Active.Pos));
			View.Select(top, viewIndex(doc, Math.Max(doc.Anchor.Pos, doc.Active.Pos)) - top);
		}

		private int viewIndex(Doc doc, int offset)
		{
			return doc.Get(1, offset).Length;
		}

		public Doc ActiveDocument { get { return ActiveDoc; } }
		public object ActiveSolutionProjects { get { return new object[] { project.P }; } }
		public Win ActiveWindow { get { return Editor; } }
		public Cmds Commands { get; private set; }
		public Bars CommandBars { get; private set; }
		public Wins Windows { get; private set; }

		/// <summary>Documents have only a text view, so no command is needed to switch to one.</summary>
		public void ExecuteCommand(string name, string args)
		{
		}
	}

	public class AddInStub : Stub
	{
		protected override Type Interface { get { return typeof(AddIn); } }
		public string ProgID { get { return "StudioSpell.Connect"; } }
	}

	public class Cmds : Stub
	{
		protected override Type Interface { get { return typeof(Commands); } }
		private readonly Ide ide;

		public Cmds(Ide ide)
		{
			this.ide = ide;
		}

		public Cmd AddNamedCommand(object addIn, string name, string buttonText, string tooltip, bool msoButton, int bitmap, ref object[] contextGuids, int disabledFlags)
		{
			return new Cmd(ide, ((AddInStub)addIn).ProgID + "." + name, buttonText, tooltip);
		}
	}

	public class Cmd : Stub
	{
		protected override Type Interface { get { return typeof(Command); } }
		private readonly Ide ide;
		private readonly string name, text, tooltip;

		public Cmd(Ide ide, string name, string text, string tooltip)
		{
			this.ide = ide;
			this.name = name;
			this.text = text;
			this.tooltip = tooltip;
		}

		/// <summary>Puts a menu item on the bar at the 1-based position.</summary>
		public Ctl AddControl(object owner, int position)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text);
			item.ToolTipText = tooltip;
			item.Click += delegate { ide.Run(name); };
			ToolStripItemCollection items = ((Bar)owner).Menu.DropDownItems;
			items.Insert(Math.Min(position - 1, items.Count), item);
			return new Ctl();
		}
	}

	public class Ctl : Stub
	{
		protected override Type Interface { get { return typeof(CommandBarControl); } }
	}

	/// <summary>Each command bar is a menu of the main window's menu strip.</summary>
	public class Bars : Stub
	{
		protected override Type Interface { get { return typeof(Microsoft.VisualStudio.CommandBars.CommandBars); } }
		private readonly MenuStrip menu;
		private readonly Hashtable bars = new Hashtable();

		public Bars(MenuStrip menu)
		{
			this.menu = menu;
		}

		public Bar get_Item(object name)
		{
			if (bars[name] == null)
			{
				bars[name] = new Bar(new ToolStripMenuItem((string)name));
				menu.Items.Add(((Bar)bars[name]).Menu);
			}
			return (Bar)bars[name];
		}
	}

	public class Bar : Stub
	{
		protected override Type Interface { get { return typeof(CommandBar); } }
		public readonly ToolStripMenuItem Menu;

		public Bar(ToolStripMenuItem menu)
		{
			Menu = menu;
		}
	}

	public class Wins : Stub
	{
		protected override Type Interface { get { return typeof(Windows2); } }
		private readonly Form owner;

		public Wins(Form owner)
		{
			this.owner = owner;
		}

		/// <summary>Creates the control and hosts it in a window of its own, which closing hides.</summary>
		public Win CreateToolWindow2(object addIn, string assembly, string type, string caption, string guid, ref object control)
		{
			control = Assembly.LoadFrom(assembly).CreateInstance(type);
			Form form = new Form();
			form.Text = caption;
			form.Owner = owner;
			((Control)control).Dock = DockStyle.Fill;
			form.Controls.Add((Control)control);
			form.FormClosing += delegate(object s, FormClosingEventArgs e)
			{
				e.Cancel = true;
				form.Hide();
			};
			return new Win(form, control);
		}
	}

	/// <summary>A tool window's host, or, with no form, the editor window.</summary>
	public class Win : Stub
	{
		protected override Type Interface { get { return typeof(Window); } }
		public readonly Form Form;
		private readonly object control;

		public Win(Form form, object control)
		{
			Form = form;
			this.control = control;
		}

		public object Object { get { return control; } }
		public bool Visible { set { Form.Visible = value; } }
		public int Width { set { Form.Width = value; } }
		public int Height { set { Form.Height = value; } }

		public void SetTabPicture(object picture)
		{
		}
	}
}
