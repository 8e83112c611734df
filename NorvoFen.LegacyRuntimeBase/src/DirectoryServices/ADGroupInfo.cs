using System;

namespace NorvoFen.LegacyRuntimeBase.DirectoryServices
{
	/// <summary>
	/// A group read from the directory.
	/// </summary>
	public class ADGroupInfo
	{
		public Guid Guid { get; internal set; }

		public string SamName { get; internal set; }

		public string DistinguishedName { get; internal set; }

		public override string ToString()
		{
			return SamName;
		}
	}
}
