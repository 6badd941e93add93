using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JaldaRel.CustomControls
{
    /// <summary>
    /// List view that lays child controls over cells in Details view. Its Items property hides the
    /// base collection with one that also tracks hidden rows.
    /// </summary>
    public class ListViewEx : ListView
    {
        /// <summary>
        /// Extended collection of list view items.
        /// </summary>
        private ListViewExItemCollection items;

        /// <summary>
        /// Sorting classe with ability to sort embedded controls.
        /// </summary>
        private ListViewSorter sorter;

        public ListViewEx()
        {
            // Both styles buffer painting, so embedded controls that are moved on every repaint
            // flicker less.
            SetStyle(ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer
                     , true);
            // Without EnableNotifyMessage the OnNotifyMessage override below is never called.
            SetStyle(ControlStyles.EnableNotifyMessage, true);
        }

        /// <summary>
        /// Holds boxed EmbeddedControl structs. Positioning uses the stored Item, while Row and
        /// Column keep the values given when the control was added.
        /// </summary>
        private readonly ArrayList embeddedControls = new ArrayList();

        /// <summary>
        /// Gets the collection of items in a control.
        /// </summary>
        /// <returns>
        /// A <see cref="ListViewExItemCollection"/> that represents the items in the control.
        /// </returns>
        public new ListViewExItemCollection Items
        {
            // Created on first access and bound to this control, so every caller shares one
            // collection.
            get { return items ?? (items = new ListViewExItemCollection(this)); }
        }

        /// <summary>
        /// Gets the selected item in the control.
        /// </summary>
        /// <returns>A <see cref="ListViewItemEx"/> that represents the selected item in this control.</returns>
        public ListViewItemEx SelectedItem
        {
            // Walks the rows currently in the native list (under Mono the extended Items'
            // inherited enumerator has a list of its own). Hidden rows are never returned, and
            // every row must be a ListViewItemEx or the cast throws. Returns null when nothing is
            // selected.
            get
            {
                foreach (ListViewItemEx listViewItem in base.Items)
                {
                    if (listViewItem.Selected)
                    {
                        return listViewItem;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets how items are displayed in the control.
        /// Embedded controls are only visible in details view.
        /// </summary>
        [DefaultValue(View.LargeIcon)]
        public new View View
        {
            get { return base.View; }
            // Controls are shown only for Details. WndProc can still hide ones that lie under the
            // header.
            set
            {
                foreach (EmbeddedControl ec in embeddedControls)
                {
                    ec.Control.Visible = value == View.Details;
                }
                base.View = value;
            }
        }

        /// <summary>
        /// Gets or sets the object used for sorting the list view items.
        /// </summary>
        protected ListViewSorter Sorter
        {
            // Created on demand. OnColumnClick installs it as the ListViewItemSorter.
            get { return sorter ?? (sorter = new ListViewSorter()); }
            set { sorter = value; }
        }

        /// <summary>
        /// Occurs when an embedded control of an item is clicked.
        /// </summary>
        public event EcClickedHandler EcClicked;

        /// <summary>
        /// Add a control to cell specified by <b>col</b> and <b>row</b>.
        /// </summary>
        /// <param name="c">Control that will be added.</param>
        /// <param name="col">Col index of cell.</param>
        /// <param name="row">Row index of cell.</param>
        public void AddEmbeddedControl(Control c, int col, int row)
        {
            AddEmbeddedControl(c, col, row, DockStyle.Fill);
        }

        /// <summary>
        /// Add a control to cell specified by <b>col</b> and <b>row</b>.
        /// </summary>
        /// <param name="c">Control that will be added.</param>
        /// <param name="col">Col index of cell.</param>
        /// <param name="row">Row index of cell.</param>
        /// <param name="dock">Docking style of the embedded control.</param>
        public void AddEmbeddedControl(Control c, int col, int row, DockStyle dock)
        {
            if (c == null)
            {
                throw new ArgumentNullException();
            }

            // Only the upper bounds are checked. Row indexes the extended Items, which excludes
            // hidden rows.
            if (col >= Columns.Count || row >= Items.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            var ec = new EmbeddedControl
            {
                Control = c,
                Column = col,
                Row = row,
                Dock = dock,
                Item = Items[row]
            };

            // Adds 3 px on the outer edge of the first and last columns. With a single column only
            // the left padding applies, because col == 0 is tested first.
            if (col == 0)
            {
                ec.Control.Padding = new Padding(3, 0, 0, 0);
            }
            else if (col == Columns.Count - 1)
            {
                ec.Control.Padding = new Padding(0, 0, 3, 0);
            }

            embeddedControls.Add(ec);

            // The event chosen here must match the one unsubscribed in RemoveEmbeddedControl.
            // CheckStateChanged also fires when the state is changed from code.
            if (c is LinkLabel)
            {
                ((LinkLabel)c).LinkClicked += EmbeddedControlClick;
            }
            else if (c is CheckBox)
            {
                ((CheckBox)c).CheckStateChanged += EmbeddedControlClick;
            }
            else
            {
                c.Click += EmbeddedControlClick;
            }

            // Becoming a child of the list lets the control draw over the cells. Its bounds are
            // set later in WndProc.
            Controls.Add(c);
            // Places the control at once; Mono sends the list no paint message of its own.
            Invalidate();
        }

        /// <summary>
        /// Removes an embedded control.
        /// </summary>
        /// <param name="c">Control to remove.</param>
        public void RemoveEmbeddedControl(Control c)
        {
            if (c == null)
            {
                throw new ArgumentNullException();
            }

            // Only the first matching entry is removed. A control not added here throws a plain
            // Exception.
            for (int i = 0; i < embeddedControls.Count; i++)
            {
                if (((EmbeddedControl)embeddedControls[i]).Control == c)
                {
                    if (c is LinkLabel)
                    {
                        ((LinkLabel)c).LinkClicked -= EmbeddedControlClick;
                    }
                    else if (c is CheckBox)
                    {
                        ((CheckBox)c).CheckStateChanged -= EmbeddedControlClick;
                    }
                    else
                    {
                        c.Click -= EmbeddedControlClick;
                    }

                    Controls.Remove(c);
                    embeddedControls.RemoveAt(i);
                    return;
                }
            }

            throw new Exception("Control not found!");
        }

        /// <summary>
        /// Gets the control embeded in a certain cell.
        /// </summary>
        /// <param name="col">Column.</param>
        /// <param name="row">Row.</param>
        /// <returns>Control embedded in a cell.</returns>
        public Control GetEmbeddedControl(int col, int row)
        {
            // Matches the Row and Column recorded when the control was added and returns the first
            // hit, or null.
            foreach (EmbeddedControl ec in embeddedControls)
            {
                if (ec.Row == row && ec.Column == col)
                {
                    return ec.Control;
                }
            }

            return null;
        }

        /// <summary>
        /// Find's an embedded control.
        /// </summary>
        /// <param name="c">Control to be found.</param>
        /// <returns>Point where control is.</returns>
        public Point? FindEmbeddedControl(Control c)
        {
            foreach (EmbeddedControl ec in embeddedControls)
            {
                if (Equals(ec.Control, c))
                {
                    return new Point(ec.Column, ec.Row);
                }
            }

            return null;
        }

        /// <summary>
        /// Find's an embedded control based on row and type.
        /// </summary>
        /// <param name="row">Row with embedded control.</param>
        /// <param name="controlType">Type of embedded control.</param>
        /// <returns>The embedded control.</returns>
        public Control FindEmbeddedControl(int row, Type controlType)
        {
            foreach (EmbeddedControl ec in embeddedControls)
            {
                // The type must match exactly, so a subclass of controlType is not found.
                if (ec.Row == row && ec.Control.GetType().Equals(controlType))
                {
                    return ec.Control;
                }
            }

            return null;
        }

        /// <summary>
        /// Find's an embedded control based on item and type.
        /// </summary>
        /// <param name="item">Item with embedded control.</param>
        /// <param name="controlType">Type of embedded control.</param>
        /// <returns>The embedded control.</returns>
        public Control FindEmbeddedControl(ListViewItem item, Type controlType)
        {
            foreach (EmbeddedControl ec in embeddedControls)
            {
                if (ec.Item.Equals(item) && ec.Control.GetType().Equals(controlType))
                {
                    return ec.Control;
                }
            }

            return null;
        }

        /// <summary>
        /// Find's an embedded control based on item.
        /// </summary>
        /// <param name="item">Item with embedded control.</param>
        /// <returns>The embedded control.</returns>
        public Control FindEmbeddedControl(ListViewItem item)
        {
            foreach (EmbeddedControl ec in embeddedControls)
            {
                if (ec.Item.Equals(item))
                {
                    return ec.Control;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds an item to the base list view control.
        /// </summary>
        /// <param name="item">Item to add.</param>
        public void AddItemToBase(ListViewItemEx item)
        {
            // Touches only the native list. Calling it directly leaves the extended Items out of
            // step.
            base.Items.Add(item);
        }

        /// <summary>
        /// Inserts an item to the base list view control.
        /// </summary>
        /// <param name="index">Index where to be inserted.</param>
        /// <param name="listViewItemEx">Item to insert.</param>
        public void InsertItemToBase(int index, ListViewItemEx listViewItemEx)
        {
            base.Items.Insert(index, listViewItemEx);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Mono sends the list no paint message of its own, so embedded controls would not be
            // placed when it is shown.
            Invalidate();
        }

        protected override void OnNotifyMessage(Message m)
        {
            //Filter out the WM_ERASEBKGND message.
            if (m.Msg != 0x14)
            {
                base.OnNotifyMessage(m);
            }
        }

        /// <summary>
        /// Gets the column order.
        /// </summary>
        /// <returns>Array with column order.</returns>
        protected int[] GetColumnOrder()
        {
            // Buffer of one int per column, freed on both return paths. A zero result from the
            // message yields null.
            IntPtr order = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * Columns.Count);
            IntPtr result = Unmanaged.SendMessage(Handle, Unmanaged.LVM_GETCOLUMNORDERARRAY,
                                        new IntPtr(Columns.Count), order);
            if (result.ToInt32() == 0)
            {
                Marshal.FreeHGlobal(order);
                return null;
            }

            int[] retVal = new Int32[Columns.Count];
            Marshal.Copy(order, retVal, 0, Columns.Count);
            Marshal.FreeHGlobal(order);

            return retVal;
        }

        /// <summary>
        /// This function can be passed a ListViewItem and int representing
        /// the index of the target SubItem.  This function returns a Rectangle structure
        /// representing the entire bounds of the target SubItem.
        /// </summary>
        protected Rectangle GetSubItemBounds(ListViewItem item, int subItem)
        {
            // Example: widths 100, 80 and 60 shown in order [2, 0, 1]. For subItem 1 this gives x
            // = row left + 60 + 100 and width 80.
            Rectangle subItemRect = Rectangle.Empty;

            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Retrieve the left positions of each column header
            int[] colOrder = GetColumnOrder();

            if (colOrder == null)
            {
                return subItemRect;
            }

            // Because subItem is below the column count, the loop below always reaches its break.
            if (subItem >= colOrder.Length)
            {
                throw new IndexOutOfRangeException("SubItem " + subItem + " out of range");
            }

            // Retrieve the bounds of the entire ListViewItem (all subitems)
            Rectangle lviBounds = item.GetBounds(ItemBoundsPortion.Entire);
            int subItemX = lviBounds.Left;

            // Calculate the X position of the SubItem.
            // Adding each column width to the X position of the Item's bounds, 
            // until we get to the target SubItem index.
            int i;
            // Walks columns in display order, summing the widths of those shown before the target.
            for (i = 0; i < colOrder.Length; i++)
            {
                // Use DisplayIndex to retrieve the correct order in which columns were re-ordered.
                ColumnHeader h = Columns[colOrder[i]];
                if (h.Index == subItem)
                {
                    break;
                }
                subItemX += h.Width;
            }
            subItemRect = new Rectangle(subItemX, lviBounds.Top,
                            Columns[colOrder[i]].Width, lviBounds.Height);

            // Return the bounds of the SubItem
            return subItemRect;
        }

        /// <summary>
        /// Overrides the window proc.
        /// </summary>
        /// <param name="m">Message.</param>
        [System.Diagnostics.DebuggerStepThrough]
        protected override void WndProc(ref Message m)
        {
            // For message 0xF in Details view, every embedded control is placed before the base
            // handles the message.
            if (m.Msg == 0xF && View == View.Details)
            {
                foreach (EmbeddedControl ec in embeddedControls)
                {
                    Rectangle rect = GetSubItemBounds(ec.Item, ec.Column);
                    // Rows whose top lies within Font.Height of the client top count as covered by
                    // the header and are hidden.
                    if (HeaderStyle != ColumnHeaderStyle.None &&
                        rect.Top < Font.Height)
                    {
                        ec.Control.Visible = false;
                    }
                    else
                    {
                        ec.Control.Visible = true;

                        // Fill and unlisted styles keep the whole cell. Example: a cell 20 high
                        // with a control 14 high and Bottom moves down 6 and uses height 14. None
                        // keeps the cell's top-left corner and the control's own size.
                        switch (ec.Dock)
                        {
                            case DockStyle.Top:
                                rect.Height = ec.Control.Height;
                                break;
                            case DockStyle.Left:
                                rect.Width = ec.Control.Width;
                                break;
                            case DockStyle.Bottom:
                                rect.Offset(0, rect.Height - ec.Control.Height);
                                rect.Height = ec.Control.Height;
                                break;
                            case DockStyle.Right:
                                rect.Offset(rect.Width - ec.Control.Width, 0);
                                rect.Width = ec.Control.Width;
                                break;
                            case DockStyle.None:
                                rect.Size = ec.Control.Size;
                                break;
                        }

                        ec.Control.Bounds = rect;
                    }
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ListView.ColumnClick"/> event.
        /// </summary>
        /// <param name="e"><see cref="ColumnClickEventArgs"/> that contains the event data.</param>
        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            // Replaces any other comparer. An installed ListViewSorter is left in place.
            if (!(ListViewItemSorter is ListViewSorter))
            {
                ListViewItemSorter = Sorter;
            }

            // LastSort must be read before ByColumn is assigned, because that setter overwrites
            // it. The same column toggles the order, and a new column starts descending.
            if (Sorter.LastSort == e.Column)
            {
                Sorting = Sorting == SortOrder.Ascending
                ? SortOrder.Descending
                : SortOrder.Ascending;
            }
            else
            {
                Sorting = SortOrder.Descending;
            }

            Sorter.ByColumn = e.Column;

            // Reorders only the native rows. The order of Items and the recorded Row values stay
            // as they were.
            Sort();


            base.OnColumnClick(e);
        }

        /// <summary>
        /// Raises the <see cref="E:EcClicked"/> event.
        /// </summary>
        /// <param name="e"><see cref="EcClickedEventArgs"/> that contains the event data.</param>
        protected virtual void OnEcClicked(EcClickedEventArgs e)
        {
            if (EcClicked != null)
            {
                EcClicked(this, e);
            }
        }

        /// <summary>
        /// Occurs when an embedded control of an item is clicked.
        /// </summary>
        private void EmbeddedControlClick(object sender, EventArgs e)
        {
            // Selects only the owning row, then raises EcClicked. The loop does not stop at a
            // match, so a control registered twice raises the event twice.
            foreach (EmbeddedControl ec in embeddedControls)
            {
                if (ec.Control == sender)
                {
                    SelectedItems.Clear();
                    ec.Item.Selected = true;
                    OnEcClicked(new EcClickedEventArgs(ec.Control, ec.Item));
                }
            }
        }

        /// <summary>
        /// Embedded control.
        /// </summary>
        private struct EmbeddedControl
        {
            /// <summary>
            /// Control.
            /// </summary>
            public Control Control;
            /// <summary>
            /// Column.
            /// </summary>
            public int Column;
            /// <summary>
            /// Row.
            /// </summary>
            public int Row;
            /// <summary>
            /// Docking.
            /// </summary>
            public DockStyle Dock;
            /// <summary>
            /// List view item.
            /// </summary>
            public ListViewItemEx Item;
        }
    }
}
