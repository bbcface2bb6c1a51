using System;
using System.Windows.Forms;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;

namespace Syvetix.Diskette
{
	/// <summary>
	/// Submits a filing by saving it to a diskette or a recordable CD that is mailed to the
	/// agency: SaveMedia, then TransForm when the agency wants transmittal forms.
	/// </summary>
	public class DisketteSubmitter : ISubmitter
	{
		private DisketteSubmitterWizState wizardState = new DisketteSubmitterWizState();

		#region ISubmitter Members

		/// <summary>
		/// The media formats, in any case: Diskette, CD and Tape.
		/// </summary>
		public bool IsSupported(EFileOption efo)
		{
			if (efo == null || efo.Format == null)
				return false;
			string format = efo.Format.Trim().ToUpper();
			return format == "DISKETTE" || format == "CD" || format == "TAPE";
		}

		/// <summary>
		/// ViewFilingInfo goes to SaveMedia; SaveMedia goes to TransForm when the filing has
		/// transmittal forms. TransForm, and SaveMedia without forms, end the wizard.
		/// </summary>
		public WizardPage GetNext(string id)
		{
			if (id == null || id.Trim() == string.Empty)
			{
				MessageBox.Show("Unable to display the next page of the Submission Wizard because a valid PageID was not specified.  The wizard will now exit.",
					"Error Display Next Page",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return null;
			}

			switch (id.Trim().ToUpper())
			{
				case "VIEWFILINGINFO":
					return new SaveMedia();
				case "SAVEMEDIA":
					if (this.wizardState.TransmittalFormInfos != null && this.wizardState.TransmittalFormInfos.Count > 0)
						return new TransForm();
					break;
			}
			return null;
		}

		public WizardState GetState()
		{
			return this.wizardState;
		}

		#endregion
	}
}
