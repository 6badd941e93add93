/*
 * Checks the date split with fixed intervals of months or weeks and with a custom range. Each test
 * writes a source whose items carry date properties, runs the split and reads the output files by
 * name. Interval splits number their files from the newest period down, with mail0 holding the
 * latest. The custom range writes one unnumbered file and judges each default folder by the date
 * property that fits its kind of item.
 */
using System;
using System.IO;
using JaldaRel.Data.Classes;
using JaldaRel.Data.Enums;
using JaldaRel.Splitter;
using Xunit;
using static PstSplitter.Tests.Pst;

namespace PstSplitter.Tests
{
    public class SplitDateTests
    {
        /// <summary>
        /// The three ints are plain property tags; the two GUIDs name the property sets that the
        /// Named properties below belong to.
        /// </summary>
        private const int Received = 0x0E060040;
        private const int CreationDate = 0x30070040;
        private const int SentDate = 0x00390040;
        private const string Appointment = "{00062002-0000-0000-C000-000000000046}";
        private const string Task = "{00062003-0000-0000-C000-000000000046}";

        private static GeneralSettings Settings(string source, string destination)
        {
            var settings = new GeneralSettings();
            settings.SplitDate.PstFiles.Add(new PstInfo { Path = source });
            // Created up front and stored as a full path, so output names can be built from it.
            settings.SplitDate.DestinationFolder = Directory.CreateDirectory(destination).FullName;
            return settings;
        }

        [Fact]
        public void IntervalOfOneMonthGivesAFileAMonthNewestFirst()
        {
            var folder = NewFolder();
            // Items are written out of date order, so the numbering has to come from the dates and
            // not from their order in the source.
            var source = Write(folder, "mail", Folder("Inbox", 6,
                Item("october", Prop(Received, new DateTime(2026, 10, 15))),
                Item("december", Prop(Received, new DateTime(2026, 12, 1))),
                Item("november", Prop(Received, new DateTime(2026, 11, 10))),
                Item("november2", Prop(Received, new DateTime(2026, 11, 30)))));
            var settings = Settings(source, Path.Combine(folder, "out"));
            settings.SplitDate.Interval = 1;
            settings.SplitDate.IntervalType = IntervalTypes.Months;

            var splitter = Split(SplitTypes.Date, settings);

            // Three months hold items, so there are three files; the two November items share one.
            Assert.Equal(3, splitter.NewFilesCount);
            var destination = settings.SplitDate.DestinationFolder;
            // Numbering runs from newest to oldest: December is mail0 and October is mail2.
            Assert.Equal(new[] { "december" }, Subjects(Path.Combine(destination, "mail0.pst"), "Inbox"));
            Assert.Equal(new[] { "november", "november2" }, Subjects(Path.Combine(destination, "mail1.pst"), "Inbox"));
            Assert.Equal(new[] { "october" }, Subjects(Path.Combine(destination, "mail2.pst"), "Inbox"));
        }

        [Fact]
        public void WeeksStartOnMonday()
        {
            var folder = NewFolder();
            var source = Write(folder, "mail", Folder("Inbox", 6,
                Item("monday", Prop(Received, new DateTime(2026, 11, 30))),
                Item("sunday", Prop(Received, new DateTime(2026, 11, 29)))));
            var settings = Settings(source, Path.Combine(folder, "out"));
            settings.SplitDate.Interval = 1;
            settings.SplitDate.IntervalType = IntervalTypes.Weeks;

            var splitter = Split(SplitTypes.Date, settings);

            // The Sunday item falls in the week before the Monday one, so the two items land in
            // separate files, and the newer Monday week is mail0.
            Assert.Equal(2, splitter.NewFilesCount);
            Assert.Equal(new[] { "monday" }, Subjects(Path.Combine(settings.SplitDate.DestinationFolder, "mail0.pst"), "Inbox"));
        }

        [Fact]
        public void CustomRangeJudgesEachFolderTypeOnItsOwnDate()
        {
            var inside = new DateTime(2026, 6, 15);
            var outside = new DateTime(2026, 3, 1);
            var folder = NewFolder();
            // Each mail, meeting and sent item carries one date inside the range and one outside
            // under different properties, so which item moves shows which property the split reads
            // for that folder.
            var source = Write(folder, "mail",
                Folder("Inbox", 6,
                    Item("mail in", Prop(Received, inside), Prop(CreationDate, outside)),
                    Item("mail out", Prop(Received, outside), Prop(CreationDate, inside))),
                Folder("Calendar", 9,
                    Item("meeting in", Named(Appointment, 0x820D, inside), Prop(Received, outside)),
                    Item("meeting out", Named(Appointment, 0x820D, outside), Prop(Received, inside))),
                Folder("Tasks", 13,
                    Item("task created in", Prop(CreationDate, inside)),
                    Item("task due in", Prop(CreationDate, outside), Named(Task, 0x8105, inside)),
                    Item("task out", Prop(CreationDate, outside), Named(Task, 0x8105, outside))),
                Folder("Sent Items", 5,
                    Item("sent in", Prop(SentDate, inside), Prop(Received, outside)),
                    Item("sent out", Prop(SentDate, outside), Prop(Received, inside))));
            var settings = Settings(source, Path.Combine(folder, "out"));
            settings.SplitDate.SplitByCustomDate = true;
            settings.SplitDate.FromDate = new DateTime(2026, 6, 1);
            settings.SplitDate.TillDate = new DateTime(2026, 6, 30);

            var splitter = Split(SplitTypes.Date, settings);

            Assert.Equal(1, splitter.NewFilesCount);
            // A custom range writes a single file named after the source, without a number.
            var destination = Path.Combine(settings.SplitDate.DestinationFolder, "mail.pst");
            Assert.Equal(new[] { "mail in" }, Subjects(destination, "Inbox"));
            Assert.Equal(new[] { "meeting in" }, Subjects(destination, "Calendar"));
            Assert.Equal(new[] { "task created in", "task due in" }, Subjects(destination, "Tasks"));
            Assert.Equal(new[] { "sent in" }, Subjects(destination, "Sent Items"));
            // Only "task out" is left in Tasks, since both its dates are outside the range.
            Assert.Equal(new[] { "task out" }, Subjects(source, "Tasks"));
        }
    }
}
