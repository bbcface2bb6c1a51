// Stand-in for the telemetry collector: reads only what the runtime and /proc tell (0 where they tell nothing).
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace GSClientSecurityCommon
{
    /// <summary>
    /// Collects the machine facts that go with usage logs.
    /// </summary>
    public static class VoyeurUtils
    {
        public static VoyeurInformation RetrieveVoyeurInformation()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return new VoyeurInformation
            {
                CPUMhz = (int)ProcValue("/proc/cpuinfo", "cpu MHz"),
                DotNetVersion = Environment.Version.ToString(),
                OperatingSystem = Environment.OSVersion.ToString(),
                ProductVersion = entry == null ? "" : entry.GetName().Version.ToString(),
                TotalRAM = (int)(ProcValue("/proc/meminfo", "MemTotal") / 1024)
            };
        }

        /// <summary>
        /// The number after the colon on the first line of a /proc file that starts with key; 0 when there is none.
        /// </summary>
        private static decimal ProcValue(string path, string key)
        {
            if (!File.Exists(path))
            {
                return 0;
            }

            foreach (string line in File.ReadAllLines(path))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && line.StartsWith(key))
                {
                    string[] words = line.Substring(colon + 1).Trim().Split(' ');
                    decimal.TryParse(words[0], NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value);
                    return value;
                }
            }

            return 0;
        }
    }
}
