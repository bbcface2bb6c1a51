using System.Drawing;
using System.Windows.Forms;

namespace Syvetix.GSUtils
{
	/// <summary>
	/// Shows web pages in a window of their own.
	/// </summary>
	public static class WebUtils
	{
		/// <summary>
		/// Shows the page (an address or an HTML file) in a small modal window with the title.
		/// </summary>
		public static void ShowWebPopup(string url, string title)
		{
			using (Form popup = new Form())
			{
				popup.Text = title;
				popup.Size = new Size(640, 480);
				popup.StartPosition = FormStartPosition.CenterParent;

				WebBrowser browser = new WebBrowser();
				browser.Dock = DockStyle.Fill;
				popup.Controls.Add(browser);
				browser.Navigate(url);

				popup.ShowDialog();
			}
		}
	}
}
