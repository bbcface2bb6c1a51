/*
 * Holds the contact name, phone, extension, fax and email for a filing. It reads them from DataRow
 * Contact* columns or from an AgencyInfoWS object's contact fields, so AgencyInfo can build it
 * from whichever source it uses. A null source leaves every field null.
 */
using System;
using System.Data;
using GSClientSecurityCommon.GSSecureService;

namespace Syvetix.StandAloneFiler
{
    /// <summary>
    /// Maintains contact information for a particular filing.
    /// </summary>
    [Serializable]
    public class ContactInfo
    {
        private string name, phone, phoneext, fax, email;

        public ContactInfo() { }
        public ContactInfo(DataRow row)
        {
            // The indexer throws if any of the five columns is missing. DBNull values become empty
            // strings, so contacts built from a row hold "" where web-built ones may hold null.
            if (row == null) return;
            this.Name = row["ContactName"].ToString();
            this.Phone = row["ContactPhone"].ToString();
            this.PhoneExt = row["ContactPhoneExt"].ToString();
            this.Fax = row["ContactFax"].ToString();
            this.Email = row["ContactEmail"].ToString();
        }

        public ContactInfo(AgencyInfoWS aiws)
        {
            if (aiws == null) return;
            email = aiws.ContactEmail;
            fax = aiws.ContactFax;
            name = aiws.ContactName;
            phone = aiws.ContactPhone;
            phoneext = aiws.ContactPhoneExt;
        }

        public string Name 
        { 
            get { return name; }
            set { name = value; }
        }
        public string Phone 
        { 
            get { return phone; }
            set { phone = value; }
        }
        public string PhoneExt 
        { 
            get { return phoneext; }
            set { phoneext = value; }
        }
        public string Fax 
        { 
            get { return fax; }
            set { fax = value; }
        }
        public string Email 
        { 
            get { return email; }
            set { email = value; }
        }
    }
}
