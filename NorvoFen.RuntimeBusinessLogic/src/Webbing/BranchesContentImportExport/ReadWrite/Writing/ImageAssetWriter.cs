/*
 * Serializes an image asset into an "image" XML element: metadata as attributes and the
 * description as a child, then, for each of the original and working-copy files that exists, its
 * folder relative to the project's matching media folder, its file name and its bytes. The bytes
 * are either embedded as Base64 child elements or, when a media folder is given, copied into
 * subfolders of it. Dynamic settings follow as a nested list.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

internal static class ImageAssetWriter
{
    /// <summary>
    /// Creates the element, fills it through exportImage with the optional media folder from
    /// information, and returns it.
    /// </summary>
    public static XmlNode WriteImageAssetToObject(WebImageAsset imageAsset, ImageAssetWriterInformation information)
    {
        var imageNode = ReadWriteHelper.CreateNode("image");
        exportImage(imageAsset, imageNode, information.MediaFolderPath);
        return imageNode;
    }

    private static void exportImage(WebImageAssetBase image, XmlNode imageNode, DirectoryInfo? mediaFolderPath)
    {
        ReadWriteHelper.AddAttribute(imageNode, "name", image.Name);
        // Numbers use the invariant culture, so the exported text does not depend on the machine's
        // regional settings.
        ReadWriteHelper.AddAttribute(imageNode, "categoryID", image.CategoryID.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(imageNode, "categoryName", image.CategoryNonUIName);
        // Both visual output file names are written whether or not the files checked below exist.
        ReadWriteHelper.AddAttribute(imageNode, "visualOutputFileName-contentCopy", image.GetVisualOutputFileName(ImageFileVersion.ContentCopy));
        ReadWriteHelper.AddAttribute(imageNode, "visualOutputFileName-workingCopy", image.GetVisualOutputFileName(ImageFileVersion.WorkingCopy));
        ReadWriteHelper.AddAttribute(imageNode, "objectID", image.ObjectID);
        ReadWriteHelper.AddAttribute(imageNode, "orderPosition", image.OrderPosition.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(imageNode, "type", image.Type.ToString());
        ReadWriteHelper.AddAttribute(imageNode, "uiCategoryName", image.UICategoryName);
        ReadWriteHelper.AddChildNode(imageNode, "description", image.Description);

        // Each file version is handled on its own; a missing original or working copy just leaves
        // its attributes and data out of the element.
        if (image.DoesFileExist(ImageFileVersion.Original))
        {
            var original = new FileInfo(image.GetFilePath(ImageFileVersion.Original));
            if (original.Directory != null)
            {
                ReadWriteHelper.AddAttribute(imageNode, "folderPath-original", ZspPathHelper.GetRelativePath(image.WebProject.SettingsGeneral.MediaOriginalImagesFolder.FullName, original.Directory.FullName));
            }
            ReadWriteHelper.AddAttribute(imageNode, "fileName-original", original.Name);

            if (mediaFolderPath == null)
            {
                // Without a media folder the whole file is read into memory and embedded as
                // Base64, with a line break inserted every 76 characters.
                ReadWriteHelper.AddChildNode(imageNode, "data-original", Convert.ToBase64String(File.ReadAllBytes(original.FullName), Base64FormattingOptions.InsertLineBreaks));
            }
            else
            {
                // Originals go to the images-original subfolder, created if needed; a file of the
                // same name already there is overwritten.
                var folderOriginal = mediaFolderPath.CombineDirectory("images-original");
                folderOriginal.CheckCreate();
                original.CopyTo(folderOriginal.CombineFile(original.Name).FullName, true);
            }
        }
        if (image.DoesFileExist(ImageFileVersion.WorkingCopy))
        {
            var workingCopy = new FileInfo(image.GetFilePath(ImageFileVersion.WorkingCopy));
            if (workingCopy.Directory != null)
            {
                ReadWriteHelper.AddAttribute(imageNode, "folderPath-workingCopy", ZspPathHelper.GetRelativePath(image.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName, workingCopy.Directory.FullName));
            }
            ReadWriteHelper.AddAttribute(imageNode, "fileName-workingCopy", workingCopy.Name);

            if (mediaFolderPath == null)
            {
                ReadWriteHelper.AddChildNode(imageNode, "data-workingCopy", Convert.ToBase64String(File.ReadAllBytes(workingCopy.FullName), Base64FormattingOptions.InsertLineBreaks));
            }
            else
            {
                // Working copies go to the images subfolder instead, so an original and a working
                // copy with the same file name land in different folders.
                var folderWorkingCopy = mediaFolderPath.CombineDirectory("images");
                folderWorkingCopy.CheckCreate();
                workingCopy.CopyTo(folderWorkingCopy.CombineFile(workingCopy.Name).FullName, true);
            }
        }

        // Written only when there is at least one setting and the node belongs to a document; each
        // pair becomes a value element with the key as its name attribute, e.g. key width with
        // value 300 gives a value element named width holding 300.
        if (image.DynamicSettings is { Count: > 0 } && imageNode.OwnerDocument is not null)
        {
            var dynamicSettingsWebCategoryNode = imageNode.OwnerDocument.CreateElement("dynamicSettings");
            imageNode.AppendChild(dynamicSettingsWebCategoryNode);

            foreach (var pair in image.DynamicSettings)
            {
                var settingNode = ReadWriteHelper.AddChildNode(dynamicSettingsWebCategoryNode, "value", pair.Value);
                ReadWriteHelper.AddAttribute(settingNode, "name", pair.Key);
            }
        }
    }
}
