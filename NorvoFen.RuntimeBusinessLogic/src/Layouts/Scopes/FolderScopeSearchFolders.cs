/*
 * Holds one folder kind and its search-folder entries. At construction it drops every entry that
 * is null or has no non-null folder.
 */
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scopes
{
	public sealed class FolderScopeSearchFolders
	{
		internal FolderScopeSearchFolders(FolderKind folderKind, params OneSearchFolderInfo[] folders)
		{
			FolderKind = folderKind;
			// ReSharper disable once PossiblyMistakenUseOfParamsMethod
			Folders = folders.Where(f => f != null && f.IsFoldersNullOrEmpty() == false).ToArray();
		}

		public FolderKind FolderKind { get; }
	
		public OneSearchFolderInfo[] Folders { get; }
	}
}
