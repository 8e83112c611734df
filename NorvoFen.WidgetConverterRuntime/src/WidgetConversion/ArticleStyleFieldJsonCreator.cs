/*
 * Turns one style XML element into a JSON object of field settings, and does the same for any
 * nested style elements. CreateJson copies each attribute and each non-empty child element as a
 * property. First doTranslate renames it, inverting the value for names whose meaning flips. Then
 * doTranslateType maps the value of the resulting type property through ArticleStyleFieldMapper. A
 * values child becomes a values array, and a styles child becomes a fields array built by calling
 * CreateJson on each nested element in position order. No state is kept between calls; the rename
 * tables are rebuilt on every lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Xml;
using NorvoFen.ToolsConverterRuntime.Tools;
using ZetaShortPaths;

namespace NorvoFen.WidgetConverterRuntime.WidgetConversion
{
    static class ArticleStyleFieldJsonCreator
    {
        /// <summary>
        /// A null node gives an empty object. Property names must stay unique after renaming,
        /// because JObject.Add throws on a name already present; an element carrying both fieldType
        /// and type would throw, for example.
        /// </summary>
        public static JObject CreateJson(XmlNode styleNode)
        {
            var result = new JObject();
            if (styleNode != null)
            {
                // attributes:
                if (styleNode.Attributes != null)
                {
                    foreach (var a in styleNode.Attributes)
                    {
                        XmlAttribute attribute = (XmlAttribute)a;

                        // Position and ordering values only steer sorting and the id is not
                        // carried over. The match ignores case, and attributes with empty text are
                        // skipped as well.
                        var dontCopy = new string[] { "position", "orderPosition", "id" };
                        if (!string.IsNullOrEmpty(attribute.InnerText)
                            && !dontCopy.Any(i => i.EqualsNoCase(attribute.Name)))
                        {
                            string propertyName;
                            string propertyValue;
                            doTranslate(attribute.Name, attribute.InnerText, out propertyName, out propertyValue);
                            // Runs after renaming, so a fieldType attribute has already become
                            // type here and its value is mapped too.
                            propertyValue = doTranslateType(propertyName, propertyValue);
                            result.Add(new JProperty(propertyName, JsonHelper.GetRealTypedForJson(propertyValue)));
                        }
                    }
                }
                // child nodes:
                foreach (var c in styleNode.ChildNodes)
                {
                    XmlNode childNode = (XmlNode)c;

                    // InnerText includes the text of all descendants, so a values or styles
                    // element with content would otherwise be copied as one flat string. Children
                    // with those names fall through to the switch below, and children with empty
                    // text that match no case there add nothing.
                    var dontCopy = new string[] { "styles", "values" };
                    if (!string.IsNullOrEmpty(childNode.InnerText)
                        && !dontCopy.Any(e => e.EqualsNoCase(childNode.Name)))
                    {
                        string propertyName;
                        string propertyValue;
                        doTranslate(childNode.Name, childNode.InnerText, out propertyName, out propertyValue);
                        propertyValue = doTranslateType(propertyName, propertyValue);
                        result.Add(new JProperty(propertyName, JsonHelper.GetRealTypedForJson(propertyValue)));
                    }
                    else if (childNode != null)
                    {
                        switch (childNode.Name)
                        {
                            case "values":
                                if (childNode.HasChildNodes)
                                {
                                    JArray valuesArray = new JArray();
                                    foreach (var e in childNode.ChildNodes)
                                    {
                                        XmlNode xmlNodeInner = (XmlNode)e;
                                        var innerText = xmlNodeInner.InnerText;
                                        // Each item becomes either a one-property object split at
                                        // the bar or a plain string. Example: "red | Rot" gives
                                        // {"red":"Rot"}, while "a|b|c" splits into three parts and
                                        // is dropped without output.
                                        if (innerText.Contains("|"))
                                        {
                                            var sepSplitted = innerText.Split(new string[] { "|" }, StringSplitOptions.None);
                                            if (sepSplitted.Length == 2)
                                                valuesArray.Add(new JObject(new JProperty(sepSplitted[0].Trim(), sepSplitted[1].Trim())));
                                        }
                                        else
                                        {
                                            // copy style without '|'
                                            valuesArray.Add(innerText);
                                        }
                                    }
                                    result.Add(new JProperty("values", valuesArray));
                                }
                                break;
                            case "styles":
                                if (childNode.HasChildNodes)
                                {
                                    JArray fieldsArray = new JArray();
                                    var nodesToCreate = childNode.ChildNodes.Cast<XmlNode>().ToList();
                                    // Siblings are ordered by their numeric position attribute.
                                    // List.Sort is not stable, so equal positions may come out in
                                    // any order, and a position that is not an integer makes
                                    // Convert.ToInt32 throw.
                                    nodesToCreate.Sort((x, y) => Convert.ToInt32(XmlHelper.ReadAttributeValue(x, "position"))
                                        .CompareTo(Convert.ToInt32(XmlHelper.ReadAttributeValue(y, "position"))));
                                    foreach (var node in nodesToCreate)
                                    {
                                        // Each nested style is converted the same way, so styles
                                        // inside styles become nested fields arrays.
                                        var fieldNode = CreateJson(node);
                                        fieldsArray.Add(fieldNode);
                                    }
                                    result.Add(new JProperty("fields", fieldsArray));
                                }
                                break;
                        }
                    }
                }
            }

            return result;
        }

        private static string doTranslateType(string name, string value)
        {
            // Compared without case, so values of a Type or TYPE property are mapped too.
            if (!name.EqualsNoCase("type"))
                return value;

            return ArticleStyleFieldMapper.TranslateType(value);
        }

        /// <summary>
        /// Tries the plain rename table first, then the inverting table, and otherwise keeps the
        /// name; in every path a fieldType name becomes type. Example: helptext="x" gives
        /// validationHelpText="x", and hideLabel="true" gives showLabel="false".
        /// </summary>
        private static void doTranslate(string oldName, string oldValue, out string newName, out string newValue)
        {
            string translatedName;
            bool success;

            translatedName = doTranslateNormal(oldName, out success);
            if (success)
            {
                newName = translatedName;
                newValue = oldValue;
                //
                if (oldName.EqualsNoCase("fieldType"))
                    newName = "type";
                return;
            }

            translatedName = doTranslateInvertBool(oldName, out success);
            if (success)
            {
                newName = translatedName;
                // The value is read as a boolean, with false as the fallback argument, and written
                // back negated as the text true or false, so hideLabel=false becomes
                // showLabel=true.
                newValue = ConvertHelper.ToBoolean(oldValue, false) ? "false" : "true";
                //
                if (oldName.EqualsNoCase("fieldType"))
                    newName = "type";
                return;
            }

            newName = oldName;
            newValue = oldValue;
            //
            if (oldName.EqualsNoCase("fieldType"))
                newName = "type";
        }

        /// <summary>
        /// The dictionary uses the default case-sensitive comparer, so only the exact spelling
        /// hideLabel is inverted.
        /// </summary>
        private static string doTranslateInvertBool(string oldName, out bool success)
        {
            Dictionary<string, string> translation = new Dictionary<string, string>();
            translation.Add("hideLabel", "showLabel");

            string newName;
            if (translation.TryGetValue(oldName, out newName))
            {
                success = true;
                return newName;
            }
            success = false;
            return oldName;
        }

        /// <summary>
        /// Case-sensitive like the inverting table: isRequired maps to required, but IsRequired
        /// passes through unchanged.
        /// </summary>
        private static string doTranslateNormal(string oldName, out bool success)
        {
            Dictionary<string, string> translation = new Dictionary<string, string>();
            translation.Add("isRequiredOnlyWhenHeadlineIsEmpty", "requiredIfHeadlineEmpty");
            translation.Add("isRequired", "required");
            translation.Add("popupWidth", "popupWidthInPixel");
            translation.Add("popupHeight", "popupHeightInPixel");
            translation.Add("helptext", "validationHelpText");

            string newName;
            if (translation.TryGetValue(oldName, out newName))
            {
                success = true;
                return newName;
            }
            success = false;
            return oldName;
        }
    }
}
