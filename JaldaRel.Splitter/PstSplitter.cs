/*
 * Splits or archives the items of one or more PST stores into new PST files through the Redemption
 * RDO API, driven by a BackgroundWorker. SplitInit picks one of five Split* methods by split type.
 * Each of those builds the shared column layout (columnIndexes and columns), optionally backs up
 * each source file, and calls Split once per file. Split opens the source store and walks its
 * folder tree on a separate thread with CollectItemsToSplit, which filters each folder's MAPI
 * table and records entry IDs into the shared itemList. Split then groups those IDs into
 * destination files and hands each group to MoveItemsToDestinationPst. Warnings are gathered in
 * WarningList, each text once, and in the counters; Split itself lets only NotEnoughSpaceException
 * escape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using JaldaRel.Data.Classes;
using JaldaRel.Data.CustomExceptions;
using JaldaRel.Data.Enums;
using JaldaRel.Logger;
using JaldaRel.Splitter.Helpers;
using JaldaRel.Splitter.Settings;

using Redemption;

namespace JaldaRel.Splitter
{
    /// <summary>
    /// One instance serves one run at a time. SplitInit resets the counters and WarningList, and
    /// each Split* method rewrites the private fields below, so two runs must not overlap on the
    /// same instance.
    /// </summary>
    public class PstSplitter
    {
        #region Variables

        /// <summary>
        /// Maps a column name to its position in columns, and so to its position in each row array
        /// returned by MAPITable.GetRow. ItemListAdd reads values only through these names, so a
        /// name missing for the current split type throws KeyNotFoundException there and becomes a
        /// folder warning.
        /// </summary>
        private Dictionary<string, int> columnIndexes;
        /// <summary>
        /// Property tags set as the table columns, in the positions given by columnIndexes. For
        /// Auto and Date splitting, CollectItemsToSplit overwrites the DueDate and StartDate slots
        /// per folder from the collection thread.
        /// </summary>
        private uint[] columns;

        /// <summary>
        /// Supplies the RdoSession used to open source stores and, in Connect mode, to log on
        /// before adding destination stores. Every Split* method logs this session off, releases it
        /// and sets it to null in its finally block.
        /// </summary>
        private RedemptionHelper redemptionHelper;
        /// <summary>
        /// Progress state for the current run, created by the Split* method and passed as the user
        /// state of every ReportProgress call. Both the worker thread and the collection thread
        /// write to it.
        /// </summary>
        private ReportProgress progressReporter;
        /// <summary>
        /// Worker that receives the progress reports. Its CancellationPending flag is polled
        /// between rows, folders, destination files and source files.
        /// </summary>
        private BackgroundWorker backgroundWorker;

        /// <summary>
        /// Items collected for the current source file. Its runtime type is chosen by ItemListInit
        /// and must match the casts in ItemListAdd, CollectSplitSizeItems, CollectSplitDateItems
        /// and Split; a mismatch raises InvalidCastException.
        /// </summary>
        private object itemList;

        #endregion

        #region Properties

        /// <summary>
        /// Counts runs stopped by lack of disk space. Each Split* method adds one before rethrowing
        /// NotEnoughSpaceException.
        /// </summary>
        public int ErrorCount { get; set; }
        /// <summary>
        /// Warning texts gathered during the run. Every writer adds a text only when it is not
        /// already present, so repeated failures with the same text appear once.
        /// </summary>
        public List<string> WarningList { get; set; }
        /// <summary>
        /// Destination stores opened. It is raised for every non-Auto destination, but for Auto
        /// only when the private-session path opens a file that did not exist before.
        /// </summary>
        public int NewFilesCount { get; set; }
        /// <summary>
        /// Source files that failed. MakeBackup raises it on failure, Split raises it when a file
        /// yields no items, and each catch block in Split raises it too.
        /// </summary>
        public int FailedFilesCount { get; set; }
        /// <summary>
        /// Taken from the chosen settings' PstFiles count before the split starts.
        /// </summary>
        public int TotalFilesCount { get; set; }
        /// <summary>
        /// Copied from the settings' DestinationFolder only after the split method returns without
        /// throwing.
        /// </summary>
        public string DestinationPath { get; set; }
        /// <summary>
        /// Full path of the Auto archive file last chosen by MoveItemsToDestinationPst; the other
        /// split types leave it unchanged.
        /// </summary>
        public string FullDestinationPath { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Split PST files by type
        /// </summary>
        /// <param name="worker">Background worker</param>
        /// <param name="splitType">Type of splitting</param>
        /// <param name="redemptionHelper">RedemptionHelper object</param>
        /// <param name="generalSettings">GeneralSettings contains settings for all splitting types.</param>
        public void SplitInit(BackgroundWorker worker, SplitTypes splitType, RedemptionHelper redemptionHelper, GeneralSettings generalSettings)
        {
            // Reset before any split method runs, because every helper below adds to these values
            // and to WarningList.
            ErrorCount = 0;
            NewFilesCount = 0;
            FailedFilesCount = 0;
            WarningList = new List<string>();

            backgroundWorker = worker;
            this.redemptionHelper = redemptionHelper;

            DateTime splittingStart = DateTime.Now;
            Logger.Logger.Log("Started splitting by: " + splitType, LogErrorTypes.Information);

            try
            {
                // Each case follows the same order: TotalFilesCount from the settings list, then
                // the split itself, then DestinationPath. An exception from the split therefore
                // leaves DestinationPath at its previous value. A split type without a case does
                // nothing and only reaches the finally block.
                switch (splitType)
                {
                    case SplitTypes.Auto:
                        TotalFilesCount = generalSettings.AutoArchive.PstFiles.Count;
                        SplitAuto(generalSettings.AutoArchive, splitType);
                        DestinationPath = generalSettings.AutoArchive.DestinationFolder;
                        break;
                    case SplitTypes.Date:
                        TotalFilesCount = generalSettings.SplitDate.PstFiles.Count;
                        SplitDate(generalSettings.SplitDate, splitType);
                        DestinationPath = generalSettings.SplitDate.DestinationFolder;
                        break;
                    case SplitTypes.OutlookAccount:
                        TotalFilesCount = generalSettings.SplitOutlookAccount.PstFiles.Count;
                        SplitOutlookAccount(generalSettings.SplitOutlookAccount, splitType);
                        DestinationPath = generalSettings.SplitOutlookAccount.DestinationFolder;
                        break;
                    case SplitTypes.SelectedFolders:
                        TotalFilesCount = generalSettings.SplitSelectedFolders.PstFiles.Count;
                        SplitSelectedFolders(generalSettings.SplitSelectedFolders, splitType);
                        DestinationPath = generalSettings.SplitSelectedFolders.DestinationFolder;
                        break;
                    case SplitTypes.Size:
                        TotalFilesCount = generalSettings.SplitSize.PstFiles.Count;
                        SplitSize(generalSettings.SplitSize, splitType);
                        DestinationPath = generalSettings.SplitSize.DestinationFolder;
                        break;
                }
            }
            catch (Exception exception)
            {
                // Passes the exception on to the caller, for example the NotEnoughSpaceException
                // rethrown by the split methods; the finally block below still logs the duration
                // and reports completion.
                throw exception;
            }
            finally
            {
                Logger.Logger.Log("Finished splitting by type: " + splitType + " in: " + (DateTime.Now - splittingStart), LogErrorTypes.Information);
                // The final report of 100 percent goes out whether the split finished, was
                // cancelled or threw. progressReporter is the object built by the split method
                // that ran last.
                backgroundWorker.ReportProgress(100, progressReporter);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates a backup file of the sourcePstPath in the same folder as sourcePstPath.
        /// </summary>
        /// <param name="filePath">Path to the backup file</param>
        /// <returns>returns string empty when failed to create,
        /// otherwise returns the name of the backup file.<returns/><newpara/>
        /// </returns>
        private string MakeBackup(string filePath)
        {
            // Copies filePath to <name>_backup_<MMddyyyyHHmm>.pst in the same directory; for
            // example, mail.pst gets a copy named mail_backup_ followed by the current minute
            // stamp. File.Copy is called without overwrite, so a second backup of the same file
            // within one minute throws and goes to the catch block, which returns an empty string.
            try
            {
                if (File.Exists(filePath))
                {
                    string backupFileName = string.Format("{0}_backup_{1}.pst", Path.GetFileNameWithoutExtension(filePath), DateTime.Now.ToString("MMddyyyyHHmm"));
                    File.Copy(Path.GetFullPath(filePath), Path.Combine(Path.GetDirectoryName(filePath), backupFileName));
                    return backupFileName;
                }

                // A missing source file counts as a failed file. The caller then tries
                // RedemptionHelper.TryCreateBackupForFile before giving up on that file.
                FailedFilesCount++;
                return string.Empty;
            }
            catch (Exception)
            {
                FailedFilesCount++;
                return string.Empty;
            }
        }

        /// <summary>
        /// Check if folder is in filter list
        /// </summary>
        /// <param name="filters">Contains the list for folders to be ignored</param>
        /// <param name="pstPath">Destination pst path</param>
        /// <param name="folderPath">Folder path</param>
        /// <returns></returns>
        private bool IsFolderIgnored(Filters filters, string pstPath, string folderPath)
        {
            // Returns true only when an ignore list exists for this pstPath and contains the exact
            // folder path. Any failure of the lookup, such as no entry for pstPath or a null list,
            // yields false, so the folder is collected.
            try
            {
                return filters.IgnoredFolders[pstPath].Contains(folderPath);
            }
            catch { return false; }
        }

        /// <summary>
        /// Gets the destination file name, if destination file alreay exist it increments the pst number in the name.
        /// </summary>
        /// <param name="currentName">Current file name</param>
        /// <returns>returns new file name</returns>
        private string GetDestinationFileName(string currentName)
        {
            // Strips the extension, then tries candidates in order: base.pst, then base0.pst,
            // base1.pst and so on. Example: if out\a.pst and out\a0.pst exist, the loop checks
            // a.pst (exists, so tempPath becomes a0 and i becomes 1), then a0.pst (exists, so
            // tempPath becomes a1 and i becomes 2), and returns out\a1.pst. The .pst extension is
            // always appended, so a base name without extension also works.
            string destinationPath = Path.Combine(Path.GetDirectoryName(currentName), Path.GetFileNameWithoutExtension(currentName));
            string tempPath = destinationPath;
            int i = 0;

            while (File.Exists(tempPath + ".pst"))
            {
                tempPath = destinationPath + i;
                i++;
            }

            return tempPath + ".pst";
        }

        /// <summary>
        /// Checks if folder is root or sub folder.
        /// </summary>
        /// <param name="path">Folder path</param>
        /// <returns>returns 1 if root folder, returns 2 if it is a sub folder. Returns 0 if the level is deeper then sub folder.</returns>
        private int RootFolderLevel(string path)
        {
            // Counts the backslash-separated pieces and ignores empty ones, so a leading double
            // backslash adds nothing. \\Top gives 1, \\Top\Inbox gives 2, and \\Top\Inbox\Sub
            // gives 3, which is reported as 0. An empty path also yields 0.
            string[] pathPiece = path.Split(@"\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            if (pathPiece.Length > 2)
                return 0;

            return pathPiece.Length;
        }

        /// <summary>
        /// Cutting the path to the root folder.
        /// </summary>
        /// <param name="path">Folder path</param>
        /// <returns></returns>
        private string GetRootFolderPath(string path)
        {
            // Drops the last segment until at most two pieces remain, so the result is the
            // two-level ancestor. For example, \\Top\Inbox\Sub\Deep becomes \\Top\Inbox\Sub, then
            // \\Top\Inbox, which is returned. ItemListAdd calls this only after RootFolderLevel
            // returned 0.
            while (RootFolderLevel(path) == 0)
            {
                path = path.Substring(0, path.LastIndexOf(@"\", StringComparison.Ordinal));
            }

            return path;
        }

        /// <summary>
        /// Adds filter to MAPITable.
        /// </summary>
        /// <param name="table">reference to MAPITable</param>
        /// <param name="splitType">Type of splitting</param>
        /// <param name="settings">Settings, depends on splitting type</param>
        /// <param name="folderType">Type of default folder</param>
        /// <param name="folder">Redemption folder</param>
        private void AddRestrictions(ref MAPITable table, SplitTypes splitType, object settings, RestrictionFolderType folderType, RDOFolder folder)
        {
            try
            {
                // Only Auto, and Date with SplitByCustomDate, narrow the table. Plain date, size,
                // selected-folder and account splitting read every row and do their grouping after
                // collection. An exception here, such as a settings object that fails the cast, is
                // logged once as a warning, and the caller goes on reading the folder's table.
                switch (splitType)
                {
                    case SplitTypes.Auto:
                        AutoArchive autoArchiveSettings = (AutoArchive)settings;
                        // Auto archives everything older than the clean interval: the range runs
                        // from DateTime.MinValue up to a cutoff computed from today.
                        AddRestrictionDate(ref table, autoArchiveSettings.CleanInterval, autoArchiveSettings.CleanIntervalType, folderType, folder);
                        break;
                    case SplitTypes.Date:
                        SplitDate dateSettings = (SplitDate)settings;
                        if (dateSettings.SplitByCustomDate)
                            AddDateRestrictionsByFolder(ref table, dateSettings.FromDate, dateSettings.TillDate, folderType, folder);
                        break;
                    case SplitTypes.Size:
                        break;
                    case SplitTypes.SelectedFolders:
                        break;
                    case SplitTypes.OutlookAccount:
                        break;
                    default: break;
                }
            }
            catch (Exception exception)
            {
                var message = ErrorTexts.WarningFailedToSortMapiTable;
                Logger.Logger.Log(message, LogErrorTypes.Warning);
                Logger.Logger.Log(exception, LogErrorTypes.Warning);

                if (!WarningList.Contains(message))
                    WarningList.Add(message);
            }
        }

        /// <summary>
        /// Add restrictions by interval
        /// </summary>
        /// <param name="table">Reference to MAPITable</param>
        /// <param name="interval">Restriction from date</param>
        /// <param name="intervalType">Restriction till date</param>
        /// <param name="type">Type of default folder</param>
        /// <param name="folder">Redemption folder</param>
        private void AddRestrictionDate(ref MAPITable table, int interval, IntervalTypes intervalType, RestrictionFolderType type, RDOFolder folder)
        {
            // The range always starts at DateTime.MinValue; only its end moves back from today's
            // date. Example: interval 3 with Weeks gives today minus 21 days. Because
            // AddDateRestrictionsByFolder keeps values below the day after tillDate, items dated
            // on that cutoff day are still included. An interval type not listed leaves the cutoff
            // at today. A very large interval can push the date below DateTime.MinValue; the Add
            // call then throws, and AddRestrictions logs it.
            DateTime fromDate = DateTime.MinValue;
            DateTime tillDate = DateTime.Now.Date;

            switch (intervalType)
            {
                case IntervalTypes.Days:
                    tillDate = DateTime.Now.Date.AddDays(-interval);
                    break;
                case IntervalTypes.Weeks:
                    tillDate = DateTime.Now.Date.AddDays(-interval * 7);
                    break;
                case IntervalTypes.Months:
                    tillDate = DateTime.Now.Date.AddMonths(-interval);
                    break;
                case IntervalTypes.Years:
                    tillDate = DateTime.Now.Date.AddYears(-interval);
                    break;
            }

            AddDateRestrictionsByFolder(ref table, fromDate, tillDate, type, folder);
        }

        /// <summary>
        /// Add restriction by specific date
        /// </summary>
        /// <param name="table">Reference to MAPITable</param>
        /// <param name="fromDate">Restriction from date</param>
        /// <param name="tillDate">Restriction till date</param>
        /// <param name="type">Default folder type</param>
        private void AddRestrictionDate(ref MAPITable table, DateTime fromDate, DateTime tillDate, RestrictionFolderType type)
        {
            // Builds one AND restriction on the tag that the Split* methods place in the
            // LastModificationTime column. fromDate is inclusive and the midnight after tillDate
            // is exclusive, so all of tillDate's day is kept whatever its time part. Unlike
            // AddDateRestrictionsByFolder, this overload uses fromDate without ToLocalTime. Each
            // Add result is checked for null, so a node that is not created skips that bound
            // instead of throwing.
            TableFilter filter = null;
            IRestrictionProperty res = null;
            IRestrictionAnd resAnd = null;

            try
            {
                // set the filter
                filter = table.Filter;

                resAnd = (IRestrictionAnd)filter.SetKind(RestrictionKind.RES_AND);

                if (resAnd != null)
                    res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);

                if (res != null)
                {
                    res.relop = PropsRelop.RELOP_GE;
                    res.ulPropTag = 0x30080040;
                    res.lpProp = fromDate;
                }

                if (resAnd != null)
                    res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);

                if (res != null)
                {
                    res.relop = PropsRelop.RELOP_LT;
                    res.ulPropTag = 0x30080040;
                    res.lpProp = tillDate.AddDays(1).Date;
                }

                filter.Restrict();
            }
            catch (Exception exception)
            {
                var message = ErrorTexts.WarningFailedToAddDateRestrictions;
                Logger.Logger.Log(message, LogErrorTypes.Warning);
                Logger.Logger.Log(exception, LogErrorTypes.Warning);

                if (!WarningList.Contains(message))
                    WarningList.Add(message);
            }
            finally
            {
                // Released in the finally block, so every path, including the warning path, frees
                // the COM references taken above.
                RedemptionHelper.ReleaseComObject(res);
                RedemptionHelper.ReleaseComObject(resAnd);
                RedemptionHelper.ReleaseComObject(filter);
            }
        }

        /// <summary>
        /// Apply restrictions by folder type to MAPIfolder
        /// </summary>
        /// <param name="table"></param>
        /// <param name="fromDate">Restriction from date</param>
        /// <param name="tillDate">Restriction till date</param>
        /// <param name="folderType">Default folder type</param>
        /// <param name="rdoFolder">Redemption folder</param>
        private void AddDateRestrictionsByFolder(ref MAPITable table, DateTime fromDate, DateTime tillDate, RestrictionFolderType folderType, RDOFolder rdoFolder)
        {
            // Chooses, by folder type, which date the range applies to. Each range starts at
            // fromDate converted with ToLocalTime (inclusive) and ends at the midnight after
            // tillDate (exclusive). The property for each type matches
            // GetPropertyNameFromRestrictionType: the Received column tag for DefaultMail,
            // SentDate for Sent, and CreationDate for Drafts through Journal. For Calendar it is
            // the named property that CollectItemsToSplit loads into the StartDate column. Folder
            // types not listed get no restriction, so all their items are collected.
            TableFilter filter = null;
            IRestrictionAnd resAnd = null;
            IRestrictionAnd secondAnd = null;
            IRestrictionOr resOr = null;
            IRestrictionProperty res = null;
            IRestrictionProperty internalRes = null;

            try
            {
                // set the filter
                filter = table.Filter;
                switch (folderType)
                {
                    case RestrictionFolderType.DefaultMail:
                        resAnd = (IRestrictionAnd)filter.SetKind(RestrictionKind.RES_AND);
                        res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);
                        res.relop = PropsRelop.RELOP_GE;
                        res.ulPropTag = 0x0E060040;
                        res.lpProp = fromDate.ToLocalTime();

                        res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);
                        res.relop = PropsRelop.RELOP_LT;
                        res.ulPropTag = 0x0E060040;
                        res.lpProp = tillDate.AddDays(1).Date;

                        filter.Restrict();
                        break;
                    case RestrictionFolderType.Tasks:
                        // Tasks use an OR of two ranges: the creation date falls in the range, or
                        // the named property that CollectItemsToSplit loads as DueDate falls in
                        // it. A task therefore matches when either of its dates is inside the
                        // window.
                        resOr = (IRestrictionOr)filter.SetKind(RestrictionKind.RES_OR);
                        resAnd = (IRestrictionAnd)resOr.Add(RestrictionKind.RES_AND);
                        res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);
                        res.relop = PropsRelop.RELOP_GE;
                        res.ulPropTag = 0x30070040;
                        res.lpProp = fromDate.ToLocalTime();

                        res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);
                        res.relop = PropsRelop.RELOP_LT;
                        res.ulPropTag = 0x30070040;
                        res.lpProp = tillDate.AddDays(1).Date;

                        secondAnd = (IRestrictionAnd)resOr.Add(RestrictionKind.RES_AND);
                        internalRes = (IRestrictionProperty)secondAnd.Add(RestrictionKind.RES_PROPERTY);
                        internalRes.relop = PropsRelop.RELOP_GE;
                        // The tag is resolved through rdoFolder on every call, using the same GUID
                        // and id as the DueDate column set up in CollectItemsToSplit.
                        internalRes.ulPropTag = RedemptionHelper.TagByGuidAndId(rdoFolder, "{00062003-0000-0000-C000-000000000046}", 0x8105, MapiType.PT_SYSTIME);
                        internalRes.lpProp = fromDate.ToLocalTime();

                        internalRes = (IRestrictionProperty)secondAnd.Add(RestrictionKind.RES_PROPERTY);
                        internalRes.relop = PropsRelop.RELOP_LT;
                        internalRes.ulPropTag = RedemptionHelper.TagByGuidAndId(rdoFolder, "{00062003-0000-0000-C000-000000000046}", 0x8105, MapiType.PT_SYSTIME);
                        internalRes.lpProp = tillDate.AddDays(1).Date;

                        filter.Restrict();
                        break;
                    case RestrictionFolderType.Calendar:
                        resAnd = (IRestrictionAnd)filter.SetKind(RestrictionKind.RES_AND);
                        res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);
                        res.relop = PropsRelop.RELOP_GE;
                        res.ulPropTag = RedemptionHelper.TagByGuidAndId(rdoFolder, "{00062002-0000-0000-C000-000000000046}", 0x820D, MapiType.PT_SYSTIME);
                        res.lpProp = fromDate.ToLocalTime();

                        res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);
                        res.relop = PropsRelop.RELOP_LT;
                        res.ulPropTag = RedemptionHelper.TagByGuidAndId(rdoFolder, "{00062002-0000-0000-C000-000000000046}", 0x820D, MapiType.PT_SYSTIME);
                        res.lpProp = tillDate.AddDays(1).Date;

                        filter.Restrict();
                        break;
                    case RestrictionFolderType.Sent:
                        resAnd = (IRestrictionAnd)filter.SetKind(RestrictionKind.RES_AND);
                        res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);
                        res.relop = PropsRelop.RELOP_GE;
                        res.ulPropTag = 0x00390040;
                        res.lpProp = fromDate.ToLocalTime();

                        res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);
                        res.relop = PropsRelop.RELOP_LT;
                        res.ulPropTag = 0x00390040;
                        res.lpProp = tillDate.AddDays(1).Date;

                        filter.Restrict();
                        break;
                    case RestrictionFolderType.Drafts:
                    case RestrictionFolderType.Deleted:
                    case RestrictionFolderType.Outbox:
                    case RestrictionFolderType.Contacts:
                    case RestrictionFolderType.Notes:
                    case RestrictionFolderType.Journal:
                        resAnd = (IRestrictionAnd)filter.SetKind(RestrictionKind.RES_AND);
                        res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);
                        res.relop = PropsRelop.RELOP_GE;
                        res.ulPropTag = 0x30070040;
                        res.lpProp = fromDate.ToLocalTime();

                        res = (IRestrictionProperty)resAnd.Add(RestrictionKind.RES_PROPERTY);
                        res.relop = PropsRelop.RELOP_LT;
                        res.ulPropTag = 0x30070040;
                        res.lpProp = tillDate.AddDays(1).Date;

                        filter.Restrict();
                        break;
                }
            }
            catch (Exception e)
            {
                // A failure here, including TagByGuidAndId throwing, is logged once as a warning.
                // CollectItemsToSplit still reads the folder's table afterwards.
                var message = ErrorTexts.WarningFailedToAddDateRestrictions;
                Logger.Logger.Log(message, LogErrorTypes.Warning);
                Logger.Logger.Log(e, LogErrorTypes.Warning);

                if (!WarningList.Contains(message))
                    WarningList.Add(message);
            }
            finally
            {
                RedemptionHelper.ReleaseComObject(resAnd);
                RedemptionHelper.ReleaseComObject(res);
                RedemptionHelper.ReleaseComObject(secondAnd);
                RedemptionHelper.ReleaseComObject(internalRes);
                RedemptionHelper.ReleaseComObject(filter);
                RedemptionHelper.ReleaseComObject(resOr);
            }
        }

        /// <summary>
        /// Add restrictions for OutlookAccount sort
        /// </summary>
        /// <param name="table">Reference to MAPITable</param>
        private void AddRestrictionOutlookAccount(ref MAPITable table)
        {
            // Keeps only rows in which the property used for the InternetAccountName column in
            // SplitOutlookAccount exists. The tag is cast with unchecked because its high bit is
            // set, so it does not fit a positive int.
            TableFilter filter = null;
            IRestrictionExist res = null;
            MAPIUtils mapiUtils = null;

            try
            {
                mapiUtils = new MAPIUtils();
                filter = table.Filter;
                res = (IRestrictionExist)filter.SetKind(RestrictionKind.RES_EXIST);

                if (res != null)
                    res.ulPropTag = unchecked((int)0x800D001F);

                filter.Restrict();
            }
            catch (Exception exception)
            {
                var message = ErrorTexts.WarningFailedToAddOutlookAccountRestrictions;
                Logger.Logger.Log(message, LogErrorTypes.Warning);
                Logger.Logger.Log(exception, LogErrorTypes.Warning);

                if (!WarningList.Contains(message))
                    WarningList.Add(message);
            }
            finally
            {
                RedemptionHelper.ReleaseComObject(mapiUtils);
                RedemptionHelper.ReleaseComObject(res);
                RedemptionHelper.ReleaseComObject(filter);
            }
        }

        /// <summary>
        /// Initialize item list object, its type depends on the splitting type and settings.
        /// </summary>
        /// <param name="splitType">Type of splitting</param>
        /// <param name="settings">Settings, depends on splitting type</param>
        /// <returns>returns object</returns>
        private object ItemListInit(SplitTypes splitType, ref object settings)
        {
            // Shapes per split type. A custom date range gives folder path to entry IDs. Plain
            // date gives a flat list of SplitDateItem for later sorting. Account gives account to
            // folder to entry IDs. Size gives a flat list of SplitSizeItem. Selected folders give
            // folder to IDs for SplitByFolders, otherwise group path to folder to IDs. Auto falls
            // to the default folder-to-IDs shape. ItemListAdd's switch must stay in step with
            // these choices.
            switch (splitType)
            {
                case SplitTypes.Date:
                    if (((SplitDate)settings).SplitByCustomDate)
                        return new Dictionary<string, List<string>>();
                    else
                        return new List<SplitDateItem>();
                case SplitTypes.OutlookAccount:
                    return new Dictionary<string, Dictionary<string, List<string>>>();
                case SplitTypes.Size:
                    return new List<SplitSizeItem>();
                case SplitTypes.SelectedFolders:
                    if (((SplitSelectedFolders)settings).SplitType == SplitSelectedFoldersSplitTypes.SplitByFolders)
                        return new Dictionary<string, List<string>>();
                    return new Dictionary<string, Dictionary<string, List<string>>>();
                default:
                    return new Dictionary<string, List<string>>();
            }
        }

        /// <summary>
        /// Gets property name by default folder type.
        /// </summary>
        /// <param name="type">Default folder type</param>
        /// <returns>returns string of psropertyname</returns>
        private string GetPropertyNameFromRestrictionType(RestrictionFolderType type)
        {
            // Returns a key of columnIndexes, so every name returned must exist in the column map
            // built by SplitAuto and SplitDate. ItemListAdd's plain-date branch is its only
            // caller. Contacts and the other listed types share CreationDate, and any other folder
            // type falls back to LastModificationTime.
            switch (type)
            {
                case RestrictionFolderType.DefaultMail:
                    return "Received";
                case RestrictionFolderType.Calendar:
                    return "StartDate";
                case RestrictionFolderType.Contacts:
                    return "CreationDate";
                case RestrictionFolderType.Deleted:
                case RestrictionFolderType.Drafts:
                case RestrictionFolderType.Outbox:
                case RestrictionFolderType.Notes:
                case RestrictionFolderType.Journal:
                    return "CreationDate";
                case RestrictionFolderType.Sent:
                    return "SentDate";
                case RestrictionFolderType.Tasks:
                    return "DueDate";
                default:
                    return "LastModificationTime";
            }
        }

        /// <summary>
        /// Add row attributes to item list.
        /// </summary>
        /// <param name="settings">Settings, depends on splitting type</param>
        /// <param name="folderPath">Folder path</param>
        /// <param name="splitType">Type of splitting</param>
        /// <param name="row">Array row from MAPIFolder</param>
        /// <param name="type">Default folder type</param>
        private void ItemListAdd(ref object settings, string folderPath, SplitTypes splitType, Array row, RestrictionFolderType type)
        {
            // Called once per table row on the collection thread. It reads the entry ID and the
            // values the split type needs from row, using the positions in columnIndexes. It then
            // appends them to itemList and creates missing dictionary levels on first use. A
            // failure on a row is logged with the folder path, so many bad rows in one folder
            // leave a single warning.
            MAPIUtils mapiUtils = null;

            try
            {
                mapiUtils = new MAPIUtils();
                // HrArrayToString turns the binary entry ID column into the string kept in
                // itemList and later passed to MoveMultiple or CopyMultiple.
                string entryId = mapiUtils.HrArrayToString(row.GetValue(columnIndexes["EntryID"]));

                string accountName;
                switch (splitType)
                {
                    case SplitTypes.Date:

                        if (((SplitDate)settings).SplitByCustomDate)
                        {
                            var dicItemList = (Dictionary<string, List<string>>)itemList;
                            if (!dicItemList.ContainsKey(folderPath))

                                dicItemList.Add(folderPath, new List<string>());
                            dicItemList[folderPath].Add(entryId);
                        }
                        else
                        {
                            var date = DateTime.MinValue;
                            // Reads the date chosen by folder type. Any value that is not a
                            // DateTime leaves date at MinValue.
                            var standardDate = row.GetValue(columnIndexes[GetPropertyNameFromRestrictionType(type)]);
                            if (standardDate != null && standardDate is DateTime)
                                date = (DateTime)standardDate;

                            // Because && binds tighter than ||, this falls back to CreationDate
                            // for any item with no usable date, and also for tasks whose date is
                            // DateTime.MaxValue. A CreationDate that is not a DateTime makes the
                            // cast throw, which ends in the warning below.
                            if (date == DateTime.MinValue || date == DateTime.MaxValue && type == RestrictionFolderType.Tasks)
                                date = (DateTime)row.GetValue(columnIndexes["CreationDate"]);

                            ((List<SplitDateItem>)itemList).Add(new SplitDateItem(folderPath, entryId, date.ToLocalTime()));
                        }
                        break;
                    case SplitTypes.OutlookAccount:
                        {
                        // Each account later gets its own file in Split. A value equal to the
                        // invariant decimal text of the constant below, read as a signed int (a
                        // negative number), is grouped under no_account instead.
                        accountName = row.GetValue(columnIndexes["InternetAccountName"]).ToString();
                        if (accountName.Equals(unchecked((int)0x8004010F).ToString(CultureInfo.InvariantCulture)))
                            accountName = "no_account";

                        var dicItemList = (Dictionary<string, Dictionary<string, List<string>>>)itemList;
                        if (!dicItemList.ContainsKey(accountName))
                            dicItemList.Add(accountName, new Dictionary<string, List<string>>());
                        if (!dicItemList[accountName].ContainsKey(folderPath))
                            dicItemList[accountName].Add(folderPath, new List<string>());

                        dicItemList[accountName][folderPath].Add(entryId);
                        }
                        break;
                    case SplitTypes.Size:
                        // The size column is unboxed as int, so the row must hold a 32-bit integer
                        // there; anything else throws and becomes the folder warning.
                        int size = (int)row.GetValue(columnIndexes["MessageSize"]);
                        ((List<SplitSizeItem>)itemList).Add(new SplitSizeItem(folderPath, entryId, size));
                        break;
                    case SplitTypes.SelectedFolders:
                        if (((SplitSelectedFolders)settings).SplitType != SplitSelectedFoldersSplitTypes.SplitByFolders)
                        {
                            var subFolders = (Dictionary<string, Dictionary<string, List<string>>>)itemList;

                            string itemPath;
                            // Items from folders deeper than two levels are grouped under their
                            // two-level ancestor, while folders at level 1 or 2 form their own
                            // group. Split later writes each group to its own destination file and
                            // keeps the inner folder paths.
                            if (RootFolderLevel(folderPath) == 0)
                                itemPath = GetRootFolderPath(folderPath);
                            else
                                itemPath = folderPath;

                            if (!subFolders.ContainsKey(itemPath))
                                subFolders.Add(itemPath, new Dictionary<string, List<string>>());
                            if (!subFolders[itemPath].ContainsKey(folderPath))
                                subFolders[itemPath].Add(folderPath, new List<string>());

                            subFolders[itemPath][folderPath].Add(entryId);
                        }
                        else
                        {
                            var dicItemList = ((Dictionary<string, List<string>>)itemList);
                            if (!dicItemList.ContainsKey(folderPath))
                                dicItemList.Add(folderPath, new List<string>());
                            dicItemList[folderPath].Add(entryId);
                        }
                        break;

                    default:
                        {
                            var dicItemList = ((Dictionary<string, List<string>>)itemList);
                            if (!dicItemList.ContainsKey(folderPath))
                                dicItemList.Add(folderPath, new List<string>());
                            dicItemList[folderPath].Add(entryId);
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                var message = string.Format(ErrorTexts.WarningFailedToAddItem, folderPath);
                Logger.Logger.Log(message, LogErrorTypes.Warning);
                Logger.Logger.Log(exception, LogErrorTypes.Warning);

                if (!WarningList.Contains(message))
                    WarningList.Add(message);
            }
            finally
            {
                RedemptionHelper.ReleaseComObject(mapiUtils);
            }
        }

        /// <summary>
        /// Collects folder items
        /// </summary>
        /// <param name="folder">Destination folder object</param>
        /// <param name="settings">Settings, depends on splitting type</param>
        /// <param name="pstPath">Destination pst path</param>
        /// <param name="splitType">Type of splitting</param>
        private void CollectItemsToSplit(RDOFolder folder, object settings, string pstPath, SplitTypes splitType)
        {
            // Recursive walk that runs on the collection thread. For the given folder it filters
            // and reads the MAPI table unless the folder is hidden or on the ignore list, then
            // recurses into subfolders. Before reading rows, each visited folder reports progress
            // with its path and adds the table's row count to CollectedItems. The folder passed in
            // is released in the finally block.
            RDOFolders subFolders = null;
            MAPIUtils mapiUtils = null;

            try
            {
                subFolders = folder.Folders;
                mapiUtils = new MAPIUtils();

                var folderPath = ((RDOFolder2)folder).FolderPath;

                var isFolderHidden = RedemptionHelper.IsFolderHidden(folder);

                // Hidden or ignored folders contribute no items of their own, but the subfolder
                // loop below still runs for them. Their subfolders are therefore collected unless
                // those are ignored or hidden themselves.
                if (!IsFolderIgnored((Filters)settings, pstPath, folderPath) && !isFolderHidden)
                {
                    MAPITable outlookTable = null;
                    RDOItems items = null;

                    try
                    {
                        // try/catch is duplicated here, because it should not stop all process if this one folder is broken
                        if (splitType == SplitTypes.Auto || splitType == SplitTypes.Date)
                        {
                            // second try/catch because for Notes/Journal/Contacts folders these fields will fail  
                            try
                            {
                                // Replaces the DueDate and StartDate slots with tags resolved
                                // through this folder. If resolution fails, the previous values
                                // remain: either the fixed tags set by SplitAuto or SplitDate, or
                                // those resolved for an earlier folder.
                                columns[columnIndexes["DueDate"]] = (uint)RedemptionHelper.TagByGuidAndId(folder, "{00062003-0000-0000-C000-000000000046}", 0x8105, MapiType.PT_SYSTIME);
                                columns[columnIndexes["StartDate"]] = (uint)RedemptionHelper.TagByGuidAndId(folder, "{00062002-0000-0000-C000-000000000046}", 0x820D, MapiType.PT_SYSTIME);
                            }
                            catch { }
                        }

                        items = folder.Items;

                        outlookTable = items.MAPITable;
                        // The columns are set on the table so that each row array follows the
                        // positions in columnIndexes.
                        outlookTable.Columns = columns;

                        AddRestrictions(ref outlookTable, splitType, settings, redemptionHelper.GetFolderRestrictionType(folder), folder);
                        // Rewinds the table after the restriction, so reading starts at the first
                        // row.
                        outlookTable.GoToFirst();

                        var row = (Array)outlookTable.GetRow();

                        progressReporter.CollectingItemsFolder = folderPath;
                        backgroundWorker.ReportProgress(progressReporter.CurrentProgress, progressReporter);
                        // RowCount is read after the restriction is applied and added to the
                        // running total shown by the progress reporter.
                        progressReporter.CollectedItems += outlookTable.RowCount;

                        // GetRow returns null past the last row. Cancellation is checked after
                        // each row, and the items gathered up to then stay in itemList.
                        while (row != null)
                        {
                            ItemListAdd(ref settings, folderPath, splitType, row, redemptionHelper.GetFolderRestrictionType(folder));
                            row = (Array)outlookTable.GetRow();

                            if (backgroundWorker.CancellationPending)
                                break;
                        }
                    }
                    catch (Exception exception)
                    {
                        var message = string.Format(ErrorTexts.WarningFailedToCollectItems, folderPath);

                        Logger.Logger.Log(message, LogErrorTypes.Warning);
                        Logger.Logger.Log(exception, LogErrorTypes.Warning);

                        if (!WarningList.Contains(message))
                            WarningList.Add(message);
                    }
                    finally
                    {
                        RedemptionHelper.ReleaseComObject(outlookTable);
                        RedemptionHelper.ReleaseComObject(items);
                    }
                }

                // Descends in every case except selected-folder splitting with
                // KeepFolderStructure. In that mode, only folders whose path has a single piece
                // have their subfolders walked, so nothing below the second level is collected.
                if (splitType != SplitTypes.SelectedFolders || ((SplitSelectedFolders)settings).SplitType != SplitSelectedFoldersSplitTypes.KeepFolderStructure || RootFolderLevel(folderPath) == 1)
                {
                    // The subfolder collection is indexed from 1 to Count. A subfolder that throws
                    // is skipped without a warning and the next one is tried, and cancellation
                    // stops the loop between subfolders.
                    for (int i = 1; i <= subFolders.Count; i++)
                    {
                        RDOFolder subFolder = null;
                        try
                        {
                            subFolder = subFolders[i];
                            CollectItemsToSplit(subFolder, settings, pstPath, splitType);
                        }
                        catch (Exception) { }
                        finally
                        {
                            RedemptionHelper.ReleaseComObject(subFolder);
                        }

                        if (backgroundWorker.CancellationPending)
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                var message = string.Format(ErrorTexts.WarningFailedToCollectItems, ((RDOFolder2)folder).FolderPath);

                Logger.Logger.Log(message, LogErrorTypes.Warning);
                Logger.Logger.Log(exception, LogErrorTypes.Warning);

                if (!WarningList.Contains(message))
                    WarningList.Add(message);
            }
            finally
            {
                RedemptionHelper.ReleaseComObject(mapiUtils);
                RedemptionHelper.ReleaseComObject(subFolders);
                RedemptionHelper.ReleaseComObject(folder);
            }
        }

        /// <summary>
        /// Counts the pst file path, depends on the splitSize settings.
        /// </summary>
        /// <param name="splitSizeSettings">SplitSize settings.</param>
        /// <param name="pstPath">Destination pst path</param>
        /// <returns>returns filled dictionary.</returns>
        private Dictionary<string, Dictionary<string, List<string>>> CollectSplitSizeItems(ref object splitSizeSettings, string pstPath)
        {
            // Packs the flat size list, in collection order, into numbered files. Each item costs
            // its size plus a fixed overhead, and a new file starts when the next item would
            // exceed the limit. Keys are the source name plus a counter starting at 0. Example
            // with a 10 MB limit (10,485,760 bytes) and the 6591 overhead: three items of
            // 4,000,000 bytes cost 4,006,591 each. The first two go into name0 (8,013,182 in
            // total); the third would reach 12,019,773, so name1 starts with 4,006,591.
            var dic = new Dictionary<string, Dictionary<string, List<string>>>();

            SplitSize sizeSettings = (SplitSize)splitSizeSettings;
            var fileName = Path.GetFileNameWithoutExtension(pstPath);

            // OldOutlook ignores the user's size and uses a fixed 1638 MB limit with the smaller
            // per-item overhead. MoveItemsToDestinationPst then creates these stores as ANSI.
            long sizeToSplit = sizeSettings.OldOutlook ? GetActualSplitSize(1638, SizeTypes.MB) : GetActualSplitSize(sizeSettings.Size, sizeSettings.SizeType);
            int itemOverhead = sizeSettings.OldOutlook ? 1638 : 6591;

            long currentFileSize = 0;
            var items = itemList as List<SplitSizeItem>;
            foreach (var item in items)
            {
                // The first item that fits creates name0, because name-1 is never a key. Later
                // items that fit find the current last key and are added to it.
                if (sizeToSplit >= currentFileSize + (item.Size + itemOverhead))
                {
                    if (!string.IsNullOrEmpty(fileName) && !dic.ContainsKey(fileName + (dic.Count - 1)))
                        dic.Add(fileName + (dic.Count), new Dictionary<string, List<string>>());
                    if (!dic[fileName + (dic.Count - 1)].ContainsKey(item.FolderPath))
                        dic[fileName + (dic.Count - 1)].Add(item.FolderPath, new List<string>());
                    dic[fileName + (dic.Count - 1)][item.FolderPath].Add(item.EntryId);
                    currentFileSize += item.Size + itemOverhead;
                }
                else
                {
                    // Starts a new file with this item as its first entry when the item fits on
                    // its own. An item whose size plus overhead exceeds the limit by itself is not
                    // placed in any file.
                    currentFileSize = 0;
                    if (sizeToSplit >= currentFileSize + (item.Size + itemOverhead))
                    {
                        dic.Add(fileName + (dic.Count), new Dictionary<string, List<string>>());
                        if (!dic[fileName + (dic.Count - 1)].ContainsKey(item.FolderPath))
                            dic[fileName + (dic.Count - 1)].Add(item.FolderPath, new List<string>());
                        dic[fileName + (dic.Count - 1)][item.FolderPath].Add(item.EntryId);
                        currentFileSize = item.Size + itemOverhead;
                    }
                }
            }

            return dic;
        }
        /// <summary>
        /// Calculates the date depends on interval, interval type and newest last modification time.
        /// </summary>
        /// <param name="newestDate">Last modificaton date</param>
        /// <param name="interval">User input interval</param>
        /// <param name="intervalType">User input interval type</param>
        /// <returns>returns DateTime</returns>
        private DateTime GetSplitDateCompareDate(DateTime newestDate, int interval, IntervalTypes intervalType)
        {
            // Converts the interval into a non-positive offset, so the window ends with the newest
            // item's period and reaches back interval-1 periods: interval 1 gives 0 and interval 3
            // gives -2. For Days, a newest item on day D with interval 3 gives midnight of D-2, so
            // D-2, D-1 and D share a file. Weeks, Months and Years first snap through
            // DateTimeHelper before applying the offset. An unlisted interval type returns
            // MinValue, which every item is at or after.
            interval = interval == 1 ? 0 : -(interval - 1);
            switch (intervalType)
            {
                case IntervalTypes.Days:
                    return newestDate.Date.AddDays(interval);
                case IntervalTypes.Months:
                    return DateTimeHelper.GetMonthStartDay(newestDate.Date).AddMonths(interval);
                case IntervalTypes.Weeks:
                    return DateTimeHelper.GetWeekStartDate(newestDate.Date, false).AddDays(interval * 7);
                case IntervalTypes.Years:
                    return DateTimeHelper.GetYearStartDay(newestDate.Date).AddYears(interval);
                default:
                    return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Counts the pst file path, depends on the splitDate settings.
        /// </summary>
        /// <param name="splitDateSettings">SplitDate settings.</param>
        /// <param name="pstPath">Destination pst path</param>
        /// <returns>returns filled dictionary.</returns>
        private Dictionary<string, Dictionary<string, List<string>>> CollectSplitDateItems(ref object splitDateSettings, string pstPath)
        {
            // Expects itemList sorted newest first; Split sorts it just before calling. The first
            // item fixes a window from GetSplitDateCompareDate, and items at or after the window
            // start join the current file. The first older item opens a new file whose window is
            // computed from that item's date. Example with Days and interval 2, for items on days
            // D, D, D-1 and D-3: the window from D-1 puts the first three in name0, and D-3 opens
            // name1 with a window from D-4.
            var dic = new Dictionary<string, Dictionary<string, List<string>>>();

            SplitDate dateSettings = (SplitDate)splitDateSettings;
            var fileName = Path.GetFileNameWithoutExtension(pstPath);

            DateTime newestDate = DateTime.MinValue;
            DateTime compareDate = DateTime.MinValue;

            var items = itemList as List<SplitDateItem>;
            foreach (var item in items)
            {
                // newestDate is still MinValue only before the first item, so this block runs once
                // and sets up the first window.
                if (newestDate == DateTime.MinValue)
                {
                    newestDate = item.LastModificationTime;
                    compareDate = GetSplitDateCompareDate(newestDate, dateSettings.Interval, dateSettings.IntervalType);
                    compareDate.ToLocalTime();
                }

                if (item.LastModificationTime >= compareDate)
                {
                    if (!string.IsNullOrEmpty(fileName) && !dic.ContainsKey(fileName + (dic.Count - 1)))
                        dic.Add(fileName + (dic.Count), new Dictionary<string, List<string>>());
                    if (!dic[fileName + (dic.Count - 1)].ContainsKey(item.FolderPath))
                        dic[fileName + (dic.Count - 1)].Add(item.FolderPath, new List<string>());
                    dic[fileName + (dic.Count - 1)][item.FolderPath].Add(item.EntryId);
                }
                else
                {
                    // The older item becomes the newest of its own window. The new key uses the
                    // current count, so the counter rises by one for each window.
                    newestDate = item.LastModificationTime;
                    compareDate = GetSplitDateCompareDate(newestDate, dateSettings.Interval, dateSettings.IntervalType);

                    dic.Add(fileName + (dic.Count), new Dictionary<string, List<string>>());
                    if (!dic[fileName + (dic.Count - 1)].ContainsKey(item.FolderPath))
                        dic[fileName + (dic.Count - 1)].Add(item.FolderPath, new List<string>());
                    dic[fileName + (dic.Count - 1)][item.FolderPath].Add(item.EntryId);
                }
            }

            return dic;
        }

        /// <summary>
        /// Move/Copy items to the destination pst file.
        /// </summary>
        /// <param name="store">reference to current store.</param>
        /// <param name="fileName">destination file name</param>
        /// <param name="itemList">Dictionary of Lists with FolderPath and EntryID</param>
        /// <param name="splittingSettings">Settings depending on Splitting Type</param>
        /// <param name="splitType">Type of splitting</param>
        private void MoveItemsToDestinationPst(ref RDOStore store, string fileName, ref Dictionary<string, List<string>> itemList, object splittingSettings, SplitTypes splitType)
        {
            // Writes one destination PST. It opens or creates the store, then handles each source
            // folder path in itemList: it finds the folder in the source store, finds or creates
            // the same path in the destination, and moves or copies the listed entry IDs in one
            // batch. Folder-level failures become warnings and the loop goes on. The exception is
            // a MAPI_E_NOT_ENOUGH_DISK message, which turns into NotEnoughSpaceException and
            // aborts. Auto always moves into a fixed or timestamped archive file; the other types
            // build the name from fileName.
            RDOSession session = null;
            RDOPstStore destinationStore = null;
            RDOStore rootDestinationStore = null;
            RDOFolder destinationParentFolder = null;
            RDOFolder destinationSubFolder = null;
            RDOFolder sourceSubFolder = null;
            RDOItems sourceItems = null;
            RDOStores destinationRdoStores = null;
            RDOSession destinationSession = null;

            // Folder progress counts per destination file. It is reset here and advanced once per
            // folder key in the finally blocks below, including folders that were skipped.
            progressReporter.TotalFolders = itemList.Count;
            progressReporter.ProcessedFolders = 0;

            try
            {
                // A Cleanup status already in place is kept instead of being overwritten with
                // Moving.
                if (progressReporter.CurrentProgressStatus != ProgressStatus.Cleanup)
                    progressReporter.CurrentProgressStatus = ProgressStatus.Moving;
                backgroundWorker.ReportProgress(progressReporter.CurrentProgress, progressReporter);

                if (splitType == SplitTypes.Auto)
                {
                    var splitAuto = (AutoArchive)splittingSettings;
                    string destinationPath;
                    // CreateNew gives a fresh timestamped file (auto_archive_MMddyyyyHHmm,
                    // numbered if that name exists). Otherwise every run appends to the same
                    // auto_archive.pst in the destination folder.
                    if (splitAuto.CreateNew)
                    {
                        destinationPath = Path.Combine(splitAuto.DestinationFolder, string.Format("auto_archive_{0}", DateTime.Now.ToString("MMddyyyyHHmm")));
                        destinationPath = GetDestinationFileName(destinationPath);
                    }
                    else
                    {
                        destinationPath = Path.Combine(splitAuto.DestinationFolder, "auto_archive.pst");
                    }
                    FullDestinationPath = destinationPath;
                    // With Connect and a file that does not exist yet, the store is added to the
                    // helper session's store list. In every other case (no Connect, or the archive
                    // already exists) a private session opens it with LogonPstStore, and that
                    // session is logged off in the finally block.
                    if (splitAuto.Connect && !File.Exists(destinationPath))
                    {
                        if (!redemptionHelper.RdoSession.LoggedOn)
                            redemptionHelper.RdoSession.Logon();

                        if (destinationSession == null)
                        {
                            destinationSession = new RDOSession();
                            destinationSession.Logon();
                        }
                        else if (!destinationSession.LoggedOn)
                            destinationSession.Logon();

                        destinationRdoStores = redemptionHelper.RdoSession.Stores;
                        destinationStore = destinationRdoStores.AddPSTStore(destinationPath);
                    }
                    else
                    {
                        var fileExist = File.Exists(destinationPath);
                        session = new RDOSession();
                        destinationStore = session.LogonPstStore(destinationPath);

                        // Only the private-session path counts a new file, and only when the file
                        // did not exist before and the store opened.
                        if (!fileExist && destinationStore != null)
                        {
                            NewFilesCount++;
                        }
                    }

                    // A null store becomes DestinationPstNotAvailableException. Split catches it
                    // as a failed file, and the remaining destinations of that source file are
                    // skipped.
                    if (destinationStore == null)
                        throw new DestinationPstNotAvailableException("Destination PST file is not available.", destinationPath);

                    try
                    {
                        // A ValidateIPMTree failure is only a warning; moving goes on with the
                        // store's IPMRootFolder.
                        destinationStore.ValidateIPMTree();
                    }
                    catch (Exception exception)
                    {
                        var message = ErrorTexts.WarningFailedToValidateIpmTree;
                        Logger.Logger.Log(message, LogErrorTypes.Warning);
                        Logger.Logger.Log(exception, LogErrorTypes.Warning);

                        if (!WarningList.Contains(message))
                            WarningList.Add(message);
                    }

                    rootDestinationStore = destinationStore;
                    destinationParentFolder = destinationStore.IPMRootFolder;
                    foreach (var item in itemList.Keys)
                    {
                        try
                        {
                            DateTime itemStart = DateTime.Now;
                            Logger.Logger.Log("Started moving " + itemList[item].Count + " items from folder: " + item, LogErrorTypes.Information);

                            // The same folder path is used on both sides, so the destination
                            // mirrors the source hierarchy. A missing destination folder is
                            // created with a folder type derived from the source folder's
                            // DefaultMessageClass.
                            sourceSubFolder = RedemptionHelper.GetFolderFromPath(ref store, item);
                            sourceItems = sourceSubFolder.Items;
                            destinationSubFolder = RedemptionHelper.GetFolderFromPath(ref rootDestinationStore, item);
                            if (destinationSubFolder == null)
                            {
                                destinationSubFolder = RedemptionHelper.CreateFolder(ref destinationStore, ref store, item, RedemptionHelper.GetRdoFolderTypeFromItemType(sourceSubFolder.DefaultMessageClass));
                            }

                            // If creating the folder also fails, the folder is skipped. The
                            // finally block still runs, releasing the objects and counting the
                            // folder as processed.
                            if (destinationSubFolder == null)
                                continue;

                            sourceItems.MoveMultiple(itemList[item].ToArray(), destinationSubFolder);

                            Logger.Logger.Log("Finished moving items in: " + (DateTime.Now - itemStart), LogErrorTypes.Information);
                        }
                        catch (Exception exception)
                        {
                            // Detected from the text of the exception message. This is the only
                            // per-folder error that leaves the loop; it propagates through Split
                            // and the Split* method up to SplitInit.
                            if (exception.Message.Contains("MAPI_E_NOT_ENOUGH_DISK"))
                                throw new NotEnoughSpaceException(ErrorTexts.ErrorNotEnoughFreeSpace);

                            var message = string.Format(ErrorTexts.WarningFailedToMoveItems, item);
                            Logger.Logger.Log(message, LogErrorTypes.Warning);
                            Logger.Logger.Log(exception, LogErrorTypes.Warning);

                            if (!WarningList.Contains(message))
                                WarningList.Add(message);
                        }
                        finally
                        {
                            RedemptionHelper.ReleaseComObject(destinationSubFolder);
                            RedemptionHelper.ReleaseComObject(sourceItems);
                        RedemptionHelper.ReleaseComObject(sourceSubFolder);
                        progressReporter.ProcessedFolders++;
                            backgroundWorker.ReportProgress(progressReporter.CurrentProgress, progressReporter);
                        }

                        if (backgroundWorker.CancellationPending)
                            break;
                    }   // foreach folders list
                }   // Auto splitting
                else
                {
                    var settings = (SplittingSettings)splittingSettings;
                    // fileName is a base without extension. GetDestinationFileName adds .pst, plus
                    // a counter if that file exists, so each call writes to a file that is not on
                    // disk at that moment.
                    string destinationPath = Path.Combine(settings.DestinationFolder, fileName);
                    destinationPath = GetDestinationFileName(destinationPath);

                    // Connect logs on the helper session if needed, then adds the new store to a
                    // separate logged-on session's stores. Otherwise a private session opens it
                    // with LogonPstStore. For size splitting with OldOutlook, both paths request
                    // an ANSI store.
                    if (settings.Connect)
                    {
                        if (!redemptionHelper.RdoSession.LoggedOn)
                            redemptionHelper.RdoSession.Logon();

                        if (destinationSession == null)
                        {
                            destinationSession = new RDOSession();
                            destinationSession.Logon();
                        }
                        else if (!destinationSession.LoggedOn)
                            destinationSession.Logon();

                        destinationRdoStores = destinationSession.Stores;
                        if (splitType == SplitTypes.Size && ((SplitSize)splittingSettings).OldOutlook)
                            destinationStore = destinationRdoStores.AddPSTStore(destinationPath, rdoStoreType.olStoreANSI);
                        else
                            destinationStore = destinationRdoStores.AddPSTStore(destinationPath);
                    }
                    else
                    {
                        session = new RDOSession();
                        if (splitType == SplitTypes.Size && ((SplitSize)splittingSettings).OldOutlook)
                            destinationStore = session.LogonPstStore(destinationPath, rdoStoreType.olStoreANSI);
                        else
                            destinationStore = session.LogonPstStore(destinationPath);
                    }

                    if (destinationStore == null)
                        throw new DestinationPstNotAvailableException("Destination PST file is not available.", destinationPath);

                    // Every non-Auto destination counts as a new file once its store is available.
                    NewFilesCount++;

                    try
                    {
                        destinationStore.ValidateIPMTree();
                    }
                    catch (Exception exception)
                    {
                        var message = ErrorTexts.WarningFailedToValidateIpmTree;
                        Logger.Logger.Log(message, LogErrorTypes.Warning);
                        Logger.Logger.Log(exception, LogErrorTypes.Warning);

                        if (!WarningList.Contains(message))
                            WarningList.Add(message);
                    }

                    rootDestinationStore = destinationStore;
                    destinationParentFolder = destinationStore.IPMRootFolder;
                    foreach (var item in itemList.Keys)
                    {
                        try
                        {
                            DateTime itemStart = DateTime.Now;
                            Logger.Logger.Log("Started moving/copying " + itemList[item].Count + " items from folder: " + item, LogErrorTypes.Information);

                            sourceSubFolder = RedemptionHelper.GetFolderFromPath(ref store, item);
                            sourceItems = sourceSubFolder.Items;
                            destinationSubFolder = RedemptionHelper.GetFolderFromPath(ref rootDestinationStore, item);
                            if (destinationSubFolder == null)
                            {
                                destinationSubFolder = RedemptionHelper.CreateFolder(ref destinationStore, ref store, item, RedemptionHelper.GetRdoFolderTypeFromItemType(sourceSubFolder.DefaultMessageClass));
                            }

                            if (destinationSubFolder == null)
                                continue;

                            // Copy leaves the items in the source; otherwise they are moved. Auto
                            // ignores this setting and always moves.
                            if (settings.Copy)
                                sourceItems.CopyMultiple(itemList[item].ToArray(), destinationSubFolder);
                            else
                                sourceItems.MoveMultiple(itemList[item].ToArray(), destinationSubFolder);

                            Logger.Logger.Log("Finished moving items in: " + (DateTime.Now - itemStart), LogErrorTypes.Information);
                        }
                        catch (Exception exception)
                        {
                            if (exception.Message.Contains("MAPI_E_NOT_ENOUGH_DISK"))
                                throw new NotEnoughSpaceException(ErrorTexts.ErrorNotEnoughFreeSpace);

                            var message = string.Format(ErrorTexts.WarningFailedToMoveItems, item);
                            Logger.Logger.Log(message, LogErrorTypes.Warning);
                            Logger.Logger.Log(exception, LogErrorTypes.Warning);

                            if (!WarningList.Contains(message))
                                WarningList.Add(message);
                        }
                        finally
                        {
                            RedemptionHelper.ReleaseComObject(destinationSubFolder);
                            RedemptionHelper.ReleaseComObject(sourceItems);
                            RedemptionHelper.ReleaseComObject(sourceSubFolder);
                        progressReporter.ProcessedFolders++;
                            backgroundWorker.ReportProgress(progressReporter.CurrentProgress, progressReporter);
                        }

                        if (backgroundWorker.CancellationPending)
                            break;
                    }   // foreach folders list
                }   // splitting other then Auto
            }
            catch (DestinationPstNotAvailableException exception)
            {
                // Both typed exceptions pass through unchanged, so Split can tell a missing
                // destination from a full disk.
                throw exception;
            }
            catch (NotEnoughSpaceException exception)
            {
                throw exception;
            }
            catch (Exception exception)
            {
                // Any other failure outside the per-folder loop is logged as an error and
                // rethrown; Split counts it as a failed file.
                Logger.Logger.Log("Failed to move/copy any folder..", LogErrorTypes.Error);
                throw exception;
            }
            finally
            {
                // Releases the destination objects. Only the private session opened with
                // LogonPstStore is logged off before it is released.
                RedemptionHelper.ReleaseComObject(destinationParentFolder);
                RedemptionHelper.ReleaseComObject(rootDestinationStore);
                RedemptionHelper.ReleaseComObject(destinationStore);
                RedemptionHelper.ReleaseComObject(destinationRdoStores);
                RedemptionHelper.ReleaseComObject(destinationSession);

                if (session != null)
                {
                    if (session.LoggedOn)
                        session.Logoff();

                    RedemptionHelper.ReleaseComObject(session);
                }
            }
        }

        /// <summary>
        /// Starts collection thread
        /// </summary>
        /// <param name="folder">Source folder object</param>
        /// <param name="settings">Settings depending on splitting type</param>
        /// <param name="pstPath">Destination pst path</param>
        /// <param name="splitType">Type of splitting</param>
        /// <returns></returns>
        private Thread StartCollectItemsThread(RDOFolder folder, object settings, string pstPath, SplitTypes splitType)
        {
            // Runs CollectItemsToSplit on a background thread, so the thread does not keep the
            // process alive. Returns null if creating or starting the thread throws.
            Thread thread = null;
            try
            {
                thread = new Thread(() => CollectItemsToSplit(folder, settings, pstPath, splitType));
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception)
            { }
            return thread;
        }

        /// <summary>
        /// Split the pst.
        /// </summary>
        /// <param name="pstFile">Source pst object.</param>
        /// <param name="settings">Settings, depends on splitting type</param>
        /// <param name="splitType">Type of splitting</param>
        private void Split(PstInfo pstFile, object settings, SplitTypes splitType)
        {
            // Handles one source file from start to end. It opens the store, possibly updating the
            // stored password, and chooses the itemList shape. It collects on a separate thread
            // while this thread keeps reporting progress, then groups the collected IDs into
            // destination files by split type and moves each group. Every failure except
            // NotEnoughSpaceException becomes a warning plus one FailedFilesCount, so the caller
            // goes on with the next source file.
            RDOStore store = null;
            RDOFolder2 rootFolder = null;

            try
            {
                progressReporter.CurrentProgressStatus = ProgressStatus.Collecting;
                backgroundWorker.ReportProgress(progressReporter.CurrentProgress, progressReporter);

                var decryptedPassword = pstFile.DecryptedPassword;
                // GetStore can change the password through the ref argument. A non-empty result is
                // encrypted again into pstFile.EncryptedPassword, so the PstInfo keeps the value
                // GetStore returned.
                store = redemptionHelper.GetStore(redemptionHelper.RdoSession, pstFile.Path, ref decryptedPassword);
                if (!string.IsNullOrEmpty(decryptedPassword))
                {
                    pstFile.EncryptedPassword = PasswordEncryption.Encrypt(decryptedPassword, "ENCRYPTION_PASSWORD_PLACEHOLDER");
                }

                if (store == null)
                {
                    throw new SourcePstNotAvailableException("Source PST file is not available.", pstFile.Path);
                }

                // itemList is replaced for each source file, so items from different source files
                // never mix.
                itemList = ItemListInit(splitType, ref settings);
                rootFolder = (RDOFolder2)store.IPMRootFolder;

                progressReporter.CollectedItems = 0;
                DateTime collectItemsStart = DateTime.Now;
                Logger.Logger.Log("Started collecting items", LogErrorTypes.Information);
                // While the collection thread runs, this thread reports progress after one second.
                // It then sleeps up to 19 more one-second steps, calling Application.DoEvents
                // between them, and leaves as soon as the thread ends. Progress therefore goes out
                // roughly every 20 seconds during collection.
                var collectThread = StartCollectItemsThread(rootFolder, settings, pstFile.Path, splitType);
                while (collectThread.IsAlive)
                {
                    Thread.Sleep(1000);
                    backgroundWorker.ReportProgress(progressReporter.CurrentProgress, progressReporter);

                    for (int i = 1; i < 20; i++)
                    {
                        Thread.Sleep(1000);
                        if (!collectThread.IsAlive)
                            break;
                        Application.DoEvents();
                    }
                }
                // Counted even when collection was cancelled or failed inside the thread, since
                // CollectItemsToSplit logs its own errors.
                progressReporter.ProcessedCollectingFiles++;
                Logger.Logger.Log("Finished collecting items in: " + (DateTime.Now - collectItemsStart), LogErrorTypes.Information);

                // After cancellation nothing is moved for this file, and the items already
                // collected are not used.
                if (backgroundWorker.CancellationPending)
                    return;

                // Size and plain date splitting both regroup flat lists into numbered files named
                // from the source file. Each key becomes one call to MoveItemsToDestinationPst,
                // and each key also adds one to TotalFiles and ProcessedFiles.
                if (splitType == SplitTypes.Size)
                {
                    var actualItemList = CollectSplitSizeItems(ref settings, pstFile.Path);
                    Logger.Logger.Log("Splitting into " + actualItemList.Count + " files.", LogErrorTypes.Information);
                    if (actualItemList.Count > 0)
                    {
                        progressReporter.TotalFiles += actualItemList.Count;
                        foreach (var item in actualItemList.Keys)
                        {
                            progressReporter.ProcessedFiles++;
                            var data = actualItemList[item];
                            MoveItemsToDestinationPst(ref store, item, ref data, settings, splitType);

                            if (backgroundWorker.CancellationPending)
                                break;
                        }
                    }
                    else
                    {
                        // A source file with nothing to move counts as failed and gets a warning.
                        // The same rule holds in every branch below.
                        FailedFilesCount++;
                        var message = string.Format(ErrorTexts.WarningNoItemsToSplit, pstFile.Path);
                        Logger.Logger.Log(message, LogErrorTypes.Warning);

                        if (!WarningList.Contains(message))
                            WarningList.Add(message);
                    }
                }
                else if (splitType == SplitTypes.Date && !((SplitDate)settings).SplitByCustomDate)
                {
                    // CollectSplitDateItems needs this newest-first order, because its windows
                    // only move backward in time.
                    itemList = ((List<SplitDateItem>)itemList).OrderByDescending(x => x.LastModificationTime).ToList();
                    var actualItemList = CollectSplitDateItems(ref settings, pstFile.Path);
                    Logger.Logger.Log("Splitting into " + actualItemList.Count + " files.", LogErrorTypes.Information);
                    if (actualItemList.Count > 0)
                    {
                        progressReporter.TotalFiles += actualItemList.Count;
                        foreach (var item in actualItemList.Keys)
                        {
                            progressReporter.ProcessedFiles++;
                            var data = actualItemList[item];
                            MoveItemsToDestinationPst(ref store, item, ref data, settings, splitType);

                            if (backgroundWorker.CancellationPending)
                                break;
                        }
                    }
                    else
                    {
                        FailedFilesCount++;
                        var message = string.Format(ErrorTexts.WarningNoItemsToSplit, pstFile.Path);
                        Logger.Logger.Log(message, LogErrorTypes.Warning);

                        if (!WarningList.Contains(message))

                            WarningList.Add(message);
                    }
                }
                else if (splitType == SplitTypes.OutlookAccount)
                {
                    var data = (Dictionary<string, Dictionary<string, List<string>>>)itemList;
                    string fileName = Path.GetFileNameWithoutExtension(pstFile.Path);
                    if (data.Count > 0)
                    {
                        progressReporter.TotalFiles += data.Count;
                        foreach (var item in data.Keys)
                        {
                            progressReporter.ProcessedFiles++;
                            var currentItemList = data[item];

                            // One destination per account, named source name, underscore, account
                            // name; items without an account go under no_account.
                            MoveItemsToDestinationPst(ref store, string.Format("{0}_{1}", fileName, item), ref currentItemList, settings, splitType);

                            if (backgroundWorker.CancellationPending)
                                break;
                        }
                    }
                    else
                    {
                        FailedFilesCount++;
                        var message = string.Format(ErrorTexts.WarningNoItemsToSplit, pstFile.Path);
                        Logger.Logger.Log(message, LogErrorTypes.Warning);

                        if (!WarningList.Contains(message))
                            WarningList.Add(message);
                    }
                }
                else if (splitType == SplitTypes.SelectedFolders)
                {
                    if (((SplitSelectedFolders)settings).SplitType != SplitSelectedFoldersSplitTypes.SplitByFolders)
                    {
                        var data = (Dictionary<string, Dictionary<string, List<string>>>)itemList;
                        string fileName = Path.GetFileNameWithoutExtension(pstFile.Path);
                        if (data.Count > 0)
                        {
                            progressReporter.TotalFiles += data.Count;
                            foreach (var item in data.Keys)
                            {
                                progressReporter.ProcessedFiles++;
                                var currentItemList = data[item];

                                // Every group reuses the source name, so GetDestinationFileName
                                // picks name.pst, name0.pst and so on, depending on which files
                                // already exist on disk.
                                MoveItemsToDestinationPst(ref store, fileName, ref currentItemList, settings, splitType);

                                if (backgroundWorker.CancellationPending)
                                    break;
                            }
                        }
                        else
                        {
                            FailedFilesCount++;
                            var message = string.Format(ErrorTexts.WarningNoItemsToSplit, pstFile.Path);
                            Logger.Logger.Log(message, LogErrorTypes.Warning);

                            if (!WarningList.Contains(message))
                                WarningList.Add(message);
                        }

                    }
                    else
                    {
                        var data = (Dictionary<string, List<string>>)itemList;
                        string fileName = Path.GetFileNameWithoutExtension(pstFile.Path);
                        if (data.Count > 0)
                        {
                            progressReporter.TotalFiles += data.Count;
                            foreach (var item in data.Keys)
                            {
                                progressReporter.ProcessedFiles++;

                                // SplitByFolders writes each folder to its own file. Every double
                                // backslash is removed from the path and the remaining backslashes
                                // become underscores, so \\Top\Inbox in mail.pst gives
                                // mail_Top_Inbox.
                                Dictionary<string, List<string>> currentItemList = new Dictionary<string, List<string>>();
                                currentItemList.Add(item, data[item]);
                                MoveItemsToDestinationPst(ref store, string.Format("{0}_{1}", fileName, item.Replace(@"\\", String.Empty).Replace(@"\", "_")), ref currentItemList, settings, splitType);

                                if (backgroundWorker.CancellationPending)
                                    break;
                            }
                        }
                        else
                        {
                            FailedFilesCount++;
                            var message = string.Format(ErrorTexts.WarningNoItemsToSplit, pstFile.Path);
                            Logger.Logger.Log(message, LogErrorTypes.Warning);

                            if (!WarningList.Contains(message))
                                WarningList.Add(message);
                        }
                    }
                }
                else
                {
                    // Auto and custom date ranges move everything into one destination in a single
                    // call. TotalFiles and ProcessedFiles are not advanced on this path, and for
                    // Auto the name passed here is replaced by the archive name.
                    var data = (Dictionary<string, List<string>>)itemList;
                    string fileName = Path.GetFileNameWithoutExtension(pstFile.Path);
                    if (data.Count > 0)
                    {
                        MoveItemsToDestinationPst(ref store, fileName, ref data, settings, splitType);
                    }
                    else
                    {
                        FailedFilesCount++;
                        var message = string.Format(ErrorTexts.WarningNoItemsToSplit, pstFile.Path);
                        Logger.Logger.Log(message, LogErrorTypes.Warning);

                        if (!WarningList.Contains(message))
                            WarningList.Add(message);
                    }
                }
            }
            catch (NotEnoughSpaceException exception)
            {
                // Counted as failed and rethrown; this is the one exception that ends the whole
                // run.
                FailedFilesCount++;
                throw exception;
            }
            catch (DestinationPstNotAvailableException exception)
            {
                // A destination that could not be opened stops the remaining destinations of this
                // source file, but the next source file is still processed.
                FailedFilesCount++;
                var message = string.Format(ErrorTexts.WarningDestinationStoreNotAvailable, exception.FullDestinationPath);
                Logger.Logger.Log(message, LogErrorTypes.Warning);
                Logger.Logger.Log(exception, LogErrorTypes.Warning);

                if (!WarningList.Contains(message))
                    WarningList.Add(message);
            }
            catch (SourcePstNotAvailableException exception)
            {
                FailedFilesCount++;
                var message = string.Format(ErrorTexts.WarningSourceStoreNotAvailable, exception.FullSourcePath);
                Logger.Logger.Log(message, LogErrorTypes.Warning);
                Logger.Logger.Log(exception, LogErrorTypes.Warning);

                if (!WarningList.Contains(message))
                    WarningList.Add(message);
            }
            catch (Exception exception)
            {
                FailedFilesCount++;
                var message = string.Format(ErrorTexts.WarningFailedToSplitFile, pstFile.Path);
                Logger.Logger.Log(message, LogErrorTypes.Warning);
                Logger.Logger.Log(exception, LogErrorTypes.Warning);

                if (!WarningList.Contains(message))
                    WarningList.Add(message);
            }
            finally
            {
                RedemptionHelper.ReleaseComObject(rootFolder);
                RedemptionHelper.ReleaseComObject(store);
            }
        }

        /// <summary>
        /// Converts size to byte size
        /// </summary>
        /// <param name="size">Visible size</param>
        /// <param name="sizeType">Size type in MB or GB</param>
        /// <returns>returns long</returns>
        private long GetActualSplitSize(int size, SizeTypes sizeType)
        {
            // Uses binary units with long arithmetic, so 2 GB gives 2,147,483,648 without int
            // overflow. An unknown unit returns 0. CollectSplitSizeItems then fits no item, and
            // the file ends with the no-items warning.
            switch (sizeType)
            {
                case SizeTypes.MB:
                    return size * 1024L * 1024L;
                case SizeTypes.GB:
                    return size * 1024L * 1024L * 1024L;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Split pst with AutoArchive settings.
        /// </summary>
        /// <param name="settings">AutoArchive settings</param>
        /// <param name="splitType">Type of splitting</param>
        private void SplitAuto(AutoArchive settings, SplitTypes splitType)
        {
            // columnIndexes and columns are built together and must keep the same names, positions
            // and length, because rows come back in column order. The DueDate and StartDate tags
            // are initial values that CollectItemsToSplit replaces per folder when the named
            // properties resolve.
            columnIndexes = new Dictionary<string, int>
            {
                {"EntryID", 0 },
                {"LastModificationTime", 1 },
                {"Received", 2 },
                {"CreationDate", 3 },
                {"SentDate", 4},
                {"DueDate", 5},
                {"StartDate", 6}
            };

            columns = new uint[7];
            columns[columnIndexes["EntryID"]] = 0x0FFF0102u;
            columns[columnIndexes["LastModificationTime"]] = 0x30080040u;
            columns[columnIndexes["Received"]] = 0x0E060040u;
            columns[columnIndexes["CreationDate"]] = 0x30070040u;
            columns[columnIndexes["SentDate"]] = 0x00390040u;
            columns[columnIndexes["DueDate"]] = 0x80130040u;
            columns[columnIndexes["StartDate"]] = 0x00600040u;

            // ReportProgress tracks the whole run. ProcessedFiles is advanced once per source file
            // here, and Split adds its destination files to TotalFiles and ProcessedFiles as well.
            progressReporter = new ReportProgress(settings.PstFiles.Count);
            progressReporter.TotalCollectingFiles = settings.PstFiles.Count;

            try
            {
                foreach (var item in settings.PstFiles)
                {
                    var startSplitting = DateTime.Now;
                    Logger.Logger.Log("Started splitting file: " + item.Path, LogErrorTypes.Information);

                    progressReporter.CurrentFile = item.Path;
                    progressReporter.ProcessedFiles++;

                    // Auto backs up whenever MakeBackup is set. If MakeBackup returns an empty
                    // name, RedemptionHelper.TryCreateBackupForFile gets a second try. If that
                    // also fails, the source file is skipped with a warning and nothing is moved
                    // out of it.
                    if (settings.MakeBackup && string.Empty == MakeBackup(item.Path))
                    {
                        if (!RedemptionHelper.TryCreateBackupForFile(item.Path, Path.GetDirectoryName(item.Path)).IsBackupSuccessful)
                        {
                            var message = String.Format(ErrorTexts.WarningFailedToMakeBackup, item.Path);
                            Logger.Logger.Log(message, LogErrorTypes.Warning);

                            if (!WarningList.Contains(message))
                                WarningList.Add(message);
                            continue;
                        }
                    }

                    // Split handles its own errors except NotEnoughSpaceException, so the loop
                    // goes on to the next source file after any other failure.
                    Split(item, settings, splitType);
                    Logger.Logger.Log("Finished splitting file: " + item.Path + " in: " + (DateTime.Now - startSplitting), LogErrorTypes.Information);

                    if (backgroundWorker.CancellationPending)
                        break;
                }
            }
            catch (NotEnoughSpaceException exception)
            {
                // Disk exhaustion is counted in ErrorCount and stops the remaining source files.
                Logger.Logger.Log("Not enough free space", LogErrorTypes.Error);
                Logger.Logger.Log(exception, LogErrorTypes.Error);

                ErrorCount++;
                throw exception;
            }
            finally
            {
                // Runs after the loop, so every Split call above shares the one helper session.
                // Split has already released the store objects it opened from that session.
                if (redemptionHelper.RdoSession != null)
                {
                    if (redemptionHelper.RdoSession.LoggedOn)
                        redemptionHelper.RdoSession.Logoff();

                    RedemptionHelper.ReleaseComObject(redemptionHelper.RdoSession);
                    redemptionHelper.RdoSession = null;
                }
            }
        }

        /// <summary>
        /// Split pst with SplitDate settings.
        /// </summary>
        /// <param name="settings">SplitDate settings</param>
        /// <param name="splitType">Type of splitting</param>
        private void SplitDate(SplitDate settings, SplitTypes splitType)
        {
            // Same column layout as SplitAuto, because date splitting reads the per-folder-type
            // dates chosen by GetPropertyNameFromRestrictionType.
            columnIndexes = new Dictionary<string, int>
            {
                {"EntryID", 0 },
                {"LastModificationTime", 1 },
                {"Received", 2 },
                {"CreationDate", 3 },
                {"SentDate", 4},
                {"DueDate", 5},
                {"StartDate", 6}
            };

            columns = new uint[7];
            columns[columnIndexes["EntryID"]] = 0x0FFF0102u;
            columns[columnIndexes["LastModificationTime"]] = 0x30080040u;
            columns[columnIndexes["Received"]] = 0x0E060040u;
            columns[columnIndexes["CreationDate"]] = 0x30070040u;
            columns[columnIndexes["SentDate"]] = 0x00390040u;
            columns[columnIndexes["DueDate"]] = 0x80130040u;
            columns[columnIndexes["StartDate"]] = 0x00600040u;

            progressReporter = new ReportProgress(settings.PstFiles.Count);
            progressReporter.TotalCollectingFiles = settings.PstFiles.Count;

            try
            {
                foreach (var item in settings.PstFiles)
                {
                    var startSplitting = DateTime.Now;
                    Logger.Logger.Log("Started splitting file: " + item.Path, LogErrorTypes.Information);

                    progressReporter.CurrentFile = item.Path;
                    progressReporter.ProcessedFiles++;

                    // A backup is made only when items are moved; with Copy the source keeps its
                    // items.
                    if (!settings.Copy && settings.MakeBackup && string.Empty == MakeBackup(item.Path))
                    {
                        if (!RedemptionHelper.TryCreateBackupForFile(item.Path, Path.GetDirectoryName(item.Path)).IsBackupSuccessful)
                        {
                            string message = string.Format(ErrorTexts.WarningFailedToMakeBackup, item.Path);
                            Logger.Logger.Log(message, LogErrorTypes.Warning);

                            if (!WarningList.Contains(message))
                                WarningList.Add(message);
                            continue;
                        }
                    }

                    Split(item, settings, splitType);
                    Logger.Logger.Log("Finished splitting file: " + item.Path + " in: " + (DateTime.Now - startSplitting), LogErrorTypes.Information);

                    if (backgroundWorker.CancellationPending)
                        break;
                }
            }
            catch (NotEnoughSpaceException exception)
            {
                Logger.Logger.Log("Not enough free space", LogErrorTypes.Error);
                Logger.Logger.Log(exception, LogErrorTypes.Error);

                ErrorCount++;
                throw exception;
            }
            finally
            {
                if (redemptionHelper.RdoSession != null)
                {
                    if (redemptionHelper.RdoSession.LoggedOn)
                        redemptionHelper.RdoSession.Logoff();

                    RedemptionHelper.ReleaseComObject(redemptionHelper.RdoSession);
                    redemptionHelper.RdoSession = null;
                }
            }
        }

        /// <summary>
        /// Split pst with OutlookAccount settings.
        /// </summary>
        /// <param name="settings">Outlook settings</param>
        /// <param name="splitType">Type of splitting</param>
        private void SplitOutlookAccount(SplitOutlookAccount settings, SplitTypes splitType)
        {
            // ItemListAdd's account branch reads only the entry ID and the account name, so just
            // these two columns are requested.
            columnIndexes = new Dictionary<string, int>
            {
                {"EntryID", 0 },
                {"InternetAccountName", 1 }
            };

            columns = new uint[2];
            columns[columnIndexes["EntryID"]] = 0x0FFF0102u;
            columns[columnIndexes["InternetAccountName"]] = 0x800D001Fu;

            progressReporter = new ReportProgress(settings.PstFiles.Count);
            progressReporter.TotalCollectingFiles = settings.PstFiles.Count;

            try
            {
                foreach (var item in settings.PstFiles)
                {
                    var startSplitting = DateTime.Now;
                    Logger.Logger.Log("Started splitting file: " + item.Path, LogErrorTypes.Information);

                    progressReporter.CurrentFile = item.Path;
                    progressReporter.ProcessedFiles++;

                    if (!settings.Copy && settings.MakeBackup && string.Empty == MakeBackup(item.Path))
                    {
                        if (!RedemptionHelper.TryCreateBackupForFile(item.Path, Path.GetDirectoryName(item.Path)).IsBackupSuccessful)
                        {
                            string message = string.Format(ErrorTexts.WarningFailedToMakeBackup, item.Path);
                            Logger.Logger.Log(message, LogErrorTypes.Warning);

                            if (!WarningList.Contains(message))
                                WarningList.Add(message);
                            continue;
                        }
                    }

                    Split(item, settings, splitType);
                    Logger.Logger.Log("Finished splitting file: " + item.Path + " in: " + (DateTime.Now - startSplitting), LogErrorTypes.Information);

                    if (backgroundWorker.CancellationPending)
                        break;
                }
            }
            catch (NotEnoughSpaceException exception)
            {
                Logger.Logger.Log("Not enough free space", LogErrorTypes.Error);
                Logger.Logger.Log(exception, LogErrorTypes.Error);

                ErrorCount++;
                throw exception;
            }
            finally
            {
                if (redemptionHelper.RdoSession != null)
                {
                    if (redemptionHelper.RdoSession.LoggedOn)
                        redemptionHelper.RdoSession.Logoff();

                    RedemptionHelper.ReleaseComObject(redemptionHelper.RdoSession);
                    redemptionHelper.RdoSession = null;
                }
            }
        }

        /// <summary>
        /// Split pst with SplitSelectedFolders settings.
        /// </summary>
        /// <param name="settings">SplitSelectedFolders settings</param>
        /// <param name="splitType">Type of splitting</param>
        private void SplitSelectedFolders(SplitSelectedFolders settings, SplitTypes splitType)
        {
            // ItemListAdd reads only EntryID for this split type, whichever
            // SplitSelectedFoldersSplitTypes value is set.
            columnIndexes = new Dictionary<string, int>
            {
                {"EntryID", 0 },
                {"LastModificationTime", 1 }
            };

            columns = new uint[2];
            columns[columnIndexes["EntryID"]] = 0x0FFF0102u;
            columns[columnIndexes["LastModificationTime"]] = 0x30080040u;

            progressReporter = new ReportProgress(settings.PstFiles.Count);
            progressReporter.TotalCollectingFiles = settings.PstFiles.Count;

            try
            {
                foreach (var item in settings.PstFiles)
                {
                    var startSplitting = DateTime.Now;
                    Logger.Logger.Log("Started splitting file: " + item.Path, LogErrorTypes.Information);

                    progressReporter.CurrentFile = item.Path;
                    progressReporter.ProcessedFiles++;

                    if (!settings.Copy && settings.MakeBackup && string.Empty == MakeBackup(item.Path))
                    {
                        if (!RedemptionHelper.TryCreateBackupForFile(item.Path, Path.GetDirectoryName(item.Path)).IsBackupSuccessful)
                        {
                            string message = string.Format(ErrorTexts.WarningFailedToMakeBackup, item.Path);
                            Logger.Logger.Log(message, LogErrorTypes.Warning);

                            if (!WarningList.Contains(message))
                                WarningList.Add(message);
                            continue;
                        }
                    }

                    Split(item, settings, splitType);
                    Logger.Logger.Log("Finished splitting file: " + item.Path + " in: " + (DateTime.Now - startSplitting), LogErrorTypes.Information);

                    if (backgroundWorker.CancellationPending)
                        break;
                }
            }
            catch (NotEnoughSpaceException exception)
            {
                Logger.Logger.Log("Not enough free space", LogErrorTypes.Error);
                Logger.Logger.Log(exception, LogErrorTypes.Error);

                ErrorCount++;
                throw exception;
            }
            finally
            {
                if (redemptionHelper.RdoSession != null)
                {
                    if (redemptionHelper.RdoSession.LoggedOn)
                        redemptionHelper.RdoSession.Logoff();

                    RedemptionHelper.ReleaseComObject(redemptionHelper.RdoSession);
                    redemptionHelper.RdoSession = null;
                }
            }
        }

        /// <summary>
        /// Split pst with SplitSize settings.
        /// </summary>
        /// <param name="settings">SplitSize settings</param>
        /// <param name="splitType">Type of splitting</param>
        private void SplitSize(SplitSize settings, SplitTypes splitType)
        {
            // MessageSize is the value CollectSplitSizeItems adds up per file. ItemListAdd unboxes
            // it as int.
            columnIndexes = new Dictionary<string, int>
            {
                {"EntryID", 0 },
                {"LastModificationTime", 1 },
                {"MessageSize", 2 }
            };

            columns = new uint[3];
            columns[columnIndexes["EntryID"]] = 0x0FFF0102u;
            columns[columnIndexes["LastModificationTime"]] = 0x30080040u;
            columns[columnIndexes["MessageSize"]] = 0x0E080003u;

            progressReporter = new ReportProgress(settings.PstFiles.Count);
            progressReporter.TotalCollectingFiles = settings.PstFiles.Count;

            try
            {
                foreach (var item in settings.PstFiles)
                {
                    var startSplitting = DateTime.Now;
                    Logger.Logger.Log("Started splitting file: " + item.Path, LogErrorTypes.Information);

                    progressReporter.CurrentFile = item.Path;
                    progressReporter.ProcessedFiles++;

                    if (!settings.Copy && settings.MakeBackup && string.Empty == MakeBackup(item.Path))
                    {
                        if (!RedemptionHelper.TryCreateBackupForFile(item.Path, Path.GetDirectoryName(item.Path)).IsBackupSuccessful)
                        {
                            string message = String.Format(ErrorTexts.WarningFailedToMakeBackup, item.Path);
                            Logger.Logger.Log(message, LogErrorTypes.Warning);

                            if (!WarningList.Contains(message))
                                WarningList.Add(message);
                            continue;
                        }
                    }

                    Split(item, settings, splitType);
                    Logger.Logger.Log("Finished splitting file: " + item.Path + " in: " + (DateTime.Now - startSplitting), LogErrorTypes.Information);

                    if (backgroundWorker.CancellationPending)
                        break;
                }
            }
            catch (NotEnoughSpaceException exception)
            {
                Logger.Logger.Log("Not enough free space", LogErrorTypes.Error);
                Logger.Logger.Log(exception, LogErrorTypes.Error);

                ErrorCount++;
                throw exception;
            }
            finally
            {
                if (redemptionHelper.RdoSession != null)
                {
                    if (redemptionHelper.RdoSession.LoggedOn)
                        redemptionHelper.RdoSession.Logoff();

                    RedemptionHelper.ReleaseComObject(redemptionHelper.RdoSession);
                    redemptionHelper.RdoSession = null;
                }
            }
        }

        #endregion
    }
}
