/*
 * Turns a page element of the import XML into a PageModel. Scalar fields are read from attributes
 * and parsed with the invariant culture. Value pairs, child pages, containers and attributes are
 * built as lazy Select projections over the matching child nodes. Child pages recurse through
 * LoadPage with the same PageLoaderInformation, whose members are handed on to the container and
 * attribute loaders. Nested loading therefore happens only when those sequences are enumerated,
 * and again on each enumeration.
 */
using Ralvenor.VoyagerLibrary.Common;
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading;

internal static class PageLoader
{
    /// <summary>
    /// information must be non-null when the container and attribute sequences are enumerated,
    /// because its members are read inside those lambdas without a null check.
    /// </summary>
    public static PageModel LoadPage(XmlNode pageNode, PageLoaderInformation information)
    {
        // The invariant culture keeps number, date and boolean parsing independent of the current
        // thread culture.
        CultureInfo culture = CultureInfo.InvariantCulture;

        // A missing attribute reaches each conversion as null. MetaKeywords splits on semicolons:
        // "a;b" gives two entries, a missing attribute gives an empty array, and an empty
        // attribute gives one empty string.
        var result = new PageModel
        {
            Type = ReadWriteHelper.ReadAttribute(pageNode, "type").ToEnum<PageType>(),
            ActiveBegin = ReadWriteHelper.ReadAttribute(pageNode, "activeBegin").ToDateTime(culture),
            ActiveEnd = ReadWriteHelper.ReadAttribute(pageNode, "activeEnd").ToDateTime(culture),
            AlwaysBuild = ReadWriteHelper.ReadAttribute(pageNode, "alwaysBuild").ToBoolean(false, culture),
            Description = ReadWriteHelper.ReadChildNode(pageNode, "description"),
            DontCachePageItems = ReadWriteHelper.ReadAttribute(pageNode, "dontCachePageItems").ToBoolean(false, culture),
            ExpirationDate = ReadWriteHelper.ReadAttribute(pageNode, "expirationDate").ToDateTime(culture),
            FileName = ReadWriteHelper.ReadAttribute(pageNode, "fileName"),
            FileType = ReadWriteHelper.ReadAttribute(pageNode, "fileType"),
            FolderName = ReadWriteHelper.ReadAttribute(pageNode, "folderName"),
            IsActive = ReadWriteHelper.ReadAttribute(pageNode, "isActive").ToBoolean(false, culture),
            Language2 = ReadWriteHelper.ReadAttribute(pageNode, "language2"),
            ProjectFolderLanguage2 = ReadWriteHelper.ReadAttribute(pageNode, "projectFolderLanguage2"),
            MetaKeywords = ReadWriteHelper.ReadAttribute(pageNode, "metaKeywords")?.Split(';') ?? Array.Empty<string>(),
            Name = ReadWriteHelper.ReadAttribute(pageNode, "name"),
            ObjectID = ReadWriteHelper.ReadAttribute(pageNode, "objectID"),
            SitemapFlag = ReadWriteHelper.ReadAttribute(pageNode, "sitemapFlag").ToBoolean(false, culture),
            TargetNoFollow = ReadWriteHelper.ReadAttribute(pageNode, "targetNoFollow").ToBoolean(false, culture),
            TargetUrl = ReadWriteHelper.ReadAttribute(pageNode, "targetUrl"),
            TargetTarget = ReadWriteHelper.ReadAttribute(pageNode, "targetTarget"),
            TemplateFile = ReadWriteHelper.ReadAttribute(pageNode, "templateFile"),
            Title = ReadWriteHelper.ReadAttribute(pageNode, "title"),
            ID = ReadWriteHelper.ReadAttribute(pageNode, "id").ToInt32(culture),
            ParentID = ReadWriteHelper.ReadAttribute(pageNode, "parentID").ToInt32(culture),
            OrderPosition = ReadWriteHelper.ReadAttribute(pageNode, "orderPosition").ToInt32(culture),
            IsVisible = ReadWriteHelper.ReadAttribute(pageNode, "isVisible").ToBoolean(false, culture),
            HideInTree = ReadWriteHelper.ReadAttribute(pageNode, "hideInTree").ToBoolean(false, culture),
            RootFolderName = ReadWriteHelper.ReadAttribute(pageNode, "rootFolderName"),
            BadUrlAddress = ReadWriteHelper.ReadAttribute(pageNode, "badUrlAddress"),
            BadUrlNoFollow = ReadWriteHelper.ReadAttribute(pageNode, "badUrlNoFollow").ToBoolean(),
            BadUrlTarget = ReadWriteHelper.ReadAttribute(pageNode, "badUrlTarget"),
            ProjectFolderTemplatePageObjectID = ReadWriteHelper.ReadAttribute(pageNode, "projectFolderTemplatePageObjectID")
        };
        // A relative SelectNodes path matches only direct value children. Each becomes a pair of
        // its name attribute and inner text, duplicates included, in document order.
        result.Values = pageNode.SelectNodes("value")?.Cast<XmlNode>().Select(node => new Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"), node.InnerText));
        // Values are taken from every dynamicSettings child, so several such wrappers all
        // contribute to one sequence.
        result.DynamicSettings = pageNode.SelectNodes("dynamicSettings/value")?.Cast<XmlNode>().Select(node => new Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"), node.InnerText));

        // Nested page elements are loaded recursively, so the page tree is as deep as the XML.
        result.ChildPages = pageNode.SelectNodes("page")?.Cast<XmlNode>().Select(node => PageLoader.LoadPage(node, information));

        // Direct container children are tried first. The containers/container form is used only
        // when the direct lookup, passed through NodeListOrNull, gives null, so the two forms are
        // never combined.
        result.Containers = 
            (ContainerLoader.NodeListOrNull(pageNode.SelectNodes("container")) ?? ContainerLoader.NodeListOrNull(pageNode.SelectNodes("containers/container")))
            ?.Cast<XmlNode>().Select(node => ContainerLoader.LoadContainer(node, information.ContainerLoaderInformation));

        // Only direct attribute children are read, each through AttributeLoader with the attribute
        // settings from information.
        result.Attributes = pageNode.SelectNodes("attribute")?.Cast<XmlNode>().Select(node => AttributeLoader.LoadAttribute(node, information.AttributeLoaderInformation));

        return result;
    }
}

/// <summary>
/// Carries the settings for the container and attribute levels, and is passed unchanged down the
/// page tree.
/// </summary>
internal sealed class PageLoaderInformation
{
    public ContainerLoaderInformation ContainerLoaderInformation { get; set; }
    public AttributeLoaderInformation AttributeLoaderInformation { get; set; }
}
