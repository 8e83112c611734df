/*
 * Provides three operations on OneSearchFolderInfo: an emptiness test, a case-insensitive
 * comparison of folder paths, and appending folders.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scopes
{
	public static class OneSearchFolderInfoExtensions
	{
		public static bool IsFoldersNullOrEmpty(this OneSearchFolderInfo info)
		{
			// Returns true for a null info, a null or zero-length Folders array, or an array that
			// holds only nulls.
			return info?.Folders is not {Length: > 0} || info.Folders.All(f => f == null);
		}

		public static bool FoldersEqualsNoCase(this OneSearchFolderInfo one, OneSearchFolderInfo two)
		{
			if(one?.Folders == null)
			{
				if(two?.Folders == null)
				{
					return true;
				}
			}
			// The different fallbacks, -1 and -2, make a null array unequal to a non-null one.
			// Arrays of equal length are then compared by their semicolon-joined full paths.
			if((one?.Folders?.Length ?? -1) != (two?.Folders?.Length ?? -2))
			{
				return false;
			}
			string key1 = string.Join(";", one?.Folders?.Select(f => f.FullName) ?? Enumerable.Empty<string>());
			string key2 = string.Join(";", two?.Folders?.Select(f => f.FullName) ?? Enumerable.Empty<string>());
			return key1.EqualsNoCase(key2);
		}

		public static OneSearchFolderInfo AddFolders(this OneSearchFolderInfo info, params DirectoryInfo[] folders)
		{
			if(info == null)
			{
				return null;
			}
			var list = new List<DirectoryInfo>();
			if(info.Folders != null)
			{
				list.AddRange(info.Folders);
			}
			// New folders go after the existing ones, and null entries are kept.
			list.AddRange(folders);
			info.Folders = list.ToArray();
			return info;
		}
	}
}
