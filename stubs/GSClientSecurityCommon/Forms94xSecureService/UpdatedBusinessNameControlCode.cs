// Stand-in for a data type of the 94x forms web service, which cannot be reached here: a company's
// updated business name control, as the BNCC page keeps it in a text box's Tag.
using System;

namespace GSClientSecurityCommon.Forms94xSecureService
{
    /// <summary>
    /// A business name control code update for one company.
    /// </summary>
    [Serializable]
    public class UpdatedBusinessNameControlCode
    {
        public string CompanyID { get; set; }
    }
}
