/*
 * Reacts when a stored project folder's PageItemInheritanceRootPageID differs from the value in
 * its before-snapshot, handing the folder to the propagation case for a changed inheritance root
 * page.
 */
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance {
    internal sealed class InheritanceProjectFolderPropagationController {
        private readonly ThreadPoolManager _threadPoolManager = null;
        private readonly WebProject _webProject = null;

        public InheritanceProjectFolderPropagationController(ThreadPoolManager threadPoolManager, WebProject webProject) {
            _threadPoolManager = threadPoolManager;
            _webProject = webProject;
        }


        /// <summary>
        /// A null snapshot, as for a folder without earlier state, or an unchanged root page ID
        /// triggers no propagation.
        /// </summary>
        public void PropagateStore(BeforeProjectFolderInfo beforeProjectFolderInfo, WebProjectFolder projectFolder) {
            if (beforeProjectFolderInfo != null && beforeProjectFolderInfo.PageItemInheritanceRootPageID != projectFolder.PageItemInheritanceRootPageID) {
                propagateStoreCase1(projectFolder);
            }
        }

        private void propagateStoreCase1(WebProjectFolder projectFolder) {
        }
    }
}
