/*
 * Turns a WebAttribute into an "attribute" XML node. Category, entail, name and UI name are
 * written as attributes. The field style, stored as a JSON string, and the value are written as
 * child nodes.
 */
using System.Globalization;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using static NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper.ReadWriteHelper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

internal static class AttributeWriter
{
    public static XmlNode? WriteAttributeToObject(
        WebAttribute attribute,
        AttributeWriterInformation? information)
    {
        var nodeStructurePage = CreateNode("attribute");

        exportAttribute(attribute, nodeStructurePage);

        return nodeStructurePage;
    }

    private static void exportAttribute(WebAttribute attribute, XmlNode attributeNode)
    {
        AddAttribute(attributeNode, "categoryName", attribute.CategoryName);
        // Entail is formatted with the invariant culture so the exported text is the same on every
        // locale.
        AddAttribute(attributeNode, "entail", attribute.Entail.ToString(CultureInfo.InvariantCulture));
        // The field style is serialized to JSON through StoreToJsonString and stored as child
        // text.
        AddChildNode(attributeNode, "fieldStyle", attribute.FieldStyle.StoreToJsonString());
        AddAttribute(attributeNode, "name", attribute.Name);
        AddAttribute(attributeNode, "uiName", attribute.UIName);
        AddChildNode(attributeNode, "value", attribute.Value);
    }
}

internal sealed class AttributeWriterInformation
{
}
