namespace PstSplitter
{
    partial class FormFilters
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFilters));
            this.wcFiltersWizard = new AeroWizard.WizardControl();
            this.wpFilters = new AeroWizard.WizardPage();
            this.lvExFiltersPstList = new JaldaRel.CustomControls.ListViewEx();
            this.clmFileName = new System.Windows.Forms.ColumnHeader();
            this.clmPath = new System.Windows.Forms.ColumnHeader();
            this.clmBrowse = new System.Windows.Forms.ColumnHeader();
            this.lblSelectFilters = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.wcFiltersWizard)).BeginInit();
            this.wpFilters.SuspendLayout();
            this.SuspendLayout();
            // 
            // wcFiltersWizard
            // 
            this.wcFiltersWizard.Location = new System.Drawing.Point(0, 0);
            this.wcFiltersWizard.Name = "wcFiltersWizard";
            this.wcFiltersWizard.Pages.Add(this.wpFilters);
            this.wcFiltersWizard.Size = new System.Drawing.Size(750, 543);
            this.wcFiltersWizard.TabIndex = 0;
            this.wcFiltersWizard.Title = "PST Splitter";
            this.wcFiltersWizard.TitleIcon = ((System.Drawing.Icon)(resources.GetObject("wcFiltersWizard.TitleIcon")));
            this.wcFiltersWizard.Cancelled += new System.EventHandler(this.WcFiltersWizardCancelled);
            this.wcFiltersWizard.Finished += new System.EventHandler(this.WcFiltersWizardFinished);
            // 
            // wpFilters
            // 
            this.wpFilters.AllowBack = false;
            this.wpFilters.Controls.Add(this.lvExFiltersPstList);
            this.wpFilters.Controls.Add(this.lblSelectFilters);
            this.wpFilters.IsFinishPage = true;
            this.wpFilters.Name = "wpFilters";
            this.wpFilters.ShowBack = false;
            this.wpFilters.Size = new System.Drawing.Size(703, 388);
            this.wpFilters.TabIndex = 0;
            this.wpFilters.Text = "Filters";
            this.wpFilters.Initialize += new System.EventHandler<AeroWizard.WizardPageInitEventArgs>(this.WpFiltersInitialize);
            // 
            // lvExFiltersPstList
            // 
            this.lvExFiltersPstList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmFileName,
            this.clmPath,
            this.clmBrowse});
            this.lvExFiltersPstList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lvExFiltersPstList.LabelWrap = false;
            this.lvExFiltersPstList.Location = new System.Drawing.Point(18, 61);
            this.lvExFiltersPstList.MultiSelect = false;
            this.lvExFiltersPstList.Name = "lvExFiltersPstList";
            this.lvExFiltersPstList.ShowGroups = false;
            this.lvExFiltersPstList.Size = new System.Drawing.Size(621, 300);
            this.lvExFiltersPstList.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvExFiltersPstList.TabIndex = 3;
            this.lvExFiltersPstList.UseCompatibleStateImageBehavior = false;
            this.lvExFiltersPstList.View = System.Windows.Forms.View.Details;
            this.lvExFiltersPstList.EcClicked += new JaldaRel.CustomControls.EcClickedHandler(this.LvExFiltersPstListEcClicked);
            this.lvExFiltersPstList.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.LvExFiltersPstListColumnWidthChanging);
            // 
            // clmFileName
            // 
            this.clmFileName.Text = "Name";
            this.clmFileName.Width = 142;
            // 
            // clmPath
            // 
            this.clmPath.Text = "Path";
            this.clmPath.Width = 445;
            // 
            // clmBrowse
            // 
            this.clmBrowse.Text = "";
            this.clmBrowse.Width = 27;
            // 
            // lblSelectFilters
            // 
            this.lblSelectFilters.AutoSize = true;
            this.lblSelectFilters.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectFilters.ForeColor = System.Drawing.Color.Navy;
            this.lblSelectFilters.Location = new System.Drawing.Point(2, 21);
            this.lblSelectFilters.Name = "lblSelectFilters";
            this.lblSelectFilters.Size = new System.Drawing.Size(501, 25);
            this.lblSelectFilters.TabIndex = 2;
            this.lblSelectFilters.Text = "Select PST files to split. Click \"...\" to choose specific folders.";
            // 
            // FormFilters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(750, 543);
            this.Controls.Add(this.wcFiltersWizard);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(766, 581);
            this.MinimumSize = new System.Drawing.Size(766, 581);
            this.Name = "FormFilters";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PST Splitter";
            ((System.ComponentModel.ISupportInitialize)(this.wcFiltersWizard)).EndInit();
            this.wpFilters.ResumeLayout(false);
            this.wpFilters.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private AeroWizard.WizardControl wcFiltersWizard;
        private AeroWizard.WizardPage wpFilters;
        private JaldaRel.CustomControls.ListViewEx lvExFiltersPstList;
        private System.Windows.Forms.ColumnHeader clmFileName;
        private System.Windows.Forms.ColumnHeader clmPath;
        private System.Windows.Forms.Label lblSelectFilters;
        private System.Windows.Forms.ColumnHeader clmBrowse;
    }
}
