/*
 * Turns one database row of a legacy form asset into a LegacyFormAssetModel. LoadAsset copies the
 * plain URL, e-mail and grid template columns from the row. It then passes the XML stored in the
 * FormFieldValues column to loadFieldDefinitionValues. That method sets the two no-follow flags
 * from the root element and builds one element model per field node through loadElement. The model
 * is filled in place, so the flags and Elements come from the XML while every other property comes
 * from a row column.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.FormAssetsConversion {
    internal static class LegacyFormAssetController {

        /// <summary>
        /// Each column is read by name, so the row must contain all nine columns used here; a
        /// missing column makes the DataRow indexer throw.
        /// </summary>
        public static LegacyFormAssetModel LoadAsset(DataRow row) {
            var result = new LegacyFormAssetModel() {
                ActionUrl = DBHelper.ReadFieldString(row["FormActionUrl"]),
                SuccessPageUrl = DBHelper.ReadFieldString(row["FormSuccessUrl"]),
                ErrorPageUrl = DBHelper.ReadFieldString(row["FormErrorUrl"]),
                SuccessPageUrlTarget = DBHelper.ReadFieldString(row["FormSuccessUrlTarget"]),
                ErrorPageUrlTarget = DBHelper.ReadFieldString(row["FormErrorUrlTarget"]),
                EMailAddress = DBHelper.ReadFieldString(row["FormEMail"]),
                EMailSubject = DBHelper.ReadFieldString(row["FormSubject"]),
                GridTemplateName = DBHelper.ReadFieldString(row["FormGridTemplate"])
            };

            var elements = DBHelper.ReadFieldString(row["FormFieldValues"]);
            loadFieldDefinitionValues(result, elements);

            return result;
        }

        /// <summary>
        /// Elements is always assigned. When values is null or empty it becomes an empty array and
        /// both no-follow flags keep their defaults.
        /// </summary>
        private static void loadFieldDefinitionValues(LegacyFormAssetModel asset, string values) {
            var returnValue = new List<LegacyFormAssetElementModel>();

            if (!string.IsNullOrEmpty(values)) {
                XmlDocument xmlDocument = XmlHelper.CreateDocument();
                // Characters not allowed in XML are removed before parsing. Text that is still not
                // well-formed makes LoadXml throw, and the exception leaves this method.
                xmlDocument.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));

                var root = xmlDocument.SelectSingleNode("/fields");
                // Without a root fields element or its attribute collection, the two flags are not
                // touched.
                if (root?.Attributes != null) {
                    XmlHelper.ReadAttribute(out bool b, root.Attributes["SuccessPageUrlNoFollow"]);
                    asset.SuccessPageUrlNoFollow = b;

                    XmlHelper.ReadAttribute(out b, root.Attributes["ErrorPageUrlNoFollow"]);
                    asset.ErrorPageUrlNoFollow = b;
                }

                var fields = xmlDocument.SelectNodes("/fields/field");

                if (fields != null) {
                    // Field nodes become elements in document order. Their position attribute is
                    // kept in OrderPosition but is not used for sorting here.
                    returnValue.AddRange(fields.Cast<XmlNode>().Select((fieldNode) => loadElement(fieldNode)));
                }
            }

            asset.Elements = returnValue.ToArray();
        }

        /// <summary>
        /// Reads one field node. When the node has no attribute collection the attribute block is
        /// skipped, leaving the numeric and flag properties at their defaults.
        /// </summary>
        private static LegacyFormAssetElementModel loadElement(XmlNode root) {
            var result = new LegacyFormAssetElementModel();

            if (root.Attributes != null) {
                XmlHelper.ReadAttribute(out int id, root.Attributes["id"]);
                result.ID = id;

                XmlHelper.ReadAttribute(out string name, root.Attributes["name"]);
                result.Name = name;

                XmlHelper.ReadAttribute(out int type, root.Attributes["type"]);
                // The cast does not check the number, so a type code outside the enum is kept as
                // an unnamed enum value.
                result.ElementType = (LegacyFormAssetElementType)type;

                XmlHelper.ReadAttribute(out int position, root.Attributes["position"]);
                result.OrderPosition = position;

                XmlHelper.ReadAttribute(out int width, root.Attributes["width"]);
                result.Width = width;

                XmlHelper.ReadAttribute(out int height, root.Attributes["height"]);
                result.Height = height;

                XmlHelper.ReadAttribute(out bool b, root.Attributes["multiline"]);
                result.IsMultiLine = b;

                XmlHelper.ReadAttribute(out b, root.Attributes["required"]);
                result.IsRequired = b;
            }

            var defaultValue = root.SelectSingleNode("defaultvalue");
            // Missing child elements give empty strings, so DefaultValue, Value and Attributes are
            // never null.
            result.DefaultValue = defaultValue?.InnerText ?? string.Empty;

            // "value" here matches only a direct child of the field; the value nodes nested under
            // values are collected into the Values list below.
            var value = root.SelectSingleNode("value");
            result.Value = value?.InnerText ?? string.Empty;

            var attributes = root.SelectSingleNode("attributes");
            result.Attributes = attributes?.InnerText ?? string.Empty;

            // Values is always a new list, left empty when there is no values element.
            result.Values = new List<string>();
            var values = root.SelectNodes("values/value");

            if (values != null) {
                foreach (XmlNode valueNode in values) {
                    result.Values.Add(valueNode.InnerText);
                }
            }

            return result;
        }
    }

}
