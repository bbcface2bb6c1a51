// The EFP library's data types (the maker's e-file engine cannot be had here): a filing as the EFP web
// service describes it.
namespace Syvetix.EFP.EFPCommon.EFPWebServiceSpace
{
    /// <summary>
    /// The agency a filing goes to and its name.
    /// </summary>
    public class FilingInfo
    {
        public FilingInfo()
        {
        }

        public string Agency { get; set; }

        public string FriendlyName { get; set; }
    }
}
