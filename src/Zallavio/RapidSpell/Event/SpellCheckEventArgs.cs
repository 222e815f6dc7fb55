/*
 * Event data for spell check events, carrying whether the check was cancelled, which is false by
 * default.
 */
using System;

namespace Zallavio.RapidSpell.Event
{
    public class SpellCheckEventArgs : EventArgs
    {
		private bool cancelled;

		public bool Cancelled
		{
			get { return cancelled; }
		}

		public SpellCheckEventArgs()
        {

        }

		public SpellCheckEventArgs(bool cancelled)
        {
            this.cancelled = cancelled;
        }

    }
}
