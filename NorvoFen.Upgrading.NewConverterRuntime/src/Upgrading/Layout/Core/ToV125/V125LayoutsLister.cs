/*
 * Lists the immediate subfolders of the global layouts folder, excluding any whose name starts
 * with an underscore.
 */
using System.Collections.Generic;
using System.Linq;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Layout.Core.ToV125
{
    /// <summary>
    /// Functionality to list all layout folders of a project.
    /// </summary>
    internal sealed class V125LayoutsLister
    {
        private readonly ZlpDirectoryInfo _globalLayoutsFolder;
        public V125LayoutsLister(ZlpDirectoryInfo globalLayoutsFolder)
        {
            _globalLayoutsFolder = globalLayoutsFolder;
        }
        
        public IEnumerable<ZlpDirectoryInfo> GetAllLayoutFolderPaths()
        {
            // ToArray reads the listing once, so later folder changes do not alter the returned
            // sequence.
            return _globalLayoutsFolder.GetDirectories().Where(d => !d.Name.StartsWithNoCase("_")).ToArray();
        }
    }
}
