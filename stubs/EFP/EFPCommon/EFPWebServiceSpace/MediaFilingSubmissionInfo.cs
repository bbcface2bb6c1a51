// The EFP library's data types (the maker's e-file engine cannot be had here): how a filing is mailed on
// media, as the EFP web service describes it.
namespace Syvetix.EFP.EFPCommon.EFPWebServiceSpace
{
    /// <summary>
    /// The media, agency address, label lines (with @@Parameter tokens) and extra forms of a filing that
    /// is mailed. Unused lines are null.
    /// </summary>
    public class MediaFilingSubmissionInfo
    {
        public MediaFilingSubmissionInfo()
        {
        }

        public int AtlasEFilingID { get; set; }

        /// <summary>E.g. "CD" or "CD or Diskette".</summary>
        public string RequiredFileMedia { get; set; }

        public string AddressLabelLine1 { get; set; }

        public string AddressLabelLine2 { get; set; }

        public string AddressLabelLine3 { get; set; }

        public string AddressLabelLine4 { get; set; }

        public string AddressLabelLine5 { get; set; }

        public string LabelLine1 { get; set; }

        public string LabelLine2 { get; set; }

        public string LabelLine3 { get; set; }

        public string LabelLine4 { get; set; }

        public string LabelLine5 { get; set; }

        public string LabelLine6 { get; set; }

        public string LabelLine7 { get; set; }

        public string LabelLine8 { get; set; }

        public string LabelLine9 { get; set; }

        public string LabelLine10 { get; set; }

        public string RequiredAdditionalForm1Name { get; set; }

        public string RequiredAdditionalForm1Instructions { get; set; }

        public string RequiredAdditionalForm1Link { get; set; }

        public string RequiredAdditionalForm2Name { get; set; }

        public string RequiredAdditionalForm2Instructions { get; set; }

        public string RequiredAdditionalForm2Link { get; set; }
    }
}
