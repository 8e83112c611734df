/*
 * Attribute scope, global or page, each with a symbolic name.
 */
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Attributes
{
	public enum AttributeMode
	{
		[SymbolicName("global")] // ReSharper disable once UnusedMember.Global
		Global,
		[SymbolicName("page")]
		Page
	}
}
