/*
 * A command-line entry point that reads a split type and, for any type but Auto, loads that type's
 * settings from the given XML file into a GeneralSettings property. It then shows the filters
 * dialog and runs the splitter on a BackgroundWorker while the main thread pumps messages and
 * prints progress. Afterwards it prints counts, destination and warnings. Exit codes are 1 for a
 * bad split type, 2 for unreadable settings, 4 for a cancelled split, 3 for a split error and 0
 * for success.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using JaldaRel.Data.Classes;
using JaldaRel.Data.Enums;
using JaldaRel.Licensing.Wrapper;
using JaldaRel.Splitter;
using JaldaRel.Splitter.Helpers;
using JaldaRel.Splitter.Settings;

namespace PstSplitter
{
    internal static class Program
    {
        /// <summary>
        /// PstSplitter.exe &lt;SplitType&gt; [settings file]: opens the Filters dialog on the split type's
        /// settings, then splits on OK. Auto uses the user's Auto-Archive.settings.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            SplitTypes splitType;
            // TryParse also accepts numbers such as "9", which IsDefined then rejects when no
            // member has that value. Names must match in case.
            if (args.Length == 0 || !Enum.TryParse(args[0], out splitType) || !Enum.IsDefined(typeof(SplitTypes), splitType))
            {
                Console.WriteLine("Unknown split type \"{0}\"; use PstSplitter <{1}> [settings file]", args.Length == 0 ? string.Empty : args[0], string.Join("|", Enum.GetNames(typeof(SplitTypes))));
                return 1;
            }

            var lib4Team = new CLib4Team();
            var generalSettings = new GeneralSettings();
            var redemptionHelper = new RedemptionHelper();

            // Each split type's settings sit in the GeneralSettings property named after it.
            var property = typeof(GeneralSettings).GetProperty(splitType == SplitTypes.Auto ? "AutoArchive" : "Split" + splitType);
            Filters filters;
            try
            {
                // Any type but Auto needs a second argument; without it args[1] throws, and the
                // catch turns that into exit code 2.
                if (splitType != SplitTypes.Auto)
                {
                    property.SetValue(generalSettings, SplittingSettings.LoadFromXml(args[1], property.PropertyType));
                }
                // Every settings class derives from Filters through SplittingSettings, so this
                // cast holds.
                filters = (Filters)property.GetValue(generalSettings);
            }
            catch (Exception exception)
            {
                Console.WriteLine("Cannot read the settings file: " + exception.Message);
                return 2;
            }

            Application.EnableVisualStyles();
            var dialog = splitType == SplitTypes.SelectedFolders
                ? new FormFilters(ref lib4Team, ref filters, redemptionHelper, generalSettings.SplitSelectedFolders.SplitType)
                : new FormFilters(ref lib4Team, ref filters, redemptionHelper);
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                Console.WriteLine("The split was cancelled.");
                return 4;
            }

            var splitter = new JaldaRel.Splitter.PstSplitter();
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += (sender, e) => splitter.SplitInit(worker, splitType, redemptionHelper, generalSettings);
            worker.ProgressChanged += (sender, e) =>
            {
                var progress = (ReportProgress)e.UserState;
                // UserState is null when progress is reported without state, so only the percent
                // is printed.
                Console.WriteLine("{0,3}% {1} {2}", e.ProgressPercentage, progress == null ? null : (object)progress.CurrentProgressStatus, progress == null ? null : progress.CurrentFile);
            };
            Exception error = null;
            worker.RunWorkerCompleted += (sender, e) =>
            {
                error = e.Error;
                Application.ExitThread();
            };
            // Progress and the end are posted to this thread's message loop, so they are printed
            // in the order they were reported.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            worker.RunWorkerAsync();
            // With no form, Run pumps messages until ExitThread is called in the completed
            // handler.
            Application.Run();

            // Results print even when the split failed; the error, if any, is printed last and
            // gives exit code 3.
            Console.WriteLine("New files: {0}", splitter.NewFilesCount);
            Console.WriteLine("Failed files: {0}", splitter.FailedFilesCount);
            Console.WriteLine("Destination: {0}", splitter.DestinationPath);
            foreach (var warning in splitter.WarningList)
            {
                Console.WriteLine("Warning: {0}", warning);
            }
            if (error != null)
            {
                Console.WriteLine("Error: {0}", error.Message);
                return 3;
            }
            return 0;
        }
    }
}
