/*
 * Checks the backup option of the size split. With a readable source, the copy is made next to the
 * source before its items are moved out. With missing sources, each file fails, nothing is written
 * and the backup warning is listed once.
 */
using System.IO;
using System.Linq;
using JaldaRel.Data.Classes;
using JaldaRel.Data.Enums;
using JaldaRel.Splitter;
using Xunit;
using static PstSplitter.Tests.Pst;

namespace PstSplitter.Tests
{
    public class BackupTests
    {
        [Fact]
        public void BackupStandsBesideTheSourceBeforeTheMove()
        {
            var folder = NewFolder();
            var source = Write(folder, "mail", Folder("Inbox", 6, Item("a"), Item("b")));
            var settings = new GeneralSettings();
            settings.SplitSize.PstFiles.Add(new PstInfo { Path = source });
            settings.SplitSize.DestinationFolder = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;
            settings.SplitSize.MakeBackup = true;

            Split(SplitTypes.Size, settings);

            var backup = Directory.GetFiles(folder, "mail_backup_*.pst").Single();
            // The glob above also matches names with other suffixes, so this pins twelve digits
            // after the source name.
            Assert.Matches(@"mail_backup_\d{12}\.pst$", backup);
            Assert.Equal(new[] { "a", "b" }, Subjects(backup, "Inbox"));
            // The split leaves the source empty, so both items being in the backup shows the copy
            // was taken before the move.
            Assert.Empty(Subjects(source, "Inbox"));
        }

        [Fact]
        public void MissingSourcesFailTheBackupAndAreNotSplitWithOneWarning()
        {
            var folder = NewFolder();
            var settings = new GeneralSettings();
            settings.SplitSize.PstFiles.Add(new PstInfo { Path = Path.Combine(folder, "missing.pst") });
            settings.SplitSize.PstFiles.Add(new PstInfo { Path = Path.Combine(folder, "missing too.pst") });
            settings.SplitSize.DestinationFolder = folder;
            settings.SplitSize.MakeBackup = true;

            var splitter = Split(SplitTypes.Size, settings);

            Assert.Equal(2, splitter.FailedFilesCount);
            Assert.Equal(0, splitter.NewFilesCount);
            Assert.Equal(new[] { "Failed to copy destination PST to backup! Continuing without backup." }, splitter.WarningList);
            // The missing paths point into this same folder, so an empty folder shows that neither
            // a backup nor an output file was created.
            Assert.Empty(Directory.GetFiles(folder));
        }
    }
}
