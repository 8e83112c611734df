/*
 * Runs a one-time migration of a project's old headers to new sliding header articles, guarded by
 * a flag in the project's dynamic settings. It first checks the inheritance root page of each
 * project folder and migrates any root that lacks a new header. If not every root already had one,
 * it then walks every global page tree. Last, it offers for deletion the image assets added during
 * these steps. Each page migration picks a creator by header location and records the result in a
 * list shared with later creators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
	internal class MainHeaderArticleConverter
	{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;
		private readonly Cancelable _cancelable;
		/// <summary>
		/// Collects the non-null results of every page migrated by this instance and is passed to
		/// each creator, so later pages can see the headers already created.
		/// </summary>
		private readonly List<ProcessedHeaderInfo> _processedHeaders = new List<ProcessedHeaderInfo>();

		public MainHeaderArticleConverter(IRuntimeBusinessLogicHost host, WebProject project, Cancelable cancelable)
		{
			_host = host;
			_project = project;
			_cancelable = cancelable;
		}

		/// <summary>
		/// force skips the IsProcessableProject test and is passed on to the lookup and the
		/// creators; it does not override the didRun flag.
		/// </summary>
		public void ConvertHeaders(bool force = false)
		{
			if (!Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(_project.SettingsDynamic["MainHeaderArticleConverter.didRun"]))
			{
				if (force || HeaderLookupInfo.IsProcessableProject(_project))
				{
					// Check if "global" header should be created
					var assetIDsBefore = _project.AssetManager.GetAllImageAssetIDs().ToArray();
					if (!checkCreateRootHeaderArticleIfNotPresent(force))
					{
						// We only need to do all this when we haven't created a header at global level.
						// Otherwise, all "old" headers will be obsolete, anyway.
						migrateOldHeadersToNewHeaders(force);
						var assetIDsAfter = _project.AssetManager.GetAllImageAssetIDs().ToArray();
						// IDs present after but not before: before {1,2}, after {1,2,5} gives {5}.
						// Assets that already existed are never offered for deletion.
						var assetsDifference = assetIDsAfter.Except(assetIDsBefore);


						var potentialDeletableImageOids =
							assetsDifference.Select(id => _project.AssetManager.GetImageAssetByID(id))
							.Where(i => i != null)
							.Select(i => i.ObjectID).ToArray();

						ImageDeleter.DeleteImagesIfOnlyCertainReferences(_project, potentialDeletableImageOids, 0);
					}

					// The flag is set whether or not the full migration ran, and flushed so later
					// calls return at once. An unprocessable project without force leaves it
					// unset.
					_project.SettingsDynamic["MainHeaderArticleConverter.didRun"] = true;
					_project.SettingsDynamic.Flush();
				}
			}
		}

		/// <summary>
		/// Returns true only when every folder's root already had a new header; the roots that
		/// lacked one are migrated on the way, and that result is false. With zero folders, 0
		/// equals 0 and the result is true.
		/// </summary>
		private bool checkCreateRootHeaderArticleIfNotPresent(bool force)
		{
			var haveNewHeaders = 0;
			var projectFolders = _project.PageManager.GetAllProjectFolders(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
			foreach (var projectFolder in projectFolders)
			{
				var rootPage = Webbing.PageItems.Inheritance.Helper.InheritanceParentChildPageHelper.CheckGetInheritanceRootPage(projectFolder);
				if (hasNewHeader(rootPage))
				{
					haveNewHeaders++;
				}
				else
				{
					coreMigratePage(rootPage, true, force);
				}
			}
			return haveNewHeaders == projectFolders.Count;
		}

		private static bool hasNewHeader(WebPage inheritanceRootPage)
		{
			return HeaderHelper.GetNewHeaderArticleOnPage(inheritanceRootPage) != null;
		}

		/// <summary>
		/// The cancelable is checked before each folder and before each global page tree.
		/// </summary>
		private void migrateOldHeadersToNewHeaders(bool force)
		{
			var projectFolders = _project.PageManager.GetAllProjectFolders(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
			foreach (var projectFolder in projectFolders)
			{
				CancelHelper.CheckThrowCancel(_cancelable);
				var globalPages = _project.PageManager.GetGlobalPages(projectFolder, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
				var rootPage = Webbing.PageItems.Inheritance.Helper.InheritanceParentChildPageHelper.CheckGetInheritanceRootPage(projectFolder);
				foreach (var page in globalPages)
				{
					CancelHelper.CheckThrowCancel(_cancelable);
					coreDoMigrateOldHeadersToNewHeaders(page, rootPage, force);
				}
			}
		}

		/// <summary>
		/// The root page is skipped because the root step handles it, but its children are still
		/// visited. Recursion depth follows the depth of the page tree.
		/// </summary>
		private void coreDoMigrateOldHeadersToNewHeaders(WebPage page, WebPage inheritanceRootPage, bool force)
		{
			if (page.ID != inheritanceRootPage.ID)
			{
				coreMigratePage(page, true, force); // NOTE: We want to preserve the inheritance chain here, that's why we use allowInheritLookup = true
			}
			foreach (var childPage in page.ChildPages)
			{
				coreDoMigrateOldHeadersToNewHeaders(childPage, inheritanceRootPage, force);
			}
		}

		/// <summary>
		/// Lookup info and a fresh locator are built for every page; lookupInfo.Where supplies the
		/// allowed sources in priority order.
		/// </summary>
		private void coreMigratePage(WebPage page, bool allowInheritLookup, bool force)
		{
			var lookupInfo = HeaderLookupInfo.GetLookupInfo(_project, force);
			var headerLocator = new HeaderOnPageLocator(_host, _project);
			var headerLocationOption = headerLocator.HasHeaderOnPage(page, lookupInfo.Where, allowInheritLookup);
			ProcessedHeaderInfo processedHeaderInfo;
			switch (headerLocationOption)
			{
				case HeaderLocation.Article:
					var creatorFromArticle =
						new CoreHeaderMigrationCreatorFromOldHeaderInArticles(
							_host,
							_project);
					processedHeaderInfo = creatorFromArticle.CreateNewHeaderFromOldHeaderInArticlesOnPage(
						page,
						_processedHeaders,
						force);
					break;

				case HeaderLocation.Attribute:
					var creatorFromAttributes = new CoreHeaderMigrationCreatorFromOldHeaderInAttributes(
						_host,
						_project);
					processedHeaderInfo = creatorFromAttributes.CreateNewHeaderFromOldHeaderInAttributesOnPage(
						page,
						_processedHeaders);
					break;

				case HeaderLocation.Layout:
					var creatorFromLayout = new CoreHeaderMigrationCreatorFromOldHeaderInLayout(
						_host,
						_project);
					// When the lookup allows it, a layout image is combined with title and text
					// from attributes; the force variant is used so that a title or text is taken
					// even without an image attribute.
					processedHeaderInfo = creatorFromLayout.CreateNewHeaderFromOldHeaderInLayoutOnPage(
						page,
						_processedHeaders,
						lookupInfo.CanTakeImageFromLayoutAndTextFromAttributes
							? HeaderOnPageLocator.ForceCheckGetAttributeHeaderOnPage(page, allowInheritLookup)
							: null);
					break;

				case null:
					processedHeaderInfo = null;
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
			// Pages with no header, or whose creator returned null, leave the shared list
			// unchanged.
			if (processedHeaderInfo != null)
			{
				_processedHeaders.Add(processedHeaderInfo);
			}
		}

	}
}
