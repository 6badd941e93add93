using System;
using System.IO;
using System.Runtime.Serialization;
using JaldaRel.Data.Enums;

namespace JaldaRel.Splitter.Settings
{
    /// <summary>
    /// What every split type shares: where the new files go and how the items get there.
    /// </summary>
    public class SplittingSettings : Filters
    {
        public string DestinationFolder { get; set; }
        public bool Copy { get; set; }
        public bool Connect { get; set; }
        public bool MakeBackup { get; set; }

        /// <summary>
        /// Reads settings of the given type from an XML file written by SaveToXml.
        /// </summary>
        public static SplittingSettings LoadFromXml(string path, Type settingsType)
        {
            using (var stream = File.OpenRead(path))
            {
                return (SplittingSettings)new DataContractSerializer(settingsType).ReadObject(stream);
            }
        }

        public void SaveToXml(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                new DataContractSerializer(GetType()).WriteObject(stream, this);
            }
        }
    }

    public class SplitSize : SplittingSettings
    {
        public SplitSize()
        {
            Size = 2;
            SizeType = SizeTypes.GB;
        }

        public int Size { get; set; }
        public SizeTypes SizeType { get; set; }

        /// <summary>
        /// New files are ANSI stores, which older Outlook versions open, of at most 1638 MB.
        /// </summary>
        public bool OldOutlook { get; set; }
    }

    public class SplitDate : SplittingSettings
    {
        public SplitDate()
        {
            Interval = 1;
            IntervalType = IntervalTypes.Years;
            FromDate = DateTime.Now.Date.AddYears(-1);
            TillDate = DateTime.Now.Date;
        }

        public int Interval { get; set; }
        public IntervalTypes IntervalType { get; set; }
        public bool SplitByCustomDate { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime TillDate { get; set; }
    }

    public class SplitSelectedFolders : SplittingSettings
    {
        public SplitSelectedFoldersSplitTypes SplitType { get; set; }
    }

    public class SplitOutlookAccount : SplittingSettings
    {
    }
}
