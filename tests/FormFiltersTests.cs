/*
 * Drives the FormFilters dialog as a user would, with helpers that ProgramTests reuses. All
 * flattens a control tree, and Pump lets the message loop run so handles and layout settle.
 * WhenOpened polls with a timer for a dialog that a following click opens, because that click does
 * not return until the dialog closes. One test unchecks a folder in the folder-selection dialog,
 * then checks that the choice reaches IgnoredFolders and that a size split honours it. The other
 * checks the help menu and that the purchase controls stay visible while activation is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AeroWizard;
using JaldaRel.CustomControls;
using JaldaRel.Data.Classes;
using JaldaRel.Data.Enums;
using JaldaRel.Licensing.Wrapper;
using JaldaRel.Splitter;
using JaldaRel.Splitter.Helpers;
using JaldaRel.Splitter.Settings;
using Xunit;
using static PstSplitter.Tests.Pst;

namespace PstSplitter.Tests
{
    public class FormFiltersTests
    {
        internal static IEnumerable<Control> All(Control parent)
        {
            // Recursive and depth-first: each control comes before its own descendants, and the
            // parent itself is left out.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static void Pump()
        {
            // Twenty passes is a fixed allowance for queued layout and paint messages; nothing
            // checks that the queue is actually empty.
            for (int i = 0; i < 20; i++)
                Application.DoEvents();
        }

        /// <summary>
        /// Runs action on the dialog, other than owner, that the next step opens, once it is shown.
        /// </summary>
        internal static void WhenOpened<T>(Form owner, Action<T> action) where T : Form
        {
            // A Windows Forms timer ticks through the message loop, so it also fires while a modal
            // dialog runs its own loop, which is how the action reaches that dialog.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // The owner is excluded because WhenOpened<Form> would otherwise match the already
                // visible owner itself.
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f != owner);
                if (form != null)
                {
                    // Stopped before the action runs so the action happens at most once, even if
                    // it pumps messages itself.
                    timer.Stop();
                    action(form);
                }
            };
            timer.Start();
        }

        [Fact]
        public void BrowseButtonOpensFolderSelectionAndTheSplitLeavesOutUncheckedFolders()
        {
            var folder = NewFolder();
            var settings = new GeneralSettings();
            settings.SplitSize.PstFiles.Add(new PstInfo { Path = Write(folder, "a", Folder("Inbox", 6, Item("a"))) });
            var source = Write(folder, "b", Folder("Inbox", 6, Item("inbox")), Folder("Notes", 12, Item("note")));
            settings.SplitSize.PstFiles.Add(new PstInfo { Path = source });
            settings.SplitSize.DestinationFolder = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;
            var lib4Team = new CLib4Team();
            Filters filters = settings.SplitSize;

            using (var form = new FormFilters(ref lib4Team, ref filters, new RedemptionHelper()))
            {
                form.Show();
                Pump();
                var list = All(form).OfType<ListViewEx>().Single();
                Assert.Equal(new[] { "a.pst", "b.pst" }, Enumerable.Range(0, list.Items.Count).Select(i => list.Items[i].Text));
                // Column 2 of row 1 is the browse button of b.pst, the source whose folders are
                // changed below.
                var button = (Button)list.GetEmbeddedControl(2, 1);
                // Pins the button's left edge relative to its row, so a change in the dialog's
                // column layout fails here.
                Assert.Equal(list.Items[1].GetBounds(ItemBoundsPortion.Entire).Left + 142 + 445, button.Left);

                // Registered before the click because PerformClick returns only after the action
                // has closed the selection dialog.
                WhenOpened<FormSelectOutlookFolders>(form, dialog =>
                {
                    // Nodes are keyed by paths of the form \\store\folder, the same form
                    // IgnoredFolders holds.
                    All(dialog).OfType<TreeView>().Single().Nodes.Find(@"\\b\Inbox", true).Single().Checked = false;
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                button.PerformClick();
            }

            // The unchecked folder is recorded as ignored under the full path of its own source.
            Assert.Equal(new[] { @"\\b\Inbox" }, settings.SplitSize.IgnoredFolders[source]);
            Split(SplitTypes.Size, settings);
            // The ignored Inbox keeps its item in the source, while Notes is emptied by the split.
            Assert.Equal(new[] { "inbox" }, Subjects(source, "Inbox"));
            Assert.Empty(Subjects(source, "Notes"));
        }

        [Fact]
        public void HelpMenuOffersPurchaseAndActivateWhileActivationIsRefused()
        {
            var lib4Team = new CLib4Team();
            Filters filters = new Filters();

            using (var form = new FormFilters(ref lib4Team, ref filters, new RedemptionHelper()))
            {
                form.Show();
                Pump();
                var wizard = All(form).OfType<WizardControl>().Single();
                wizard.contextMenuStripHelp.Show(wizard.splitBtnHelp, 0, 0);
                Assert.Equal(new[] { "Purchase", "Activate", "About", "Help" }, wizard.contextMenuStripHelp.Items.Cast<ToolStripItem>().Select(i => i.Text));
                wizard.contextMenuStripHelp.Close();

                // Activation shows a message; this closes the first visible form other than the
                // dialog, so the click can return.
                WhenOpened<Form>(form, message => message.Close());
                wizard.btnActivate.PerformClick();

                // After a refused activation, both the activate button and the advert stay shown.
                Assert.True(wizard.btnActivate.Visible);
                Assert.True(wizard.pbAdvert.Visible);
            }
        }
    }
}
