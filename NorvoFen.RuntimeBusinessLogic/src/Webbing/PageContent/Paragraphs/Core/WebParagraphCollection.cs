/*
 * A List of WebParagraph. The enumerable constructor treats a null source as an empty sequence
 * instead of passing null to the base constructor.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core
{
	public class WebParagraphCollection : List<WebParagraph>
	{
		public WebParagraphCollection()
		{
		}

		public WebParagraphCollection(IEnumerable<WebParagraph> collection) : base(collection ?? Array.Empty<WebParagraph>())
		{
		}

		public WebParagraphCollection(int capacity) : base(capacity)
		{
		}
	}
}
