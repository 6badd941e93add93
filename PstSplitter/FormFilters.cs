/*
 * Shows one wizard page listing the PST files held in the given filters, with a browse button per
 * row that opens a folder-selection dialog for that file. The dialog edits the same shared filters
 * object. The list is rebuilt whenever the page initializes. The help button and its context menu
 * depend on the activation state, which is re-read from lib4Team each time it is needed. Finishing
 * sets the dialog result to OK before closing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using JaldaRel.CustomControls;
using JaldaRel.Data.Classes;
using JaldaRel.Data.Enums;
using JaldaRel.Licensing.Wrapper;
using JaldaRel.Logger;
using JaldaRel.Splitter.Helpers;
using AeroWizard;
using Timer = System.Windows.Forms.Timer;

namespace PstSplitter
{
    public partial class FormFilters : Form
    {
        private readonly RedemptionHelper redemptionHelper;
        private readonly SplitSelectedFoldersSplitTypes splitSelectedFoldersSplitType;
        private readonly bool selectFoldersForSplitSelectedFolders;
        private JaldaRel.Licensing.Wrapper.CLib4Team lib4Team;
        private JaldaRel.Splitter.Settings.Filters currentFilters;

        /// <summary>
        /// Leaves every field at its default; the working constructors below are the ones that load
        /// filters.
        /// </summary>
        public FormFilters()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Localizes labels and buttons, hides wizard buttons this page does not use, and wires the
        /// help controls. The filters object is kept in currentFilters so that each browse click
        /// can later pass it by ref to the folder dialog.
        /// </summary>
        public FormFilters(ref JaldaRel.Licensing.Wrapper.CLib4Team lib4Team, ref JaldaRel.Splitter.Settings.Filters filters, JaldaRel.Splitter.Helpers.RedemptionHelper rdoHelper)
        {
            InitializeComponent();
            lblSelectFilters.Text = Texts.FiltersTexts.FiltersTitle;
            lvExFiltersPstList.Columns[0].Text = Texts.FiltersTexts.ColumnName;
            lvExFiltersPstList.Columns[1].Text = Texts.FiltersTexts.ColumnPath;
            wcFiltersWizard.splitBtnHelp.Text = Texts.GeneralTexts.ButtonHelp;
            wcFiltersWizard.FinishButtonText = Texts.GeneralTexts.ButtonOk;
            wcFiltersWizard.CancelButtonText = Texts.GeneralTexts.ButtonCancel;
            wcFiltersWizard.btnActivate.Text = Texts.GeneralTexts.HelpActivate;
            wcFiltersWizard.btnFilters.Visible = false;
            wcFiltersWizard.btnRunNow.Visible = false;
            wcFiltersWizard.btnBack.Visible = false;
            wcFiltersWizard.btnActivate.Click += ContextHelpActivateItemClick;
            wcFiltersWizard.splitBtnHelp.Click += SplitBtnHelpClick;
            wcFiltersWizard.contextMenuStripHelp.Opening += CtxHelpMenuOpening;
            currentFilters = filters;
            this.redemptionHelper = rdoHelper;
            this.lib4Team = lib4Team;

            if (ProductActivated)
            {
                wcFiltersWizard.btnActivate.Visible = false;
                wcFiltersWizard.pbAdvert.Visible = false;
            }
        }

        /// <summary>
        /// Chains to the main constructor and sets the flag that makes browse clicks use the
        /// folder-dialog overload that takes the split type.
        /// </summary>
        public FormFilters(ref JaldaRel.Licensing.Wrapper.CLib4Team lib4Team, ref JaldaRel.Splitter.Settings.Filters filters, JaldaRel.Splitter.Helpers.RedemptionHelper rdoHelper, 
            SplitSelectedFoldersSplitTypes selectedFoldersSplitType)
            : this(ref lib4Team, ref filters, rdoHelper)
        {
            this.splitSelectedFoldersSplitType = selectedFoldersSplitType;
            this.selectFoldersForSplitSelectedFolders = true;
        }

        private bool ProductActivated
        {
            get { return ActivationState() == ActivationStatus.Activated; }
        }

        /// <summary>
        /// Runs on page initialization; the buttons are hidden again here as well as in the
        /// constructor.
        /// </summary>
        private void WpFiltersInitialize(object sender, WizardPageInitEventArgs e)
        {
            wcFiltersWizard.btnFilters.Visible = false;
            wcFiltersWizard.btnRunNow.Visible = false;
            LoadFilters(currentFilters);
        }

        /// <summary>
        /// Clearing first keeps a repeated initialization from duplicating rows. For a path such as
        /// C:\Mail\a.pst, the row shows "a.pst" and "C:\Mail", and the PstInfo rides in Tag for the
        /// browse handler.
        /// </summary>
        private void LoadFilters(JaldaRel.Splitter.Settings.Filters filters)
        {
            lvExFiltersPstList.Items.Clear();

            foreach (PstInfo pst in filters.PstFiles)
            {
                var lvi = new ListViewItemEx(System.IO.Path.GetFileName(pst.Path))
                {
                    Tag = pst
                };
                lvi.SubItems.Add(System.IO.Path.GetDirectoryName(pst.Path));
                var btnBrowse = new Button
                {
                    Text = string.Empty,
                    Image = global::PstSplitter.Properties.Resources.BrowseDots,
                    UseVisualStyleBackColor = true,
                    TextAlign = System.Drawing.ContentAlignment.MiddleCenter
                };
                lvi.SubItems.Add(btnBrowse);
                lvExFiltersPstList.Items.Add(lvi);
            }
        }

        /// <summary>
        /// Column 2 holds the browse buttons; the resize is cancelled and the width is held at 27,
        /// the width it was created with.
        /// </summary>
        private void LvExFiltersPstListColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            if (e.ColumnIndex == 2)
            {
                e.NewWidth = 27;
                e.Cancel = true;
            }
        }

        private void LvExFiltersPstListEcClicked(object sender, EcClickedEventArgs e)
        {
            // Compares only the simple type name, so only an embedded control whose class is named
            // Button opens the dialog.
            if (e.Sender.GetType().Name == "Button")
            {
                var formSelectOutlookFolders = new FormSelectOutlookFolders(ref lib4Team);
                if (selectFoldersForSplitSelectedFolders)
                {
                    formSelectOutlookFolders.ShowDialog((PstInfo) e.Item.Tag, ref currentFilters, redemptionHelper,
                        splitSelectedFoldersSplitType);
                }
                else
                {
                    formSelectOutlookFolders.ShowDialog((PstInfo) e.Item.Tag, ref currentFilters, redemptionHelper);
                }
                // A form shown with ShowDialog is not disposed when it closes, so it is disposed
                // here after it returns.
                formSelectOutlookFolders.Dispose();
            }
        }

        private void WcFiltersWizardFinished(object sender, EventArgs e)
        {
            // Only OK leads to the split; Cancel and any other close leave DialogResult at Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void WcFiltersWizardCancelled(object sender, EventArgs e)
        {
            Close();
        }

        private void SplitBtnHelpClick(object sender, EventArgs e)
        {
            lib4Team.ShowContextHelp(null);
        }

        /// <summary>
        /// Rebuilt on every opening so the items match the current activation state. Purchase and
        /// Activate appear only when not activated.
        /// </summary>
        private void CtxHelpMenuOpening(object sender, CancelEventArgs e)
        {
            var menu = (ContextMenuStrip)sender;
            menu.Items.Clear();
            if (ActivationState() != ActivationStatus.Activated)
            {
                menu.Items.Add(new ToolStripMenuItem(Texts.GeneralTexts.HelpPurchase, null, ContextHelpPurchaseItemClick));
                menu.Items.Add(new ToolStripMenuItem(Texts.GeneralTexts.HelpActivate, null, ContextHelpActivateItemClick));
            }
            menu.Items.Add(new ToolStripMenuItem(Texts.GeneralTexts.HelpAbout, null, ContextHelpAboutItemClick));
            menu.Items.Add(new ToolStripMenuItem(Texts.GeneralTexts.ButtonHelp, null, SplitBtnHelpClick));
            // WinForms cancels the opening of a menu that had no items, which is the case here
            // after Clear, so this forces the rebuilt menu to show.
            e.Cancel = false;
        }

        /// <summary>
        /// Opens the fixed purchase address through the shell's default handler.
        /// </summary>
        private void ContextHelpPurchaseItemClick(object sender, EventArgs e)
        {
            Process.Start("http://www.purchase-site.example/Purchase.aspx");
        }

        private void ContextHelpActivateItemClick(object sender, EventArgs e)
        {
            // Activation is queried again afterwards; the activate button and advert are hidden
            // only if activation actually succeeded.
            lib4Team.Activate();
            if (ProductActivated)
            {
                wcFiltersWizard.btnActivate.Visible = false;
                wcFiltersWizard.pbAdvert.Visible = false;
            }
        }

        private void ContextHelpAboutItemClick(object sender, EventArgs e)
        {
            lib4Team.ShowAbout();
        }

        /// <summary>
        /// Maps the GetRest value: 0 gives Activated, any positive value gives Trial, -2 gives
        /// Invalid, and any other negative value gives Expired. For example, 5 gives Trial and -1
        /// gives Expired.
        /// </summary>
        private ActivationStatus ActivationState()
        {
            try
            {
                int num = lib4Team.GetRest();
                if (num == 0)
                {
                    return ActivationStatus.Activated;
                }
                if (num > 0)
                {
                    return ActivationStatus.Trial;
                }
                if (num == -2)
                {
                    return ActivationStatus.Invalid;
                }
                return ActivationStatus.Expired;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, LogErrorTypes.DevDebug);
                return ActivationStatus.Expired;
            }
        }
    }
}
