/*
 * Gathers layout headers from an optional extra folder and from the host's layouts folder. A
 * subfolder counts only if it has a meta configuration file and is not hidden. Headers whose name
 * or folder name is already in the list are dropped, and because the extra folder is read first,
 * its layouts win over host layouts with the same name. The combined list then goes through
 * LayoutManager.MarkIfSelectable with a count limit, and the returned items are sorted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using FileAttributes = ZetaLongPaths.Native.FileAttributes;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation
{
    public class LayoutHeaderInformationController
    {
        #region Fields

        private readonly IRuntimeBusinessLogicHost _host;

        #endregion

        #region Constructor

        public LayoutHeaderInformationController(IRuntimeBusinessLogicHost host)
        {
            _host = host;
        }
        #endregion

        #region --== methods ==--

        /// <summary>
        /// Passes int.MaxValue as the count limit for MarkIfSelectable.
        /// </summary>
        public LayoutHeaderInformationCollection GetAllLayoutHeaders(
            string additionalLayoutsFolderPath = null)
        {
            return GetAllLayoutHeaders(
                additionalLayoutsFolderPath,
                int.MaxValue
            );
        }

        internal LayoutHeaderInformationCollection GetAllLayoutHeaders(
            string additionalLayoutsFolderPath, int maxCount)
        {
            var result = new LayoutHeaderInformationCollection();

            // A null, empty or missing extra folder is skipped, so only the host's layouts are
            // read.
            if (!string.IsNullOrEmpty(additionalLayoutsFolderPath) &&
                ZlpIOHelper.DirectoryExists(additionalLayoutsFolderPath))
            {
                foreach (var folderPath in ZlpIOHelper.GetDirectories(additionalLayoutsFolderPath))
                {
                    if (IsValidLayoutHeaderFolder(folderPath))
                    {
                        var layoutHeader = new LayoutHeaderInformation();
                        layoutHeader.LoadFromFolder(folderPath.FullName);

                        if (!hasAlready(result, layoutHeader))
                        {
                            result.Add(layoutHeader);
                        }
                    }
                }
            }

            foreach (var folderPath in _host.LayoutsFolder.GetDirectories())
            {
                if (IsValidLayoutHeaderFolder(folderPath))
                {
                    var layoutHeader = new LayoutHeaderInformation();
                    layoutHeader.LoadFromFolder(folderPath.FullName);

                    if (!hasAlready(result, layoutHeader))
                    {
                        result.Add(layoutHeader);
                    }
                }
            }

            // MarkIfSelectable works on ILayout, so the headers are converted to an ILayout array
            // here and cast back when the result list is refilled below; that cast assumes every
            // returned item is a LayoutHeaderInformation.
            var layoutHeaderMarkedAsSelectable = LayoutManager.MarkIfSelectable(
                Array.ConvertAll<LayoutHeaderInformation, ILayout>(
                    result.ToArray(),
                    x => x
                ),
                maxCount);

            // The list is emptied and refilled from what MarkIfSelectable returned, so its output
            // replaces the gathered list.
            result.Clear();
            foreach (var layoutHeader in layoutHeaderMarkedAsSelectable)
            {
                result.Add((LayoutHeaderInformation) layoutHeader);
            }

            // Sorting with the default comparer needs LayoutHeaderInformation to be comparable;
            // List.Sort throws InvalidOperationException otherwise.
            result.Sort();

            return result;
        }

        /// <summary>
        /// Linear scan of the headers gathered so far, so building the list costs quadratic time in
        /// the number of layouts. A match on either the name or the folder name counts, ignoring
        /// case: "Blue" and "blue" are duplicates.
        /// </summary>
        private static bool hasAlready(IEnumerable<LayoutHeaderInformation> result,
                                       LayoutHeaderInformation layoutHeader)
        {
            foreach (var p in result)
            {
                string pName = p.Name;
                string pFolderName = p.FolderName;

                string layoutHeaderName = layoutHeader.Name;
                string layoutFolderName = layoutHeader.FolderName;

                if (string.Compare(pName, layoutHeaderName, StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(pFolderName, layoutFolderName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// A folder is valid when &lt;folder&gt;\meta\&lt;ConfigurationFileName&gt; exists and the
        /// folder itself is not hidden.
        /// </summary>
        internal static bool IsValidLayoutHeaderFolder(ZlpDirectoryInfo folderPath)
        {
            return ZlpIOHelper.FileExists(
                ZlpPathHelper.Combine(
                    folderPath.FullName,
                    "meta",
                    LayoutHeaderInformation.ConfigurationFileName
                )) && (folderPath.Attributes & FileAttributes.Hidden) == 0;
        }
        #endregion
    }
}
