/*
 * Builds a cache key from a search context. When caching is off it returns a fresh GUID string.
 * Otherwise it returns the layout's base folder path, then the web project's, and falls back to a
 * new object.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scopes
{
	public static class FolderScopeSearchContextMemCacheExtensions
	{
		public static object MakeKeyPreferLayout(this FolderScopeSearchContext fssc)
		{
			if(fssc.AllowCaching == false)
			{
				return Guid.NewGuid().ToString();
			}

			var layout = fssc.Layout;
			if(layout != null)
			{
				return layout.BaseFolderPath;
			}

			var webProject = fssc.WebProject;
			if(webProject == null)
			{
				return new object();
			}

			return webProject.BaseFolderPath;
		}
	}
}
