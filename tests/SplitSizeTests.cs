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
            var first = Path.Combine(settings.SplitSize.DestinationFolder, "mail0.pst");
            var second = Path.Combine(settings.SplitSize.DestinationFolder, "mail1.pst");
            Assert.Equal(new[] { "a", "b" }, Subjects(first, "Inbox"));
            Assert.Equal(new[] { "c" }, Subjects(second, "Inbox"));
            Assert.True(new FileInfo(first).Length <= 1024 * 1024);
            Assert.Equal(copy ? new[] { "a", "b", "c" } : new string[0], Subjects(source, "Inbox"));
        }
    }
}
