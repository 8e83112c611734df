using System;

namespace NorvoFen.LegacyRuntimeBase.Logging
{
	/// <summary>
	/// Specify what is considered used implicitly if marked with <see cref="MeansImplicitUseAttribute"/> or <see cref="UsedImplicitlyAttribute"/>.
	/// </summary>
	[Flags]
	public enum ImplicitUseTargetFlags
	{
		/// <summary>
		/// Default must equal Itself, so unmarked members are not counted as used.
		/// </summary>
		Default = Itself,
		/// <summary>
		/// Only the marked entity itself counts as used, not its members.
		/// </summary>
		Itself = 1,

		/// <summary>
		/// Members of entity marked with attribute are considered used.
		/// </summary>
		Members = 2,

		/// <summary>
		///	Entity marked with attribute and all its members considered used.
		/// </summary>
		WithMembers = Itself | Members
	}
}
