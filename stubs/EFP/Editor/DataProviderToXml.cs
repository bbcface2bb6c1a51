// Part of the EFP library (the maker's editor cannot be had here): turns (edited) data back into the
// payroll input XML.
namespace Syvetix.EFP.Editor
{
    /// <summary>
    /// Writes a data provider back as XML.
    /// </summary>
    public static class DataProviderToXml
    {
        /// <summary>
        /// The payroll input XML of the data as it now stands (UTF-8), which XmlDataProvider reads again.
        /// </summary>
        public static byte[] GetXmlFile(IDataProvider data, string atlasJurisdiction, string atlasType)
        {
            return ((XmlDataProvider)data).GetXml();
        }
    }
}
