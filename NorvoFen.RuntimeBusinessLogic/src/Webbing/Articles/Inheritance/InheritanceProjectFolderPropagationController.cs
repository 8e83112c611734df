/*
 * Reacts to a project folder save by comparing the article inheritance root page ID in the
 * BeforeProjectFolderInfo snapshot with the folder's current PageItemInheritanceRootPageID. Only
 * when the two differ is propagateStoreCase1 called. A null snapshot runs nothing.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance {
    
    internal sealed class InheritanceProjectFolderPropagationController {

        private readonly WebProject _webProject;
        
        public InheritanceProjectFolderPropagationController( WebProject webProject ) {
            _webProject = webProject;
        }

        public void PropagateStore( BeforeProjectFolderInfo beforeProjectFolderInfo, WebProjectFolder projectFolder) {
            if (beforeProjectFolderInfo != null && beforeProjectFolderInfo.ArticleInheritanceRootPageID != projectFolder.PageItemInheritanceRootPageID) {
                this.propagateStoreCase1(projectFolder);
            }
        }

        private void propagateStoreCase1( WebProjectFolder projectFolder ) {
        }

    }
}
