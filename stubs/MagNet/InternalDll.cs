// Stand-in for the licensed mag-media engine, which cannot be had here: it cannot validate a licence,
// so it refuses every key and each call ends in the program's own error.
using System.ComponentModel;

namespace SyveTix
{
    /// <summary>
    /// The mag-media engine. Every call checks its licence key first; no key passes here.
    /// </summary>
    public class InternalDll : IMagNet
    {
        public string ProduceMerged(string key, string vendorName, string inputXml, string outputDirectory, int specID, ProgressDelegate progress, object extra)
        {
            throw this.Refuse();
        }

        public string Extract(string mergedFile, string companyName, string key, string outputDirectory, string logName, ProgressDelegate progress)
        {
            throw this.Refuse();
        }

        string IMagNet.ProduceMM(string key, string product, string inputXml, int specID, string outputDirectory, string logName, ProgressDelegate progress)
        {
            throw this.Refuse();
        }

        string IMagNet.Extract(byte[] contents, string companyName, string key, string outputDirectory, string logName, ProgressDelegate progress)
        {
            throw this.Refuse();
        }

        byte[] IMagNet.ReTotal(byte[] contents, string companyName, string key, string outputDirectory)
        {
            throw this.Refuse();
        }

        /// <summary>
        /// The licence check: no key is valid here.
        /// </summary>
        private LicenseException Refuse()
        {
            return new LicenseException(typeof(InternalDll), this, "The license key is not valid.");
        }
    }
}
