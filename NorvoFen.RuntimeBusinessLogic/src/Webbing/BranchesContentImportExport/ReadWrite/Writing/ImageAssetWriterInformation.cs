/*
 * Options for ImageAssetWriter; a null folder means image bytes are embedded.
 */
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

internal sealed class ImageAssetWriterInformation
{
    public DirectoryInfo? MediaFolderPath { get; set; }
}
