/*
 * Resolves a content model's article group references into FullArticleGroupInfo objects through
 * the project's style manager.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages.Structure;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
#region Using directives
using System;
using System.Linq;
#endregion


public static class PageStructureContentModelExtensions
{

	public static FullArticleGroupInfo[] GetArticleGroupInfos(
		this PageStructureContentModel model,
		WebProject project)
	{
		// Null or empty input yields an empty array, never null.
		if (model?.ArticleGroups == null || model.ArticleGroups.Length <= 0)
		{
			return Array.Empty<FullArticleGroupInfo>();
		}

		// Names the style manager cannot resolve are dropped, and the remaining entries keep their
		// order.
		return model.ArticleGroups
			.Select(agr =>
				new FullArticleGroupInfo
				{
					AreaName = agr.AreaName,
					ArticleGroupName = agr.Name,
					ArticleGroup = project.StyleManager.GetArticleGroupByName(agr.Name)
				})
			.Where(s => s.ArticleGroup != null)
			.Select(s => s)
			.ToArray();
	}
}
