// Stand-in for the Outlook MAPI library "Redemption": folders and their items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Redemption
{
    public abstract class RDOFolder
    {
        internal RDOFolder(RDOStore store, XElement element)
        {
            Store = store;
            Element = element;
        }

        internal XElement Element { get; private set; }

        public RDOStore Store { get; private set; }

        public string Name
        {
            get { return (string)Element.Attribute("name"); }
        }

        public string EntryID
        {
            get { return (string)Element.Attribute("id"); }
        }

        public string DefaultMessageClass
        {
            get { return (string)Element.Attribute("class") ?? "IPM.Note"; }
        }

        public RDOFolders Folders
        {
            get { return new RDOFolders(this); }
        }

        public RDOItems Items
        {
            get { return new RDOItems(this); }
        }

        /// <summary>
        /// A property of the folder itself, null when it is not set.
        /// </summary>
        public object get_Fields(int propTag)
        {
            return Store.GetValue(Element, propTag);
        }

        /// <summary>
        /// The store's tag of a named property, without its type.
        /// </summary>
        public int GetIDsFromNames(string guid, int id)
        {
            return Store.GetNamedPropertyTag(guid, id);
        }
    }

    public class RDOFolder2 : RDOFolder
    {
        internal RDOFolder2(RDOStore store, XElement element) : base(store, element)
        {
        }

        /// <summary>
        /// "\\Store name\Folder\Subfolder", the IPM root being "\\Store name".
        /// </summary>
        public string FolderPath
        {
            get
            {
                var names = Element.AncestorsAndSelf("folder").Reverse().Skip(1).Select(f => (string)f.Attribute("name"));
                return string.Join(@"\", new[] { @"\\" + Store.Name }.Concat(names));
            }
        }
    }

    public class RDOFolders
    {
        private readonly RDOFolder parent;

        internal RDOFolders(RDOFolder parent)
        {
            this.parent = parent;
        }

        public int Count
        {
            get { return parent.Element.Elements("folder").Count(); }
        }

        /// <summary>
        /// Indexed from 1.
        /// </summary>
        public RDOFolder this[int index]
        {
            get { return new RDOFolder2(parent.Store, parent.Element.Elements("folder").ElementAt(index - 1)); }
        }

        public RDOFolder Add(string name, rdoDefaultFolders folderType)
        {
            var element = new XElement("folder", new XAttribute("name", name), new XAttribute("class", MessageClassOf(folderType)),
                new XAttribute("id", Guid.NewGuid().ToString("N").ToUpperInvariant()));
            parent.Element.Add(element);
            parent.Store.Save();
            return new RDOFolder2(parent.Store, element);
        }

        private static string MessageClassOf(rdoDefaultFolders folderType)
        {
            switch (folderType)
            {
                case rdoDefaultFolders.olFolderCalendar:
                    return "IPM.Appointment";
                case rdoDefaultFolders.olFolderContacts:
                    return "IPM.Contact";
                case rdoDefaultFolders.olFolderTasks:
                    return "IPM.Task";
                case rdoDefaultFolders.olFolderNotes:
                    return "IPM.StickyNote";
                case rdoDefaultFolders.olFolderJournal:
                    return "IPM.Activity";
                default:
                    return "IPM.Note";
            }
        }
    }

    public class RDOItems
    {
        private readonly RDOFolder folder;

        internal RDOItems(RDOFolder folder)
        {
            this.folder = folder;
        }

        public MAPITable MAPITable
        {
            get { return new MAPITable(folder); }
        }

        public void MoveMultiple(string[] entryIds, RDOFolder destination)
        {
            Transfer(entryIds, destination, true);
        }

        public void CopyMultiple(string[] entryIds, RDOFolder destination)
        {
            Transfer(entryIds, destination, false);
        }

        private void Transfer(string[] entryIds, RDOFolder destination, bool move)
        {
            var items = new List<XElement>();
            foreach (var entryId in entryIds)
            {
                var item = folder.Element.Elements("item").FirstOrDefault(i => (string)i.Attribute("id") == entryId);
                if (item == null)
                {
                    throw new COMException("MAPI_E_NOT_FOUND: no item " + entryId + " in " + folder.Name);
                }
                items.Add(item);
            }

            foreach (var item in items)
            {
                if (move)
                {
                    item.Remove();
                }
                // The copy keeps its id attribute, so a moved or copied item keeps its entry ID
                // and a copy shares the original's, while MAPI gives the new message a new entry
                // ID.
                destination.Element.Add(new XElement(item));
            }
            destination.Store.Save();
            if (move && destination.Store != folder.Store)
            {
                folder.Store.Save();
            }
        }
    }
}
