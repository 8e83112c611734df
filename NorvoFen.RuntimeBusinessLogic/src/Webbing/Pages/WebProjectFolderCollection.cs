/*
 * A plain list of WebProjectFolder items with only an empty constructor.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
	public class WebProjectFolderCollection : List<WebProjectFolder>
	{
		#region Public Constructors (1) 

		public WebProjectFolderCollection()
		{
		}

		#endregion Constructors
	}
}
