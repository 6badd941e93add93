/*
 * A dialog that opens one PST through Redemption and shows its folders, from the IPM root down, as
 * a checked tree. Folders listed in the filters' IgnoredFolders start unchecked. On OK, that PST's
 * list is rewritten from every unchecked node. A node's Name holds the full folder path and its
 * Text holds the last piece of it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using JaldaRel.Data.Classes;
using JaldaRel.Data.Enums;
using JaldaRel.Licensing.Wrapper;
using JaldaRel.Splitter.Helpers;
using JaldaRel.Splitter.Settings;
using Redemption;

namespace PstSplitter
{
    /// <summary>
    /// The folders of one PST as a checked tree: checked folders are split, unchecked ones are
    /// kept in the filters' IgnoredFolders for that PST.
    /// </summary>
    public class FormSelectOutlookFolders : Form
    {
        private readonly CLib4Team lib4Team;
        private readonly TreeView tvFolders = new TreeView { CheckBoxes = true, Dock = DockStyle.Fill };

        /// <summary>
        /// OK and Cancel set DialogResult, so either button closes the modal form with that result;
        /// Enter and Escape act as the two buttons.
        /// </summary>
        public FormSelectOutlookFolders(ref CLib4Team lib4Team)
        {
            this.lib4Team = lib4Team;
            var btnOk = new Button { Text = Texts.GeneralTexts.ButtonOk, DialogResult = DialogResult.OK };
            var btnCancel = new Button { Text = Texts.GeneralTexts.ButtonCancel, DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            // Right-to-left flow puts Cancel at the right edge with OK to its left.
            buttons.Controls.AddRange(new Control[] { btnCancel, btnOk });
            Controls.AddRange(new Control[] { tvFolders, buttons });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(400, 450);
            StartPosition = FormStartPosition.CenterParent;
        }

        public DialogResult ShowDialog(PstInfo pst, ref Filters filters, RedemptionHelper redemptionHelper)
        {
            // int.MaxValue leaves the tree depth unlimited.
            return ShowDialog(pst, ref filters, redemptionHelper, int.MaxValue);
        }

        /// <summary>
        /// With KeepFolderStructure the tree stops at the second level, below which the splitter
        /// collects nothing.
        /// </summary>
        public DialogResult ShowDialog(PstInfo pst, ref Filters filters, RedemptionHelper redemptionHelper, SplitSelectedFoldersSplitTypes splitType)
        {
            // A limit of 2 shows the root at level 1 and its direct subfolders.
            return ShowDialog(pst, ref filters, redemptionHelper, splitType == SplitSelectedFoldersSplitTypes.KeepFolderStructure ? 2 : int.MaxValue);
        }

        private DialogResult ShowDialog(PstInfo pst, ref Filters filters, RedemptionHelper redemptionHelper, int maxLevel)
        {
            var password = pst.DecryptedPassword;
            RDOStore store = redemptionHelper.GetStore(redemptionHelper.RdoSession, pst.Path, ref password);
            // Abort, not Cancel, tells the caller the store could not be opened; the form is not
            // shown in that case.
            if (store == null)
            {
                MessageBox.Show("Source PST file is not available: " + pst.Path, Text);
                return DialogResult.Abort;
            }

            List<string> ignoredFolders;
            // TryGetValue leaves the list null when the PST has no entry yet, hence the empty list
            // used below.
            filters.IgnoredFolders.TryGetValue(pst.Path, out ignoredFolders);
            Text = System.IO.Path.GetFileName(pst.Path);
            AddFolder(tvFolders.Nodes, store.IPMRootFolder, ignoredFolders ?? new List<string>(), 1, maxLevel);
            tvFolders.ExpandAll();

            var result = ShowDialog();
            if (result == DialogResult.OK)
            {
                var ignored = new List<string>();
                CollectUnchecked(tvFolders.Nodes, ignored);
                // The list is replaced, not merged, so a path ignored before but deeper than the
                // shown levels drops out. On Cancel the filters stay as they were.
                filters.IgnoredFolders[pst.Path] = ignored;
            }
            return result;
        }

        private static void AddFolder(TreeNodeCollection nodes, RDOFolder folder, List<string> ignoredFolders, int level, int maxLevel)
        {
            var path = ((RDOFolder2)folder).FolderPath;
            // Example: "\\Store\Inbox\A" gives the text "A". A path without a backslash gives -1 +
            // 1 = 0 and keeps the whole string.
            var node = nodes.Add(path, path.Substring(path.LastIndexOf('\\') + 1));
            // List.Contains compares paths case-sensitively, so a path stored in other casing
            // shows as checked.
            node.Checked = !ignoredFolders.Contains(path);
            if (level < maxLevel)
            {
                // Redemption folder collections are indexed from 1.
                for (int i = 1; i <= folder.Folders.Count; i++)
                {
                    AddFolder(node.Nodes, folder.Folders[i], ignoredFolders, level + 1, maxLevel);
                }
            }
        }

        private static void CollectUnchecked(TreeNodeCollection nodes, List<string> paths)
        {
            // Each node is judged on its own, so an unchecked parent with checked children records
            // only the parent's path.
            foreach (TreeNode node in nodes)
            {
                if (!node.Checked)
                {
                    paths.Add(node.Name);
                }
                CollectUnchecked(node.Nodes, paths);
            }
        }
    }
}
