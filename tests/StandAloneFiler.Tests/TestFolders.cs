using System;
using System.IO;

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
    }
}
