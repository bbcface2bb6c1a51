using System.Windows.Forms;
using GSClientSecurityCommon.Forms94xSecureService;
using Syvetix.EFP;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler.ICreators.EFP94xSnapshotCreators;

namespace Syvetix.StandAloneFiler.ICreators
{
    /// <summary>
    /// Builds the 94x filings that _94xCreator leaves: the input XML is uploaded as the
    /// employer's filing snapshot, from which the server builds the return when it is submitted.
    /// No e-file is written, so OutputFile is null. In advanced mode the snapshot is then edited
    /// on the web.
    /// </summary>
    public class EFP94xCreator : ICreator
    {
        private const string EFP94xWebKey = "YOUR_EFP94X_WEB_KEY";

        /// <summary>
        /// The service's edit page of a snapshot: {0} is the snapshot ID, {1} the page it returns
        /// to once the data is saved.
        /// </summary>
        private const string EditorURL = "https://www.filerportal.example/forms94x/edit?snapshotID={0}&returnUrl={1}";

        /// <summary>
        /// Stands in for a null callback.
        /// </summary>
        private void BogusFeedback(int ticks, int total)
        {
        }

        /// <summary>
        /// Claims every 94x tax type except the pre-2011 940s that _94xCreator builds.
        /// </summary>
        public bool ClaimResponsibility(FilingInfo fiToBuild)
        {
            return fiToBuild.TaxType != null && fiToBuild.TaxType.Trim().ToUpper() == "94X" && !new _94xCreator().ClaimResponsibility(fiToBuild);
        }

        /// <summary>
        /// The snapshot is kept under the registration's parent company and their ID (the EIN
        /// that S94x.Submit looks it up by) and the reporting date. Progress runs 1 to 3 of 3.
        /// </summary>
        public void Build(FilingInfo fiToBuild, FilingInfoDelegate callback, out string OutputFile)
        {
            FilingInfoDelegate sendItBack = callback != null ? callback : new FilingInfoDelegate(BogusFeedback);

            int atlasID = EFPCore.GetAtlasID(SubmissionType.Filing, fiToBuild.JurisdictionAbbr, fiToBuild.SubType, "");
            Logger.WriteToLog(string.Format("Atlas Information:...{0}...{1}...{2}...", fiToBuild.JurisdictionAbbr, fiToBuild.SubType, atlasID));
            sendItBack(1, 3);

            IEFP94xSnapshotCreator snapshotCreator = new Form94xWebServiceSnapshotCreator(new Form94xWebService(), EFP94xWebKey, atlasID, fiToBuild.RepDate, fiToBuild.InputXML);
            int snapshotID = snapshotCreator.CreateSnapshot(fiToBuild.RegistrationInfo.ParentCompanyID, fiToBuild.RegistrationInfo.TheirID);
            // The snapshot creator answers 0 when the upload failed.
            if (snapshotID == 0)
            {
                throw new UserFriendlyException("An error occurred uploading your " + fiToBuild.SubType + " data.");
            }
            Logger.WriteToLog("Created 94x filing snapshot " + snapshotID + ".");
            sendItBack(2, 3);

            if (fiToBuild.AdvancedMode)
            {
                using (EFPWebEditor94x editor = new EFPWebEditor94x(string.Format(EditorURL, snapshotID, EFPWebEditor94x.ReturnURL), Screen.PrimaryScreen.Bounds))
                {
                    editor.ShowDialog();
                }
            }

            OutputFile = null;
            sendItBack(3, 3);
        }
    }
}
