// Stand-in for the CD burner component's media description, which cannot be had here.

namespace XPBurn
{
    /// <summary>
    /// The disc in the burner.
    /// </summary>
    public class MediaInfo
    {
        /// <summary>
        /// The stand-in's disc, a folder, can always be written.
        /// </summary>
        public bool isWritable
        {
            get { return true; }
        }
    }
}
