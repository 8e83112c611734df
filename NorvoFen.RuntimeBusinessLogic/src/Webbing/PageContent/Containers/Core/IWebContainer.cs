using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;

/// <summary>
/// Read access to a stored page container: its database ID, its order position, and its paragraphs
/// filtered by article active mode.
/// </summary>
public interface IWebContainer
{
	int DatabaseID { get; }
	int OrderPosition { get; }

	IWebParagraph[] GetParagraphs( ArticleActiveMode activeMode );
}
