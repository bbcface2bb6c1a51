// Stand-in for the form renderer's box definition, which cannot be had here: read from the attributes
// of a NodeDef, FormBox or CommonFormBox element.
using System;
using System.Globalization;
using System.Xml;

namespace Syvetix.Cosmos
{
    /// <summary>
    /// One box of a form: its id, kind, format, place on the page (fractions of the page's width and
    /// height) and value.
    /// </summary>
    public class BoxInfo : ICloneable
    {
        public string boxid;
        public string type;
        public string format;
        public string justification;
        public double px;
        public double py;
        public double pdx;
        public double pdy;
        public int torder;
        public string val;

        /// <summary>
        /// Reads the attributes BoxID, Type, Format, Justification, PX, PY, PDX, PDY, TabOrder and
        /// Value of the element the reader is on, without moving the reader. A box without TabOrder
        /// gets int.MaxValue.
        /// </summary>
        public BoxInfo(XmlTextReader reader)
        {
            this.boxid = reader.GetAttribute("BoxID");
            this.type = reader.GetAttribute("Type");
            this.format = reader.GetAttribute("Format");
            this.justification = reader.GetAttribute("Justification");
            this.px = ReadDouble(reader, "PX");
            this.py = ReadDouble(reader, "PY");
            this.pdx = ReadDouble(reader, "PDX");
            this.pdy = ReadDouble(reader, "PDY");
            string order = reader.GetAttribute("TabOrder");
            this.torder = order == null ? int.MaxValue : int.Parse(order, CultureInfo.InvariantCulture);
            this.val = reader.GetAttribute("Value");
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        private static double ReadDouble(XmlTextReader reader, string name)
        {
            string value = reader.GetAttribute(name);
            return value == null ? 0.0 : double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
