/*
 * Derives a list of paragraph columns that offers the List constructors: empty, filled from a
 * sequence, or with a capacity.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

public class WebParagraphColumnCollection : List<WebParagraphColumn>
{
	public WebParagraphColumnCollection()
	{
	}

	public WebParagraphColumnCollection(IEnumerable<WebParagraphColumn> collection)
		: base(collection)
	{
	}

	public WebParagraphColumnCollection(int capacity)
		: base(capacity)
	{
	}
}
