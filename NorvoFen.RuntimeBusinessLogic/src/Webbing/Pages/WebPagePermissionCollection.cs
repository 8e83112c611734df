/*
 * A plain list of WebPagePermission items that can start empty or as a copy of another sequence.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
	public class WebPagePermissionCollection : List<WebPagePermission>
	{
		#region Public Constructors (2) 

		public WebPagePermissionCollection()
		{
		}

		public WebPagePermissionCollection(IEnumerable<WebPagePermission> collection) : base(collection)
		{
		}

		#endregion Constructors
	}
}
