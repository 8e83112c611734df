// Missing class of this part, written from its callers: finds a layout by its folder name; asks the application for the editors of layout items.
using System;
using System.Collections.Generic;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts
{
    /// <summary>
    /// Looks layouts up in an optional additional folder first, then in the host's layouts folder.
    /// </summary>
    public class LayoutManager
    {
        private readonly IRuntimeBusinessLogicHost _host;

        public LayoutManager(IRuntimeBusinessLogicHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The application tells the editor, value type and converter of a layout configuration item.
        /// </summary>
        public event EventHandler<ResolveEditorTypeEventArgs> ResolveEditorType;

        public void DoResolveEditorType(ResolveEditorTypeEventArgs e)
        {
            ResolveEditorType?.Invoke(this, e);
        }

        public Layout GetLayoutByFolderName(string layoutFolderName, ZlpDirectoryInfo additionalFoldersPath, bool throwIfNotFound = true)
        {
            if (!string.IsNullOrEmpty(layoutFolderName))
            {
                var checkPaths = new List<ZlpDirectoryInfo> { _host.LayoutsFolder };
                if (additionalFoldersPath != null)
                    checkPaths.Insert(0, additionalFoldersPath);

                foreach (var checkPath in checkPaths)
                {
                    var layoutFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(checkPath.FullName, layoutFolderName));
                    if (layoutFolder.Exists)
                        return new Layout(_host, layoutFolder);
                }
            }

            if (throwIfNotFound)
                throw new LayoutNotFoundException(layoutFolderName ?? string.Empty);
            return null;
        }

        /// <summary>
        /// Every layout stays selectable: no edition limits the number of layouts.
        /// </summary>
        internal static ILayout[] MarkIfSelectable(ILayout[] layouts, int maxCount)
        {
            return layouts;
        }
    }
}
