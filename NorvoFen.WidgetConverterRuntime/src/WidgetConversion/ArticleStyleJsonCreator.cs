/*
 * Builds the JSON for one article style from its database row and two parsed XML documents. The
 * settings object is drawn from row columns and from the name/value entries of the dynamic
 * settings. The fields array holds the output of ArticleStyleFieldJsonCreator for each top-level
 * style element, in position order, and assets and attributes are added as empty arrays. The large
 * image, stored as base64 in the settings, is decoded and handed back through an out parameter
 * instead of going into the JSON.
 */
using System;
using System.Linq;
using System.Xml;
using NorvoFen.ToolsConverterRuntime.Tools;
using System.Data;
using Newtonsoft.Json.Linq;


namespace NorvoFen.WidgetConverterRuntime.WidgetConversion
{
    static class ArticleStyleJsonCreator
    {
        /// <summary>
        /// The name parameter is the fallback UI name when the settings have none. largeImage is
        /// null when the setting is missing or empty, and text that is not valid base64 throws
        /// FormatException.
        /// </summary>
        public static JObject CreateJson(DataRow row, XmlDocument fieldDefs, XmlDocument dynSettings, out byte[] largeImage, string name)
        {
            var result = new JObject();

            // settings:
            var settings = new JObject();
            settings.Add(new JProperty("category", row.Field<string>("CategoryName")));
            // Nullable columns: a database null becomes false.
            settings.Add(new JProperty("onlyForInlineEditing", row.Field<bool?>("IsExplicitInlineEditingStyle").GetValueOrDefault()));
            settings.Add(new JProperty("includeInRssFeed", row.Field<bool?>("IncludePageItemInRssFeed").GetValueOrDefault()));
            //
            settings.Add(new JProperty("defaultItemTemplate", row.Field<string>("DefaultItemTemplateName")));
            settings.Add(new JProperty("editorType", row.Field<string>("PageItemMetaInfo")));
            // read returns null for a missing entry, which is passed on here, so mainCategory
            // becomes a JSON null.
            settings.Add(new JProperty("mainCategory", read(dynSettings, "RootCategoryInternalName")));
            settings.Add(new JProperty("uiName", decide(read(dynSettings, "UIName"), name)));
            // A semicolon-separated list with empty segments dropped. A missing entry yields an
            // empty array, and "main;;side" gives ["main","side"].
            settings.Add(new JProperty("allowedAreas",
                (read(dynSettings, "AllowedAreaNames") ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Cast<object>()));
            // Convert.ToBoolean and Convert.ToInt32 turn a missing (null) entry into false or 0,
            // but text that is not a boolean or an integer throws.
            settings.Add(new JProperty("canEntail", Convert.ToBoolean(read(dynSettings, "CanEntail"))));
            settings.Add(new JProperty("treatAsWidget", Convert.ToBoolean(read(dynSettings, "TreatAsWidget"))));
            settings.Add(new JProperty("includeInSearchIndex", Convert.ToBoolean(read(dynSettings, "IncludeInSearchIndex"))));
            settings.Add(new JProperty("dialogWidthType", EnumConv.ReadDialogSizeType(read(dynSettings, "DialogWidthType"))));
            settings.Add(new JProperty("dialogWidthValue", Convert.ToInt32(read(dynSettings, "DialogWidthValue"))));
            settings.Add(new JProperty("useDialogWidth", Convert.ToBoolean(read(dynSettings, "UseDialogWidth"))));
            settings.Add(new JProperty("dialogHeightType", EnumConv.ReadDialogSizeType(read(dynSettings, "DialogHeightType"))));
            settings.Add(new JProperty("dialogHeightValue", Convert.ToInt32(read(dynSettings, "DialogHeightValue"))));
            settings.Add(new JProperty("useDialogHeight", Convert.ToBoolean(read(dynSettings, "UseDialogHeight"))));
            settings.Add(new JProperty("defaults", RawDefaultMaker.MakeRawDefaults(read(dynSettings, "RawDefaults"))));
            settings.Add(new JProperty("userCanResizeDialog", Convert.ToBoolean(read(dynSettings, "UserCanResizeDialog"))));
            // Negated, because the source stores a hide flag and the JSON a show flag, so a
            // missing HideMainLabel yields true.
            settings.Add(new JProperty("showHeadlineLabel", !Convert.ToBoolean(read(dynSettings, "HideMainLabel"))));
            settings.Add(new JProperty("headlineRequired", Convert.ToBoolean(read(dynSettings, "NameRequired"))));
            settings.Add(new JProperty("showHeadline", !Convert.ToBoolean(read(dynSettings, "HideHeadlineControl"))));
            settings.Add(new JProperty("orderPosition", Convert.ToInt32(read(dynSettings, "NormalOrderPosition"))));
            // Read from an attribute on the root styles element of the field definitions, not from
            // the dynamic settings.
            settings.Add(new JProperty("requiredFeature", EnumConv.ReadReqFeature(readStyles(fieldDefs, "requiredFeature"))));

            result.Add(new JProperty("settings", settings));

            // largeImage:
            var largeImageString = read(dynSettings, "largeImage");
            largeImage = String.IsNullOrEmpty(largeImageString) ? null : Convert.FromBase64String(largeImageString);

            // fields:
            XmlNodeList fieldNodes = fieldDefs.SelectNodes("/styles/style");
            if (fieldNodes != null)
            {
                var fieldsArray = new JArray();
                var nodesToCreate = fieldNodes.Cast<XmlNode>().ToList();
                nodesToCreate.Sort((x, y) => Convert.ToInt32(XmlHelper.ReadAttributeValue(x, "position"))
                    .CompareTo(Convert.ToInt32(XmlHelper.ReadAttributeValue(y, "position"))));
                foreach (var node in nodesToCreate)
                {
                    var fieldNode = ArticleStyleFieldJsonCreator.CreateJson(node);
                    fieldsArray.Add(fieldNode);
                }
                result.Add(new JProperty("fields", fieldsArray));
            }

            // assets: (empty):
            result.Add(new JProperty("assets", new JArray()));

            // attributes: (empty):
            result.Add(new JProperty("attributes", new JArray()));

            return result;
        }

        /// <summary>
        /// Returns s1 unless it is null, empty or only whitespace.
        /// </summary>
        static string decide(string s1, string s2)
        {
            if (!string.IsNullOrWhiteSpace(s1))
                return s1;
            return s2;
        }

        static string read(XmlNode dynSettings, string key)
        {
            // Matches the name attribute without case by lowering ASCII capitals in XPath and
            // lowering the key, so UIName matches uiname. The key goes inside a single-quoted
            // literal, so it must contain no single quote; the keys passed here are constants.
            // Returns the first matching entry's text.
            var n = dynSettings.SelectSingleNode("/settings/add[translate(@name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')='" + key.ToLowerInvariant() + "']");
            if (n != null)
                return n.InnerText;
            return null;
        }

        static string readStyles(XmlNode fieldDefs, string key)
        {
            var n = fieldDefs.SelectSingleNode("/styles");
            // Returns null when there is no root styles element or it lacks the attribute. The
            // attribute lookup is case-sensitive, unlike read.
            if (n?.Attributes?[key] != null)
                return n.Attributes[key].InnerText;
            return null;
        }
    }
}
