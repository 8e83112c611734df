/*
 * Strips a trailing .xml from the project's layout variant folder name and stores the layout
 * settings only when it did so. The suffix test ignores case and four characters are cut by
 * length, so "Blue.XML" becomes "Blue". Null or empty names and names without the suffix stay
 * unchanged.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125 {
    internal sealed class WebProjectToLayoutAndVariantLinkConverter {

        private readonly WebProject _webProject;

        public WebProjectToLayoutAndVariantLinkConverter(WebProject webProject) {
            _webProject = webProject;
        }

        public void Convert() {
            var variantLink = _webProject.SettingsLayout.VariantFolderName;

            if (!string.IsNullOrEmpty(variantLink)) {
                if (variantLink.EndsWithNoCase(".xml")) {
                    _webProject.SettingsLayout.VariantFolderName = _webProject.SettingsLayout.VariantFolderName.Substring(0, _webProject.SettingsLayout.VariantFolderName.Length - ".xml".Length);
                    _webProject.SettingsLayout.Store();
                }
            }
        }
    }

}
