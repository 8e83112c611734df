/*
 * Builds a readable path for a page by walking its parents up to the top, then joining the titles
 * root first, so a chain A ← B ← C started at C gives "A → B → C".
 */
using System.Collections.Generic;

using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers;

public static class RecyclerHierarchyHelper
{
	public static string GetHierarchy(WebPage start)
	{
		var list = new List<string>();

		while (start != null)
		{
			list.Add(start.TitleOrName);

			start = start.ParentPageOrProjectFolder;
		}

		list.Reverse();

		return 
			string.Join(
				" → ",
				list);
	}
}
