/*
 * Holds one resolved article group entry: the name it was requested by, the matching ArticleGroup,
 * and an optional area name.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages.Structure;

#region Using directives
using System.Diagnostics.CodeAnalysis;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping;
#endregion

[SuppressMessage("ReSharper", "InconsistentNaming")]
public sealed class FullArticleGroupInfo
{
	public string ArticleGroupName {
		get;
		init;
	}

	public ArticleGroup? ArticleGroup
	{
		get;
		init;
	}

	public string? AreaName {
		get;
		init;
	}
}
