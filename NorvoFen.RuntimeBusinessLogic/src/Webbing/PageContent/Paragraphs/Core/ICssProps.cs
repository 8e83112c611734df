/*
 * Settable CSS class name and inline CSS string for an element.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

public interface ICssProps
{
	string CssClass
	{
		get;
		set;
	}

	string InlineCss
	{
		get;
		set;
	}
}
