// Stand-in for the AeroWizard wizard control library: a title with its icon, the selected page
// below it, and a command area with the help, activate and navigation buttons.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AeroWizard
{
    public class WizardControl : UserControl, ISupportInitialize
    {
        public readonly SplitButton splitBtnHelp = new SplitButton { Text = "Help" };
        public readonly ContextMenuStrip contextMenuStripHelp = new ContextMenuStrip();
        public readonly Button btnActivate = new Button { Text = "Activate", AutoSize = true };
        public readonly Button btnFilters = new Button { Text = "Filters", AutoSize = true };
        public readonly Button btnRunNow = new Button { Text = "Run now", AutoSize = true };
        /// <summary>
        /// This stub attaches no Click handler to Back, so the wizard itself never steps back a
        /// page, while AeroWizard's back button returns to the previous page.
        /// </summary>
        public readonly Button btnBack = new Button { Text = "Back", AutoSize = true };
        public readonly PictureBox pbAdvert = new PictureBox { Size = new Size(120, 30) };

        private readonly Label titleLabel = new Label { AutoSize = true, Font = new Font("Segoe UI", 12F), Location = new Point(40, 8) };
        private readonly PictureBox titleIcon = new PictureBox { Size = new Size(24, 24), Location = new Point(8, 8), SizeMode = PictureBoxSizeMode.StretchImage };
        private readonly Panel pageArea = new Panel { Dock = DockStyle.Fill };
        private readonly Button finishButton = new Button { AutoSize = true };
        private readonly Button cancelButton = new Button { AutoSize = true };
        private Icon icon;
        private WizardPage selectedPage;

        public WizardControl()
        {
            Pages = new List<WizardPage>();
            FinishButtonText = "Finish";
            CancelButtonText = "Cancel";
            splitBtnHelp.DropDownMenu = contextMenuStripHelp;
            finishButton.Click += (sender, e) => OnFinished();
            cancelButton.Click += (sender, e) => Cancelled?.Invoke(this, EventArgs.Empty);

            var commands = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            commands.Controls.AddRange(new Control[] { cancelButton, finishButton, btnRunNow, btnFilters, btnBack, btnActivate, pbAdvert, splitBtnHelp });
            var title = new Panel { Dock = DockStyle.Top, Height = 40 };
            title.Controls.AddRange(new Control[] { titleIcon, titleLabel });
            Controls.AddRange(new Control[] { pageArea, commands, title });
        }

        public event EventHandler Finished;

        public event EventHandler Cancelled;

        public List<WizardPage> Pages { get; private set; }

        public string Title
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }

        public Icon TitleIcon
        {
            get { return icon; }
            set
            {
                icon = value;
                titleIcon.Image = value == null ? null : value.ToBitmap();
            }
        }

        public string FinishButtonText { get; set; }

        public string CancelButtonText
        {
            get { return cancelButton.Text; }
            set { cancelButton.Text = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Pages.Count > 0)
            {
                ShowPage(Pages[0]);
            }
        }

        /// <summary>
        /// Shows the page in the page area and raises its Initialize.
        /// </summary>
        private void ShowPage(WizardPage page)
        {
            pageArea.Controls.Clear();
            page.Dock = DockStyle.Fill;
            pageArea.Controls.Add(page);
            selectedPage = page;
            // The label is fixed to "Next" here, whereas AeroWizard takes it from its
            // NextButtonText property.
            finishButton.Text = page.IsFinishPage ? FinishButtonText : "Next";
            btnBack.Enabled = page.AllowBack;
            btnBack.Visible = page.ShowBack;
            page.OnInitialize();
        }

        /// <summary>
        /// On a finish page ends the wizard; otherwise goes on to the next page.
        /// </summary>
        private void OnFinished()
        {
            int next = Pages.IndexOf(selectedPage) + 1;
            if (selectedPage.IsFinishPage || next >= Pages.Count)
            {
                Finished?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // Moving on raises no Commit event on the page here, while AeroWizard's WizardPage
                // raises Commit before the page is left.
                ShowPage(Pages[next]);
            }
        }
    }

    public class WizardPage : Panel
    {
        public WizardPage()
        {
            AllowBack = true;
            ShowBack = true;
        }

        public event EventHandler<WizardPageInitEventArgs> Initialize;

        public bool AllowBack { get; set; }

        public bool ShowBack { get; set; }

        public bool IsFinishPage { get; set; }

        internal void OnInitialize()
        {
            Initialize?.Invoke(this, new WizardPageInitEventArgs());
        }
    }

    /// <summary>
    /// Empty in this stub, whereas AeroWizard's version carries the PreviousPage.
    /// </summary>
    public class WizardPageInitEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A button whose right-hand arrow opens its drop-down menu; a click elsewhere is a plain click.
    /// </summary>
    public class SplitButton : Button
    {
        private const int ArrowWidth = 16;

        public SplitButton()
        {
            Width = 90;
        }

        public ContextMenuStrip DropDownMenu { get; set; }

        protected override void OnClick(EventArgs e)
        {
            if (DropDownMenu != null && PointToClient(MousePosition).X >= Width - ArrowWidth)
            {
                DropDownMenu.Show(this, 0, Height);
                return;
            }
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            int x = Width - ArrowWidth / 2 - 4, y = Height / 2 - 2;
            pevent.Graphics.FillPolygon(SystemBrushes.ControlText, new[] { new Point(x, y), new Point(x + 8, y), new Point(x + 4, y + 4) });
        }
    }
}
