/*
 * A plain list of WebPagePermission objects, and the second constructor fills it from any sequence
 * of permissions in their order.
 */
using System.Collections.Generic;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public class WebPagePermissionCollection : List<WebPagePermission>
	{
		public WebPagePermissionCollection()
		{
		}

		public WebPagePermissionCollection(IEnumerable<WebPagePermission> collection)
			: base(collection)
		{
		}
	}
}
