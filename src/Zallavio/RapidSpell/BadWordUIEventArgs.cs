/*
 * Event data that carries one BadWord, set by the constructor and then only readable.
 */
using System;

namespace Zallavio.RapidSpell
{
	public class BadWordUIEventArgs : EventArgs
	{
		private BadWord badWord;
		public BadWord BadWord {get{ return badWord;}}

		public BadWordUIEventArgs(BadWord badWord)
		{
			this.badWord = badWord;
		}
	}
}
