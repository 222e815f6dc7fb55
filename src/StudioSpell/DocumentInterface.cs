/*
 * Adapts a Visual Studio text document to the spell checker's text-component interface by mapping
 * string indexes in Text onto editor edit points. The selection is driven in order: set
 * SelectionStart, then SelectionLength, then read or replace SelectedText through the two
 * selection edit points.
 */
using System;
using Zallavio.RapidSpell;

namespace StudioSpell
{
	public class DocumentInterface : ISpellCheckableTextComponent
	{
		private bool hideSelection;
		public bool HideSelection
		{
			get
			{
				return hideSelection;
			}
			set
			{
				hideSelection = value;
			}
		}

		public String Text
		{
			get
			{
				return startPoint.GetText(endPoint);
			}
			set
			{
				// Replaces the whole document by selecting everything and typing over it.
				document.Selection.SelectAll();
				document.Selection.Text = value;
			}
		}
		public int SelectionStart
		{
			get
			{
				// The length of the text before the selection, whose line breaks are CRLF pairs, is
				// the index in Text that the setter takes.
				return startPoint.GetText(document.Selection.TopPoint).Length;
			}
			set
			{
				// Converts an index into Text to a 1-based editor offset in which a CRLF counts as
				// one character, so each \n before value takes one off. Example: in "ab\r\ncd",
				// value 4 ('c') finds \n at 3, so the offset is 4 - 1 + 1 = 4.
				int lines = 0;
				for (int lastIndex = Text.IndexOf("\n"); ; lastIndex = Text.IndexOf("\n", lastIndex + 1))
				{
					if (lastIndex > -1 && lastIndex < value)
					{
						lines++;
					}
					else
					{
						break;
					}
				}
				selectionStart.MoveToAbsoluteOffset(value - lines + 1);
				document.Selection.MoveToPoint(selectionStart, false);
			}
		}

		public int SelectionLength
		{
			get
			{
				return document.Selection.BottomPoint.CreateEditPoint().AbsoluteCharOffset - document.Selection.TopPoint.CreateEditPoint().AbsoluteCharOffset;
			}
			set
			{
				// The end is measured from selectionStart, so SelectionStart must be set first;
				// passing true extends the editor selection instead of collapsing it.
				selectionEnd.MoveToAbsoluteOffset(selectionStart.AbsoluteCharOffset + value);
				document.Selection.MoveToPoint(selectionEnd, true);
			}
		}

		public String SelectedText
		{
			get
			{
				return selectionStart.GetText(selectionEnd);
			}
			set
			{
				// Replaces only the span between the two selection points, keeping markers and
				// normalizing newlines in the inserted text.
				selectionStart.ReplaceText(selectionEnd, value, (int)(EnvDTE.vsEPReplaceTextOptions.vsEPReplaceTextKeepMarkers | EnvDTE.vsEPReplaceTextOptions.vsEPReplaceTextNormalizeNewlines));
			}
		}
		private EnvDTE.TextDocument document;
		private EnvDTE.EditPoint startPoint;
		private EnvDTE.EditPoint endPoint;
		private EnvDTE.EditPoint selectionStart;
		private EnvDTE.EditPoint selectionEnd;

		public DocumentInterface(EnvDTE.TextDocument document)
		{
			this.document = document;
			startPoint = document.StartPoint.CreateEditPoint();
			endPoint = document.EndPoint.CreateEditPoint();
			selectionStart = document.StartPoint.CreateEditPoint();
			selectionEnd = document.StartPoint.CreateEditPoint();
		}
		private void OnWindowActivated(EnvDTE.Window gotFocus, EnvDTE.Window lostFocus)
		{
			if (this.GotFocus != null)
			{
				GotFocus(this, null);
			}
		}
		private void OnLineChanged(EnvDTE.TextPoint s, EnvDTE.TextPoint e, int hint)
		{			
			System.Windows.Forms.MessageBox.Show("dfsd");
			if (this.GotFocus != null)
			{
				GotFocus(this, null);
			}
		}

		public event EventHandler GotFocus;

	}
}
