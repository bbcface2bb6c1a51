using System.Runtime.InteropServices;

namespace Syvetix.StandAloneFiler
{
	/// <summary>
	/// The MEMORYSTATUS block that kernel32's GlobalMemoryStatus fills (FileBuilder reads the
	/// total physical memory from it).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MemoryStatus
	{
		public uint dwLength;
		public uint dwMemoryLoad;
		public uint totalPhys;
		public uint availPhys;
		public uint totalPageFile;
		public uint availPageFile;
		public uint totalVirtual;
		public uint availVirtual;
	}
}
