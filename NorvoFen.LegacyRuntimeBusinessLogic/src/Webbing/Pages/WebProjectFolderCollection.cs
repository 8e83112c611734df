/*
 * A plain list of WebProjectFolder objects with only an empty constructor.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public class WebProjectFolderCollection : List<WebProjectFolder>
	{
		public WebProjectFolderCollection()
		{
		}
	}
}
