// Shared by the stand-ins in stubs/: the one folder under which they keep their state and data files.
using System;
using System.Configuration;
using System.IO;

namespace StandIn
{
    /// <summary>
    /// The folder that the StandInServiceFolder setting names (appSettings of StandAloneFiler.exe.config);
    /// without it, a folder "StandInService" under the DataDirectory setting, or under the user's local
    /// application data. Tests set Root directly.
    /// </summary>
    public static class StandInFolder
    {
        private static string root;

        public static string Root
        {
            get
            {
                if (root == null)
                {
                    root = ConfigurationManager.AppSettings["StandInServiceFolder"];
                    if (string.IsNullOrEmpty(root))
                    {
                        string data = ConfigurationManager.AppSettings["DataDirectory"];
                        if (string.IsNullOrEmpty(data))
                            data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StandAloneFiler");
                        root = Path.Combine(data, "StandInService");
                    }
                }
                Directory.CreateDirectory(root);
                return root;
            }
            set { root = value; }
        }

        /// <summary>
        /// A sub-folder of Root, created when missing.
        /// </summary>
        public static string Sub(string name)
        {
            string dir = Path.Combine(Root, name);
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
