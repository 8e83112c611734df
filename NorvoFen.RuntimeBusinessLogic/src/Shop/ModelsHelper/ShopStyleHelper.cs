/*
 * Treats each subfolder of the shop widgets folder as a shop style. IsShopStyle checks a name
 * against those folder names case-insensitively, and GetShopStyleNames lists them. Both read the
 * folder again on each call.
 */
using System.Linq;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    public static class ShopStyleHelper
    {
        public static bool IsShopStyle(WebProject webProject, string styleName)
        {
            return ((DirectoryInfo)webProject.Context.GlobalFolderEnvironment
                .FolderStorageManager.ShopWidgetsFolder)
                .SafeGetDirectories().Any(d => d.Name.EqualsNoCase(styleName));
        }
        public static string[] GetShopStyleNames(this WebProject webProject)
        {
            return ((DirectoryInfo)webProject.Context.GlobalFolderEnvironment
                .FolderStorageManager.ShopWidgetsFolder)
                .SafeGetDirectories().Select(d => d.Name).ToArray();
        }
    }
}
