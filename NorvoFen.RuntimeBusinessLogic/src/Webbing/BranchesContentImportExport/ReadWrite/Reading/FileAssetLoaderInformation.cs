/*
 * Holds the media root folder under whose files subfolder FileAssetLoader looks for external
 * files.
 */
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    public sealed class FileAssetLoaderInformation
    {
        public DirectoryInfo MediaFolderPath { get; set; }
    }
}
