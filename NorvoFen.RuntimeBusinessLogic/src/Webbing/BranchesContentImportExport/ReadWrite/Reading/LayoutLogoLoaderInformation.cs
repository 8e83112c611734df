/*
 * Holds the folder in which LayoutLogoLoader looks for the logo file by its name.
 */
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    sealed class LayoutLogoLoaderInformation
    {
        public DirectoryInfo AssetFolderPath { get; set; }        
    }
}
