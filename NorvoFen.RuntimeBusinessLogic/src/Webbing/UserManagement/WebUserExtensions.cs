/*
 * Counts the distinct effective category names of the users, case-insensitively (default category
 * included). A null sequence counts zero.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;

public static class WebUserExtensions
{
	public static int GetCategoryCount(this IEnumerable<WebUser> users)
	{
		if (users == null)
			return 0;

		var categories = new HashSet<string>();

		foreach (var user in users)
			categories.Add(user.CategoryName.ToLowerInvariant());

		return categories.Count;
	}
}
