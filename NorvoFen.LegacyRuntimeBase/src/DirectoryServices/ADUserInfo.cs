using System;

namespace NorvoFen.LegacyRuntimeBase.DirectoryServices
{
	/// <summary>
	/// A user read from the directory.
	/// </summary>
	public class ADUserInfo
	{
		private ADGroupInfo[] _parentGroupsEx;

		internal ActiveDirectory Directory { get; set; }

		internal string[] MemberOf { get; set; }

		public Guid Guid { get; internal set; }

		public string SamName { get; internal set; }

		public string Name { get; internal set; }

		public string EMail { get; internal set; }

		/// <summary>
		/// The groups that the user is a member of, directly or through other groups; read on
		/// first use.
		/// </summary>
		public ADGroupInfo[] ParentGroupsEx
		{
			get { return _parentGroupsEx ?? (_parentGroupsEx = Directory.GetParentGroups(MemberOf)); }
		}

		public override string ToString()
		{
			return SamName;
		}
	}
}
