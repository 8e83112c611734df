/*
 * Reads an asset category XML element into an AssetCategoryModel. It takes the asset type as an
 * enum plus the name, UI name and object ID, all from attributes; no child elements or files are
 * read.
 */
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    public static class ImageAssetCategoryLoader
    {
        public static AssetCategoryModel LoadImageAssetCategory(XmlNode imageAssetCategoryNode, ImageAssetCategoryLoaderInformation information)
        {
            // The type text is converted by ConvertHelper.ToEnum into AssetType, the same enum
            // that the file and image asset loaders use for their own type attribute.
            AssetCategoryModel assetCategory = new AssetCategoryModel()
                                           {
                                               Type =
                                                   ConvertHelper.ToEnum<AssetType>(
                                                       ReadWriteHelper.ReadAttribute(imageAssetCategoryNode, "type")),
                                               Name = ReadWriteHelper.ReadAttribute(imageAssetCategoryNode, "name"),
                                               UIName = ReadWriteHelper.ReadAttribute(imageAssetCategoryNode, "uiName"),
                                               ObjectID = ReadWriteHelper.ReadAttribute(imageAssetCategoryNode, "objectID")
                                           };

            return assetCategory;
        }
    }
}
