/*
 * Reads one value from an XML string by XPath, returning null for blank input or when nothing
 * matches.
 */
using System.Xml;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Helper
{
    internal static class XmlQuicks
    {
        public static string ReadByXPath(string xml, string xpath)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return null;

            var doc = new XmlDocument();
            doc.LoadXml(xml);

            // Value is null for element nodes, so the XPath must select an attribute or text node
            // to get text back.
            return doc.SelectSingleNode(xpath)?.Value;
        }
    }
}
