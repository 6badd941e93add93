using System;
using System.IO;
using JaldaRel.Data.Enums;

namespace JaldaRel.Splitter.Settings
{
    /// <summary>
    /// Moves items older than CleanInterval into an archive every Interval.
    /// </summary>
    public class AutoArchive : SplittingSettings
    {
        public AutoArchive()
        {
            Interval = 1;
            IntervalType = IntervalTypes.Weeks;
            CleanInterval = 6;
            CleanIntervalType = IntervalTypes.Months;
            DestinationFolder = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "braveBex"), "PSTSplitter"), "Archive");
        }

        public int Interval { get; set; }
        public IntervalTypes IntervalType { get; set; }
        public DateTime NextSplit { get; set; }
        public int CleanInterval { get; set; }
        public IntervalTypes CleanIntervalType { get; set; }
        public bool CreateNew { get; set; }

        /// <summary>
        /// The date one interval from today.
        /// </summary>
        public DateTime CalculateNextSplit(int interval, IntervalTypes intervalType)
        {
            var today = DateTime.Now.Date;
            switch (intervalType)
            {
                case IntervalTypes.Days:
                    return today.AddDays(interval);
                case IntervalTypes.Weeks:
                    return today.AddDays(interval * 7);
                case IntervalTypes.Months:
                    return today.AddMonths(interval);
                default:
                    return today.AddYears(interval);
            }
        }

        /// <summary>
        /// The settings saved at path, or these when there is no file yet.
        /// </summary>
        public AutoArchive LoadFromXml(string path)
        {
            return File.Exists(path) ? (AutoArchive)LoadFromXml(path, typeof(AutoArchive)) : this;
        }
    }
}
