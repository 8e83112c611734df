using System;
namespace NorvoFen.LegacyRuntimeBase.Sys.ShellLink
{
	/// <summary>
	/// Flags of the path getter of the shell link interface used to manipulate
	/// shell link objects (*.lnk files).
	/// </summary>
	[Flags]
	public enum SLGP_FLAGS
	{
		/// <summary>
		/// Single-bit values can be combined with a bitwise OR; keep them as powers of two.
		/// </summary>
		SLGP_SHORTPATH = 0x0001,
		SLGP_UNCPRIORITY = 0x0002,
		SLGP_RAWPATH = 0x0004
	}
}
