/*
 * Holds the name, address and contact details of the agency that processes a filing. It is filled
 * either from a DataRow or from a web-service AgencyInfoWS object. The ContactInfo part is built
 * from that same source. Neither constructor sets Address3 or Address4, and a null source leaves
 * every field null.
 */
using System;
using System.Data;
using GSClientSecurityCommon.GSSecureService;

namespace Syvetix.StandAloneFiler
{
    /// <summary>
    /// Represents information about the agency that processes this electronic file.
    /// </summary>
    [Serializable]
    public class AgencyInfo
    {
        private string name, address1, address2, address3, address4, city, state, zipcode;
        private ContactInfo ci;

        public AgencyInfo() { }

        public AgencyInfo(DataRow row)
        {
            // A null row leaves all fields null, including ContactInfo. If a named column is
            // absent, the DataRow indexer throws. A DBNull value becomes an empty string through
            // ToString.
            if (row == null) return;
            this.Name = row["AgencyName"].ToString();
            this.Address1 = row["Address1"].ToString();
            this.Address2 = row["Address2"].ToString();
            this.City = row["City"].ToString();
            this.State = row["State"].ToString();
            this.ZipCode = row["ZipCode"].ToString();
            // The same row must also carry the Contact* columns that ContactInfo's DataRow
            // constructor reads.
            this.ContactInfo = new ContactInfo(row);
        }

        public AgencyInfo(AgencyInfoWS aiws)
        {
            if (aiws == null) return;
            address1 = aiws.Address1;
            address2 = aiws.Address2;
            ci = new ContactInfo(aiws);
            city = aiws.City;
            name = aiws.AgencyName;
            state = aiws.State;
            zipcode = aiws.ZipCode;
        }

        public string Name 
        {
            get { return name; }
            set { name = value; }
        }

        public string Address1
        {
            get { return address1; }
            set { address1 = value; }
        }
        public string Address2
        {
            get { return address2; }
            set { address2 = value; }
        }

        public string Address3
        {
            // While City is non-null, the stored address3 is ignored and a "City, State Zip" line
            // is built instead, with a null State or ZipCode written as empty. For example, City
            // "Macon", State "GA" and ZipCode null give "Macon, GA ".
            get { return city == null ? address3 : String.Format("{0}, {1} {2}", this.City, this.State == null ? String.Empty : this.State, this.ZipCode == null ? String.Empty : this.ZipCode); }
            set { address3 = value; }
        }

        public string Address4
        {
            get { return address4; }
            set { address4 = value; }
        }

        public string City
        {
            get { return city; }
            set { city = value; }
        }
        public string State
        {
            get { return state; }
            set { state = value; }
        }

        public string ZipCode
        {
            get { return zipcode; }
            set { zipcode = value; }
        }

        public ContactInfo ContactInfo
        {
            get { return ci; }
            set { ci = value; }
        }
    }
}
