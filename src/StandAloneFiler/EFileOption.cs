/*
 * Describes one filing method for a spec group: jurisdiction, tax type, subtype, spec id, format,
 * up to five instruction lines, description and agency. It is built from a DataRow or from an
 * EFileOptionWS, and SpecGroup creates one per web-service option. A null source leaves the
 * strings null and SpecID zero.
 */
using System;
using System.Data;
using GSClientSecurityCommon.GSSecureService;

namespace Syvetix.StandAloneFiler
{
    /// <summary>
    /// An EFile option represents a valid filing method for a particular spec group.
    /// </summary>
    [Serializable]
    public class EFileOption
    {
        public string JurisdictionAbbr;
        public string TaxType;
        public string SubType;
        public int SpecID;
        public string Format;
        public string Instructions1;
        public string Instructions2;
        public string Instructions3;
        public string Instructions4;
        public string Instructions5;
        public string Description;
        public AgencyInfo AgencyInfo;

        public EFileOption() { }
        public EFileOption(DataRow row)
        {
            if (row == null) return;
            // AgencyInfo and the instructions are optional here. They are read only when the table
            // has an AgencyName or Instructions1 column, and otherwise they stay null. Once
            // Instructions1 exists, Instructions2 to Instructions5 must exist too.
            if (row.Table.Columns.Contains("AgencyName")) this.AgencyInfo = new AgencyInfo(row);
            this.Description = row["Description"].ToString();
            this.Format = row["Format"].ToString();
            if (row.Table.Columns.Contains("Instructions1"))
            {
                this.Instructions1 = row["Instructions1"].ToString();
                this.Instructions2 = row["Instructions2"].ToString();
                this.Instructions3 = row["Instructions3"].ToString();
                this.Instructions4 = row["Instructions4"].ToString();
                this.Instructions5 = row["Instructions5"].ToString();
            }
            // These columns are required. Note that the tax type comes from the "Name" column.
            this.JurisdictionAbbr = row["ABBR"].ToString();
            // SpecID is parsed from text, so a DBNull (which becomes "") or a non-integer value
            // throws FormatException.
            this.SpecID = int.Parse(row["SpecID"].ToString());
            this.SubType = row["SubType"].ToString();
            this.TaxType = row["Name"].ToString();
        }

        public EFileOption(EFileOptionWS web)
        {
            if (web == null) return;
            this.JurisdictionAbbr = web.JurisdictionAbbr;
            this.SubType = web.SubType;
            this.SpecID = web.SpecID;
            this.TaxType = web.TaxType;
            this.Format = web.Format;
            this.Instructions1 = web.Instructions1;
            this.Instructions2 = web.Instructions2;
            this.Instructions3 = web.Instructions3;
            this.Instructions4 = web.Instructions4;
            this.Instructions5 = web.Instructions5;
            this.Description = web.Description;
            // A null web.AgencyInfo still yields an AgencyInfo object, just with all fields null.
            // The DataRow path instead leaves AgencyInfo null when the column is absent.
            this.AgencyInfo = new AgencyInfo(web.AgencyInfo);
         
        }

       }
}
