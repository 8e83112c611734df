/*
 * Maps a folder scope and a folder kind to the directories that hold that kind of content. The
 * paths come from the search context's folder storage manager, its loaded web project or its
 * layout. Global and User both read the same FolderStorageManager, picking its global or user
 * folders. Project needs a loaded web project, and Layout needs a layout. A missing environment,
 * project or layout gives null. An unsupported kind throws ArgumentOutOfRangeException unless
 * throwIfWrongCombination is false, in which case it also gives null. Every array that is returned
 * passes through trim.
 */
using System;
using System.IO;
using System.Linq;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scopes
{
	public sealed class FolderScopeController
	{
		public FolderScopeController(FolderScopeSearchContext searchContext)
		{
			_searchContext = searchContext;
		}

		/// <summary>
		/// Returns null, not an empty array, when the scope's source is missing or an unsupported
		/// kind is allowed. An unknown scope throws regardless of the flag.
		/// </summary>
		public DirectoryInfo[] GetFolders(FolderScope scope, FolderKind kind, bool throwIfWrongCombination = true)
		{
			switch(scope)
			{
				case FolderScope.Global:
					if(_searchContext.GlobalFolderEnvironment == null)
					{
						return null;
					}
					FolderStorageManager gfsm = _searchContext.GlobalFolderEnvironment.FolderStorageManager;
					switch(kind)
					{
						case FolderKind.Program:
							return trim(gfsm.ApplicationsFolder);
						case FolderKind.Layouts:
							return trim(gfsm.GlobalLayoutsFolder);
						case FolderKind.ProjectTemplates:
							return trim(gfsm.GlobalProjectTemplatesFolder);
						// Widgets give two folders: the common widgets folder, then the active or
						// inactive shop widgets folder, chosen by WantOnlineShop.
						case FolderKind.Widgets:
							var shopSettingsController = new ShopSettingsController(_searchContext.ShopContext);
							return trim(
								gfsm.WidgetsFolder,
								shopSettingsController.WantOnlineShop ? gfsm.ShopWidgetsFolder : gfsm.ShopWidgetsInactiveFolder
							);
						case FolderKind.ArticleGroups:
							return trim(gfsm.ArticleGroupsFolder);
						case FolderKind.Boilerplate:
							return trim(gfsm.BoilerplateFolder);
						case FolderKind.InjectedLayout:
							return trim(gfsm.InjectedLayoutFolder);
						case FolderKind.Variants:
							// Variants sit in a "variants" subfolder named after the layout. For
							// example, a layout named Shop gives
							// GlobalLayoutsFolder/Shop/variants.
							if(_searchContext.Layout != null)
							{
								DirectoryInfo f = gfsm.GlobalLayoutsFolder.CombineDirectory(_searchContext.Layout.Name, "variants");
								return trim(f);
							}
							return null;
						default:
							if(throwIfWrongCombination)
							{
								throw new ArgumentOutOfRangeException("kind");
							}
							return null;
					}
					// ReSharper disable once HeuristicUnreachableCode
				case FolderScope.User:
					if(_searchContext.GlobalFolderEnvironment == null)
					{
						return null;
					}
					FolderStorageManager ufsm = _searchContext.GlobalFolderEnvironment.FolderStorageManager;
					switch(kind)
					{
						case FolderKind.Layouts:
							return trim(ufsm.UserLayoutsFolder);
						case FolderKind.ProjectTemplates:
							return trim(ufsm.UserProjectTemplatesFolder);
						case FolderKind.Widgets:
							return trim(ufsm.UserWidgetsFolder);
						case FolderKind.ArticleGroups:
							return trim(ufsm.UserArticleGroupsFolder);
						case FolderKind.InjectedLayout:
							return trim(ufsm.UserInjectedLayoutFolder);
						case FolderKind.Projects:
							return trim(ufsm.ProjectsFolder);
						case FolderKind.Variants:
							if(_searchContext.Layout != null)
							{
								DirectoryInfo f = ufsm.UserLayoutsFolder.CombineDirectory(_searchContext.Layout.Name, "variants");
								return trim(f);
							}
							return null;
						default:
							if(throwIfWrongCombination)
							{
								throw new ArgumentOutOfRangeException("kind");
							}
							return null;
					}
					// ReSharper disable once HeuristicUnreachableCode
				case FolderScope.Project:
					{
						Webbing.Projects.WebProject wpp = _searchContext.WebProject;
						// An unloaded project counts the same as no project.
						if(wpp == null || !wpp.IsLoaded)
						{
							return null;
						}
						switch(kind)
						{
							case FolderKind.Layouts:
								// The local layouts folder goes through CheckCreate before use,
								// here and for Variants below.
								return trim(_searchContext.WebProject.SettingsGeneral.LocalLayoutsFolder.CheckCreate());
							case FolderKind.Widgets:
								return trim(_searchContext.WebProject.SettingsGeneral.LocalWidgetsFolder);
							case FolderKind.ArticleGroups:
								return trim(_searchContext.WebProject.SettingsGeneral.LocalArticleGroupsFolder);
							case FolderKind.InjectedLayout:
								return trim(_searchContext.WebProject.SettingsGeneral.LocalInjectedLayoutFolder);
							case FolderKind.Variants:
								if(_searchContext.Layout != null)
								{
									DirectoryInfo f = _searchContext.WebProject.SettingsGeneral.LocalLayoutsFolder.CheckCreate()
										.CombineDirectory(_searchContext.Layout.Name, "variants");
									return trim(f);
								}
								return null;
							default:
								if(throwIfWrongCombination)
								{
									throw new ArgumentOutOfRangeException("kind");
								}
								return null;
						}
						// ReSharper disable once HeuristicUnreachableCode
					}
				// In Layout scope the paths come from the layout object itself, not from a storage
				// manager.
				case FolderScope.Layout:
					{
						if(_searchContext.Layout == null)
						{
							return null;
						}
						switch(kind)
						{
							case FolderKind.Widgets:
								return trim(_searchContext.Layout.LocalWidgetsFolderPath);
							case FolderKind.ArticleGroups:
								return trim(_searchContext.Layout.LocalArticleGroupsFolderPath);
							case FolderKind.Variants:
								return trim(_searchContext.Layout.VariantsFolderPath);
							default:
								if(throwIfWrongCombination)
								{
									throw new ArgumentOutOfRangeException("kind");
								}
								return null;
						}
						// ReSharper disable once HeuristicUnreachableCode
					}
				default:
					throw new ArgumentOutOfRangeException("scope");
			}
		}

		/// <summary>
		/// Drops null entries and strips trailing backslashes. For example, "C:\Data\" becomes
		/// "C:\Data", and an array holding only null becomes an empty array. Null is returned only
		/// when the array itself is null.
		/// </summary>
		private static DirectoryInfo[] trim(params DirectoryInfo[] info)
		{
			if(info == null)
			{
				return null;
			}
			// ReSharper disable once PossiblyMistakenUseOfParamsMethod
			return info.Where(i => i != null).Select(i => new DirectoryInfo(i.FullName.TrimEnd('\\'))).ToArray();
		}

		private readonly FolderScopeSearchContext _searchContext;
	}
}
