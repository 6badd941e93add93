using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace JaldaRel.CustomControls
{
    /// <summary>
    /// Keeps a second subitem list holding strings, ListViewSubItems and Controls next to the
    /// native subitems. A Control's position in this list is its column.
    /// </summary>
    public class ListViewItemEx : ListViewItem, IComparable
    {
        /// <summary>
        /// Null until first read. HasControls checks the field directly so it does not create the
        /// list.
        /// </summary>
        private ArrayListEx subItems;

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with control already added.
        /// </summary>
        /// <param name="c">Control to be added.</param>
        public ListViewItemEx(Control c) : base(string.Empty)
        {
            SubItems.Add(c);
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with an array of controls already added.
        /// </summary>
        /// <param name="controls">Collection of controls to be added.</param>
        public ListViewItemEx(params Control[] controls)
        {
            foreach (var control in controls)
            {
                SubItems.Add(control);
                base.SubItems.Add(string.Empty);
            }
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class.
        /// </summary>
        public ListViewItemEx()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified label text.
        /// </summary>
        /// <param name="text">Text to be placed in the label of the item.</param>
        public ListViewItemEx(string text) : base(text)
        {
            // Copies the native subitem created from text into SubItems, so text sits at index 0
            // and any control added later follows it.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified label text and image.
        /// </summary>
        /// <param name="text">Text to be placed in the label of the item.</param>
        /// <param name="imageIndex">Image associated with this item.</param>
        public ListViewItemEx(string text, int imageIndex) : base(text, imageIndex)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified label text and image.
        /// </summary>
        /// <param name="items">An array of strings representing text for each subitem of the item.</param>
        public ListViewItemEx(string[] items)
            : base(items)
        {
            // Example: {"a", "b"} gives two native subitems. Both are mirrored at indexes 0 and 1
            // without adding native ones again.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified label text and image.
        /// </summary>
        /// <param name="items">An array of strings representing text for each subitem of the item.</param>
        /// <param name="imageIndex">Image associated with this item.</param>
        public ListViewItemEx(string[] items, int imageIndex)
            : base(items, imageIndex)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified strings and image, text color, background color, and font.
        /// </summary>
        /// <param name="items">An array of strings representing text for each subitem of the item.</param>
        /// <param name="imageIndex">Image associated with this item.</param>
        /// <param name="foreColor">Text color of the item.</param>
        /// <param name="backColor">Background color of the item.</param>
        /// <param name="font">Font to display the item, specified with a Font object.</param>
        public ListViewItemEx(string[] items, int imageIndex, Color foreColor, Color backColor, Font font)
            : base(items, imageIndex, foreColor, backColor, font)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class.
        /// </summary>
        /// <param name="subItems">An array of subitems.</param>
        /// <param name="imageIndex">Image associated with this item.</param>
        public ListViewItemEx(ListViewSubItem[] subItems, int imageIndex)
            : base(subItems, imageIndex)
        {
            // The passed subitems become the native ones and are then mirrored.
            Initialize();
        }


        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified group.
        /// </summary>
        /// <param name="group">Group to assign.</param>
        public ListViewItemEx(ListViewGroup group)
            : base(group)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified label text and group.
        /// </summary>
        /// <param name="text">Text to be placed in the label of the item.</param>
        /// <param name="group">Group of the item.</param>
        public ListViewItemEx(string text, ListViewGroup group)
            : base(text, group)
        {
            Initialize();
        }


        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified label text, image and group.
        /// </summary>
        /// <param name="text">Text to be placed in the label of the item.</param>
        /// <param name="imageIndex">Image associated with this item.</param>
        /// <param name="group">Group of the item.</param>
        public ListViewItemEx(string text, int imageIndex, ListViewGroup group)
            : base(text, imageIndex, group)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified strings and image.
        /// </summary>
        /// <param name="items">An array of strings representing text for each subitem of the item.</param>
        /// <param name="group">Group of the item.</param>
        public ListViewItemEx(string[] items, ListViewGroup group)
            : base(items, group)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified strings and image.
        /// </summary>
        /// <param name="items">An array of strings representing text for each subitem of the item.</param>
        /// <param name="imageIndex">Image associated with this item.</param>
        /// <param name="group">Group of the item.</param>
        public ListViewItemEx(string[] items, int imageIndex, ListViewGroup group)
            : base(items, imageIndex, group)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified strings and image, text color, background color, and font.
        /// </summary>
        /// <param name="items">An array of strings representing text for each subitem of the item.</param>
        /// <param name="imageIndex">Image associated with this item.</param>
        /// <param name="foreColor">Text color of the item.</param>
        /// <param name="backColor">Background color of the item.</param>
        /// <param name="font">Font to display the item, specified with a Font object.</param>
        /// <param name="group">Group of the item.</param>
        public ListViewItemEx(string[] items, int imageIndex, Color foreColor, Color backColor, Font font, ListViewGroup group)
            : base(items, imageIndex, foreColor, backColor, font, group)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified array of ListViewItemEx.ListViewSubItem objects, image index and group.
        /// </summary>
        /// <param name="subItems">An array of ListViewSubItem objects containing the subitems for this item.</param>
        /// <param name="imageIndex">Image associated with this item.</param>
        /// <param name="group">Group of the item.</param>
        public ListViewItemEx(ListViewSubItem[] subItems, int imageIndex, ListViewGroup group)
            : base(subItems, imageIndex, group)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified label text and image key.
        /// </summary>
        /// <param name="text">Text to be placed in the label of the item.</param>
        /// <param name="imageKey">Image key associated with this item.</param>
        public ListViewItemEx(string text, string imageKey) : base(text, imageKey)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified strings and image key.
        /// </summary>
        /// <param name="items">An array of strings representing text for each subitem of the item.</param>
        /// <param name="imageKey">Image key associated with this item.</param>
        public ListViewItemEx(string[] items, string imageKey) : base(items, imageKey)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified strings and image key, text color, background color, and font.
        /// </summary>
        /// <param name="items">An array of strings representing text for each subitem of the item.</param>
        /// <param name="imageKey">Image key associated with this item.</param>
        /// <param name="foreColor">Text color of the item.</param>
        /// <param name="backColor">Background color of the item.</param>
        /// <param name="font">Font to display the item, specified with a Font object.</param>
        public ListViewItemEx(string[] items, string imageKey, Color foreColor, Color backColor, Font font)
            : base(items, imageKey, foreColor, backColor, font)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified collection of subitems and image key.
        /// </summary>
        /// <param name="subItems">An array of ListViewSubItemEx objects that represent the subitems of this item.</param>
        /// <param name="imageKey">Image key key associated with this item.</param>
        public ListViewItemEx(ListViewSubItem[] subItems, string imageKey) : base(subItems, imageKey)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified label text, image key and group.
        /// </summary>
        /// <param name="text">Text to be placed in the label of the item.</param>
        /// <param name="imageKey">Image key associated with this item.</param>
        /// <param name="group">Group of the item.</param>
        public ListViewItemEx(string text, string imageKey, ListViewGroup group)
            : base(text, imageKey, group)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified strings and image key.
        /// </summary>
        /// <param name="items">An array of strings representing text for each subitem of the item.</param>
        /// <param name="imageKey">Image key associated with this item.</param>
        /// <param name="group">Group of the item.</param>
        public ListViewItemEx(string[] items, string imageKey, ListViewGroup group)
            : base(items, imageKey, group)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified strings and image key, text color, background color, and font.
        /// </summary>
        /// <param name="items">An array of strings representing text for each subitem of the item.</param>
        /// <param name="imageKey">Image key associated with this item.</param>
        /// <param name="foreColor">Text color of the item.</param>
        /// <param name="backColor">Background color of the item.</param>
        /// <param name="font">Font to display the item, specified with a Font object.</param>
        /// <param name="group">Group of the item.</param>
        public ListViewItemEx(string[] items, string imageKey, Color foreColor, Color backColor, Font font, ListViewGroup group)
            : base(items, imageKey, foreColor, backColor, font, group)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified collection of subitems and group.
        /// </summary>
        /// <param name="subItems">An array of ListViewSubItemEx objects that represent the subitems of this item.</param>
        /// <param name="imageKey">Image key key associated with this item.</param>
        /// <param name="group">Group of the item.</param>
        public ListViewItemEx(ListViewSubItem[] subItems, string imageKey, ListViewGroup group)
            : base(subItems, imageKey, group)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ListViewItemEx class with the specified SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">A SerializationInfo object containing the information required to serialize the ListViewItemEx.</param>
        /// <param name="context">A StreamingContext object containing the source and destination of the serialized stream associated with the ListViewItemEx.</param>
        protected ListViewItemEx(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Mirrors whatever native subitems the base constructor restored.
            Initialize();
        }
        /// <summary>
        /// Gets or sets list view sybitems.
        /// </summary>
        public new ArrayListEx SubItems
        {
            // The setter leaves the native subitems untouched. A list built for another item
            // forwards Add and Clear to that item, and Clone shares the list this way.
            get { return subItems ?? (subItems = new ArrayListEx(this)); }
            set { subItems = value; }
        }

        /// <summary>
        /// Gets if the containing subitems have any controls.
        /// </summary>
        public bool HasControls
        {
            get
            {
                // Returns false without creating the list when it was never read.
                if (subItems == null)
                {
                    return false;
                }
                foreach (object subItem in subItems)
                {
                    if (subItem is Control)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Parent items collection containing this item.
        /// </summary>
        internal protected ListViewExItemCollection Parent { get; set; }

        /// <summary>
        /// Add a subitem to this item.
        /// </summary>
        /// <param name="item">Subitem to be added.</param>
        public void AddSubItem(ListViewSubItem item)
        {
            // AddBase ignores ListViewSubItem, so this explicit native add is the only one.
            SubItems.Add(item);
            base.SubItems.Add(item);
        }

        /// <summary>
        /// Add a subitem to this item.
        /// </summary>
        /// <param name="control">Subitem to be added.</param>
        public void AddSubItem(Control control)
        {
            // Stored only here. The collection embeds controls found in SubItems when the item is
            // added, so a control added afterwards is not placed in a cell.
            SubItems.Add(control);
        }

        /// <summary>
        /// Hides this item.
        /// </summary>
        public void Hide()
        {
            // The collection stores a clone, and that clone is what Show brings back.
            Parent.Hide(this);
        }

        /// <summary>
        /// Removes this item.
        /// </summary>
        public void Remove(bool removeHidden = true)
        {
            Parent.Remove(this, removeHidden);
        }

        /// <summary>
        /// Removes this item (but only from embebed list view collection).
        /// </summary>
        public void BaseRemove()
        {
            // Leaves the extended collection and embedded controls untouched.
            base.Remove();
        }

        /// <summary>
        /// Adds a value to base list view collection of subitems.
        /// </summary>
        /// <param name="value">Value to be added.</param>
        public void AddBase(object value)
        {
            // Only strings are mirrored. ListViewSubItem and Control values stay out of the native
            // subitems.
            if (value is string)
            {
                base.SubItems.Add((string)value);
            }
        }

        /// <summary>
        /// Clears base collection of subitems.
        /// </summary>
        public void ClearBase()
        {
            base.SubItems.Clear();
        }

        /// <summary>
        /// Creates an exact copy of this item.
        /// </summary>
        /// <returns>A ListViewItemEx with the same properties as this item.</returns>
        public new ListViewItemEx Clone()
        {
            // SubItems is shared, not copied, so the clone refers to the same controls. Parent is
            // copied so the clone can be shown again in the same collection.
            // Mono's ListViewItem.Clone makes a plain ListViewItem; its subitems then seed the copy.
            var copy = (ListViewItem)base.Clone();
            var item = copy as ListViewItemEx ?? new ListViewItemEx(copy.SubItems.Cast<ListViewSubItem>().ToArray(), copy.ImageIndex) { Tag = copy.Tag, Name = copy.Name };
            item.SubItems = SubItems;
            item.Parent = Parent;
            return item;
        }
        /// <summary>
        /// Returns an int value indicating the relative sort order of the comparands.
        /// </summary>
        /// <param name="obj">An <see cref="object"/> to compare with this instance. </param>
        /// <returns>0 if objects are equal, and 1 if objects are not equal.</returns>
        public int CompareTo(object obj)
        {
            // Returns only 0 or 1, never a negative value; null is not equal and gives 1.
            return Equals(obj) ? 0 : 1;
        }

        /// <summary>
        /// Method used to copy composite subitems to the subitems used by default list view methods.
        /// </summary>
        private void Initialize()
        {
            // The copied entries are ListViewSubItem objects, which AddBase ignores, so the native
            // subitems are not duplicated.
            foreach (ListViewSubItem subItem in base.SubItems)
            {
                SubItems.Add(subItem);
            }
        }
    }
}
