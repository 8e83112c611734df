/*
 * Clears out a project's old layout folder, found by name under the project's local layouts
 * folder, after a layout has been set up. If the optional provider is present,
 * ConvertTemplateMdb2Xml runs on both the new layout's folder and the old one. Only when the old
 * folder then holds a .zptpl file at its top level are its files and every subfolder except
 * variants moved to the recycle bin.
 */
using System.Linq;
using MoreLinq;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Layout.Core.ToV125
{
    internal class V125LegacyLayoutDeleter
    {
        private readonly WebProject _webProject;
        private readonly IExternalFunctionsProvider _externalFunctionsProvider;
        public V125LegacyLayoutDeleter(WebProject webProject, IExternalFunctionsProvider externalFunctionsProvider)
        {
            _webProject = webProject;
            _externalFunctionsProvider = externalFunctionsProvider;
        }

        public void Delete(global::NorvoFen.RuntimeBusinessLogic.Layouts.Core.Layout layout, string oldLayoutFolderName)
        {
            var oldLayoutFolder = _webProject.SettingsGeneral.LocalLayoutsFolder.CombineDirectory(oldLayoutFolderName);
            if (!oldLayoutFolder.Exists)
                return;
            if (_externalFunctionsProvider != null)
            {
                _externalFunctionsProvider.ConvertTemplateMdb2Xml(layout.BaseFolderPath);
                _externalFunctionsProvider.ConvertTemplateMdb2Xml(oldLayoutFolder);
            }
            // Without a top-level .zptpl file the old folder is left as it is.
            if (oldLayoutFolder.GetFiles("*.zptpl").FirstOrDefault() == null)
                return;

            deleteAllExceptVariants(oldLayoutFolder);
        }

        private static void deleteAllExceptVariants(ZlpDirectoryInfo folder)
        {
            folder.GetDirectories().Where(f => !f.Name.EqualsNoCase("variants")).ForEach(f => f.MoveToRecycleBin());
            folder.GetFiles().ForEach(f => f.MoveToRecycleBin());
        }
    }
}
