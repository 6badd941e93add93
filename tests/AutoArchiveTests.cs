/*
 * Checks the auto-archive split and how its settings are kept. The first test builds a source with
 * one item older and one newer than a six-month clean interval. It runs the split through the
 * shared Pst helper and checks that only the older item moves into auto_archive.pst, in the
 * destination folder, while the newer one stays in the source. The second test points
 * XDG_CONFIG_HOME at an empty folder so GeneralSettings creates a new settings file, then saves
 * changed auto-archive settings there and reads them back through a second GeneralSettings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JaldaRel.Data.Classes;
using JaldaRel.Data.Enums;
using JaldaRel.Splitter;
using Xunit;
using static PstSplitter.Tests.Pst;

namespace PstSplitter.Tests
{
    public class AutoArchiveTests
    {
        /// <summary>
        /// Property tag that items carry their received time under; the seven- and five-month-old
        /// values put one item on each side of the six-month interval.
        /// </summary>
        private const int Received = 0x0E060040;

        [Fact]
        public void OldItemsMoveToTheArchiveAndNewOnesStay()
        {
            var folder = NewFolder();
            var source = Write(folder, "mail", Folder("Inbox", 6,
                Item("old", Prop(Received, DateTime.Now.AddMonths(-7))),
                Item("new", Prop(Received, DateTime.Now.AddMonths(-5)))));
            var settings = new GeneralSettings();
            settings.AutoArchive.PstFiles.Add(new PstInfo { Path = source });
            settings.AutoArchive.DestinationFolder = folder;
            settings.AutoArchive.CleanInterval = 6;
            settings.AutoArchive.CleanIntervalType = IntervalTypes.Months;

            var splitter = Split(SplitTypes.Auto, settings);

            Assert.Equal(1, splitter.NewFilesCount);
            Assert.Equal(folder, splitter.DestinationPath);
            Assert.Equal(new[] { "old" }, Subjects(Path.Combine(folder, "auto_archive.pst"), "Inbox"));
            Assert.Equal(new[] { "new" }, Subjects(source, "Inbox"));
        }

        [Fact]
        public void GeneralSettingsKeepsTheAutoArchiveSettingsOfTheUser()
        {
            // The previous value is restored in the finally block, so later tests are not left
            // pointing at this test's folder.
            var userFolder = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
            try
            {
                var settings = new GeneralSettings();

                Assert.True(File.Exists(settings.SettingsPath));
                // A new settings file schedules the next auto-archive split a week from today, at
                // midnight.
                Assert.Equal(DateTime.Now.Date.AddDays(7), settings.AutoArchive.NextSplit);

                settings.AutoArchive.PstFiles.Add(new PstInfo { Path = "/mail/a.pst" });
                settings.AutoArchive.IgnoredFolders["/mail/a.pst"] = new List<string> { @"\\a\Inbox" };
                settings.AutoArchive.SaveToXml(settings.SettingsPath);
                var loaded = new GeneralSettings().AutoArchive;

                Assert.Equal("/mail/a.pst", loaded.PstFiles[0].Path);
                Assert.Equal(new[] { @"\\a\Inbox" }, loaded.IgnoredFolders["/mail/a.pst"]);
                Assert.Equal(settings.AutoArchive.NextSplit, loaded.NextSplit);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", userFolder);
            }
        }
    }
}
