// Stand-in for the IRS FIRE system upload client, which cannot be reached here: uploads are stored
// under StandInServiceFolder like every agency upload (see InternetFiler).
using System;
using System.Windows.Forms;

namespace Syvetix.InternetFilers
{
    /// <summary>
    /// Uploads information returns (1099, 8027, 1042-S) to the IRS FIRE system.
    /// </summary>
    public class FIREInternetFiler : InternetFiler
    {
        /// <summary>
        /// The kind of FIRE filing: NEC and FIRE are 1099 files, EIC and TCC 8027 files, ECFS
        /// 1042-S files.
        /// </summary>
        public enum Type
        {
            Unknown,
            FIRE,
            TCC,
            NEC,
            EIC,
            ECFS
        }

        private readonly Type type;

        public FIREInternetFiler(DateTime reportingDate, Type type)
            : this(reportingDate, null, null, null, type)
        {
        }

        public FIREInternetFiler(DateTime reportingDate, Label lbCurrent, ProgressBar pbCurrent, ProgressBar pbTotal, Type type)
            : base(reportingDate, lbCurrent, pbCurrent, pbTotal)
        {
            this.type = type;
        }

        protected override string Agency
        {
            get { return "FIRE"; }
        }

        protected override string TaxType
        {
            get
            {
                switch (this.type)
                {
                    case Type.NEC:
                    case Type.FIRE:
                        return "1099";
                    case Type.EIC:
                    case Type.TCC:
                        return "8027";
                    case Type.ECFS:
                        return "1042-S";
                    default:
                        return "";
                }
            }
        }
    }
}
