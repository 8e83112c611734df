/*
 * Reads the template file that PageTemplateFileManager resolves for a page and layout, and returns
 * its whole text as a sequence with a single item. The out value from ReadTextFile is discarded.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files
{
	public static class PageTemplateHtmlFileHelper
	{
		public static IEnumerable<string> GetPageTemplateFileContents( WebPage page, Layout layout )
		{
			List< string > arrContents = new List< string >();

			var file = PageTemplateFileManager.GetPageTemplateFilePath( page, layout );
			var text = UnicodeString.ReadTextFile( file, out _ );

			arrContents.Add( text );

			return arrContents.ToArray();
		}
	}
}
