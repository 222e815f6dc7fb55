/*
 * Pairs a document with its error strings so that a list box can show one row per document, with
 * the row text built by ToString.
 */
using System;
using System.Collections;

namespace StudioSpell
{
	internal  class DocumentAndErrors
	{
		public Object doc;

		public ArrayList errors;

		public DocumentAndErrors(Object doc, ArrayList errors)
		{
			this.doc = doc;
			this.errors = errors;
		}

		public override String ToString()
		{
			String toStr = "";
			try 
			{
				// A document that is not a ProjectItem yields an empty row, and a non-string error
				// makes the array cast throw, which gives the fallback text.
				if (doc is EnvDTE.ProjectItem)
				{
					EnvDTE.ProjectItem item = (EnvDTE.ProjectItem) doc;
					if(errors.Count > 20)
					{
						toStr += item.Name +" : "+ String.Join(", ", (String[])errors.ToArray(typeof(String)), 0, 20);
						toStr += " ...";
					}
					else
					{
						toStr += item.Name +" : "+ String.Join(", ", (String[])errors.ToArray(typeof(String)));
					}
				}
			} 
			catch(Exception) 
			{ 
				toStr = "The item (file) could not be processed.";
			} 
			return toStr;
		}
	}
}
