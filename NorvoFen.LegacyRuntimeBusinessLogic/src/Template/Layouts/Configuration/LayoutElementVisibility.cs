using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;

/// <summary>
/// None is 0x01, not zero, so it is a real flag; All is 0x01 + 0x02 + 0x04 = 0x07.
/// </summary>
[Flags]
public enum LayoutElementVisibility
{
	/// <summary>
	/// whatever
	/// </summary>
	None = 0x01,

	/// <summary>
	/// For simple users
	/// </summary>
	Simple = 0x02,

	/// <summary>
	/// For advanced user
	/// </summary>
	Full = 0x04,

	/// <summary>
	/// All of them.
	/// </summary>
	All = Full + Simple + None
}
