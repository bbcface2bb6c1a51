namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupWriting
{
    /// <summary>
    /// A wrapping object to return an error count, error message and output xml bundled together
    /// </summary>
    public class MultiCompanySetupWriterResult
    {
        /// <summary>
        /// ErrorText holds only the last error, while ErrorCount counts all of them.
        /// </summary>
        public int ErrorCount { get; set; }
        public string ErrorText { get; set; }
        public string OutputXML { get; set; }
    }
}
