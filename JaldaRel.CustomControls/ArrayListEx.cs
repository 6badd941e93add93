/*
 * Keeps an item's subitem list in step with its base ListViewItem: Add passes each value to
 * AddBase before storing it, and Clear empties both lists.
 */
using System.Collections;

namespace JaldaRel.CustomControls
{
    public class ArrayListEx : ArrayList
    {
        private readonly ListViewItemEx item;

        public ArrayListEx(ListViewItemEx item)
        {
            this.item = item;
        }

        public override int Add(object value)
        {
            item.AddBase(value);
            return base.Add(value);
        }

        public override void Clear()
        {
            base.Clear();
            item.ClearBase();
        }
    }
}
