/*
 * Carries the embedded control that raised a click and the list view item that owns it, both fixed
 * once by the constructor.
 */
using System;
using System.Windows.Forms;

namespace JaldaRel.CustomControls
{
    /// <summary>
    /// Arguments of event 
    /// </summary>
    public class EcClickedEventArgs : EventArgs
    {
        public EcClickedEventArgs(Control sender, ListViewItem item)
        {
            Sender = sender;
            Item = item;
        }

        public Control Sender { get; private set; }

        public ListViewItem Item { get; private set; }
    }
}
