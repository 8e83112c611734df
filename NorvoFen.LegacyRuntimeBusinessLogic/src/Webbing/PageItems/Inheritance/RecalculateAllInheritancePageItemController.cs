/*
 * Recalculates page item inheritance for the whole project by walking every project folder, active
 * or not and visible or not, and each page tree depth first with a page before its children. On
 * each page it loads the inheritance-related articles. Entail root and unghosted ghost articles
 * are pushed down the page subtree to matching real ghost articles. Real ghost articles whose
 * origin is missing or not an entail root article are deleted. CancelHelper.CheckThrowCancel is
 * called at every level and for every article, so a cancel request can stop the run between steps.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance
{
    public sealed class RecalculateAllInheritancePageItemController
    {
        private readonly Cancelable _cancelable;
        private readonly WebProject _webProject;

        public RecalculateAllInheritancePageItemController(Cancelable cancelable, WebProject webProject)
        {
            _cancelable = cancelable;
            _webProject = webProject;
        }

        public void RealculateAll()
        {
            CancelHelper.CheckThrowCancel(_cancelable, null);
            WebProjectFolderCollection folderCollection = _webProject.PageManager.GetAllProjectFolders(PageRetrieveActiveMode.ActiveAndInactive,
                                                                                                       PageRetrieveVisibilityMode.VisibleAndInvisible);

            foreach (WebProjectFolder projectFolder in folderCollection)
            {
                processProjectFolder(projectFolder);
            }
        }

        private void processProjectFolder(WebProjectFolder projectFolder)
        {
            CancelHelper.CheckThrowCancel(_cancelable, null);
            WebPageCollection pageCollection = projectFolder.ChildPages;

            foreach (WebPage page in pageCollection)
            {
                processPage(page);
            }
        }

        private void processPage(WebPage page)
        {
            CancelHelper.CheckThrowCancel(_cancelable, null);
            coreProcessPage(page);

            WebPageCollection pageCollection = page.ChildPages;

            foreach (WebPage childPage in pageCollection)
            {
                processPage(childPage);
            }
        }

        private void coreProcessPage(WebPage page)
        {
            PageItemDataAccessHelper pageItemDataAccessHelper = new PageItemDataAccessHelper(_webProject);
            // A new helper is created per page; articles that are neither root, unghosted ghost
            // nor real ghost articles are skipped below.
            WebPageItemCollection unghostedArticles = pageItemDataAccessHelper.GetInheritanceRelatedArticlesOnPage(page.ID);

            foreach (WebPageItem unghostedArticle in unghostedArticles)
            {
                CancelHelper.CheckThrowCancel(_cancelable, null);

                if (unghostedArticle.IsEntailRootArticle || unghostedArticle.IsUnghostedGhostArticle)
                {
                    coreProcessRootPageItem(page, unghostedArticle);
                }
                else if (unghostedArticle.IsRealGhostArticle)
                {
                    coreProcessGhostPageItem(unghostedArticle);
                }
            }
        }

        /// <summary>
        /// Recurses through the page and all its descendants with the same article, looking on each
        /// page for the item that inherits from the article's source ID.
        /// </summary>
        private void coreProcessRootPageItem(WebPage page, WebPageItem pageItem)
        {
            CancelHelper.CheckThrowCancel(_cancelable, null);
            // An entail root article is its own source, while an unghosted ghost uses the ID it
            // was inherited from: root 40 looks for items inheriting from 40, and an unghosted
            // ghost of 40 with ID 55 also looks for 40.
            int inheritedFromPageItemID = pageItem.IsEntailRootArticle ? pageItem.ID : pageItem.InheritedFromPageItemID;

            PageItemDataAccessHelper pageItemDataAccessHelper = new PageItemDataAccessHelper(_webProject);
            WebPageItem inheritingGhostArticle = pageItemDataAccessHelper.GetPageItemByInheritedFromIDOnPage(inheritedFromPageItemID, page.ID);

            // The processed article can be found on its own page and is skipped there.
            if (inheritingGhostArticle != null && inheritingGhostArticle.ID != pageItem.ID)
            {
                if (inheritingGhostArticle.IsRealGhostArticle)
                {
                    // o.k. go on inside
                    PageItemInheritanceContentCopier.CopyContent(inheritingGhostArticle, pageItem);
                }
                else if (inheritingGhostArticle.IsUnghostedGhostArticle)
                {
                    // nothing to do here and deeper because unghosted articles block inheritance
                    return;
                }
            }

            // Child pages are visited whether or not a ghost was found on this page, but not after
            // the return above.
            foreach (WebPage childPage in page.ChildPages)
            {
                coreProcessRootPageItem(childPage, pageItem);
            }
        }

        private void coreProcessGhostPageItem(WebPageItem pageItem)
        {
            CancelHelper.CheckThrowCancel(_cancelable, null);

            if (pageItem != null && pageItem.IsRealGhostArticle)
            {
                // A ghost whose origin cannot be loaded, or whose origin is itself not an entail
                // root article, such as a ghost of a ghost, is deleted.
                WebPageItem originPageItem = _webProject.PageItemManager.GetPageItemByID(pageItem.InheritedFromPageItemID);

                // SVN 8994 solve problem with ghost articles inherited from ghost articles
                if (originPageItem == null || !originPageItem.IsEntailRootArticle)
                {
                    pageItem.Delete();
                }
            }
        }
    }
}
