// Stand-in for the data types of the legacy internet filer web service, which cannot be reached
// here: plain classes with the members the program reads and writes.
using System;

namespace Syvetix.InternetFilers.com.syvetix.www
{
    /// <summary>
    /// A submission as the program describes it to the service.
    /// </summary>
    [Serializable]
    public class EFileInfo
    {
        public int CompanyID { get; set; }
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }
        public DateTime ReportingPeriod { get; set; }
        public string TaxType { get; set; }
        public string SubType { get; set; }
        public bool SendTest { get; set; }
        public byte[] ReturnFile { get; set; }
        public byte[] GSFFile { get; set; }
        public string EFileID { get; set; }
    }

    /// <summary>
    /// A page of an agency site that an automatic upload fills in.
    /// </summary>
    [Serializable]
    public class AutoSubURL
    {
    }

    /// <summary>
    /// A page of an agency site with the inputs it needs.
    /// </summary>
    [Serializable]
    public class EFileURLinfo : AutoSubURL
    {
        public AutoSubURLinput[] inputs { get; set; }
    }

    /// <summary>
    /// One input of an agency site's page: its form name, its kind (FILE, FEIN, LOGINID, ...) and
    /// the label shown to the user.
    /// </summary>
    [Serializable]
    public class AutoSubURLinput
    {
        public string inputName { get; set; }
        public string inputType { get; set; }
        public string NiceName { get; set; }
    }

    /// <summary>
    /// A new hire instruction of a jurisdiction.
    /// </summary>
    [Serializable]
    public class NHInstructions
    {
        public int ID { get; set; }
        public string Instr1 { get; set; }
    }
}
