// Stand-in for the CD burner component, a device that cannot be had here: "burns" by copying the
// added files into the folder that the CDBurnFolder setting names (default StandInServiceFolder\CD).
using System.Collections;
using System.Configuration;
using System.IO;
using StandIn;

namespace XPBurn
{
    /// <summary>
    /// A CD recorder with its list of files to write.
    /// </summary>
    public class XPBurnCD
    {
        /// <summary>
        /// Disc blocks of 2048 bytes count the progress.
        /// </summary>
        private const int BlockSize = 2048;

        private readonly Hashtable filesToBurn = new Hashtable();
        private readonly MediaInfo mediaInfo = new MediaInfo();

        public event NotifyCDProgress BlockProgress;
        public event NotifyCompletionStatus BurnComplete;

        /// <summary>
        /// The one recorder the stand-in has.
        /// </summary>
        public string[] RecorderDrives
        {
            get { return new string[] { "CD Burner (stand-in)" }; }
        }

        /// <summary>
        /// The recorder to use; the stand-in has one, so the choice is not kept.
        /// </summary>
        public string BurnerDrive
        {
            set { }
        }

        public MediaInfo MediaInfo
        {
            get { return this.mediaInfo; }
        }

        /// <summary>
        /// Name on disc to full path of the file.
        /// </summary>
        public Hashtable FilesToBrun
        {
            get { return this.filesToBurn; }
        }

        /// <summary>
        /// Adds a file (a relative name is taken from the current directory) under nameOnDisc.
        /// </summary>
        public void AddFile(string fileName, string nameOnDisc)
        {
            this.filesToBurn[nameOnDisc] = Path.GetFullPath(fileName);
        }

        /// <summary>
        /// Copies the files into the CD folder (a simulated burn copies nothing), raising
        /// BlockProgress after each file and BurnComplete with 0 at the end.
        /// </summary>
        public void RecordDisc(bool simulate, bool ejectAfterBurn)
        {
            string disc = ConfigurationManager.AppSettings["CDBurnFolder"];
            if (string.IsNullOrEmpty(disc))
                disc = StandInFolder.Sub("CD");
            Directory.CreateDirectory(disc);

            int total = 0;
            foreach (string file in this.filesToBurn.Values)
                total += Blocks(file);

            int done = 0;
            foreach (DictionaryEntry entry in this.filesToBurn)
            {
                if (!simulate)
                    File.Copy((string)entry.Value, Path.Combine(disc, (string)entry.Key), true);
                done += Blocks((string)entry.Value);
                if (this.BlockProgress != null)
                    this.BlockProgress(done, total);
            }

            if (this.BurnComplete != null)
                this.BurnComplete(0);
        }

        private static int Blocks(string file)
        {
            return (int)((new FileInfo(file).Length + BlockSize - 1) / BlockSize);
        }
    }
}
