/*
 * Helpers that the test classes import statically to build PST files as XML, read them back and
 * run a split. Write nests the given Folder elements under a Root folder inside a pst element
 * named after the file. Item stores the subject as a property, while Prop and Named add tagged or
 * named properties. Subjects walks folder names down from the root and returns the subjects
 * sorted, so assertions do not depend on item order. Split runs PstSplitter.SplitInit on a
 * BackgroundWorker, blocks until it completes and rethrows any error from the work.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using JaldaRel.Data.Enums;
using JaldaRel.Splitter;
using JaldaRel.Splitter.Helpers;

namespace PstSplitter.Tests
{
    /// <summary>
    /// Writes and reads the stand-in PST files, and runs splits as the program does.
    /// </summary>
    internal static class Pst
    {
        /// <summary>
        /// Runs before any Pst member is first used, so every test that uses these helpers keeps
        /// its settings and log away from the real user folder.
        /// </summary>
        static Pst()
        {
            // Settings and the log go under a fresh user folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
        }

        public static string NewFolder()
        {
            // A GUID in the name gives each call its own folder.
            var folder = Path.Combine(Path.GetTempPath(), "pst-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Write(string folder, string name, params XElement[] folders)
        {
            var path = Path.Combine(folder, name + ".pst");
            // The name attribute matches the store part of the folder paths the tests use, such as
            // \\b\Inbox for b.pst.
            new XElement("pst", new XAttribute("name", name), new XElement("folder", new XAttribute("name", "Root"), folders)).Save(path);
            return path;
        }

        /// <summary>
        /// A folder; defaultFolder is the rdoDefaultFolders number it stands for, 0 for none.
        /// </summary>
        public static XElement Folder(string name, int defaultFolder, params object[] content)
        {
            var folder = new XElement("folder", new XAttribute("name", name), content);
            if (defaultFolder != 0)
                folder.SetAttributeValue("default", defaultFolder);
            return folder;
        }

        public static XElement Item(string subject, params XElement[] properties)
        {
            // Every item gets its subject under tag 0037001F, the tag that Subjects reads back.
            return new XElement("item", new XElement("p", new XAttribute("tag", "0037001F"), subject), properties);
        }

        public static XElement Prop(int tag, object value)
        {
            // Dates are written in the sortable "s" format. The tag becomes eight uppercase hex
            // digits, so a negative int such as the account tag keeps all 32 bits.
            return new XElement("p", new XAttribute("tag", tag.ToString("X8")), value is DateTime ? ((DateTime)value).ToString("s") : value);
        }

        public static XElement Named(string guid, int id, DateTime value)
        {
            // Named properties are identified by a property-set GUID and a four-digit hex id
            // instead of a tag.
            return new XElement("p", new XAttribute("guid", guid), new XAttribute("lid", id.ToString("X4")), value.ToString("s"));
        }

        /// <summary>
        /// Subjects of the items in the folder at the given folder names below the root.
        /// </summary>
        public static string[] Subjects(string path, params string[] folders)
        {
            var folder = XDocument.Load(path).Root.Element("folder");
            foreach (var name in folders)
                folder = folder.Elements("folder").Single(f => (string)f.Attribute("name") == name);
            // Single throws if a folder name is missing or repeated at a level, and First throws
            // for an item without a subject.
            return folder.Elements("item").Select(i => i.Elements("p").First(p => (string)p.Attribute("tag") == "0037001F").Value).OrderBy(s => s).ToArray();
        }

        public static JaldaRel.Splitter.PstSplitter Split(SplitTypes splitType, GeneralSettings settings, bool cancel = false)
        {
            var splitter = new JaldaRel.Splitter.PstSplitter();
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                // A plain SynchronizationContext posts RunWorkerCompleted to the thread pool
                // instead of to this blocked thread, which lets the wait below be released.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                worker.DoWork += (sender, e) => splitter.SplitInit(worker, splitType, new RedemptionHelper(), settings);
                worker.RunWorkerCompleted += (sender, e) =>
                {
                    error = e.Error;
                    done.Set();
                };
                worker.RunWorkerAsync();
                // Cancellation is only requested after the work has started; what happens next is
                // left to SplitInit.
                if (cancel)
                    worker.CancelAsync();
                done.WaitOne();
            }
            // Rethrown here so that an exception in the split fails the calling test instead of
            // being lost on the worker.
            if (error != null)
                throw error;
            return splitter;
        }
    }
}
