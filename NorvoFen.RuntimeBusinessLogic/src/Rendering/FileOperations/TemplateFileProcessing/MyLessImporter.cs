/*
 * Resolves LESS @import rules for dotless: each path is located as an asset relative to the
 * importing file's folder, read, optionally run through a dispatch delegate, and parsed into the
 * import node. A parsed file is recorded in the base importer's Imports list, and the import's
 * folder sits on the base class's private path list only while it is parsed. A path that cannot be
 * located or found on disk returns LeaveImport, so dotless keeps that rule as written.
 */
using dotless.Core.Importers;
using dotless.Core.Parser.Tree;
using NorvoFen.RuntimeBusinessLogic.Layouts.Assets;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing
{
    internal sealed class MyLessImporter : Importer
    {
        private readonly IRenderingCentral _central;
        private readonly FileInfo _sourceFilePath;
        private readonly OutputFlavor _outputFlavor;
        private readonly DoDispatchDelegate _doDispatch;

        public MyLessImporter(IRenderingCentral central, FileInfo sourceFilePath, OutputFlavor outputFlavor, DoDispatchDelegate doDispatch)
        {
            _central = central;
            _sourceFilePath = sourceFilePath;
            _outputFlavor = outputFlavor;
            _doDispatch = doDispatch;
        }

        public override ImportAction Import(Import import)
        {
            string path = import.Path;
            FileInfo importFilePath = _sourceFilePath == null ? null : new ScopedAssetsReadController(_sourceFilePath.Directory, _central.FolderScopeSearchContext).LocateAsset(path, false);
            if (importFilePath == null)
                return ImportAction.LeaveImport;
            if (!doImportLessFile(importFilePath, import))
                return ImportAction.LeaveImport;

            return ImportAction.ImportLess;
        }

        private bool doImportLessFile(FileInfo filePath, Import import)
        {
            string lessFilePath = filePath.FullName;
            bool exists = this.FileReader.DoesFileExist(lessFilePath);
            // A path that exists is used as is; otherwise ".less" is appended once, e.g.
            // "theme/base" is retried as "theme/base.less", while "x.less" is not retried.
            if (!exists && !lessFilePath.EndsWith(".less"))
            {
                lessFilePath = lessFilePath + ".less";
                exists = this.FileReader.DoesFileExist(lessFilePath);
            }

            if (!exists)
                return false;
            string fileContents = this.FileReader.GetFileContents(lessFilePath);
            // The source handed to the delegate is the located path, not the one with ".less"
            // appended; the destination comes from makeOutputFilePath.
            if (_doDispatch != null)
                fileContents = _doDispatch(fileContents, filePath, makeOutputFilePath(filePath), _outputFlavor);
            string imported = lessFilePath;
            List<string> paths = this.getPaths();
            // Pushed before parsing and popped in the finally block, so the list stays balanced
            // whether parsing succeeds or throws.
            paths.Add(ZspPathHelper.GetDirectoryPathNameFromFilePath(import.Path));
            try
            {
                if (!string.IsNullOrEmpty(imported))
                    this.Imports.Add(imported);
                import.InnerRoot = this.Parser().Parse(fileContents, lessFilePath);
            }
            catch
            {
                // A failed parse removes the file from Imports before rethrowing, so it is not
                // counted as imported.
                this.Imports.Remove(imported);
                throw;
            }
            finally
            {
                paths.RemoveAt(paths.Count - 1);
            }

            return true;
        }

        /// <summary>
        /// Reads the private "_paths" list of the direct base class by reflection; that class must
        /// declare the field, or GetField returns null and this call throws.
        /// </summary>
        private List<string> getPaths() => (List<string>) this.GetType().BaseType.GetField("_paths", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField).GetValue(this);

        private FileInfo makeOutputFilePath(FileInfo filePath)
        {
            string relativePath = _sourceFilePath == null ? null : ZspPathHelper.GetRelativePath(_sourceFilePath.Directory?.FullName, filePath.Directory?.FullName);
            // An absolute result returns the imported file itself; otherwise the relative path is
            // applied under the import's folder and the file name appended.
            return ZspPathHelper.IsAbsolutePath(relativePath) ? filePath : filePath.Directory.CombineDirectory(relativePath).CombineFile(filePath.Name);
        }

        /// <summary>
        /// Same shape as TemplateFileProcessor.Process, so that method can be passed directly.
        /// </summary>
        public delegate string DoDispatchDelegate(string textToProcess, FileInfo sourceFilePath, FileInfo destinationFilePath, OutputFlavor outputFlavor);
    }
}
