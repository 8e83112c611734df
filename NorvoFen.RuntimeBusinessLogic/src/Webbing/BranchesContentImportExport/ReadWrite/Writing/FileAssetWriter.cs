/*
 * Turns a WebFileAsset into a "file" XML node holding its metadata, description, source path
 * details and optional dynamic settings. If no media folder is given, an existing source file's
 * bytes are embedded as Base64 in a "data" child. If a media folder is given, the file is instead
 * copied below its "files" subfolder, mirroring the file's location relative to the project's
 * media files folder. That relative path is computed once and used both for an attribute and for
 * the copy target.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using ZetaShortPaths;
using static NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper.ReadWriteHelper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

internal static class FileAssetWriter
{
    public static XmlNode WriteFileAssetToObject(WebFileAsset fileAsset, FileAssetWriterInformation information)
    {
        var nodeStructureFile = CreateNode("file");

        exportFile(fileAsset, nodeStructureFile, information.MediaFolderPath);

        return nodeStructureFile;
    }

    private static void exportFile(WebFileAsset file, XmlNode fileNode, DirectoryInfo? mediaFolderPath)
    {
        // This is null when the asset has no source file path. Otherwise it is the source folder
        // relative to the project's MediaFilesFolder.
        string? relativeSourceFolderPath = getRelativeSourceFolderPath(
            file.SourceFilePath?.Directory,
            file.WebProject.SettingsGeneral.MediaFilesFolder);

        AddAttribute(fileNode, "name", file.Name);
        AddAttribute(fileNode, "visualOutputFileName", file.VisualOutputFileName);
        AddAttribute(fileNode, "categoryID", file.CategoryID.ToString(CultureInfo.InvariantCulture));
        AddAttribute(fileNode, "categoryName", file.CategoryName);
        AddAttribute(fileNode, "objectID", file.ObjectID);
        AddAttribute(fileNode, "orderPosition", file.OrderPosition.ToString(CultureInfo.InvariantCulture));
        AddAttribute(fileNode, "type", file.Type.ToString());
        AddAttribute(fileNode, "uiCategoryName", file.UICategoryName);
        AddChildNode(fileNode, "description", file.Description);
        AddAttribute(fileNode, "alternativeVirtualRelativeOutputFolder",
            file.AlternativeVirtualRelativeOutputFolder);
        AddAttribute(fileNode, "intelliVisualOutputFileName", file.IntelliVisualOutputFileName);
        AddAttribute(fileNode, "visualPath", file.VisualPath);

        AddAttribute(fileNode, "fullImportOriginFilePath", file.FullImportOriginFilePath?.FullName);
        AddAttribute(fileNode, "sourceFilePath", file.SourceFilePath?.FullName);
        AddAttribute(fileNode, "sourceFileName", file.SourceFilePath?.Name);
        AddAttribute(fileNode, "relativeSourceFolderPath", relativeSourceFolderPath);

        // A missing source file is not an error; only its metadata is exported.
        if (file.SourceFilePath is
            {
                Exists: true,
            })
        {
            if (mediaFolderPath == null)
            {
                // InsertLineBreaks breaks the Base64 text every 76 characters. The whole file is
                // read into memory first.
                AddChildNode(fileNode, "data",
                    Convert.ToBase64String(file.SourceFilePath.ReadAllBytes(),
                        Base64FormattingOptions.InsertLineBreaks));
            }
            else
            {
                // For example, with MediaFilesFolder C:\p\media and a source of
                // C:\p\media\docs\a.pdf, the relative path is "docs" and the file goes to
                // <mediaFolderPath>\files\docs\a.pdf. The path is non-null here because
                // SourceFilePath exists.
                var targetFolderMediaFiles =
                    mediaFolderPath
                        .CombineDirectory("files", relativeSourceFolderPath!);
                // The target folder is created if missing before the copy.
                targetFolderMediaFiles.CheckCreate();

                // Overwrite is true, so exporting again replaces an earlier copy with the same
                // name.
                file
                    .SourceFilePath
                    .CopyTo(targetFolderMediaFiles.CombineFile(file.SourceFilePath.Name).FullName, true);
            }
        }

        // Export dynamic settings (per-file name/URL template dynamic settings override)
        if (file.DynamicSettings is
            {
                Count: > 0,
            } && fileNode.OwnerDocument != null)
        {
            // Unlike articles and containers, file dynamic settings are not scanned for referenced
            // assets.
            var dynamicSettingsNode = fileNode.OwnerDocument.CreateElement("dynamicSettings");
            fileNode.AppendChild(dynamicSettingsNode);

            foreach (var itemUrlSetting in file.DynamicSettings)
            {
                var attribNode = AddChildNode(dynamicSettingsNode, "value", itemUrlSetting.Value);
                AddAttribute(attribNode, "name", itemUrlSetting.Key);
            }
        }
    }

    /// <summary>
    /// Returns null only when the source folder is null.
    /// </summary>
    private static string? getRelativeSourceFolderPath(DirectoryInfo? sourceFolderPath,
        DirectoryInfo mediaFolderPath)
    {
        if (sourceFolderPath != null)
        {
            return ZspPathHelper.GetRelativePath(mediaFolderPath.FullName, sourceFolderPath.FullName);
        }

        return null;
    }
}

internal sealed class FileAssetWriterInformation
{
    /// <summary>
    /// When null, file content is embedded in the XML; when set, files are copied under this
    /// folder.
    /// </summary>
    public DirectoryInfo? MediaFolderPath { get; set; }
}
