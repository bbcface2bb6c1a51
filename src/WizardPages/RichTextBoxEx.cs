using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Syvetix.WizardPages
{
	/// <summary>
	/// A RichTextBox that holds numbered instructions with links in them. InsertLink puts the
	/// display text at the caret as a link; clicking it raises LinkClicked with "text#url", which
	/// the instruction pages split on '#'.
	/// </summary>
	public class RichTextBoxEx : RichTextBox
	{
		public enum AdvRichTextBulletStyle { Plain }
		public enum AdvRichTextBulletType { Normal }

		private readonly List<KeyValuePair<CharacterRange, string>> links = new List<KeyValuePair<CharacterRange, string>>();

		/// <summary>
		/// The number of the first paragraph; the pages write the numbers into the text themselves.
		/// </summary>
		public int BulletNumberStart { get; set; }
		public AdvRichTextBulletStyle BulletStyle { get; set; }
		public AdvRichTextBulletType BulletType { get; set; }

		/// <summary>
		/// Inserts text at the caret, shown as a link to hyperlink.
		/// </summary>
		public void InsertLink(string text, string hyperlink)
		{
			int start = this.SelectionStart;
			base.SelectedText = text;
			this.Format(start, text.Length, Color.Blue, new Font(this.Font, FontStyle.Underline));
			links.Add(new KeyValuePair<CharacterRange, string>(new CharacterRange(start, text.Length), text + "#" + hyperlink));
		}

		/// <summary>
		/// Inserts plain text at the caret. Mono gives inserted text the look of the text before
		/// it, so text written after a link is set back to the box's own colour and font.
		/// </summary>
		public override string SelectedText
		{
			get
			{
				return base.SelectedText;
			}
			set
			{
				int start = this.SelectionStart;
				base.SelectedText = value;
				this.Format(start, value.Length, this.ForeColor, this.Font);
			}
		}

		private void Format(int start, int length, Color color, Font font)
		{
			this.Select(start, length);
			this.SelectionColor = color;
			this.SelectionFont = font;
			this.Select(start + length, 0);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			int index = this.GetCharIndexFromPosition(e.Location);
			foreach (KeyValuePair<CharacterRange, string> link in links)
			{
				if (index >= link.Key.First && index < link.Key.First + link.Key.Length)
				{
					OnLinkClicked(new LinkClickedEventArgs(link.Value));
					return;
				}
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			if (this.TextLength == 0)
				links.Clear();
			base.OnTextChanged(e);
		}
	}
}
