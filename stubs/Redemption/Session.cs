// Stand-in for the Outlook MAPI library "Redemption": sessions and stores. A PST is one XML file:
// <pst name password format><folder name class default id><p tag>..</p><item id><p ..>..</p></item>
// <folder ..>..</folder></folder></pst>, the outer folder being the IPM root. Every change is saved.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

namespace Redemption
{
    public class RDOSession
    {
        public bool LoggedOn { get; private set; }

        public RDOStores Stores
        {
            get { return new RDOStores(); }
        }

        /// <summary>
        /// Logs on to the profile; the stand-in has no profile to open.
        /// </summary>
        public void Logon()
        {
            LoggedOn = true;
        }

        public void Logoff()
        {
            LoggedOn = false;
        }

        /// <summary>
        /// Opens the PST at path, creating it when it does not exist.
        /// </summary>
        public RDOPstStore LogonPstStore(string path, rdoStoreType format = rdoStoreType.olStoreUnicode, string displayName = "", string password = "")
        {
            var store = new RDOPstStore(path, format, displayName, password);
            LoggedOn = true;
            return store;
        }
    }

    public class RDOStores
    {
        public RDOPstStore AddPSTStore(string path, rdoStoreType format = rdoStoreType.olStoreUnicode, string displayName = "")
        {
            // The store goes into no list, and Stores returns a new empty collection on each call,
            // whereas Redemption's AddPSTStore adds the PST to the profile's stores.
            return new RDOPstStore(path, format, displayName, string.Empty);
        }
    }

    public class RDOStore
    {
        private readonly string path;
        private readonly List<string> namedProperties = new List<string>();

        internal RDOStore(string path, rdoStoreType format, string displayName, string password)
        {
            this.path = path;
            if (File.Exists(path))
            {
                Document = XDocument.Load(path);
                var storePassword = (string)Document.Root.Attribute("password") ?? string.Empty;
                if (storePassword != (password ?? string.Empty))
                {
                    throw new COMException("MAPI_E_FAILONEPROVIDER: wrong password for " + path);
                }
            }
            else
            {
                var name = string.IsNullOrEmpty(displayName) ? Path.GetFileNameWithoutExtension(path) : displayName;
                Document = new XDocument(new XElement("pst", new XAttribute("name", name), new XAttribute("format", format),
                    new XElement("folder", new XAttribute("name", "Top of Personal Folders"), new XAttribute("class", "IPM.Note"))));
            }

            // New files and elements written without an entry ID are saved once they have one.
            var withoutId = Document.Descendants().Where(e => (e.Name == "folder" || e.Name == "item") && e.Attribute("id") == null).ToList();
            foreach (var element in withoutId)
            {
                element.SetAttributeValue("id", Guid.NewGuid().ToString("N").ToUpperInvariant());
            }
            foreach (var named in Document.Descendants("p").Where(p => p.Attribute("guid") != null))
            {
                GetNamedPropertyTag((string)named.Attribute("guid"), Convert.ToInt32((string)named.Attribute("lid"), 16));
            }
            if (withoutId.Count > 0 || !File.Exists(path))
            {
                Save();
            }
        }

        internal XDocument Document { get; private set; }

        internal string Name
        {
            get { return (string)Document.Root.Attribute("name"); }
        }

        public RDOFolder IPMRootFolder
        {
            get { return new RDOFolder2(this, Document.Root.Element("folder")); }
        }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders folderType)
        {
            var folder = Document.Descendants("folder").FirstOrDefault(f => (string)f.Attribute("default") == ((int)folderType).ToString(CultureInfo.InvariantCulture));
            if (folder == null)
            {
                throw new COMException("MAPI_E_NOT_FOUND: no default folder " + folderType);
            }
            return new RDOFolder2(this, folder);
        }

        internal void Save()
        {
            Document.Save(path, SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Named properties get tags from 0x8000 up, in the order this store first meets them.
        /// </summary>
        internal int GetNamedPropertyTag(string guid, int id)
        {
            string key = guid.ToUpperInvariant() + "/" + id.ToString("X4");
            if (!namedProperties.Contains(key))
            {
                namedProperties.Add(key);
            }
            // Tags are handed out again on each open, in document order and then in order of first
            // use, so a named property can get another tag in another RDOStore of the same file,
            // while a real PST keeps its named-property map.
            return (0x8000 + namedProperties.IndexOf(key)) << 16;
        }

        /// <summary>
        /// Value of a property of a folder or item in the tag's type, or null when it is not set.
        /// </summary>
        internal object GetValue(XElement element, int tag)
        {
            int propertyId = (int)((uint)tag >> 16);
            int type = tag & 0xFFFF;
            if (propertyId == 0x0FFF)
            {
                return ParseHex((string)element.Attribute("id"));
            }
            if (propertyId == 0x0E08)
            {
                // PR_MESSAGE_SIZE is the UTF-8 length of the element's XML here, so a folder's
                // size counts its items and subfolders.
                return Encoding.UTF8.GetByteCount(element.ToString(SaveOptions.DisableFormatting));
            }

            XElement property;
            int named = propertyId - 0x8000;
            if (named >= 0 && named < namedProperties.Count)
            {
                var key = namedProperties[named].Split('/');
                property = element.Elements("p").FirstOrDefault(p => string.Equals((string)p.Attribute("guid"), key[0], StringComparison.OrdinalIgnoreCase)
                    && Convert.ToInt32((string)p.Attribute("lid"), 16) == Convert.ToInt32(key[1], 16));
            }
            else
            {
                property = element.Elements("p").FirstOrDefault(p => p.Attribute("tag") != null
                    && Convert.ToUInt32((string)p.Attribute("tag"), 16) >> 16 == propertyId);
            }
            if (property == null)
            {
                return null;
            }

            switch (type)
            {
                case 0x0003:
                    return int.Parse(property.Value, CultureInfo.InvariantCulture);
                case 0x000B:
                    return bool.Parse(property.Value);
                case 0x0040:
                    return DateTime.Parse(property.Value, CultureInfo.InvariantCulture);
                case 0x0102:
                    return ParseHex(property.Value);
                // Other types, such as PT_I8 or PT_DOUBLE, come back as text rather than numbers.
                default:
                    return property.Value;
            }
        }

        private static byte[] ParseHex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }

    public class RDOPstStore : RDOStore
    {
        internal RDOPstStore(string path, rdoStoreType format, string displayName, string password)
            : base(path, format, displayName, password)
        {
        }

        /// <summary>
        /// Checks that the store has its IPM root folder.
        /// </summary>
        public void ValidateIPMTree()
        {
            // This stub only checks for the root and creates nothing, while Redemption's
            // ValidateIPMTree creates missing default folders.
            if (Document.Root.Element("folder") == null)
            {
                throw new COMException("MAPI_E_CORRUPT_STORE: no IPM root folder");
            }
        }
    }
}
