/*
 * Converts font usage records to and from XML. The XML has a root "fonts" element with one "font"
 * child per record, and the child's attributes hold the kind, family and using element ID.
 * Deserialization reads back exactly these element and attribute names.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

using MoreLinq;

using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage
{
    public static class FontUsageExtensions
    {
        public static string SerializeToXml(this IEnumerable<FontUsage> models)
        {
            var rootNode = ReadWriteHelper.CreateNode("fonts");

            models.ForEach(model =>
            {
                var fontNode = ReadWriteHelper.AddChildNode(rootNode, "font");
                ReadWriteHelper.AddAttribute(fontNode, "kind", model.Kind.ToString());
                ReadWriteHelper.AddAttribute(fontNode, "family", model.Family);
                // The ID is written with the invariant culture, so the text does not depend on the
                // current locale.
                ReadWriteHelper.AddAttribute(fontNode, "usingElementID", model.UsingElementID.ToString(CultureInfo.InvariantCulture));
            });

            // Returns the XML of the whole owner document rather than just the root node. The
            // null-conditionals give null when there is no node or no owner document.
            return rootNode?.OwnerDocument?.OuterXml;
        }

        public static IEnumerable<FontUsage> DeserializeFromXml(string xml)
        {
            List<FontUsage> result = new();

            // Null or empty input yields an empty list instead of an exception, while malformed
            // XML makes LoadXml throw.
            if(!string.IsNullOrEmpty(xml))
            {
                XmlDocument doc = new();
                doc.LoadXml(xml);

                // Only font elements directly under a root named "fonts" are read; any other shape
                // gives an empty list.
                var nodes = doc.SelectNodes("/fonts/font");

                if(nodes is null)
                {
                    return result;
                }

                nodes.Cast<XmlNode>().ForEach(fontNode =>
                {
                    result.Add(new FontUsage()
                    {
                        Kind = ConvertHelper.ToEnum<FontUsageKind>(ReadWriteHelper.ReadAttribute(fontNode, "kind")),
                        Family = ReadWriteHelper.ReadAttribute(fontNode, "family"),
                        UsingElementID = ConvertHelper.ToInt32(ReadWriteHelper.ReadAttribute(fontNode, "usingElementID")),
                    });
                });
            }

            return result;
        }
    }
}
