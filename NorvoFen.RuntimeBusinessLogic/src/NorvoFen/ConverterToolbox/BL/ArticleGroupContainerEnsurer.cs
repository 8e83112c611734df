/*
 * Rewrites an article group XML document in place so its paragraphs sit inside a single container
 * element. Documents that already have a container layout are left unchanged and report false.
 * Otherwise a containers/container pair is added under the root. Loose paragraph elements are
 * gathered into a paragraphs element, and that element is moved into the container. The first
 * paragraph then seeds the container: its attributes are copied, and its prefixed dynamic setting
 * values are moved over.
 */
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Common;

namespace NorvoFen.ConverterToolbox.BL;
/// <summary>
/// Convert old 'paragraph'-only based articlegroups to container-based ones
/// and convert paragraph dynamic settings to container paragraph dynamic
/// settings.
/// </summary>
public static class ArticleGroupContainerEnsurer
{
    /// <summary>
    /// Yields an empty string when the node has no attribute collection or lacks the attribute, so
    /// callers can use string methods on the result without null checks.
    /// </summary>
    private static string GetAttributeValue(this XmlNode node, string attributeName)
    {
        return node.Attributes?[attributeName]?.Value ?? string.Empty;
    }

    /// <summary>
    /// These prefixes mark a first-paragraph value name as belonging to the container; the
    /// remainder after the prefix becomes the container's value name.
    /// </summary>
    private const string ContainerValuesPrefixKey = "webContainer.values.";
    private const string ContainerDynamicSettingsPrefixKey = "webContainer.dynamicSettings.";

    /// <summary>
    /// Convert old 'paragraph'-only based articlegroups to container-based ones
    /// and convert paragraph dynamic settings to container paragraph dynamic
    /// settings.
    /// </summary>
    public static bool EnsureContainer(XmlDocument doc)
    {
        // Any of these three shapes means the document is already container-based, so nothing is
        // changed and false tells the caller no conversion happened.
        if (doc.SelectSingleNode("/articleGroup/containers") != null ||
            doc.SelectSingleNode("/articleGroup/pages/page/containers") != null ||
            doc.SelectSingleNode("/articleGroup/pages/page/container") != null)
            return false;
        var articleGroupNode = doc.SelectSingleNode("/articleGroup");
        if (articleGroupNode == null)
            throw new ZpRuntimeBusinessLogicException($"Kein 'articleGroup'-Knoten in Datei „{doc.BaseURI}“.");
        // rsp <articleGroup>.EnsureContainers.AdoptExistingParaContentAsContainerParaContent
        //    für Mediaframes siehe
        //    Controller/ArticleGroupEditor/ArticleGroupEditorBase.cs: 
        //      #region <nodedata>-stuff
        //      #region reinitialize page stuff
        var containersNode = doc.CreateElement("containers");
        articleGroupNode.AppendChild(containersNode);
        var containerNode = doc.CreateElement("container");
        containersNode.AppendChild(containerNode);

        
        var paragraphsNode = articleGroupNode.SelectSingleNode("paragraphs");
        if (paragraphsNode == null)
        {
            var paragraphNodes = articleGroupNode.SelectNodes("paragraph");
            if (paragraphNodes is { Count: > 0 })
            {
                paragraphsNode = doc.CreateElement("paragraphs");
                articleGroupNode.AppendChild(paragraphsNode);
                // The query result is copied to a list first, so moving each node out of the
                // article group does not disturb the enumeration.
                foreach (var node in paragraphNodes.Cast<XmlNode>().ToList())
                {
                    node.ParentNode?.RemoveChild(node);
                    paragraphsNode.AppendChild(node);
                }
            }
            else
            {
                throw new ZpRuntimeBusinessLogicException(
                    $"Kein 'paragraphs'-Knoten in Datei „{doc.BaseURI}“.");
            }
        }
        paragraphsNode.ParentNode?.RemoveChild(paragraphsNode);
        containerNode.AppendChild(paragraphsNode);

        var firstParagraphNode = paragraphsNode.FirstChild;
        if (firstParagraphNode?.Attributes != null)
        {
            // Each attribute is cloned rather than moved, so the paragraph keeps its own copy and
            // the container gets identical values.
            foreach (var attr in firstParagraphNode.Attributes)
            {
                var newAttr = (XmlAttribute)((XmlAttribute)attr).CloneNode(true);
                containerNode.Attributes.Append(newAttr);
            }
        }

        // von Values und Dyn-Settings im 1. Absatz:
        // container wegkürzen und Values dem Container hinzufügen.
        var dynamicSettingsValueNodes = firstParagraphNode?.SelectNodes("dynamicSettings/value");
        if (dynamicSettingsValueNodes is { Count: > 0 })
        {
            var containerDynamicSettingsNode = doc.CreateElement("dynamicSettings");
            var valuesToDelete = new System.Collections.Generic.List<XmlNode>();
            foreach (XmlNode node in dynamicSettingsValueNodes)
            {
                var name = node.GetAttributeValue("name");
                // The dynamic settings prefix is tested first and case is ignored. For example,
                // WebContainer.DynamicSettings.color becomes a value named color under the
                // container's dynamicSettings element, while webContainer.values.width becomes a
                // value named width directly under the container.
                if (name.StartsWith(ContainerDynamicSettingsPrefixKey, StringComparison.InvariantCultureIgnoreCase))
                {
                    var containerDynamicSettingsValueNode = doc.CreateElement("value");
                    containerDynamicSettingsNode.AppendChild(containerDynamicSettingsValueNode);
                    
                    var nameAttribute = doc.CreateAttribute("name");
                    containerDynamicSettingsValueNode.Attributes.Append(nameAttribute);
                    nameAttribute.Value = name[ContainerDynamicSettingsPrefixKey.Length..];

                    containerDynamicSettingsValueNode.InnerXml = node.InnerXml;
                    valuesToDelete.Add(node);
                }
                else if (name.StartsWith(ContainerValuesPrefixKey, StringComparison.InvariantCultureIgnoreCase))
                {
                    var containerDynamicSettingsValueNode = doc.CreateElement("value");
                    containerNode.AppendChild(containerDynamicSettingsValueNode);
                    
                    var nameAttribute = doc.CreateAttribute("name");
                    containerDynamicSettingsValueNode.Attributes.Append(nameAttribute);
                    nameAttribute.Value = name[ContainerValuesPrefixKey.Length..];

                    containerDynamicSettingsValueNode.InnerXml = node.InnerXml;
                    valuesToDelete.Add(node);
                }
            }

            // Removal waits until the loop ends so the node list being walked is not altered;
            // values without either prefix stay in the paragraph.
            foreach (var deleteNode in valuesToDelete)
            {
                deleteNode.ParentNode?.RemoveChild(deleteNode);
            }
            // Attached only when at least one value moved into it, so no empty element is added.
            if (containerDynamicSettingsNode.HasChildNodes)
            {
                containerNode.AppendChild(containerDynamicSettingsNode);
            }
        }

        return true;
    }
}
