using System;
using System.IO;
using Syvetix.GSUtils;
using Xunit;

// The tests share static settings and one X display: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// Temporary folders for the tests, each new and empty.
    /// </summary>
    internal static class TestFolders
    {
        public static string NewTemp()
        {
            string dir = Path.Combine(Path.GetTempPath(), "saf-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Points the data directory and the stand-ins' folder at new temporary folders; the data
        /// directory holds the sample registration, as README's start puts it there.
        /// </summary>
        public static string NewDataDirectory()
        {
            string dir = NewTemp();
            GeneralProperties.GSCDataDirectory = Path.Combine(dir, "data");
            StandIn.StandInFolder.Root = Path.Combine(dir, "standin");
            File.Copy(Path.Combine(RepositoryRoot(), "samples", "registration.xml"), Path.Combine(GeneralProperties.GSCDataDirectory, "registration.xml"));
            return GeneralProperties.GSCDataDirectory;
        }

        /// <summary>
        /// A new data directory, and the registration that Main reads from it.
        /// </summary>
        public static Syvetix.Registration.RegistrationInfo NewRegistration()
        {
            NewDataDirectory();
            return Syvetix.StandAloneFiler.Program.ReadRegistration();
        }

        /// <summary>
        /// Copies a folder of samples/ to a new temporary folder and gives its path with a
        /// trailing separator, as the program's output folders have.
        /// </summary>
        public static string CopySample(string name)
        {
            string source = Path.Combine(RepositoryRoot(), "samples", name);
            string target = Path.Combine(NewTemp(), name);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            return target + Path.DirectorySeparatorChar;
        }

        public static string RepositoryRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "samples")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }
}
