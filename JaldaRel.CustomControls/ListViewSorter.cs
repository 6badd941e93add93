using System.Collections;
using System.Windows.Forms;

namespace JaldaRel.CustomControls
{
    /// <summary>
    /// Class that sorts items in a ListViewEx instance.
    /// </summary>
    public class ListViewSorter : IComparer
    {
        /// <summary>
        /// Sort column.
        /// </summary>
        private int column;

        /// <summary>
        /// Initializes a new instance of <see cref="ListViewSorter"/> class.
        /// </summary>
        public ListViewSorter()
        {
            // Starts at 0, so the first click on column 0 toggles the current Sorting instead of
            // starting descending.
            LastSort = 0;
        }

        /// <summary>
        /// Sort column.
        /// </summary>
        public int ByColumn
        {
            get { return column; }
            // Also sets LastSort, so callers comparing against LastSort must do so before setting
            // this.
            set
            {
                column = value;
                LastSort = value;
            }
        }

        /// <summary>
        /// Last sorted column.
        /// </summary>
        public int LastSort { get; set; }

        /// <summary>
        /// Compares two list view items.
        /// </summary>
        /// <param name="o1">Item.</param>
        /// <param name="o2">Item.</param>
        /// <returns>Returns an integer based on comparation.</returns>
        public int Compare(object o1, object o2)
        {
            // Items that are not ListViewItemEx compare as equal.
            if (!(o1 is ListViewItemEx))
            {
                return 0;
            }

            if (!(o2 is ListViewItemEx))
            {
                return 0;
            }

            // With Ascending the result is string.Compare of o1's text with o2's text.
            var lvi1 = (ListViewItemEx)o1;
            var lvi2 = (ListViewItemEx)o2;

            string text1;
            // Controls and subitems compare by Text and other values by ToString (Mono's
            // ListViewSubItem.ToString gives the same text for every row). ByColumn must be below
            // both items' SubItems count, or the indexer throws.
            if (lvi1.SubItems[ByColumn] is Control)
            {
                text1 = ((Control)lvi1.SubItems[ByColumn]).Text;
            }
            else
            {
                text1 = (lvi1.SubItems[ByColumn] as ListViewItem.ListViewSubItem)?.Text ?? lvi1.SubItems[ByColumn].ToString();
            }
            string text2;
            if (lvi2.SubItems[ByColumn] is Control)
            {
                text2 = ((Control)lvi2.SubItems[ByColumn]).Text;
            }
            else
            {
                text2 = (lvi2.SubItems[ByColumn] as ListViewItem.ListViewSubItem)?.Text ?? lvi2.SubItems[ByColumn].ToString();
            }

            // The order is read from lvi1's list view, so the item must belong to one.
            var retVal = lvi1.ListView.Sorting == SortOrder.Ascending
                             ? string.Compare(text1, text2)
                             : string.Compare(text2, text1);

            LastSort = ByColumn;
            return retVal;
        }
    }
}
