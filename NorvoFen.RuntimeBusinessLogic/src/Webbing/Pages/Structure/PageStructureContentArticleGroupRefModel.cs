/*
 * References an article group by name, optionally tied to an area; GetArticleGroupInfos resolves
 * these references.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages.Structure;

#region Using directives
using System.Diagnostics.CodeAnalysis;
#endregion


[SuppressMessage("ReSharper", "InconsistentNaming")]
public sealed class PageStructureContentArticleGroupRefModel
{
	public string Name {
		get;
		set;
	}

	public string? AreaName
	{
		get;
		set;
	}
}
