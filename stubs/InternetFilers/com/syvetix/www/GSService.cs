// Stand-in for the legacy internet filer web service, which cannot be reached here: reports on the
// uploads stored under StandInServiceFolder (FilingService/Submissions) and answers look-ups from
// the data files in stubs/Services/Data.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using StandIn.Services;

namespace Syvetix.InternetFilers.com.syvetix.www
{
    /// <summary>
    /// The operations of the legacy service. Any service key is taken.
    /// </summary>
    public class GSService
    {
        /// <summary>
        /// When the same company last submitted the same tax type, subtype and reporting period
        /// (cancelled submissions aside); DateTime.MaxValue when it never did.
        /// </summary>
        public DateTime GetLastEFileSubmission(string serviceKey, EFileInfo info)
        {
            return FilingStore.LastSubmission(info.CompanyID, info.TaxType, info.SubType, info.ReportingPeriod);
        }

        /// <summary>
        /// "Location~Length" of the TCC in a 1099 file (FireTCC.xml).
        /// </summary>
        public string GetTCCInfo(string serviceKey)
        {
            return ServiceData.TccInfo("1099", false);
        }

        /// <summary>
        /// "Location~Length~TCC" for an 8027 file (FireTCC.xml).
        /// </summary>
        public string Get8027TCCInfo(string serviceKey)
        {
            return ServiceData.TccInfo("8027", true);
        }

        /// <summary>
        /// "Location~Length~TCC" for a 1042-S file (FireTCC.xml).
        /// </summary>
        public string Get1042TCCInfo(string serviceKey)
        {
            return ServiceData.TccInfo("1042", true);
        }

        /// <summary>
        /// The provider's TCC of FireTCC.xml for the tax type, or null.
        /// </summary>
        public string GetFireTCC(string serviceKey, string taxType)
        {
            return ServiceData.FireTcc(taxType);
        }

        /// <summary>
        /// Cancels a stored submission that is not submitted yet; false otherwise.
        /// </summary>
        public bool CancelSubsmission(string serviceKey, string eFileID)
        {
            return FilingStore.Cancel(eFileID);
        }

        /// <summary>
        /// Cancels a 94x submission that is not submitted yet; false otherwise.
        /// </summary>
        public bool Cancel94xSubsmission(string serviceKey, string eFileID)
        {
            return FilingStore.Cancel(eFileID);
        }

        /// <summary>
        /// "Pending", then "Submitted"; "Aborted" once cancelled (or for an unknown ID), with the
        /// reason in cancelReason.
        /// </summary>
        public string Get94xSubStatus(string serviceKey, string eFileID, out string cancelReason)
        {
            return FilingStore.Status(eFileID, out cancelReason);
        }

        /// <summary>
        /// The new hire instructions of NewHireInstructions.xml for the jurisdiction (empty when
        /// there are none).
        /// </summary>
        public NHInstructions[] GetNewHireInstructionsFromAbbrev(string serviceKey, string jurisdictionAbbr)
        {
            List<NHInstructions> list = new List<NHInstructions>();
            foreach (XElement e in ServiceData.NewHireInstructions(jurisdictionAbbr))
            {
                list.Add(new NHInstructions { ID = int.Parse(ServiceData.Value(e, "ID")), Instr1 = ServiceData.Value(e, "Instr1") });
            }
            return list.ToArray();
        }

        /// <summary>
        /// The agency site's pages and inputs of EFileURLs.xml for the spec (empty when there are
        /// none).
        /// </summary>
        public EFileURLinfo[] GetEFileURLinfo(string serviceKey, int specID)
        {
            List<EFileURLinfo> list = new List<EFileURLinfo>();
            foreach (XElement url in ServiceData.EFileURLs(specID))
            {
                List<AutoSubURLinput> inputs = new List<AutoSubURLinput>();
                foreach (XElement input in url.Elements("Input"))
                {
                    inputs.Add(new AutoSubURLinput
                    {
                        inputName = ServiceData.Value(input, "inputName"),
                        inputType = ServiceData.Value(input, "inputType"),
                        NiceName = ServiceData.Value(input, "NiceName")
                    });
                }
                list.Add(new EFileURLinfo { inputs = inputs.ToArray() });
            }
            return list.ToArray();
        }
    }
}
