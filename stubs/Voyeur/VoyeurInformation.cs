// Data class of the telemetry collector (stand-in in VoyeurUtils.cs): what is known about this machine and program.
namespace GSClientSecurityCommon
{
    /// <summary>
    /// Machine and program facts sent with usage logs.
    /// </summary>
    public class VoyeurInformation
    {
        public int CPUMhz { get; set; }

        public string DotNetVersion { get; set; }

        public string OperatingSystem { get; set; }

        public string ProductVersion { get; set; }

        /// <summary>
        /// Megabytes.
        /// </summary>
        public int TotalRAM { get; set; }
    }
}
