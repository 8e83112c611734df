using System;

namespace NorvoFen.RuntimeBase.Code.Sys {
	/// <summary>
	/// Defines how to convert the short link to a path
	/// </summary>
	[Flags]
	public enum SLGP_FLAGS {
		/// <summary>
		/// Requests the short name 
		/// </summary>
		SLGP_SHORTPATH = 0x1,
		/// <summary>
		/// Retrieves the Universal Naming Convention (UNC) path name of the link
		/// </summary>
		SLGP_UNCPRIORITY = 0x2,
		/// <summary>
		/// Requests the raw path, return value may now contain any environment strings
		/// </summary>
		SLGP_RAWPATH = 0x4
	}
}
