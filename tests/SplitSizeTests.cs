/*
 * xUnit tests for splitting a PST by size. Each test builds a source PST with the static Pst
 * helpers, fills GeneralSettings.SplitSize, and runs Split with SplitTypes.Size. It then checks
 * the splitter's counters and reads subjects back from the output and source files. The cases
 * cover numbered outputs, copy versus move, oversized items, ignored and hidden folders, and
 * cancellation.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldaRel.Data.Classes;
using JaldaRel.Data.Enums;
using JaldaRel.Splitter;
using Xunit;
using static PstSplitter.Tests.Pst;

namespace PstSplitter.Tests
{
    public class SplitSizeTests
    {
        /// <summary>
        /// Makes a filler string of the given length, used as a property value to make an item
        /// large.
        /// </summary>
        private static string Body(int length)
        {
            return new string('x', length);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SplitsIntoNumberedFilesWithinTheLimit(bool copy)
        {
            var folder = NewFolder();
            // Each item carries 400000 filler characters, so with the 1 MB limit the test expects
            // a and b in the first output and c in the second.
            var source = Write(folder, "mail", Folder("Inbox", 6,
                Item("a", Prop(0x1000001F, Body(400000))),
                Item("b", Prop(0x1000001F, Body(400000))),
                Item("c", Prop(0x1000001F, Body(400000)))));
            var settings = new GeneralSettings();
            settings.SplitSize.PstFiles.Add(new PstInfo { Path = source });
            settings.SplitSize.DestinationFolder = Path.Combine(folder, "out");
            Directory.CreateDirectory(settings.SplitSize.DestinationFolder);
            settings.SplitSize.Size = 1;
            settings.SplitSize.SizeType = SizeTypes.MB;
            settings.SplitSize.Copy = copy;

            var splitter = Split(SplitTypes.Size, settings);

            Assert.Equal(2, splitter.NewFilesCount);
            Assert.Equal(0, splitter.FailedFilesCount);
            // Output names are the source's base name plus a zero-based index.
            var first = Path.Combine(settings.SplitSize.DestinationFolder, "mail0.pst");
            var second = Path.Combine(settings.SplitSize.DestinationFolder, "mail1.pst");
            Assert.Equal(new[] { "a", "b" }, Subjects(first, "Inbox"));
            Assert.Equal(new[] { "c" }, Subjects(second, "Inbox"));
            Assert.True(new FileInfo(first).Length <= 1024 * 1024);
            // With copy set the source keeps all three items; without it the source Inbox ends
            // empty.
            Assert.Equal(copy ? new[] { "a", "b", "c" } : new string[0], Subjects(source, "Inbox"));
        }

        [Fact]
        public void ItemsLargerThanTheLimitIgnoredAndHiddenFoldersStay()
        {
            var folder = NewFolder();
            // The 1100000-character item exceeds the 1 MB limit by itself and is expected to stay
            // in the source, not to fail the run.
            var source = Write(folder, "mail",
                Folder("Inbox", 6, Item("small"), Item("huge", Prop(0x1000001F, Body(1100000)))),
                Folder("Ignored", 0, Item("ignored")),
                Folder("Hidden", 0, Prop(0x10F4000B, "true"), Item("hidden")));
            var settings = new GeneralSettings();
            settings.SplitSize.PstFiles.Add(new PstInfo { Path = source });
            // Ignored folders are keyed by source path and named in the "\\mail\Ignored" form.
            settings.SplitSize.IgnoredFolders[source] = new List<string> { @"\\mail\Ignored" };
            settings.SplitSize.DestinationFolder = folder;
            settings.SplitSize.Size = 1;
            settings.SplitSize.SizeType = SizeTypes.MB;

            var splitter = Split(SplitTypes.Size, settings);

            // Only "small" leaves the source, so exactly one output file is made.
            Assert.Equal(1, splitter.NewFilesCount);
            Assert.Equal(new[] { "small" }, Subjects(Path.Combine(folder, "mail0.pst"), "Inbox"));
            Assert.Equal(new[] { "huge" }, Subjects(source, "Inbox"));
            Assert.Equal(new[] { "ignored" }, Subjects(source, "Ignored"));
            Assert.Equal(new[] { "hidden" }, Subjects(source, "Hidden"));
        }

        [Fact]
        public void CancellingTheWorkerStopsBeforeTheMove()
        {
            var folder = NewFolder();
            var source = Write(folder, "mail", Folder("Inbox", 6, Item("a"), Item("b")));
            var settings = new GeneralSettings();
            settings.SplitSize.PstFiles.Add(new PstInfo { Path = source });
            settings.SplitSize.DestinationFolder = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;

            // The extra true argument cancels the worker; the destination must stay empty and the
            // source unchanged.
            var splitter = Split(SplitTypes.Size, settings, true);

            Assert.Equal(0, splitter.NewFilesCount);
            Assert.Empty(Directory.GetFiles(settings.SplitSize.DestinationFolder));
            Assert.Equal(new[] { "a", "b" }, Subjects(source, "Inbox"));
        }
    }
}
