using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using JaldaRel.Data.Enums;
using Redemption;

namespace JaldaRel.Splitter.Helpers
{
    /// <summary>
    /// The splitter's access to PST stores and folders through Redemption.
    /// </summary>
    public class RedemptionHelper
    {
        /// <summary>
        /// PR_ATTR_HIDDEN.
        /// </summary>
        private const int PropTagAttrHidden = 0x10F4000B;

        private static readonly Dictionary<rdoDefaultFolders, RestrictionFolderType> DefaultFolderTypes = new Dictionary<rdoDefaultFolders, RestrictionFolderType>
        {
            { rdoDefaultFolders.olFolderInbox, RestrictionFolderType.DefaultMail },
            { rdoDefaultFolders.olFolderTasks, RestrictionFolderType.Tasks },
            { rdoDefaultFolders.olFolderCalendar, RestrictionFolderType.Calendar },
            { rdoDefaultFolders.olFolderSentMail, RestrictionFolderType.Sent },
            { rdoDefaultFolders.olFolderDrafts, RestrictionFolderType.Drafts },
            { rdoDefaultFolders.olFolderDeletedItems, RestrictionFolderType.Deleted },
            { rdoDefaultFolders.olFolderOutbox, RestrictionFolderType.Outbox },
            { rdoDefaultFolders.olFolderContacts, RestrictionFolderType.Contacts },
            { rdoDefaultFolders.olFolderNotes, RestrictionFolderType.Notes },
            { rdoDefaultFolders.olFolderJournal, RestrictionFolderType.Journal }
        };

        private RDOSession rdoSession;

        /// <summary>
        /// A new session whenever none is held; setting null lets the next caller start afresh.
        /// </summary>
        public RDOSession RdoSession
        {
            get { return rdoSession ?? (rdoSession = new RDOSession()); }
            set { rdoSession = value; }
        }

        /// <summary>
        /// Opens the PST at path with the given password; null when it cannot be opened.
        /// </summary>
        public RDOStore GetStore(RDOSession session, string path, ref string password)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                return session.LogonPstStore(path, rdoStoreType.olStoreDefault, string.Empty, password);
            }
            catch (Exception exception)
            {
                Logger.Logger.Log(exception, LogErrorTypes.Warning);
                return null;
            }
        }

        /// <summary>
        /// Which default folder of its store the folder is, or Other.
        /// </summary>
        public RestrictionFolderType GetFolderRestrictionType(RDOFolder folder)
        {
            foreach (var defaultFolderType in DefaultFolderTypes)
            {
                RDOFolder defaultFolder = null;
                try
                {
                    defaultFolder = folder.Store.GetDefaultFolder(defaultFolderType.Key);
                    if (defaultFolder.EntryID == folder.EntryID)
                    {
                        return defaultFolderType.Value;
                    }
                }
                catch (COMException)
                {
                    // The store has no such default folder.
                }
                finally
                {
                    ReleaseComObject(defaultFolder);
                }
            }

            return RestrictionFolderType.Other;
        }

        public static void ReleaseComObject(object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject))
            {
                Marshal.ReleaseComObject(comObject);
            }
        }

        /// <summary>
        /// The folder's store tag of the named property guid/id, with the given type.
        /// </summary>
        public static int TagByGuidAndId(RDOFolder folder, string guid, int id, MapiType type)
        {
            return folder.GetIDsFromNames(guid, id) | (int)type;
        }

        public static bool IsFolderHidden(RDOFolder folder)
        {
            return folder.get_Fields(PropTagAttrHidden) as bool? ?? false;
        }

        /// <summary>
        /// Walks a path such as "\\Store\Inbox\A" from the IPM root; the first piece names the
        /// store and is not matched. Null when a piece is missing.
        /// </summary>
        public static RDOFolder GetFolderFromPath(ref RDOStore store, string path)
        {
            string[] pieces = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            RDOFolder folder = store.IPMRootFolder;
            for (int level = 1; level < pieces.Length && folder != null; level++)
            {
                folder = FindSubFolder(folder, pieces[level]);
            }

            return folder;
        }

        /// <summary>
        /// Creates the folders of path missing in the destination: each level above the last with
        /// the type of the source folder at that level, the last with folderType.
        /// </summary>
        public static RDOFolder CreateFolder(ref RDOPstStore destinationStore, ref RDOStore sourceStore, string path, rdoDefaultFolders folderType)
        {
            string[] pieces = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            RDOFolder folder = destinationStore.IPMRootFolder;
            RDOFolder sourceFolder = sourceStore.IPMRootFolder;
            for (int level = 1; level < pieces.Length; level++)
            {
                sourceFolder = sourceFolder == null ? null : FindSubFolder(sourceFolder, pieces[level]);
                var subFolder = FindSubFolder(folder, pieces[level]);
                if (subFolder == null)
                {
                    var type = level == pieces.Length - 1 || sourceFolder == null
                        ? folderType
                        : GetRdoFolderTypeFromItemType(sourceFolder.DefaultMessageClass);
                    subFolder = folder.Folders.Add(pieces[level], type);
                }
                folder = subFolder;
            }

            return folder;
        }

        public static rdoDefaultFolders GetRdoFolderTypeFromItemType(string messageClass)
        {
            if (messageClass.StartsWith("IPM.Appointment", StringComparison.OrdinalIgnoreCase))
                return rdoDefaultFolders.olFolderCalendar;
            if (messageClass.StartsWith("IPM.Contact", StringComparison.OrdinalIgnoreCase))
                return rdoDefaultFolders.olFolderContacts;
            if (messageClass.StartsWith("IPM.Task", StringComparison.OrdinalIgnoreCase))
                return rdoDefaultFolders.olFolderTasks;
            if (messageClass.StartsWith("IPM.StickyNote", StringComparison.OrdinalIgnoreCase))
                return rdoDefaultFolders.olFolderNotes;
            if (messageClass.StartsWith("IPM.Activity", StringComparison.OrdinalIgnoreCase))
                return rdoDefaultFolders.olFolderJournal;
            return rdoDefaultFolders.olFolderInbox;
        }

        /// <summary>
        /// Second way to back up a PST: reads it shared with whoever holds it open and writes
        /// "name_backup_MMddyyyyHHmmss.pst" into folder.
        /// </summary>
        public static BackupResult TryCreateBackupForFile(string filePath, string folder)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return new BackupResult(false);
                }

                string backupPath = Path.Combine(folder, string.Format("{0}_backup_{1}.pst", Path.GetFileNameWithoutExtension(filePath), DateTime.Now.ToString("MMddyyyyHHmmss")));
                using (var source = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var backup = new FileStream(backupPath, FileMode.CreateNew))
                {
                    source.CopyTo(backup);
                }
                return new BackupResult(true);
            }
            catch (Exception exception)
            {
                Logger.Logger.Log(exception, LogErrorTypes.Warning);
                return new BackupResult(false);
            }
        }

        private static RDOFolder FindSubFolder(RDOFolder folder, string name)
        {
            RDOFolders subFolders = folder.Folders;
            for (int i = 1; i <= subFolders.Count; i++)
            {
                if (string.Equals(subFolders[i].Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return subFolders[i];
                }
            }

            return null;
        }
    }

    public class BackupResult
    {
        public BackupResult(bool isBackupSuccessful)
        {
            IsBackupSuccessful = isBackupSuccessful;
        }

        public bool IsBackupSuccessful { get; private set; }
    }
}
