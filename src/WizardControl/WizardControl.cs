using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace Syvetix.WizardControl
{
    /// <summary>
    /// Hosts a wizard: a header with the current page's title and description, the page, and
    /// a row of buttons (Back, Next, Finish, Cancel, Help). The pages and the state they share
    /// come from an IWizardFactory; a page's Name is its id for the factory's GetNext.
    /// </summary>
    public partial class WizardControl : UserControl
    {
        private IWizardFactory wizardFactory;
        private WizardPage currentPage;
        private Stack<WizardPage> history = new Stack<WizardPage>();
        private WizardPage delayedPage;
        private bool allowQuit = true;
        private Color splitTopColor = SystemColors.ControlDark;
        private Color splitBottomColor = SystemColors.ControlLightLight;
        private Color splitFadeColor = Color.Empty;

        /// <summary>
        /// Raised when the wizard ends: Finish (the Finish button, or Next on the last page) or
        /// Cancel.
        /// </summary>
        public event WizardQuitEventHandler OnWizardQuit;

        /// <summary>
        /// Constructor.
        /// </summary>
        public WizardControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The factory given to Init.
        /// </summary>
        public IWizardFactory WizardFactory
        {
            get
            {
                return this.wizardFactory;
            }
        }

        /// <summary>
        /// The page shown now.
        /// </summary>
        public WizardPage CurrentPage
        {
            get
            {
                return this.currentPage;
            }
        }

        /// <summary>
        /// When true (the default), Cancel is shown on every page and quits the wizard. When
        /// false, Cancel is shown only on pages whose DisplayButtons have it.
        /// </summary>
        public bool AllowQuit
        {
            get
            {
                return this.allowQuit;
            }
            set
            {
                this.allowQuit = value;
                this.RefreshPage(this.currentPage);
            }
        }

        /// <summary>
        /// The folder of the help files. Help opens the file there named after the page's
        /// WizGetHelp topic (any extension).
        /// </summary>
        public string HelpPath { get; set; }

        /// <summary>
        /// The image at the right of the header; null shows none.
        /// </summary>
        public Image DefaultThumbnail
        {
            get
            {
                return this.picThumbnail.Image;
            }
            set
            {
                this.picThumbnail.Image = value;
            }
        }

        /// <summary>
        /// The image stretched behind the header; null shows the header colour.
        /// </summary>
        public Image DefaultTopImage
        {
            get
            {
                return this.panHeader.BackgroundImage;
            }
            set
            {
                this.panHeader.BackgroundImage = value;
                this.panHeader.Invalidate();
            }
        }

        /// <summary>
        /// The colour of the upper line between the header and the page.
        /// </summary>
        public Color DefaultSplitTopColor
        {
            get
            {
                return this.splitTopColor;
            }
            set
            {
                this.splitTopColor = value;
                this.panSplit.Invalidate();
            }
        }

        /// <summary>
        /// The colour of the lower line between the header and the page.
        /// </summary>
        public Color DefaultSplitBottomColor
        {
            get
            {
                return this.splitBottomColor;
            }
            set
            {
                this.splitBottomColor = value;
                this.panSplit.Invalidate();
            }
        }

        /// <summary>
        /// The colour the header fades to at its bottom, when it has no top image. Empty: no fade.
        /// </summary>
        public Color DefaultSplitFadeColor
        {
            get
            {
                return this.splitFadeColor;
            }
            set
            {
                this.splitFadeColor = value;
                this.panHeader.Invalidate();
            }
        }

        /// <summary>
        /// Starts the wizard on the factory's first page.
        /// </summary>
        public void Init(IWizardFactory factory)
        {
            this.wizardFactory = factory;
            this.history.Clear();
            this.ShowPage(factory.GetFirst(), NavigationDirection.Next);
        }

        /// <summary>
        /// Does what the Next button does, if it is shown and enabled.
        /// </summary>
        public void ClickNextButton()
        {
            if (this.CanUse(WizardButton.Next))
            {
                this.GoNext();
            }
        }

        /// <summary>
        /// Does what the Back button does, if it is shown and enabled.
        /// </summary>
        public void ClickBackButton()
        {
            if (this.CanUse(WizardButton.Previous))
            {
                this.GoBack();
            }
        }

        /// <summary>
        /// Does what the Cancel button does, if it is shown.
        /// </summary>
        public void ClickCancelButton()
        {
            if (this.CanUse(WizardButton.Cancel))
            {
                this.Cancel();
            }
        }

        /// <summary>
        /// A white header with a dark blue title.
        /// </summary>
        public void LookLikeLongHornAbout()
        {
            this.SetHeaderLook(Color.White, Color.FromArgb(0, 51, 153), Color.Black,
                new Font("Segoe UI", 12F, FontStyle.Regular), new Font("Segoe UI", 9F, FontStyle.Regular));
        }

        /// <summary>
        /// A blue header with light white text.
        /// </summary>
        public void LookLikeDynamics2013()
        {
            this.SetHeaderLook(Color.FromArgb(0, 114, 198), Color.White, Color.White,
                new Font("Segoe UI Light", 14F, FontStyle.Regular), new Font("Segoe UI", 9F, FontStyle.Regular));
        }

        /// <summary>
        /// A dark red header with white text.
        /// </summary>
        public void LookLikeCmicRed()
        {
            this.SetHeaderLook(Color.FromArgb(164, 0, 29), Color.White, Color.White,
                new Font("Arial", 11F, FontStyle.Bold), new Font("Arial", 9F, FontStyle.Regular));
        }

        private void SetHeaderLook(Color back, Color titleColor, Color descriptionColor, Font titleFont, Font descriptionFont)
        {
            this.panHeader.BackColor = back;
            this.lbTitle.ForeColor = titleColor;
            this.lbTitle.Font = titleFont;
            this.lbDescription.ForeColor = descriptionColor;
            this.lbDescription.Font = descriptionFont;
            this.panHeader.Invalidate();
        }

        /// <summary>
        /// Shows page: gives it the wizard and its state (its own, else the factory's), lets it
        /// load the state and set itself up, shows its header and buttons, then runs its page
        /// action, and its delayed action once the control is on screen.
        /// </summary>
        private void ShowPage(WizardPage page, NavigationDirection nd)
        {
            WizardState state = page.State != null ? page.State : this.wizardFactory.GetState();
            page.WizardControl = this;
            page.State = state;
            page.NextEnabled = true;
            page.PrevEnabled = true;
            page.FinishEnabled = true;

            this.panContent.SuspendLayout();
            if (this.currentPage != null)
            {
                this.panContent.Controls.Remove(this.currentPage);
            }
            page.Dock = DockStyle.Fill;
            this.panContent.Controls.Add(page);
            this.panContent.ResumeLayout();
            this.currentPage = page;

            page.WizLoadState(state);
            page.WizSetupPage(nd);
            this.RefreshPage(page);
            page.WizPerformPageAction(nd);

            this.delayedPage = page;
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(this.PerformDelayedAction));
            }
        }

        /// <summary>
        /// Queues the delayed action of a page shown before the control had a window.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (this.delayedPage != null)
            {
                this.BeginInvoke(new MethodInvoker(this.PerformDelayedAction));
            }
        }

        private void PerformDelayedAction()
        {
            WizardPage page = this.delayedPage;
            this.delayedPage = null;
            if (page != null && page == this.currentPage)
            {
                page.WizPerformDelayedAction();
            }
        }

        /// <summary>
        /// Shows page's title, description and buttons, if it is the current page.
        /// </summary>
        internal void RefreshPage(WizardPage page)
        {
            if (page == null || page != this.currentPage)
            {
                return;
            }
            this.lbTitle.Text = page.WizTitle;
            this.lbDescription.Text = page.WizDescription;
            this.RefreshButton(this.bBack, WizardButton.Previous);
            this.RefreshButton(this.bNext, WizardButton.Next);
            this.RefreshButton(this.bFinish, WizardButton.Finish);
            this.RefreshButton(this.bCancel, WizardButton.Cancel);
            this.RefreshButton(this.bHelp, WizardButton.Help);
        }

        private void RefreshButton(Button button, WizardButton which)
        {
            button.Visible = this.Shows(which);
            button.Enabled = this.IsEnabled(which);
        }

        /// <summary>
        /// Whether the current page shows the button: it is in the page's DisplayButtons (Back,
        /// Next and Help when it has none); Cancel also when AllowQuit is true.
        /// </summary>
        private bool Shows(WizardButton which)
        {
            if (this.currentPage == null)
            {
                return false;
            }
            if (which == WizardButton.Cancel && this.allowQuit)
            {
                return true;
            }
            WizardButton[] buttons = this.currentPage.DisplayButtons != null ? this.currentPage.DisplayButtons : WizardButtonSets.StandardButtons;
            return Array.IndexOf(buttons, which) >= 0;
        }

        private bool IsEnabled(WizardButton which)
        {
            if (this.currentPage == null)
            {
                return false;
            }
            switch (which)
            {
                case WizardButton.Previous:
                    return this.currentPage.PrevEnabled && this.history.Count > 0;
                case WizardButton.Next:
                    return this.currentPage.NextEnabled;
                case WizardButton.Finish:
                    return this.currentPage.FinishEnabled;
                default:
                    return true;
            }
        }

        private bool CanUse(WizardButton which)
        {
            return this.Shows(which) && this.IsEnabled(which);
        }

        /// <summary>
        /// Leaves the page if it agrees and shows the factory's next page; with no next page the
        /// wizard finishes.
        /// </summary>
        private void GoNext()
        {
            WizardPage page = this.currentPage;
            if (!page.WizLeavingPage(NavigationDirection.Next))
            {
                return;
            }
            WizardPage next = this.wizardFactory.GetNext(page.Name);
            if (next == null)
            {
                this.Quit(WizardButton.Finish);
                return;
            }
            this.history.Push(page);
            this.ShowPage(next, NavigationDirection.Next);
        }

        /// <summary>
        /// Returns to the page shown before. A page with NotifyOnBackwards may refuse.
        /// </summary>
        private void GoBack()
        {
            if (this.currentPage.NotifyOnBackwards && !this.currentPage.WizLeavingPage(NavigationDirection.Previous))
            {
                return;
            }
            this.ShowPage(this.history.Pop(), NavigationDirection.Previous);
        }

        /// <summary>
        /// Ends the wizard if the page agrees to be left.
        /// </summary>
        private void Finish()
        {
            if (this.currentPage.WizLeavingPage(NavigationDirection.Next))
            {
                this.Quit(WizardButton.Finish);
            }
        }

        /// <summary>
        /// Quits the wizard. A page that lists Cancel in its DisplayButtons made Cancel its way
        /// out, so it is asked first and may refuse.
        /// </summary>
        private void Cancel()
        {
            WizardButton[] buttons = this.currentPage.DisplayButtons;
            if (buttons != null && Array.IndexOf(buttons, WizardButton.Cancel) >= 0 && !this.currentPage.WizLeavingPage(NavigationDirection.Next))
            {
                return;
            }
            this.Quit(WizardButton.Cancel);
        }

        private void Quit(WizardButton lastButton)
        {
            if (this.OnWizardQuit != null)
            {
                this.OnWizardQuit(this, lastButton);
            }
        }

        /// <summary>
        /// Opens the help file of the page's topic from HelpPath, or says there is none.
        /// </summary>
        private void ShowHelp()
        {
            string topic = this.currentPage.WizGetHelp();
            string[] files = new string[0];
            if (!string.IsNullOrEmpty(topic) && !string.IsNullOrEmpty(this.HelpPath) && Directory.Exists(this.HelpPath))
            {
                files = Directory.GetFiles(this.HelpPath, topic + ".*");
            }
            if (files.Length == 0)
            {
                MessageBox.Show("No help is available for this page.", "Help", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Process.Start(files[0]);
        }

        private void bBack_Click(object sender, EventArgs e)
        {
            this.ClickBackButton();
        }

        private void bNext_Click(object sender, EventArgs e)
        {
            this.ClickNextButton();
        }

        private void bFinish_Click(object sender, EventArgs e)
        {
            if (this.CanUse(WizardButton.Finish))
            {
                this.Finish();
            }
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            this.ClickCancelButton();
        }

        private void bHelp_Click(object sender, EventArgs e)
        {
            if (this.CanUse(WizardButton.Help))
            {
                this.ShowHelp();
            }
        }

        /// <summary>
        /// Fades the header to DefaultSplitFadeColor when it has no top image.
        /// </summary>
        private void panHeader_Paint(object sender, PaintEventArgs e)
        {
            if (this.splitFadeColor.IsEmpty || this.panHeader.BackgroundImage != null || this.panHeader.Height <= 0)
            {
                return;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(this.panHeader.ClientRectangle, this.panHeader.BackColor, this.splitFadeColor, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, this.panHeader.ClientRectangle);
            }
        }

        /// <summary>
        /// Draws the split between the header and the page: its upper half in
        /// DefaultSplitTopColor, its lower half in DefaultSplitBottomColor.
        /// </summary>
        private void panSplit_Paint(object sender, PaintEventArgs e)
        {
            int half = this.panSplit.Height / 2;
            using (SolidBrush top = new SolidBrush(this.splitTopColor))
            using (SolidBrush bottom = new SolidBrush(this.splitBottomColor))
            {
                e.Graphics.FillRectangle(top, 0, 0, this.panSplit.Width, half);
                e.Graphics.FillRectangle(bottom, 0, half, this.panSplit.Width, this.panSplit.Height - half);
            }
        }
    }
}
