/*
 * Carries the document object handed to CheckDocumentClicked handlers, read-only after
 * construction.
 */
using System;

namespace StudioSpell
{
	public class CheckDocumentEventArgs
	{
		private Object document;


		public Object Document
		{
			get
			{
				return document;
			}
		}

		public CheckDocumentEventArgs(Object document)
		{
			this.document = document;
		}		
	}
}
