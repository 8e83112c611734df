/*
 * Wraps a paragraph array in memory behind the container interface, with no database row behind
 * it. Paragraphs go in through a write-only property. When they are read back, only paragraphs
 * with at least one article in the requested active mode are returned; order position is fixed at
 * 0 and the database ID at -1.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;

/// <summary>
/// A container that lives only in memory.
/// </summary>
public class MemoryWebContainer : IWebContainer
{
	public MemoryWebContainer(WebProject webProject)
	{
		WebProject = webProject;
	}

	private IWebParagraph[] _paragraphs;
	public IWebParagraph[] Paragraphs
	{
		set => _paragraphs = value;
	}

	public WebProject WebProject { get; }

	public IWebParagraph[] GetParagraphs(ArticleActiveMode activeMode)
	{
		var resultList = new List<IWebParagraph>();
		if (_paragraphs != null)
		{
			foreach (var paragraph in _paragraphs)
			{
				// A null paragraph gives a null sequence here and is skipped, and a paragraph
				// whose columns hold no matching articles is dropped as well.
				var articlesInParagraph = paragraph?.GetColumns(activeMode).SelectMany(c => c.GetArticles(activeMode));
				if (articlesInParagraph != null && articlesInParagraph.Any())
				{
					resultList.Add(paragraph);
				}
			}
		}
		return resultList.ToArray();
	}

	int IWebContainer.OrderPosition => 0;

	int IWebContainer.DatabaseID => -1;
}
