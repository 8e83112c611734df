/*
 * Deletes the folder assets of a web project whose name is the ThickBox or the ServerSideScripting
 * scripting folder under $(ZPStationaryFolder). Names are compared whole and without regard to
 * case, and all other folder assets are kept.
 */
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125 {
    internal sealed class WebProjectOldStandardFolderAssetsRemover {

        private readonly WebProject _webProject;

        public WebProjectOldStandardFolderAssetsRemover(WebProject webProject) {
            _webProject = webProject;
        }

        public void Convert() {
            foreach (var asset in _webProject.AssetManager.GetAllFolderAssets()) {
                if (asset.Name.EqualsNoCase("$(ZPStationaryFolder)\\Scripting\\ThickBox") ||
                    asset.Name.EqualsNoCase("$(ZPStationaryFolder)\\Scripting\\ServerSideScripting")) {
                    asset.Delete();
                }
            }
        }
    }
}
