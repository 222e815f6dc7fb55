// Stands in for Visual Studio: a project over a folder, with its items and properties.
using System;
using System.Collections;
using System.IO;
using EnvDTE;

namespace VisualStudio
{
	public class Proj : Stub
	{
		protected override Type Interface { get { return typeof(Project); } }
		public string FullName { get; private set; }
		public Items ProjectItems { get; private set; }
		public Props Properties { get; private set; }

		/// <summary>A project over a folder, or, with a null folder, the one holding loose files.</summary>
		public Proj(Ide ide, string folder)
		{
			FullName = "";
			if (folder != null)
			{
				folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
				FullName = folder + Path.GetFileName(Path.GetDirectoryName(folder)) + ".csproj";
				ProjectItems = new Items(ide, this, folder);
			}
			Properties = new Props(folder);
		}
	}

	public class Items : Stub
	{
		protected override Type Interface { get { return typeof(ProjectItems); } }
		public readonly ArrayList List = new ArrayList();

		public Items(Ide ide, Proj project, string folder)
		{
			string[] names = Directory.GetFileSystemEntries(folder);
			Array.Sort(names);
			foreach (string name in names)
			{
				if (!Path.GetFileName(name).StartsWith("."))
				{
					List.Add(new Item(ide, project, name));
				}
			}
		}

		public int Count { get { return List.Count; } }

		/// <summary>
		/// Only a 1-based number works in this stub; Visual Studio also takes an item's name.
		/// </summary>
		public Item Item(object index)
		{
			return (Item)List[(int)index - 1];
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList proxies = new ArrayList();
			foreach (Item item in List)
			{
				proxies.Add(item.P);
			}
			return proxies.GetEnumerator();
		}

		/// <summary>Finds the item of a file, in this folder or below it.</summary>
		public Item Find(string path)
		{
			foreach (Item item in List)
			{
				Item found = item.Path == path ? item : item.Children == null ? null : item.Children.Find(path);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}

	/// <summary>A file, or a folder, which has items of its own.</summary>
	public class Item : Stub
	{
		protected override Type Interface { get { return typeof(ProjectItem); } }
		private readonly Ide ide;
		public readonly string Path;
		public Proj ContainingProject { get; private set; }
		public readonly Items Children;
		public Doc Document { get; private set; }

		public Item(Ide ide, Proj project, string path)
		{
			this.ide = ide;
			Path = path;
			ContainingProject = project;
			if (Directory.Exists(path))
			{
				Children = new Items(ide, project, path);
			}
		}

		public string Name { get { return System.IO.Path.GetFileName(Path); } }
		public Items ProjectItems { get { return Children; } }

		public bool get_IsOpen(string viewKind)
		{
			return Document != null && viewKind != Constants.vsViewKindDesigner;
		}

		/// <summary>
		/// The index is ignored in this stub, so every index gives the one path.
		/// </summary>
		public string get_FileNames(short index)
		{
			return Path;
		}

		/// <summary>
		/// The view kind is ignored in this stub.
		/// </summary>
		public Win Open(string viewKind)
		{
			if (Document == null)
			{
				Document = new Doc(ide, this);
			}
			return ide.Editor;
		}
	}

	public class Props : Stub
	{
		protected override Type Interface { get { return typeof(Properties); } }
		private readonly string folder;

		public Props(string folder)
		{
			this.folder = folder;
		}

		/// <summary>
		/// Any name but FullPath throws in this stub, while Visual Studio's projects have many more
		/// properties.
		/// </summary>
		public Prop Item(object name)
		{
			if ((string)name != "FullPath")
			{
				throw new NotImplementedException("Property " + name);
			}
			return new Prop(folder);
		}
	}

	public class Prop : Stub
	{
		protected override Type Interface { get { return typeof(Property); } }
		public object Value { get; private set; }

		public Prop(object value)
		{
			Value = value;
		}
	}
}
