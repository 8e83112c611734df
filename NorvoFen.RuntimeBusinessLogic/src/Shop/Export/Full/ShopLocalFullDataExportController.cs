/*
 * Copies the shop's local database file into a destination folder and then hands the IDs of the
 * pages, articles, file assets and image assets that shop records point to over to
 * ShopLocalFullExportAsArticleGroupLikeController.Export. Shop connection pools are closed for the
 * whole run and reopened in a finally block. Each collector walks shop records through a
 * controller built on the same ShopContext and runs a cancel check per record. Each collector
 * gathers IDs in a HashSet to drop duplicates, and returns only the IDs above zero, because 0
 * stands in for an object reference that could not be resolved.
 */
using MoreLinq;
using ZetaShortPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Export.Full {
	public static class ShopLocalFullDataExportController {
		/// <summary>
		/// The order matters: the destination folder is created before anything is copied into it,
		/// and the pools are closed before the database file is copied. OpenAll in the finally
		/// block restores the pools even when the copy, a lookup or a cancel check throws.
		/// </summary>
		public static void Export(ShopLocalFullDataExportInformation information) {
			var shopContext = information.ShopContext;

			information.DestinationFolderPath.CheckCreate();
			ShopConnectionPoolGuard.CloseAll();
			try {
				var ssCtrl = new ShopLocalStorageController(shopContext);
				var sourceDbFilePath = ssCtrl.GetDbFilePath();
				var destDbFilePath = information.DestinationFolderPath.CombineFile(sourceDbFilePath.Name);
				// The copy keeps the source file's name, and the overwrite flag replaces a file of
				// that name already in the destination.
				sourceDbFilePath.CopyTo(destDbFilePath.FullName, true);

				var referencedPages = getReferencedPages(information);
				var referencedArticles = getReferencedArticles(information);
				var referencedFileAssets = getReferencedFileAssets(information);
				var referencedImageAssets = getReferencedImageAssets(information);

				var info = new ShopLocalFullExportAsArticleGroupLikeInformation {
					Cancelable = information.Cancelable,
					Project = information.Project,
					DestinationFolderPath = information.DestinationFolderPath,
					Pages = referencedPages,
					Articles = referencedArticles,
					FileAssets = referencedFileAssets,
					ImageAssets = referencedImageAssets
				};
				// The second export gets the same destination folder, so the database copy and the
				// referenced content end up side by side.
				ShopLocalFullExportAsArticleGroupLikeController.Export(info);
			}
			finally {
				ShopConnectionPoolGuard.OpenAll();
			}
		}

		/// <summary>
		/// Collects the page IDs from two sources. The first is the four page references of every
		/// legal entity. The second is the pages of active articles that use a non-deprecated
		/// shop-zone article style and sit in an active project folder.
		/// </summary>
		private static IList<int> getReferencedPages(ShopLocalFullDataExportInformation information) {
			var referencedPages = new HashSet<int>();

			var le_ctrl = new ShopLegalEntityController(information.ShopContext);
			var p = information.Project;
			le_ctrl.GetAll().ForEach(le => {
				CancelHelper.CheckThrowCancel(information.Cancelable);
				// A reference that detects as an article adds the ID of the page holding that
				// article. Object types other than page or article add nothing.
				if (le.AgbPageOid.DetectObjectType() == ObjectType.Page) {
					// A lookup that finds nothing adds 0, which the final filter drops.
					referencedPages.Add(p.PageManager.GetPageByObjectIDLazy(le.AgbPageOid)?.ID ?? 0);
				} else if (le.AgbPageOid.DetectObjectType() == ObjectType.Article) {
					referencedPages.Add(p.ArticleManager.GetArticleByIDLazy(le.AgbPageOid)?.PageID ?? 0);
				}

				if (le.RevocationPageOid.DetectObjectType() == ObjectType.Page) {
					referencedPages.Add(p.PageManager.GetPageByObjectIDLazy(le.RevocationPageOid)?.ID ?? 0);
				} else if (le.RevocationPageOid.DetectObjectType() == ObjectType.Article) {
					referencedPages.Add(p.ArticleManager.GetArticleByIDLazy(le.RevocationPageOid)?.PageID ?? 0);
				}

				if (le.ShipmentCostsPageOid.DetectObjectType() == ObjectType.Page) {
					referencedPages.Add(p.PageManager.GetPageByObjectIDLazy(le.ShipmentCostsPageOid)?.ID ?? 0);
				} else if (le.ShipmentCostsPageOid.DetectObjectType() == ObjectType.Article) {
					referencedPages.Add(p.ArticleManager.GetArticleByIDLazy(le.ShipmentCostsPageOid)?.PageID ?? 0);
				}

				if (le.PrivacyPageOid.DetectObjectType() == ObjectType.Page) {
					referencedPages.Add(p.PageManager.GetPageByObjectIDLazy(le.PrivacyPageOid)?.ID ?? 0);
				} else if (le.PrivacyPageOid.DetectObjectType() == ObjectType.Article) {
					referencedPages.Add(p.ArticleManager.GetArticleByIDLazy(le.PrivacyPageOid)?.PageID ?? 0);
				}
			});

			var allArticleStyles = information.Project.StyleManager.GetAllArticleStyles(false, LegacyInMemoryAdapterBehavior.Run);
			var shopArticleStyles = allArticleStyles.Where(style => style != null && !style.IsDeprecated && style.Zone == StyleZone.Shop).ToList();
			if (shopArticleStyles.Any()) {
				// GetArticlesByArticleStyleName runs once for each style and folder pair. For
				// example, 3 shop styles and 4 folders give 12 calls.
				var pfs = information.Project.PageManager.GetAllProjectFolders(PageActiveMode.Active, PageVisibleMode.All);
				foreach (var style in shopArticleStyles) {
					foreach (var pf in pfs) {
						// An article whose Page is null compares as not equal to the folder ID, so
						// it is skipped.
						var articles = information.Project.ArticleManager.GetArticlesByArticleStyleName(style.Name).Where(a => a.IsActive && a.Page?.ProjectFolderID == pf.ID);
						foreach (var a in articles) {
							referencedPages.Add(a.PageID);
						}
					}
				}
			}

			// The HashSet has already removed duplicates. This filter removes the 0 placeholders
			// and any negative IDs. The list follows the set's enumeration order, which is not a
			// sort order.
			var referencedPages_clean = referencedPages.Where(s => s > 0).ToList();
			return referencedPages_clean;
		}

		private static IList<int> getReferencedArticles(ShopLocalFullDataExportInformation information) {
			var referencedArticles = new HashSet<int>();

			var le_ctrl = new ShopLegalEntityController(information.ShopContext);
			le_ctrl.GetAll().ForEach(le => {
				CancelHelper.CheckThrowCancel(information.Cancelable);
			});

			var referencedArticles_clean = referencedArticles.Where(s => s > 0).ToList();
			return referencedArticles_clean;
		}

		/// <summary>
		/// Collects file asset IDs from each legal entity's two e-mail attachment references, when
		/// they detect as files, and from the file references that ShopGuaranteeDocuments reports
		/// for this shop.
		/// </summary>
		private static IList<int> getReferencedFileAssets(ShopLocalFullDataExportInformation information) {
			var referencedFileAssets = new HashSet<int>();

			var shopContext = information.ShopContext;
			var project = information.Project;

			var le_ctrl = new ShopLegalEntityController(shopContext);
			le_ctrl.GetAll().ForEach(le => {
				CancelHelper.CheckThrowCancel(information.Cancelable);

				if (le.EMailAttachment01FileOid.DetectObjectType() == ObjectType.File) {
					referencedFileAssets.Add(project.AssetManager.GetFileAssetByObjectIDLazy(le.EMailAttachment01FileOid)?.ID ?? 0);
				}

				if (le.EMailAttachment02FileOid.DetectObjectType() == ObjectType.File) {
					referencedFileAssets.Add(project.AssetManager.GetFileAssetByObjectIDLazy(le.EMailAttachment02FileOid)?.ID ?? 0);
				}
			});

			var referencedDocumentOids = ShopGuaranteeDocuments.GetReferencedFileOids(shopContext);
			foreach (var oid in referencedDocumentOids) {
				CancelHelper.CheckThrowCancel(information.Cancelable);
				// These OIDs are looked up without a type check. An OID that resolves to no file
				// asset adds 0 and is filtered out below.
				referencedFileAssets.Add(project.AssetManager.GetFileAssetByObjectIDLazy(oid)?.ID ?? 0);
			}

			var referencedFileAssets_clean = referencedFileAssets.Where(s => s > 0).ToList();
			return referencedFileAssets_clean;
		}

		/// <summary>
		/// Collects image asset IDs from shop categories, article images and article variants. Only
		/// references whose object type detects as an image are looked up.
		/// </summary>
		private static IList<int> getReferencedImageAssets(ShopLocalFullDataExportInformation information) {
			var referencedImageAssets = new HashSet<int>();

			var shopContext = information.ShopContext;
			var project = information.Project;

			var cat_ctrl = new ShopCategoryController(shopContext);
			cat_ctrl.GetAll().ForEach(cat => {
				CancelHelper.CheckThrowCancel(information.Cancelable);

				if (cat.ImageOid.DetectObjectType() == ObjectType.Image) {
					referencedImageAssets.Add(project.AssetManager.GetImageAssetByObjectIDLazy(cat.ImageOid)?.ID ?? 0);
				}
			});

			var img_ctrl = new ShopArticleImageController(shopContext);
			img_ctrl.GetAll().ForEach(img => {
				CancelHelper.CheckThrowCancel(information.Cancelable);

				if (img.ImageOid.DetectObjectType() == ObjectType.Image) {
					referencedImageAssets.Add(project.AssetManager.GetImageAssetByObjectIDLazy(img.ImageOid)?.ID ?? 0);
				}
			});

			var var_ctrl = new ShopArticleVariantController(shopContext);
			var_ctrl.GetAll().ForEach(var => {
				CancelHelper.CheckThrowCancel(information.Cancelable);

				if (var.ImageOid.DetectObjectType() == ObjectType.Image) {
					referencedImageAssets.Add(project.AssetManager.GetImageAssetByObjectIDLazy(var.ImageOid)?.ID ?? 0);
				}
			});

			var referencedImageAssets_clean = referencedImageAssets.Where(s => s > 0).ToList();
			return referencedImageAssets_clean;
		}
	}
}
