/*
 * Copies a symlink target article's content into each article that points at it and stores each
 * one. The copy uses a clone of the store information set up for mass symlink operations. The
 * processed-article bookkeeping stays on the caller's original, so it is shared across calls.
 * Standalone targets copy everything; other targets copy only content.
 */
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;

public static class ArticleSymlinkUpToDateEnsurer
{
	public static void EnsureSymlinksContentsUpToDateWithSymlinkTarget(
		WebArticle symlinkTargetArticle, StoreInformation storeInformation)
	{
		var articles = ArticleSymlinkHelper.GetArticlesThatPointToArticle(
			symlinkTargetArticle.WebProject, symlinkTargetArticle.ID,
			includeMyself: false);

		var si = storeInformation.CloneAsEntryPoint(false);

		si.ConfigureForMassSymlinkOperations(
			storeInformation.SymlinkRelated.IsOrderPositionOrVisibilityOnly);

		bool isStandaloneCopy = symlinkTargetArticle.IsStandaloneTarget();

		var copyMode = isStandaloneCopy
			? SymlinkCopyMode.Everything
			: SymlinkCopyMode.Content;
		
		articles.Where(symlinkArticle => symlinkArticle.ID != symlinkTargetArticle.ID).
			ForEach(symlinkArticle =>
			{
				// Marking happens before copying and storing, so a nested call that reaches the
				// same article through the shared bookkeeping skips it.
				if (storeInformation.SymlinkRelated.WasArticleProcessed(
					symlinkArticle.ID))
				{
					// Have we already processed this symlinkArticle
					return;
				}
	
				// Mark as processed
				storeInformation.SymlinkRelated.MarkArticleAsProcessed(
					symlinkArticle.ID);

				// Copy from main article to symlink
				ArticleSymlinkContentCopier.CopyContent(
					si,
					symlinkArticle, 
					symlinkTargetArticle, 
					copyMode);

				symlinkArticle.Store(si);
			});            
	}
}
