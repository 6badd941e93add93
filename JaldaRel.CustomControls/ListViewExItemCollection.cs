/*
 * Keeps the visible rows of a ListViewEx in an internal list and mirrors each add, insert and
 * removal into the list view's own rows and its embedded-control registry. Hiding an item stores a
 * clone of it in HiddenItems, keyed to its row index, appends that index to a position list, and
 * detaches the original without disposing its controls. Showing puts the clone back at that index,
 * or at the end when fewer rows remain, then drops both hidden records. Count and the indexers see
 * only visible items.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace JaldaRel.CustomControls
{
    public class ListViewExItemCollection : ListView.ListViewItemCollection
    {
        public ListViewExItemCollection(ListViewEx listView) : base(listView)
        {
            this.listView = listView;
            Items = new List<ListViewItemEx>();
            HiddenItems = new Dictionary<ListViewItemEx, int>();
        }

        /// <summary>
        /// Keys are the clones made by Hide, not the items that were hidden; values are the row
        /// index each had when hidden.
        /// </summary>
        public Dictionary<ListViewItemEx, int> HiddenItems { get; internal set; }

        /// <summary>
        /// Visible items in display order; row numbers handed to AddEmbeddedControl are indexes
        /// into this list.
        /// </summary>
        internal List<ListViewItemEx> Items { get; private set; }

        /// <summary>
        /// Indexes past the visible items throw ArgumentOutOfRangeException; hidden items are never
        /// reached.
        /// </summary>
        public new ListViewItemEx this[int index]
        {
            get { return Items[index]; }
            set { Items[index] = value; }
        }

        public override ListViewItem this[string key]
        {
            // Returns the first visible item whose Name equals key, or null; hidden items are not
            // searched.
            get { return Items.Find(f => f.Name.Equals(key)); }
        }

        public new int Count
        {
            // AddEmbeddedControl's range check reads this through the list view's Items, so it
            // compares against visible items only.
            get { return Items.Count; }
        }

        private readonly ListViewEx listView;

        /// <summary>
        /// Row indexes of hidden items in the order they were hidden; duplicates stay when two
        /// hidden items share an index.
        /// </summary>
        private readonly List<int> hiddenItemsPositions = new List<int>();

        public override void Clear()
        {
            // Detaches and disposes the embedded controls as Remove does; a hidden row's controls
            // are detached already.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                // Walking backwards keeps the indexes still to visit valid while Remove shrinks
                // the list.
                Remove(Items[i]);
            }
            // Hidden clones share SubItems with the items they came from, so this disposes the
            // controls that Hide kept alive.
            foreach (var hiddenItem in HiddenItems.Keys)
            {
                foreach (object subItem in hiddenItem.SubItems)
                {
                    (subItem as Control)?.Dispose();
                }
            }
            // The list view's own rows: under Mono the inherited list of this collection is a
            // separate, empty one.
            ((ListView)listView).Items.Clear();
            Items.Clear();
            HiddenItems.Clear();
            hiddenItemsPositions.Clear();
        }

        public ListViewItemEx Add(ListViewItemEx item)
        {
            // Parent lets the item's own Hide and Remove call back into this collection.
            item.Parent = this;
            // The item must be in Items before AddEmbeddedControl runs, or its row check against
            // Count throws for the new last row.
            Items.Add(item);
            listView.AddItemToBase(item);

            if (item.HasControls)
            {
                foreach (object subItem in item.SubItems)
                {
                    if (subItem is Control)
                    {
                        // Column is the subitem's position in SubItems and row the new last index;
                        // a control at SubItems[2] of the fourth item goes to cell (2, 3).
                        listView.AddEmbeddedControl((Control)subItem, item.SubItems.IndexOf(subItem), Items.Count - 1);
                    }
                }
            }
            return item;
        }

        public ListViewItemEx Insert(int index, ListViewItemEx item)
        {
            item.Parent = this;
            // Same order as Add: the item enters Items first so index passes AddEmbeddedControl's
            // range check.
            Items.Insert(index, item);
            listView.InsertItemToBase(index, item);

            if (item.HasControls)
            {
                foreach (object subItem in item.SubItems)
                {
                    if (subItem is Control)
                    {
                        listView.AddEmbeddedControl((Control)subItem, item.SubItems.IndexOf(subItem), index);
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// removeHidden also drops the item's hidden record; temporary detaches controls without
        /// disposing them. Every control subitem must be registered with the list view, or
        /// RemoveEmbeddedControl throws.
        /// </summary>
        public void Remove(ListViewItemEx listViewItemEx, bool removeHidden = true, bool temporary = false)
        {
            if (removeHidden)
            {
                if (listViewItemEx.HasControls)
                {
                    foreach (object subItem in listViewItemEx.SubItems)
                    {
                        if (subItem is Control)
                        {
                            listView.RemoveEmbeddedControl((Control)subItem);
                            if (!temporary)
                            {
                                ((Control)subItem).Dispose();
                            }
                        }
                    }
                }

                // Takes the row out of the list view itself.
                listViewItemEx.BaseRemove();

                // The check lets an item that is not visible pass without error.
                if (Items.Contains(listViewItemEx))
                {
                    Items.Remove(listViewItemEx);
                }

                if (HiddenItems.ContainsKey(listViewItemEx))
                {
                    RemoveHiddenItem(listViewItemEx);
                }
            }
            else
            {
                if (listViewItemEx.HasControls)
                {
                    foreach (object subItem in listViewItemEx.SubItems)
                    {
                        if (subItem is Control)
                        {
                            listView.RemoveEmbeddedControl((Control)subItem);
                            if (!temporary)
                            {
                                ((Control)subItem).Dispose();
                            }
                        }
                    }
                }

                listViewItemEx.BaseRemove();

                if (Items.Contains(listViewItemEx))
                {
                    Items.Remove(listViewItemEx);
                }
            }
        }

        public void RemoveAt(int index, bool removeHidden = true)
        {
            // Negative indexes and those at or past Count both fail here.
            if (!IsValidIndex(index))
            {
                throw new IndexOutOfRangeException("Index " + index + " is out of bounds.");
            }

            Remove(Items[index], removeHidden);
        }

        public void RemoveByKey(string key, bool removeHidden = true)
        {
            // A null, empty or unmatched key gives -1, which fails the check and raises
            // KeyNotFoundException.
            int index = IndexForKey(key);

            if (!IsValidIndex(index))
            {
                throw new KeyNotFoundException("Key " + key + "was not found.");
            }

            Remove(Items[index], removeHidden);
        }

        public void Hide(ListViewItemEx listViewItemEx)
        {
            if (Items.Contains(listViewItemEx))
            {
                // Read before Remove shifts later rows up, so Show can put the item back where it
                // was.
                int index = Items.IndexOf(listViewItemEx);
                HiddenItems.Add(listViewItemEx.Clone(), index);
                hiddenItemsPositions.Add(index);
                // removeHidden false skips the hidden-record cleanup, and temporary true keeps the
                // controls alive for the clone, which shares SubItems and re-embeds them on Show.
                Remove(listViewItemEx, false, true);
            }
        }

        public void Hide(Predicate<ListViewItemEx> match)
        {
            if (match == null)
            {
                throw new ArgumentNullException("match");
            }
            // Runs backwards because each match leaves Items; going forward would skip the item
            // after each hidden one.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                if (match(Items[i]))
                {
                    Hide(Items[i]);
                }
            }
        }

        public void HideAll()
        {
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                // With A, B, C this records C at 2, B at 1 and A at 0, so the positions end as [2,
                // 1, 0].
                Hide(Items[i]);
            }
        }

        public void Show(ListViewItemEx listViewItemEx)
        {
            if (listViewItemEx == null)
            {
                return;
            }
            if (HiddenItems.ContainsKey(listViewItemEx))
            {
                // Hiding B from A, B, C stores 1; with A, C left, 1 < 2 so the clone is inserted
                // between them, while with only A left it is appended.
                int index = HiddenItems[listViewItemEx];
                if (index >= Items.Count)
                {
                    Add(listViewItemEx);
                }
                else
                {
                    Insert(index, listViewItemEx);
                }
                RemoveHiddenItem(listViewItemEx);
            }
        }

        public void Show(Predicate<ListViewItemEx> match)
        {
            if (match == null)
            {
                throw new ArgumentNullException("match");
            }
            // Runs backwards because Show removes entry i from the position list, leaving lower
            // entries in place.
            for (int i = HiddenItems.Count - 1; i > -1; i--)
            {
                if (match(GetHiddenItemByIndex(i)))
                {
                    Show(GetHiddenItemByIndex(i));
                }
            }
        }

        public void ShowAll()
        {
            // Continuing the HideAll example, positions [2, 1, 0] are read from the end: A at 0, B
            // at 1, then C at 2, each appended, restoring A, B, C.
            for (int i = HiddenItems.Count - 1; i >= 0; i--)
            {
                Show(GetHiddenItemByIndex(i));
            }
        }

        private void RemoveHiddenItem(ListViewItemEx listViewItemEx)
        {
            if (HiddenItems.ContainsKey(listViewItemEx))
            {
                int index = HiddenItems[listViewItemEx];
                // List.Remove drops only the first entry equal to index, so another hidden item
                // with that index keeps its own.
                if (hiddenItemsPositions.Contains(index))
                {
                    hiddenItemsPositions.Remove(index);
                }
                HiddenItems.Remove(listViewItemEx);
            }
        }

        private int IndexForKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return -1;
            }

            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Name.Equals(key))
                {
                    return i;
                }
            }

            return -1;
        }

        private ListViewItemEx GetHiddenItemByIndex(int i)
        {
            // Returns null if i is past the position list or no hidden entry has that index. For
            // equal indexes the nth position holding it takes the nth dictionary match.
            if (i >= hiddenItemsPositions.Count)
            {
                return null;
            }

            int index = hiddenItemsPositions[i];
            // With positions [1, 1] and i = 1, skip is 1, so the second dictionary entry whose
            // value is 1 is returned.
            int skip = hiddenItemsPositions.GetRange(0, i).FindAll(p => p == index).Count;
            foreach (var item in HiddenItems)
            {
                // skip is decremented only for entries whose value matches, since && stops before
                // it otherwise.
                if (item.Value.Equals(index) && skip-- == 0)
                {
                    return item.Key;
                }
            }

            return null;
        }

        private bool IsValidIndex(int index)
        {
            return index < Items.Count && index >= 0;
        }
    }
}
