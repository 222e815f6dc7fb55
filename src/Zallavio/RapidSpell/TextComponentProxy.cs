/*
 * Adapts a Windows Forms TextBoxBase to the ISpellCheckableTextComponent interface. Every property
 * and ScrollToCaret pass straight through to the wrapped box, and the box's GotFocus is re-raised
 * from the proxy.
 */
using System;
using System.Windows.Forms;

namespace Zallavio.RapidSpell
{
    [Serializable]
    class TextComponentProxy : ISpellCheckableTextComponent
    {
        /// <summary>
        /// Every member reads or writes the wrapped box directly, so the proxy keeps no copy of
        /// text or selection.
        /// </summary>
        private TextBoxBase tbb;

        /// <summary>
        /// Nothing here unsubscribes, so the box keeps a reference to the proxy through this
        /// handler.
        /// </summary>
        public TextComponentProxy(TextBoxBase textBox)
        {
            tbb = textBox;
            tbb.GotFocus += new EventHandler(FocusPiper);
        }

        public bool HideSelection
        {
            get
            {
                return tbb.HideSelection;
            }
            set
            {
                tbb.HideSelection = value;
            }
        }

        public string Text
        {
            get
            {
                return tbb.Text;
            }
            set
            {
                tbb.Text = value;
            }
        }

        public int SelectionStart
        {
            get
            {
                return tbb.SelectionStart;
            }
            set
            {
                tbb.SelectionStart = value;
            }
        }

        public int SelectionLength
        {
            get
            {
                return tbb.SelectionLength;
            }
            set
            {
                tbb.SelectionLength=value;
            }
        }

        public string SelectedText
        {
            get
            {
                return tbb.SelectedText;
            }
            set
            {
                tbb.SelectedText = value;
            }
        }

        public Control Parent
        {
            get
            {
                return tbb.Parent;
            }
            set
            {
               tbb.Parent=value;
            }
        }

        public void ScrollToCaret()
        {
            tbb.ScrollToCaret();
        }

        private EventHandler gotFocus;
        /// <summary>
        /// Handlers are stored in gotFocus. Synchronized makes each add and remove lock on the
        /// proxy instance.
        /// </summary>
        public event EventHandler GotFocus
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { gotFocus += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { gotFocus -= value; }
        }

        /// <summary>
        /// Called by the box's GotFocus. It forwards the event with the proxy, not the box, as
        /// sender, and does nothing when no handler is attached.
        /// </summary>
        public void FocusPiper(object sndr, EventArgs args)
        {
            if (gotFocus != null)
                gotFocus(this, args);
        }
    }
}
