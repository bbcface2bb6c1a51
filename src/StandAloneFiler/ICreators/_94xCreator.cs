/*
 * Builds 940 filings through the 94x builder. It first produces or reuses a GSF file, checks that
 * file for errors, and builds the final file only when the check finds none. Build stores the
 * filing in the FilingInfo field, which Do94xProcessing reads throughout, so Build must run first.
 */
using System.IO;
using Syvetix.FileBuilder;
using Syvetix.Forms; 
using Syvetix.GSUtils;

namespace Syvetix.StandAloneFiler.ICreators
{
    public class _94xCreator : ICreator
    {
        private FilingInfo FilingInfo;

        public void Build(FilingInfo fiToBuild, FilingInfoDelegate callback, out string OutputFile)
        {
            this.FilingInfo = fiToBuild;
            // Paths are built by plain string concatenation, so OutputDirectory must already end
            // with a directory separator.
            OutputFile = Do94xProcessing(fiToBuild.OutputDirectory + "output.gsf");
        }

        public bool ClaimResponsibility(FilingInfo fiToBuild)
        {
            // Claims only subtype exactly "940" with a RepDate year below the threshold.
            return ((fiToBuild.SubType == "940") && fiToBuild.RepDate.Year < 2011);
        }

        #region Methods

       /// <summary>
       /// Sets ErrorCount, then returns the built file path when the checker finds no errors, or
       /// the GSF path when it finds some. In advanced mode the editor opens on the GSF. Outside
       /// advanced mode an existing GSF is reused as is, and the XML is converted only when no GSF
       /// exists yet.
       /// </summary>
       private string Do94xProcessing(string outputgsf)
        {
            if (File.Exists(outputgsf) || this.FilingInfo.AdvancedMode)
            {
                if (this.FilingInfo.AdvancedMode)
                {
                    try
                    {
                        Logger.WriteToLog("attempting to start 94x editor using previously edited gsf file.");
                        Editor94x editor94x = new Editor94x(this.FilingInfo.SubType, this.FilingInfo.InputXML, outputgsf, false);
                        editor94x.ShowDialog();
                    }
                    catch (System.Exception e)
                    {
                        Logger.WriteToLog(e, "Error building 94x file from editor mode.");
                        throw new UserFriendlyException("An error occurred building your 94x file.", e);
                    }
                }
            }
            else
            {
                try
                {
                    Logger.WriteToLog("Attempting to Build 94x GSF in normal mode using XML file.");
                    // A trimmed subtype of "940" selects Type94x._940; any other subtype builds as
                    // 941.
                    outputgsf = Builder94x.BuildFromXML(this.FilingInfo.InputXML, outputgsf, (this.FilingInfo.SubType.Trim() == "940" ) ? Type94x._940 : Type94x._941, false);                    
                }
                catch (System.Exception e)
                {
                    Logger.WriteToLog(e, "Error building 94x file from XML.");
                    
                    throw new UserFriendlyException("An error occurred building your 94X file.", e);
                }
            }

            //	Before building the file, check to see if there are any errors. If there are, the GSF file
            //	is returned instead of a built file.
            string logPath = this.FilingInfo.OutputDirectory + "log.tmp";
            Logger.WriteToLog("Checking 94x GSF for errors prior to building 94x file.");

            // Checker writes its findings to log.tmp and returns the error count, which also
            // decides the return value below.
            this.FilingInfo.ErrorCount = Builder94x.Checker(this.FilingInfo.SubType, outputgsf, logPath);
            string outputFile;
            if (this.FilingInfo.ErrorCount == 0)
            {
                try
                {
                    Logger.WriteToLog("Attempting to build 94x file.");
                    
                    outputFile = Builder94x.BuildFromGSF(outputgsf, this.FilingInfo.OutputDirectory, (this.FilingInfo.SubType.Trim() == "940") ? Type94x._940 : Type94x._941, false);                    
                    // The status is set to Complete only once the build has returned, so a build
                    // that throws leaves it as it was.
                    this.FilingInfo.Status = FilingStatus.Complete;
                }
                catch(System.Exception e)
                {
                    Logger.WriteToLog(e, "Error building 94x file from GSF.");
                    throw new UserFriendlyException("An error occurred building your 94X file in Advanced Mode.", e);
                }
            }
            else
            {
                return outputgsf;
            }
            return outputFile;
        }

        #endregion

    }
}
