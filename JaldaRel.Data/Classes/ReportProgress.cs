using JaldaRel.Data.Enums;

namespace JaldaRel.Data.Classes
{
    /// <summary>
    /// State of a split run, handed to the BackgroundWorker with each progress report.
    /// </summary>
    public class ReportProgress
    {
        public ReportProgress(int totalFiles)
        {
            TotalFiles = totalFiles;
        }

        public ProgressStatus CurrentProgressStatus { get; set; }
        public string CurrentFile { get; set; }
        public string CollectingItemsFolder { get; set; }
        public int CollectedItems { get; set; }
        public int TotalCollectingFiles { get; set; }
        public int ProcessedCollectingFiles { get; set; }
        public int TotalFiles { get; set; }
        public int ProcessedFiles { get; set; }
        public int TotalFolders { get; set; }
        public int ProcessedFolders { get; set; }

        /// <summary>
        /// Percent done: collected source files while collecting, otherwise the files processed,
        /// the current one counted by the share of its folders done.
        /// </summary>
        public int CurrentProgress
        {
            get
            {
                double percent;
                if (CurrentProgressStatus == ProgressStatus.Collecting)
                {
                    percent = TotalCollectingFiles == 0 ? 0 : 100.0 * ProcessedCollectingFiles / TotalCollectingFiles;
                }
                else
                {
                    double currentFile = TotalFolders == 0 ? 0 : (double)ProcessedFolders / TotalFolders;
                    percent = TotalFiles == 0 ? 0 : 100.0 * (ProcessedFiles - 1 + currentFile) / TotalFiles;
                }
                return percent < 0 ? 0 : percent > 100 ? 100 : (int)percent;
            }
        }
    }
}
