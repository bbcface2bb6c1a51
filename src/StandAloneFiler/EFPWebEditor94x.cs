/*
 * Hosts a WebBrowser that opens the given edit URL and shrinks the form to fit a smaller screen.
 * When the browser finishes loading the fixed return page, the form marks itself saved and closes.
 * Closing any other way asks the user to confirm losing unsaved edits.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Web;

namespace Syvetix.StandAloneFiler
{
    public partial class EFPWebEditor94x : Form
    {
        /// <summary>
        /// The same address as ReturnURI, percent-encoded; this class itself never reads it.
        /// </summary>
        public const string ReturnURL = "https%3A%2F%2Fcdn.filerportal.example%2Fpage-resources%2Fform-data-saved.html";
        private const string ReturnURI = "https://cdn.filerportal.example/page-resources/form-data-saved.html";
        private string editURL;
        private bool formSavedBeforeClosing = false;

        public EFPWebEditor94x(string url, Rectangle screenbounds)
        {
            InitializeComponent();

            this.editURL = url;
            if (this.Size.Height > screenbounds.Height)
            {
                // For example, a screen height of 600 (below the designer's 777) gives a height of
                // 450.
                Size = new System.Drawing.Size(this.Size.Width, (int)(Math.Round(screenbounds.Height * (decimal).75)));
            }
            if (this.Size.Width > screenbounds.Width)
            {
                Size = new System.Drawing.Size((int)(Math.Round(screenbounds.Width * (decimal).75)), this.Size.Height);
            }

            this.wbEditor.Navigate(this.editURL);
        }

        private void wbEditor_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Must match exactly, so a return URL with any query or fragment does not count as
            // saved.
            if (e.Url.AbsoluteUri == ReturnURI)
            {
                // Set before Close so the closing handler skips its prompt.
                this.formSavedBeforeClosing = true;
                this.Close();
            }
        }

        private void EFPWebEditor94x_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The prompt is shown only when the flag is unset; answering No cancels the close.
            if (!this.formSavedBeforeClosing && MessageBox.Show("Any unsaved edits will be lost. Are you sure you wish to exit?", "Syvetix Software", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                e.Cancel = true;
            }
        }
    }

}
