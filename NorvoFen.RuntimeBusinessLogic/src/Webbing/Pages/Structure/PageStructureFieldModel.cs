/*
 * One named style field in a page structure, with an optional default value of any type.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages.Structure;

#region Using directives
using System.Diagnostics.CodeAnalysis;
#endregion

[SuppressMessage("ReSharper", "InconsistentNaming")]
public sealed class PageStructureFieldModel
{
	public string Name {
		get;
		set;
	}

	public object? DefaultValue
	{
		get;
		set;
	}
}
