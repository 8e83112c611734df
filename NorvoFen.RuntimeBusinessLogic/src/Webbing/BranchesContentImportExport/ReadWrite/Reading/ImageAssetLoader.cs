/*
 * Reads an image asset XML element into an ImageAssetModel that carries two versions of the image:
 * an original and a working copy. Metadata and dynamic settings come from attributes and value
 * children. Each version may be embedded as base64 in its own child element and may also exist as
 * a file, with originals under images-original and working copies under images in the media
 * folder. After both versions are read, a missing original is filled in from the working copy, so
 * that step has to run last.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    public static class ImageAssetLoader
    {
        /// <summary>
        /// The information argument must not be null, because its MediaFolderPath is read without a
        /// check for both file lookups.
        /// </summary>
        public static ImageAssetModel LoadImageAsset(XmlNode imageAssetNode, ImageAssetLoaderInformation information)
        {
            // Unlike in FileAssetLoader, the description here is read from an attribute rather
            // than a child element.
            ImageAssetModel imageAsset = new ImageAssetModel()
                                             {
                                                 Name = ReadWriteHelper.ReadAttribute(imageAssetNode, "name"),
                                                 CategoryID =
                                                     ConvertHelper.ToInt32(ReadWriteHelper.ReadAttribute(imageAssetNode, "categoryID"),
                                                                           CultureInfo.InvariantCulture),
                                                 CategoryName =
                                                     ReadWriteHelper.ReadAttribute(imageAssetNode, "categoryName"),
                                                 ObjectID = ReadWriteHelper.ReadAttribute(imageAssetNode, "objectID"),
                                                 OrderPosition =
                                                     ConvertHelper.ToInt32(ReadWriteHelper.ReadAttribute(imageAssetNode,
                                                                                                         "orderPosition")),
                                                 Type =
                                                     ConvertHelper.ToEnum<AssetType>(
                                                         ReadWriteHelper.ReadAttribute(imageAssetNode, "type")),
                                                 UICategoryName =
                                                     ReadWriteHelper.ReadAttribute(imageAssetNode, "uiCategoryName"),
                                                 Description =
                                                     ReadWriteHelper.ReadAttribute(imageAssetNode, "description"),
                                                 VisualOutputFileNameContentCopy =
                                                     ReadWriteHelper.ReadAttribute(imageAssetNode,
                                                                                   "visualOutputFileName-contentCopy"),
                                                 VisualOutputFileNameWorkingCopy =
                                                     ReadWriteHelper.ReadAttribute(imageAssetNode,
                                                                                   "visualOutputFileName-workingCopy")
                                             };

            imageAsset.DynamicSettings =
                imageAssetNode.SelectNodes("dynamicSettings/value")?.Cast<XmlNode>().Select(
                    node => new global::System.Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"),
                                                                     node.InnerText));

            // The decode label is a non-blank Name, else ObjectID, else the element name; an empty
            // ObjectID is still used, since only null falls through. Example: a blank name with
            // ObjectID "img-7" gives the labels "img-7/data-original" and
            // "img-7/data-workingCopy".
            string assetID = !string.IsNullOrWhiteSpace(imageAsset.Name)
                                 ? imageAsset.Name
                                 : (imageAsset.ObjectID ?? imageAssetNode.Name);

            string dataBase64FromXmlOriginal = ReadWriteHelper.ReadChildNode(imageAssetNode, "data-original");
            imageAsset.DataOriginal = Base64NodeHelper.DecodeBase64Value(dataBase64FromXmlOriginal,
                                                                         assetID + "/data-original");
            imageAsset.FileNameOriginal = ReadWriteHelper.ReadAttribute(imageAssetNode,
                                                                        "fileName-original");
            // This folder path is kept on the model only. The external lookup below combines just
            // the images-original folder and FileNameOriginal.
            imageAsset.RelativeFolderPathOriginal = ReadWriteHelper.ReadAttribute(imageAssetNode,
                                                                        "folderPath-original");

            // Daten zusaetzlich aus externer Datei laden (wenn nicht bereits eingebettet)
            var imagesOriginalFolder = ZspExtensions.CombineDirectory(information.MediaFolderPath, "images-original");
            // Example: media folder M and fileName-original "logo.png" give
            // M/images-original/logo.png.
            var externalFileNameOriginal
                = ZspExtensions.CombineFile(
                    imagesOriginalFolder, 
                    imageAsset.FileNameOriginal);
            // The path is recorded only if it exists, stays inside images-original after full-path
            // resolution, and points to an existing file.
            if (externalFileNameOriginal != null && IsInsideFolder(externalFileNameOriginal, imagesOriginalFolder) && externalFileNameOriginal.Exists)
            {
                imageAsset.DataExternalFilePathOriginal = externalFileNameOriginal.FullName;
            }

            // The working copy repeats the same steps with its own child element, its own
            // attributes and the images folder.
            string dataBase64FromXmlWorkingCopy = ReadWriteHelper.ReadChildNode(imageAssetNode, "data-workingCopy");
            imageAsset.DataWorkingCopy = Base64NodeHelper.DecodeBase64Value(dataBase64FromXmlWorkingCopy,
                                                                            assetID + "/data-workingCopy");
            imageAsset.FileNameWorkingCopy = ReadWriteHelper.ReadAttribute(imageAssetNode,
                                                                        "fileName-workingCopy");
            imageAsset.RelativeFolderPathWorkingCopy = ReadWriteHelper.ReadAttribute(imageAssetNode,
                                                                        "folderPath-workingCopy");

            // Daten zusaetzlich aus externer Datei laden (wenn nicht bereits eingebettet)
            var imagesFolder = ZspExtensions.CombineDirectory(information.MediaFolderPath, "images");
            var externalFileNameWorkingCopy
                = ZspExtensions.CombineFile(
                    imagesFolder,
                    imageAsset.FileNameWorkingCopy);
            if (externalFileNameWorkingCopy != null && IsInsideFolder(externalFileNameWorkingCopy, imagesFolder) && externalFileNameWorkingCopy.Exists)
            {
                imageAsset.DataExternalFilePathWorkingCopy = externalFileNameWorkingCopy.FullName;
            }

            // Wenn keine Originaldaten vorhanden sind, dann die Daten von 
            // DataWorkingCopy nehmen.
            if (imageAsset.DataOriginal == null && imageAsset.DataExternalFilePathOriginal == null)
            {
                // The fallback runs only when there is neither decoded original data nor an
                // external original file. An original file name given without either is still
                // overwritten. Example: an element with only data-workingCopy and
                // fileName-workingCopy "a.png" ends with DataOriginal holding the working bytes
                // and FileNameOriginal set to "a.png". All four fields are copied, so afterwards
                // the original fields describe the working copy.
                imageAsset.DataOriginal = imageAsset.DataWorkingCopy;
                imageAsset.DataExternalFilePathOriginal = imageAsset.DataExternalFilePathWorkingCopy;
                imageAsset.FileNameOriginal = imageAsset.FileNameWorkingCopy;
                imageAsset.RelativeFolderPathOriginal = imageAsset.RelativeFolderPathWorkingCopy;
            }

            return imageAsset;
        }

        /// <summary>
        /// This is the same containment test as in the file asset loader: full paths, a trailing
        /// separator on the folder and a case-insensitive ordinal prefix match. A null file or
        /// folder gives false.
        /// </summary>
        private static bool IsInsideFolder(FileInfo file, DirectoryInfo folder)
        {
            if (file == null || folder == null) return false;
            var folderPath = Path.GetFullPath(folder.FullName);
            if (!folderPath.EndsWith(Path.DirectorySeparatorChar.ToString())) folderPath += Path.DirectorySeparatorChar;
            return Path.GetFullPath(file.FullName).StartsWith(folderPath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
