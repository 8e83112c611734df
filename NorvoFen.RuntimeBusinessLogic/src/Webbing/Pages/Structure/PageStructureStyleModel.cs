/*
 * Groups the style fields of a page structure as an array of field models.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages.Structure;
#region Using directives
using System.Diagnostics.CodeAnalysis;
#endregion

[SuppressMessage("ReSharper", "InconsistentNaming")]
public sealed class PageStructureStyleModel
{
	public PageStructureFieldModel[] Fields
	{
		get;
		set;
	}
}
