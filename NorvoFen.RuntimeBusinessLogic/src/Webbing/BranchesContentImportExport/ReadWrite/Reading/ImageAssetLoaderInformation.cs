/*
 * Holds the media root folder whose images-original and images subfolders ImageAssetLoader
 * searches.
 */
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    public sealed class ImageAssetLoaderInformation
    {
        public DirectoryInfo MediaFolderPath { get; set; }
    }
}
