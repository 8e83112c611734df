/*
 * Turns a WebAssetCategory into an "imageCategory" XML node holding its name, type, UI name and
 * ID. It has no child nodes and collects no assets.
 */
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using static NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper.ReadWriteHelper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

internal static class ImageAssetCategoryWriter
{
    public static XmlNode WriteImageAssetCategoryToObject(
        WebAssetCategory assetCategory,
        ImageAssetCategoryWriterInformation? information)
    {
        var imageCategoryNode = CreateNode("imageCategory");

        exportImageCategory(assetCategory, imageCategoryNode);

        return imageCategoryNode;
    }

    private static void exportImageCategory(WebAssetCategory category, XmlNode categoryNode)
    {
        AddAttribute(categoryNode, "name", category.Name);
        AddAttribute(categoryNode, "type", category.Type.ToString());
        AddAttribute(categoryNode, "uiName", category.UIName);
        // The category's ID is what gets written under the attribute name objectID.
        AddAttribute(categoryNode, "objectID", category.ID.ToString());
    }
}

internal sealed class ImageAssetCategoryWriterInformation
{
}
