/*
 * Two records of an item found while collecting. Each holds its folder path and entry ID, plus the
 * value a split goes by: last modification time or size.
 */
using System;

namespace JaldaRel.Data.Classes
{
    /// <summary>
    /// An item collected for splitting by date.
    /// </summary>
    public class SplitDateItem
    {
        /// <summary>
        /// Values are stored as given, with no checks, and the private setters keep them fixed
        /// after construction.
        /// </summary>
        public SplitDateItem(string folderPath, string entryId, DateTime lastModificationTime)
        {
            FolderPath = folderPath;
            EntryId = entryId;
            LastModificationTime = lastModificationTime;
        }

        public string FolderPath { get; private set; }
        public string EntryId { get; private set; }
        public DateTime LastModificationTime { get; private set; }
    }

    /// <summary>
    /// An item collected for splitting by size.
    /// </summary>
    public class SplitSizeItem
    {
        public SplitSizeItem(string folderPath, string entryId, int size)
        {
            FolderPath = folderPath;
            EntryId = entryId;
            Size = size;
        }

        public string FolderPath { get; private set; }
        public string EntryId { get; private set; }
        public int Size { get; private set; }
    }
}
