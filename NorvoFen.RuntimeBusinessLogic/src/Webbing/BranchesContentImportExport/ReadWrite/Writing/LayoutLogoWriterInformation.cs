/*
 * Options for LayoutLogoWriter: copy target folder, where null embeds, and logo ID, default logo.
 */
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

public sealed class LayoutLogoWriterInformation
{
    public DirectoryInfo? AssetsFolderPath { get; set; }

    public string LogoUniqueID { get; set; } = "logo";
}
