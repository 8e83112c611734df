/*
 * Builds an ordered, de-duplicated list of search folders for one folder kind.
 * FolderScopeController supplies the project, user, layout and global folders. Caller-supplied
 * paths go in front as Project-scope entries. Entries without folders are removed, and the list is
 * sorted by scope. DistinctByBy then collapses entries whose folder paths match
 * case-insensitively. Finally the list is sorted by scope in the opposite direction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBase.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scopes
{
	public sealed class FolderScopeSearchHelper
	{
		public FolderScopeSearchHelper(FolderScopeSearchContext searchContext)
		{
			_searchContext = searchContext;
		}

		/// <summary>
		/// Adds the single path after the params paths. For example, a single path "x" with params
		/// "y" and "z" passes y, z, x on. A null path is filtered out downstream.
		/// </summary>
		public FolderScopeSearchFolders GetFolders(FolderKind folderKind, FolderSortOrder sortOrder,
			string additionalFolderPathToPrepend, params string[] additionalFolderPathsToPrepend)
		{
			var list = additionalFolderPathsToPrepend.ToList();
			list.Add(additionalFolderPathToPrepend);
			return GetFolders(folderKind, sortOrder, list.ToArray());
		}

		public FolderScopeSearchFolders GetFolders(FolderKind folderKind, FolderSortOrder sortOrder,
			DirectoryInfo additionalFolderPathToPrepend, params DirectoryInfo[] additionalFolderPathsToPrepend)
		{
			var list = additionalFolderPathsToPrepend.ToList();
			list.Add(additionalFolderPathToPrepend);
			// Null directories are dropped here before the conversion to full paths.
			return GetFolders(folderKind, sortOrder, list.Where(a => a != null).Select(a => a.FullName).ToArray());
		}

		// ReSharper disable once MethodOverloadWithOptionalParameter
		public FolderScopeSearchFolders GetFolders(FolderKind folderKind, FolderSortOrder sortOrder = FolderSortOrder.LocalFirst,
			params string[] additionalFolderPathsToPrepend)
		{
			// Each non-null extra path becomes its own Project-scope entry holding one folder.
			var allFolderInfos = new List<OneSearchFolderInfo>(
				// ReSharper disable once PossiblyMistakenUseOfParamsMethod
				additionalFolderPathsToPrepend.Where(add => add != null).Select(add => new OneSearchFolderInfo { Scope = FolderScope.Project }.AddFolders(new DirectoryInfo(add))));
			var folderScopeController = new FolderScopeController(_searchContext);
			allFolderInfos.Add(new OneSearchFolderInfo
			{
				Folders = folderScopeController.GetFolders(FolderScope.Project, folderKind, false),
				Scope = FolderScope.Project
			});
			allFolderInfos.Add(new OneSearchFolderInfo
			{
				Folders = folderScopeController.GetFolders(FolderScope.User, folderKind, false),
				Scope = FolderScope.User
			});
			// Layout-scope folders are tagged as Project scope, so they sort and compare as
			// project entries.
			allFolderInfos.Add(new OneSearchFolderInfo
			{
				Folders = folderScopeController.GetFolders(FolderScope.Layout, folderKind, false),
				Scope = FolderScope.Project
			});
			allFolderInfos.Add(new OneSearchFolderInfo
			{
				Folders = folderScopeController.GetFolders(FolderScope.Global, folderKind, false),
				Scope = FolderScope.Global
			});
			// Removes the null results that the controller returns for missing sources or
			// unsupported kinds, since throwIfWrongCombination is false.
			allFolderInfos.RemoveAll(r => r.IsFoldersNullOrEmpty());
			switch(sortOrder)
			{
				case FolderSortOrder.GlobalFirst:
					// GlobalFirst sorts by descending Scope before de-duplication and LocalFirst
					// by ascending Scope. List.Sort is not stable, so entries with equal Scope may
					// swap places.
					allFolderInfos.Sort((x, y) => (-x.Scope.CompareTo(y.Scope)));
					break;
				case FolderSortOrder.LocalFirst:
					allFolderInfos.Sort((x, y) => (x.Scope.CompareTo(y.Scope)));
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(sortOrder));
			}
			allFolderInfos = allFolderInfos
				.DistinctByBy((x, y) => x.FoldersEqualsNoCase(y))
				.ToList();
			switch(sortOrder)
			{
				case FolderSortOrder.GlobalFirst:
					// The final order is the reverse of the order used for de-duplication.
					allFolderInfos.Sort((x, y) => (x.Scope.CompareTo(y.Scope)));
					break;
				case FolderSortOrder.LocalFirst:
					allFolderInfos.Sort((x, y) => (-x.Scope.CompareTo(y.Scope)));
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(sortOrder));
			}
			return new FolderScopeSearchFolders(folderKind, allFolderInfos.ToArray());
		}

		private readonly FolderScopeSearchContext _searchContext;
	}
}
