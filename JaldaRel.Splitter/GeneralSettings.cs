/*
 * Holds one settings object per splitting option and loads the auto-archive settings from an XML
 * file in the user's roaming application-data folder. If the loaded next-split time is unset, the
 * constructor computes it from the interval and saves the file at once.
 */
using System;
using System.IO;

namespace JaldaRel.Splitter
{
   public class GeneralSettings
   {
      public GeneralSettings()
      {
         AutoArchive = new Settings.AutoArchive();
         SplitDate = new Settings.SplitDate();
         SplitSize = new Settings.SplitSize();
         SplitSelectedFolders = new Settings.SplitSelectedFolders();
         SplitOutlookAccount = new Settings.SplitOutlookAccount();

         // The loaded object replaces the default created above; the other four groups keep their
         // freshly constructed defaults.
         AutoArchive = AutoArchive.LoadFromXml(SettingsPath);

         // DateTime.MinValue marks a next-split time that was never set, so only then is it
         // derived from Interval and IntervalType.
         if (AutoArchive.NextSplit == DateTime.MinValue)
         {
            AutoArchive.NextSplit = AutoArchive.CalculateNextSplit(AutoArchive.Interval, AutoArchive.IntervalType);
            AutoArchive.SaveToXml(SettingsPath);
         }
      }

      public Settings.AutoArchive AutoArchive { get; set; }
      public Settings.SplitDate SplitDate { get; set; }
      public Settings.SplitSize SplitSize { get; set; }
      public Settings.SplitOutlookAccount SplitOutlookAccount { get; set; }
      public Settings.SplitSelectedFolders SplitSelectedFolders { get; set; }

      public string SettingsPath
      {
         // Rebuilt on every access from three nested two-argument Combine calls.
         get { return Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "braveBex"), "PSTSplitter"), "Auto-Archive.settings"); }
      }
   }
}
