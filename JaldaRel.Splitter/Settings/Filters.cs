using System.Collections.Generic;
using JaldaRel.Data.Classes;

namespace JaldaRel.Splitter.Settings
{
    /// <summary>
    /// The PST files to split and, per PST path, the folder paths left out.
    /// </summary>
    public class Filters
    {
        public Filters()
        {
            PstFiles = new List<PstInfo>();
            IgnoredFolders = new Dictionary<string, List<string>>();
        }

        public List<PstInfo> PstFiles { get; set; }
        public Dictionary<string, List<string>> IgnoredFolders { get; set; }
    }
}
