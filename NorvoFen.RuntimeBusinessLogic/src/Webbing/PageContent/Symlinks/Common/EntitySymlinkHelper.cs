/*
 * Maps a symlink element type to the per-type helper that finds which pages hold content pointing
 * at a given entity, and returns that helper's page ID array as is. Only the four element types
 * Article, Column, Paragraph and Container are handled.
 */
using System;

using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;

/// <summary>
/// Static symlink helper.
/// </summary>
public static class EntitySymlinkHelper
{
	/// <summary>
	/// Returns all page IDs that reference the given <paramref name="entityID"/>.
	/// </summary>
	public static int[] GetPageIDsWithContentThatPointToEntity(
		WebProject project,
		int entityID,
		SymlinkElementType elementType)
	{
		int[] result;

		switch (elementType)
		{
			case SymlinkElementType.Article:
				result = PageArticleSymlinkHelper.GetPageIDsWithContentThatPointToArticle(project, entityID);
				break;

			case SymlinkElementType.Column:
				result = PageParagraphColumnSymlinkHelper.GetPageIDsWithContentThatPointToParagraphColumn(project, entityID);
				break;

			case SymlinkElementType.Paragraph:
				result = PageParagraphSymlinkHelper.GetPageIDsWithContentThatPointToParagraph(project, entityID);
				break;

			case SymlinkElementType.Container:
				result = PageContainerSymlinkHelper.GetPageIDsWithContentThatPointToContainer(project, entityID);
				break;

			default:
				// Any other enum value, including an undefined numeric cast, throws rather than
				// returning an empty array, so callers learn of an unsupported element type.
				throw new ArgumentOutOfRangeException(nameof(elementType), elementType, null);
		}

		return result;
	}
}
