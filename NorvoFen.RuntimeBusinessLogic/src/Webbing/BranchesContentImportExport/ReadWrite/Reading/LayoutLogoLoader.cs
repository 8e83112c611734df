/*
 * Reads the layout logo XML element into a LayoutLogoModel. The width, height and file name come
 * from attributes, and optional base64 data comes from a data child. When a file of that name
 * exists directly in the asset folder and resolves inside it, its full path is recorded as well.
 */
using System;
using System.IO;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    static class LayoutLogoLoader
    {
        public static LayoutLogoModel LoadLayoutLogo(XmlNode layoutLogoNode,
                                                LayoutLogoLoaderInformation information)
        {
            LayoutLogoModel result = new LayoutLogoModel()
                                           {
                                            Width =  ConvertHelper.ToInt32(ReadWriteHelper.ReadAttribute(layoutLogoNode, "width")),
                                               Height =  ConvertHelper.ToInt32(ReadWriteHelper.ReadAttribute(layoutLogoNode, "height")),
                                                FileName = ReadWriteHelper.ReadAttribute(layoutLogoNode, "fileName")
                                           };

            string dataBase64FromXml = ReadWriteHelper.ReadChildNode(layoutLogoNode, "data");
            // The decode label is "logo/" plus the file name, for example "logo/head.png".
            result.Data = Base64NodeHelper.DecodeBase64Value(dataBase64FromXml, "logo/" + result.FileName);

            // There is no subfolder here: the file name is combined straight with AssetFolderPath.
            // For this reason the information argument must not be null.
            var externalFileName
                = ZspExtensions.CombineFile(
                    information.AssetFolderPath,
                    result.FileName);
            if (externalFileName != null && IsInsideFolder(externalFileName, information.AssetFolderPath) && externalFileName.Exists)
            {
                result.DataExternalFilePath = externalFileName.FullName;
            }

            return result;
        }

        /// <summary>
        /// A full-path prefix test with a trailing separator and a case-insensitive comparison. It
        /// returns false for a null file or folder, including a null AssetFolderPath.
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
