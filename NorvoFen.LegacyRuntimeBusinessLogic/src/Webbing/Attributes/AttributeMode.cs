using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;

/// <summary>
/// Describes a attribute scopes
/// </summary>
[ComVisible(true)]
public enum AttributeMode
{
	/// <summary>
	/// The global area
	/// </summary>
	[SymbolicName("global")] Global = 0,

	/// <summary>
	/// The attributes that belong to a page
	/// </summary>
	[SymbolicName("page")] Page = 1,
}
