/*
 * Wraps the array of page structures in a single top-level object, with one model per structure.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages.Structure;
#region Using directives
using System.Diagnostics.CodeAnalysis;
#endregion

[SuppressMessage("ReSharper", "InconsistentNaming")]
public sealed class ReadPageStructureInformation
{
	public PageStructureModel[] PageStructures {
		get;
		set;
	}
}
