using System;

namespace Zallavio.RapidSpell
{
	/// <summary>
	/// A current bad word was asked for, but the current bad word is null
	/// </summary>
	public class NoCurrentBadWordException : System.ApplicationException
	{
		/// <summary>
		/// Both constructors only forward to ApplicationException and store nothing more.
		/// </summary>
		public NoCurrentBadWordException():base()
		{
		}
		public NoCurrentBadWordException(string mesg):base (mesg)
		{

		}
	}
}
