/*
 * Runs the program's entry point in-process with command-line arguments, then checks its exit
 * codes, the effect on the PST files and what it prints. Press queues a click on a named button of
 * the Filters dialog before Start, because the entry point shows the dialog and blocks until it
 * closes. Console output is captured for the whole test and restored in the finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JaldaRel.Data.Classes;
using JaldaRel.Data.Enums;
using JaldaRel.Splitter.Settings;
using Xunit;
using static PstSplitter.Tests.Pst;

namespace PstSplitter.Tests
{
    public class ProgramTests
    {
        private static int Start(params string[] args)
        {
            // The entry point is found through the assembly that holds FormFilters, and it returns
            // an int exit code.
            return (int)typeof(FormFilters).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void UnknownSplitTypeOrUnreadableSettingsStopBeforeTheDialog()
        {
            Assert.Equal(1, Start("Bogus"));
            // Exit code 1 means an unknown split type and 2 a settings file that cannot be read;
            // neither opens the dialog, so no Press is queued.
            Assert.Equal(2, Start("Size", Path.Combine(Pst.NewFolder(), "missing.settings")));
        }

        /// <summary>
        /// Presses the button with the given text once the Filters dialog is shown.
        /// </summary>
        private static void Press(string button)
        {
            // Passing null as the owner lets any visible FormFilters match.
            FormFiltersTests.WhenOpened<FormFilters>(null, form =>
                FormFiltersTests.All(form).OfType<Button>().First(c => c.Text == button).PerformClick());
        }

        [Fact]
        public void CancelEndsWithoutSplittingAndOkSplitsPrintingProgressBeforeTheSummary()
        {
            var folder = NewFolder();
            var source = Write(folder, "mail", Folder("Inbox", 6, Item("a"), Item("b")));
            var settings = new SplitSize { Size = 1, SizeType = SizeTypes.MB, DestinationFolder = Path.Combine(folder, "out") };
            settings.PstFiles.Add(new PstInfo { Path = source });
            var file = Path.Combine(folder, "Size.settings");
            settings.SaveToXml(file);
            Directory.CreateDirectory(settings.DestinationFolder);
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Press("Cancel");
                // Cancel gives exit code 4 and leaves both the source and the destination
                // untouched.
                Assert.Equal(4, Start("Size", file));
                Assert.Empty(Directory.GetFiles(settings.DestinationFolder));
                Assert.Equal(new[] { "a", "b" }, Subjects(source, "Inbox"));

                Press("OK");
                // OK runs the split from the saved settings; with the 1 MB limit, both items end
                // up in the first output file, mail0.pst.
                Assert.Equal(0, Start("Size", file));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal(new[] { "a", "b" }, Subjects(Path.Combine(settings.DestinationFolder, "mail0.pst"), "Inbox"));
            // Empty lines are dropped, so positions count only printed text.
            var lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("The split was cancelled.", lines[0]);
            // The summary takes the third- and second-to-last lines, with one more line after it;
            // the line before the summary is progress carrying a percent sign.
            Assert.Contains("%", lines[lines.Length - 4]);
            Assert.Equal(new[] { "New files: 1", "Failed files: 0" }, lines.Skip(lines.Length - 3).Take(2));
        }
    }
}
