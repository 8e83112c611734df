/*
 * Reads a file asset XML element into a FileAssetModel for import. Metadata comes from attributes
 * and a description child, dynamic settings are collected as deferred name and text pairs, and
 * embedded content in the data child is base64-decoded. The loader then looks for a matching file
 * under the files subfolder of the media folder. It records that file's full path only when the
 * path stays inside the subfolder and the file exists, a check that IsInsideFolder makes on
 * normalized full paths.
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
    public static class FileAssetLoader
    {
        /// <summary>
        /// The information argument must not be null, because its MediaFolderPath is read without a
        /// check.
        /// </summary>
        public static FileAssetModel LoadFileAsset(XmlNode fileAssetNode, FileAssetLoaderInformation information)
        {
            FileAssetModel fileAsset = new FileAssetModel()
                                           {
                                               Name = ReadWriteHelper.ReadAttribute(fileAssetNode, "name"),
                                               CategoryID =
                                                   ConvertHelper.ToInt32(ReadWriteHelper.ReadAttribute(fileAssetNode,
                                                                                                       "categoryID"),
                                                                         CultureInfo.InvariantCulture),
                                               VisualOutputFileName =
                                                   ReadWriteHelper.ReadAttribute(fileAssetNode, "visualOutputFileName"),
                                               CategoryName =
                                                   ReadWriteHelper.ReadAttribute(fileAssetNode, "categoryName"),
                                               ObjectID =
                                                   ReadWriteHelper.ReadAttribute(fileAssetNode, "objectID"),
                                               OrderPosition =
                                                   ConvertHelper.ToInt32(ReadWriteHelper.ReadAttribute(fileAssetNode,
                                                                                                       "orderPosition")),
                                               Type =
                                                   ConvertHelper.ToEnum<AssetType>(
                                                       ReadWriteHelper.ReadAttribute(fileAssetNode, "type")),
                                               UICategoryName = ReadWriteHelper.ReadAttribute(fileAssetNode, "uiCategoryName"),
                                               Description = ReadWriteHelper.ReadChildNode(fileAssetNode, "description"),
                                               AlternativeVirtualRelativeOutputFolder = ReadWriteHelper.ReadAttribute(fileAssetNode, "alternativeVirtualRelativeOutputFolder"),
                                               VisualPath = ReadWriteHelper.ReadAttribute(fileAssetNode, "visualPath"),
                                               FullImportOriginFilePath = ReadWriteHelper.ReadAttribute(fileAssetNode, "fullImportOriginFilePath"),
                                               SourceFileName =
                                                   ReadWriteHelper.ReadAttribute(fileAssetNode, "sourceFileName")
                                           };

            // Defaulting to the empty string means the folder combine below never receives null
            // for the relative part.
            fileAsset.RelativeSourceFolderPath =
                ReadWriteHelper.ReadAttribute(fileAssetNode, "relativeSourceFolderPath") ?? string.Empty;

            fileAsset.DynamicSettings =
                fileAssetNode.SelectNodes("dynamicSettings/value")?.Cast<XmlNode>().Select(
                    node => new global::System.Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"),
                                                                     node.InnerText));

            // The label for decoding falls back in this order: a non-blank Name, then ObjectID,
            // then SourceFileName, then the element's own name. Only Name is tested for blankness;
            // the others are skipped only when null. Example: name "  ", ObjectID read as null and
            // sourceFileName "report.pdf" give the label "report.pdf/data".
            string assetID = !string.IsNullOrWhiteSpace(fileAsset.Name)
                                 ? fileAsset.Name
                                 : (fileAsset.ObjectID ??
                                    fileAsset.SourceFileName ?? fileAssetNode.Name);


            string dataBase64FromXml = ReadWriteHelper.ReadChildNode(fileAssetNode, "data");
            fileAsset.Data = Base64NodeHelper.DecodeBase64Value(dataBase64FromXml, assetID + "/data");

            // Daten zusaetzlich aus externer Datei laden (wenn nicht bereits eingebettet)
            var filesFolder = ZspExtensions.CombineDirectory(information.MediaFolderPath, "files");
            // The candidate path is media/files/RelativeSourceFolderPath/SourceFileName. For
            // example, media folder M, relative path "docs" and source "a.pdf" give
            // M/files/docs/a.pdf.
            var externalFileName
                = ZspExtensions.CombineFile(
                    ZspExtensions.CombineDirectory(
                        filesFolder,
                        fileAsset.RelativeSourceFolderPath),
                    fileAsset.SourceFileName);
            // The path is recorded only when all three checks hold: a path was produced, it
            // resolves inside the files folder, and the file exists. Data is left as decoded
            // either way.
            if (externalFileName != null && IsInsideFolder(externalFileName, filesFolder) && externalFileName.Exists)
            {
                fileAsset.DataExternalFilePath = externalFileName.FullName;
            }

            return fileAsset;
        }

        /// <summary>
        /// Both paths are expanded with Path.GetFullPath, so ".." segments are resolved before the
        /// comparison. The folder gets a trailing separator, so a sibling whose name merely starts
        /// with the same text does not match. Example: C:\m\files becomes C:\m\files\, so
        /// C:\m\files\x.pdf passes but C:\m\files2\x.pdf and C:\m\files\..\y.pdf do not. The
        /// comparison ignores case, and a null file or folder gives false.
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
