// Stands in for Visual Studio: the text editor behind EnvDTE.Document and TextDocument.
using System;
using System.Collections;
using System.IO;
using EnvDTE;

namespace VisualStudio
{
	/// <summary>
	/// An open file. Its text keeps "\n" line breaks, so an offset (1-based) counts a line break
	/// as one character, as Visual Studio's do; GetText gives CRLF line ends.
	/// </summary>
	public class Doc : Stub
	{
		protected override Type Interface { get { return typeof(Document); } }
		public readonly Ide Ide;
		public readonly Item Item;
		public string Content;
		public bool Saved { get; private set; }
		public readonly ArrayList Points = new ArrayList();
		public readonly Point Anchor, Active;
		private readonly TextDoc textDoc;

		public Doc(Ide ide, Item item)
		{
			Ide = ide;
			Item = item;
			Content = File.ReadAllText(item.Path).Replace("\r\n", "\n");
			Saved = true;
			Anchor = new Point(this, 1, typeof(EditPoint));
			Active = new Point(this, 1, typeof(EditPoint));
			textDoc = new TextDoc(this);
		}

		public string FullName { get { return Item.Path; } }
		public Item ProjectItem { get { return Item; } }

		public void Activate()
		{
			Ide.ActiveDoc = this;
			Ide.ShowDocument();
		}

		public object Object(string kind)
		{
			// The kind is ignored in this stub, so every kind gives the TextDocument, while Visual
			// Studio picks the object by the kind asked for.
			return textDoc.P;
		}

		/// <summary>Replaces the text between two offsets; edit points after it move along.</summary>
		public void Replace(int from, int to, string s)
		{
			s = s.Replace("\r\n", "\n");
			Content = Content.Remove(from - 1, to - from).Insert(from - 1, s);
			lock (Points)
			{
				foreach (Point p in Points)
				{
					if (p.Pos >= to)
					{
						p.Pos += s.Length - (to - from);
					}
					else if (p.Pos > from)
					{
						p.Pos = Math.Min(p.Pos, from + s.Length);
					}
				}
			}
			Saved = false;
			Ide.ShowDocument();
		}

		public string Get(int from, int to)
		{
			return Content.Substring(Math.Min(from, to) - 1, Math.Abs(to - from)).Replace("\n", "\r\n");
		}
	}

	public class TextDoc : Stub
	{
		protected override Type Interface { get { return typeof(TextDocument); } }
		private readonly Doc doc;
		private readonly Selection selection;

		public TextDoc(Doc doc)
		{
			this.doc = doc;
			selection = new Selection(doc);
		}

		public Point StartPoint { get { return new Point(doc, 1, typeof(TextPoint)); } }
		public Point EndPoint { get { return new Point(doc, doc.Content.Length + 1, typeof(TextPoint)); } }
		public Selection Selection { get { return selection; } }
	}

	/// <summary>A text, virtual or edit point. Edit points follow the edits made before them.</summary>
	public class Point : Stub
	{
		private readonly Type kind;
		private readonly Doc doc;
		public int Pos;

		protected override Type Interface { get { return kind; } }

		public Point(Doc doc, int pos, Type kind)
		{
			this.doc = doc;
			Pos = pos;
			this.kind = kind;
			if (kind == typeof(EditPoint))
			{
				lock (doc.Points)
				{
					doc.Points.Add(this);
				}
			}
		}

		public int AbsoluteCharOffset { get { return Pos; } }

		public Point CreateEditPoint()
		{
			return new Point(doc, Pos, typeof(EditPoint));
		}

		public void MoveToAbsoluteOffset(int offset)
		{
			if (offset < 1 || offset > doc.Content.Length + 1)
			{
				throw new ArgumentException("Value does not fall within the expected range.");
			}
			Pos = offset;
		}

		public string GetText(object point)
		{
			return doc.Get(Pos, ((Point)point).Pos);
		}

		/// <summary>
		/// The flags are ignored in this stub, while Visual Studio applies the
		/// vsEPReplaceTextOptions they name, such as autoformatting or keeping markers.
		/// </summary>
		public void ReplaceText(object point, string text, int flags)
		{
			doc.Replace(Math.Min(Pos, ((Point)point).Pos), Math.Max(Pos, ((Point)point).Pos), text);
		}
	}

	public class Selection : Stub
	{
		protected override Type Interface { get { return typeof(TextSelection); } }
		private readonly Doc doc;

		public Selection(Doc doc)
		{
			this.doc = doc;
		}

		public Point TopPoint { get { return new Point(doc, Math.Min(doc.Anchor.Pos, doc.Active.Pos), typeof(VirtualPoint)); } }
		public Point BottomPoint { get { return new Point(doc, Math.Max(doc.Anchor.Pos, doc.Active.Pos), typeof(VirtualPoint)); } }

		public string Text
		{
			get { return doc.Get(doc.Anchor.Pos, doc.Active.Pos); }
			set
			{
				doc.Replace(TopPoint.Pos, BottomPoint.Pos, value);
				doc.Anchor.Pos = doc.Active.Pos = Math.Max(doc.Anchor.Pos, doc.Active.Pos);
				doc.Ide.ShowDocument();
			}
		}

		public void SelectAll()
		{
			doc.Anchor.Pos = 1;
			doc.Active.Pos = doc.Content.Length + 1;
			doc.Ide.ShowDocument();
		}

		public void MoveToPoint(object point, bool extend)
		{
			doc.Active.Pos = ((Point)point).Pos;
			if (!extend)
			{
				doc.Anchor.Pos = doc.Active.Pos;
			}
			doc.Ide.ShowDocument();
		}
	}
}
