/*
 * Exception type with default and message constructors that carries no extra data.
 */
using System;

namespace Zallavio.RapidSpell
{
	public class NoTextComponentException : Exception
	{
		public NoTextComponentException()
            : base()
        {

        }

        public NoTextComponentException(string mesg)
            : base(mesg)
        {

        }
	}
}
