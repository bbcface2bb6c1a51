using System;
using System.Windows.Forms;
using System.Collections;

namespace Syvetix.StandAloneFiler
{
    // Contains a name, and a link (name) to atts

    class NameAtts
    {
        /// <summary>
        /// Both fields are public and assigned as passed, so either can be null.
        /// </summary>
        public string name;
        public Hashtable atts;

        public NameAtts(string name,Hashtable atts)
        {
            this.name = name;
            this.atts = atts;
        }
        public string sname
            {
            // The part of name before its "~"; needs a "~" in name, otherwise Substring gets a
            // negative length and throws.
            get {
                return this.name.Substring(0,this.name.IndexOf("~"));
                }
            }
        }
}
