/*
 * Orders project items alphabetically by Name for sorting; both arguments must be
 * EnvDTE.ProjectItem or the cast throws.
 */
using System;
using System.Collections;


namespace StudioSpell
{
	internal class DocumentComparer : IComparer
	{
		internal DocumentComparer()
		{

		}
		public virtual int Compare(object a, object b)
		{
			String aString = ((EnvDTE.ProjectItem) a).Name;
			String bString = ((EnvDTE.ProjectItem) b).Name;
			return Comparer.Default.Compare(aString, bString);
		}
	}
}
