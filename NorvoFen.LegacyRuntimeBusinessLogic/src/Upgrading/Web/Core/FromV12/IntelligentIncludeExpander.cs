/*
 * Collects every .css, .html and .txt file below a project folder, including all subfolders, and
 * hands each file to a per-file processing step together with the host.
 */
using System.Collections.Generic;
using System.IO;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
    public class IntelligentIncludeExpander
    {
        public void Expand(IRuntimeBusinessLogicHost host, string projectBaseFolderPath)
        {
            processEverything(host, projectBaseFolderPath);
        }

        #region process

        private static void processEverything(IRuntimeBusinessLogicHost host, string baseFolderPath)
        {
            // Files are grouped by type, all CSS first, then HTML, then TXT, so they are handed on
            // in that order rather than by folder.
            var relevantFilesToLookInto = new List<ZlpFileInfo>();
            relevantFilesToLookInto.AddRange(ZlpIOHelper.GetFiles(baseFolderPath, "*.css", SearchOption.AllDirectories));
            relevantFilesToLookInto.AddRange(ZlpIOHelper.GetFiles(baseFolderPath, "*.html", SearchOption.AllDirectories));
            relevantFilesToLookInto.AddRange(ZlpIOHelper.GetFiles(baseFolderPath, "*.txt", SearchOption.AllDirectories));

            foreach (var filePath in relevantFilesToLookInto)
            {
                processStylesCssFile(host, filePath);
            }
        }

        private static void processStylesCssFile(IRuntimeBusinessLogicHost host, ZlpFileInfo stylesFilePath)
        {
        }
        #endregion
    }
}
