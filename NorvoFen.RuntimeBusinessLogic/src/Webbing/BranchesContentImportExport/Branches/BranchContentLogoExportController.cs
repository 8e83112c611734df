/*
 * Writes the project's layout logo into an export document: LayoutLogoWriter turns the layout and
 * variant into a node, which is imported into rootNode's document and appended.
 */
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;
using ZetaShortPaths;
using Directory=System.IO.Directory;
using DirectoryInfo=System.IO.DirectoryInfo;
using File=System.IO.File;
using Path=System.IO.Path;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Branches;
internal static class BranchContentLogoExportController
{
    public static void ExportLogo(BranchContentExportInformation information, XmlElement rootNode, DirectoryInfo destinationFolderPath)
    {
        // With a null destination folder, AssetsFolderPath is null too; otherwise it points to the
        // assets subfolder.
        var layoutLogoNode = LayoutLogoWriter.WriteLayoutLogoToObject(information.WebProject.GetLayout(false), information.WebProject.GetVariant(true), new LayoutLogoWriterInformation { AssetsFolderPath = destinationFolderPath?.CombineDirectory("assets") });
        ReadWriteHelper.ImportAndAppendChild(rootNode, layoutLogoNode);
    }
}
