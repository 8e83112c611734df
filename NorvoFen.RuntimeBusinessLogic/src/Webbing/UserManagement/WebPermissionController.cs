using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement
{
	/// <summary>
	/// Controls the permissions.
	/// </summary>
	public static class WebPermissionController
	{
		/// <summary>
		/// Returns an entailed permission for the page. It may come from a preceding folder.
		/// </summary>
		/// <param name="page">The page folder.</param>
		/// <param name="permission">Given permission to be checked.</param>
		/// <returns></returns>
		public static WebPagePermission GetSimilarEntailedPermissionForPage(WebPage page, WebPagePermission permission)
		{
			// The search starts at the parent, so the page's own permissions are never returned;
			// it walks upward until no parent remains.
			while ((page = page.ParentPageOrProjectFolder) != null)
			{
				var permissions = page.Permissions;
				if (permissions != null)
				{
					// check it thoroughly...
					var entailed = new List<WebPagePermission>(permissions.ToArray()).Find(
						a => (a.Entail && a.UserGroupID == permission.UserGroupID));
					if (entailed != null)
					{
						return entailed;
					}
				}
			}
			// null means no ancestor folder holds an entailing permission for that user group.
			return null;
		}
	}
}
