/*
 * Serializes a page and its whole subtree into nested "page" XML elements. Each page gets its
 * fields as attributes, its values and dynamic settings as value elements and project-folder
 * extras when it is one, then one child element per non-empty container, per child page
 * (recursively through WritePageToObject) and per attribute. Assets referenced in the page's value
 * and setting texts are collected into a list handed to the optional AfterProcessedPage callback
 * once that page and all its descendants are written, so callbacks fire for deeper pages before
 * their parents.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

internal static class PageWriter
{
    /// <summary>
    /// information may be null; then containers get no writer options and no callback runs. The
    /// asset list is new for each page, so it holds only assets found in this page's own values and
    /// dynamic settings, not those of its children or containers.
    /// </summary>
    public static XmlNode WritePageToObject(WebPage page, PageWriterInformation? information)
    {
        var pageNode = ReadWriteHelper.CreateNode("page");
        var assetsToExport = new List<WebAsset>();
        exportPage(page, pageNode, information, assetsToExport);
        information?.AfterProcessedPage?.Invoke(page, assetsToExport);
        return pageNode;
    }

    private static void exportPage(WebPage page, XmlNode pageNode, PageWriterInformation? pageWriterInfo, List<WebAsset> assetsToExport)
    {
        // Values are formatted with the invariant culture, so they read the same on any machine,
        // e.g. a true flag is written as True.
        ReadWriteHelper.AddAttribute(pageNode, "activeBegin", page.ActiveBegin.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "activeEnd", page.ActiveEnd.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "alwaysBuild", page.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddChildNode(pageNode, "description", page.Description);
        ReadWriteHelper.AddAttribute(pageNode, "dontCachePageItems", page.DontCachePageItems.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "expirationDate", page.ExpirationDate.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "fileName", page.FileName);
        ReadWriteHelper.AddAttribute(pageNode, "fileType", page.FileType);
        ReadWriteHelper.AddAttribute(pageNode, "folderName", page.FolderName);
        ReadWriteHelper.AddAttribute(pageNode, "id", page.ID.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "parentID", page.ParentID.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "isActive", page.IsActive.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "language2", page.Language2);
        // Keywords are joined with semicolons, e.g. the list a, b becomes a;b, and an empty list
        // gives an empty attribute.
        ReadWriteHelper.AddAttribute(pageNode, "metaKeywords", string.Join(";", page.MetaKeywords));
        ReadWriteHelper.AddAttribute(pageNode, "name", page.Name);
        ReadWriteHelper.AddAttribute(pageNode, "objectID", page.ObjectID);
        ReadWriteHelper.AddAttribute(pageNode, "sitemapFlag", page.SitemapFlag.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "targetNoFollow", page.TargetNoFollow.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "targetUrl", page.TargetUrl);
        ReadWriteHelper.AddAttribute(pageNode, "targetTarget", page.TargetTarget);
        ReadWriteHelper.AddAttribute(pageNode, "templateFile", page.TemplateFile);
        ReadWriteHelper.AddAttribute(pageNode, "title", page.Title);
        ReadWriteHelper.AddAttribute(pageNode, "type", page.Type.ToString());
        ReadWriteHelper.AddAttribute(pageNode, "orderPosition", page.OrderPosition.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "isVisible", page.IsVisible.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "hideInTree", page.HideInTree.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(pageNode, "rootFolderName", page.RootFolderName);

        // Written only when the page has a project folder.
        if (page.ProjectFolder is { } projectFolder)
        {
            ReadWriteHelper.AddAttribute(pageNode, "projectFolderLanguage2", projectFolder.Language2);
        }

        // Each value's text is also scanned for referenced assets, which are appended to the list
        // given to the callback; duplicates are not removed here.
        foreach (var value in page.Values)
        {
            var valueNode = ReadWriteHelper.AddChildNode(pageNode, "value", value.Value.ToString() ?? "");
            ReadWriteHelper.AddAttribute(valueNode, "name", value.Key);
            assetsToExport.AddRange(AssetUsageInTextController.CollectReferedAssets(page.WebProject, value.Value.ToString()!));
        }

        if (page.DynamicSettings is { Count: > 0 } pageNodeDynamicSettings && pageNode.OwnerDocument is not null)
        {
            var dynamicSettingsWebPageNode = pageNode.OwnerDocument.CreateElement("dynamicSettings");
            pageNode.AppendChild(dynamicSettingsWebPageNode);

            foreach (var pair in page.DynamicSettings)
            {
                var valueNode = ReadWriteHelper.AddChildNode(dynamicSettingsWebPageNode, "value", pair.Value);
                ReadWriteHelper.AddAttribute(valueNode, "name", pair.Key);
                assetsToExport.AddRange(AssetUsageInTextController.CollectReferedAssets(page.WebProject, pair.Value));
            }
        }

        // Project folders also carry their bad-URL settings and refer to the template page by
        // object ID instead of numeric ID. An ID of zero or less, a missing project or an unknown
        // page each yield an empty string; e.g. template ID 17 resolving to a page writes that
        // page's object ID.
        if (page is WebProjectFolder pageProjectFolder)
        {
            ReadWriteHelper.AddAttribute(pageNode, "badUrlAddress", pageProjectFolder.BadUrlAddress);
            ReadWriteHelper.AddAttribute(pageNode, "badUrlNoFollow", pageProjectFolder.BadUrlNoFollow.ToString(CultureInfo.InvariantCulture));
            ReadWriteHelper.AddAttribute(pageNode, "badUrlTarget", pageProjectFolder.BadUrlTarget);
            ReadWriteHelper.AddAttribute(pageNode, "projectFolderTemplatePageObjectID", pageProjectFolder.ProjectFolderTemplatePageID <= 0 ? string.Empty : pageProjectFolder.WebProject?.PageManager.GetPageByID(pageProjectFolder.ProjectFolderTemplatePageID)?.ObjectID ?? string.Empty);
        }

        // Containers without paragraphs are skipped, so they leave no element.
        foreach (var container in page.WebProject.ContainerManager.GetContainersForPage(page.ID).Where(p => p.Paragraphs.Count > 0))
        {
            ReadWriteHelper.ImportAndAppendChild(pageNode, ContainerWriter.WriteContainerToObject(container, pageWriterInfo?.ContainerhWriterInformation));
        }

        // Child pages recurse with the same options, so each child gets its own asset list and
        // callback call before this page's callback runs.
        foreach (var childPage in page.ChildPages)
        {
            ReadWriteHelper.ImportAndAppendChild(pageNode, WritePageToObject(childPage, pageWriterInfo));
        }

        // Each attribute is written with fresh default options; nothing from information reaches
        // it.
        foreach (var attribute in page.WebProject.AttributeManager.GetAttributes(page))
        {
            ReadWriteHelper.ImportAndAppendChild(pageNode, AttributeWriter.WriteAttributeToObject(attribute, new AttributeWriterInformation()));
        }
    }
}
