/*
 * Builds WebAttribute objects from attribute JSON, either from a file's top-level attributes
 * property or from an array already in hand. The file overload reads UTF-8 text, parses it inside
 * the delegate given to JsonReadProtector.Protect, and hands the array to the full or the quick
 * loader. Both loaders build attributes one object at a time and share doLoadAttributeHiddenIn for
 * the hiddenIn flags. The full loader also marks attributes as template attributes, reads the
 * category, assigns an ID and loads an optional style.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using ZetaShortPaths;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using StyleCompatibilityAdapters = NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Attributes
{
    internal static class AttributesLoader
    {
        public static IEnumerable<WebAttribute> LoadAttributes(FileInfo jsonFilePath, bool quick = false)
        {
            var result = new List<WebAttribute>();
            // A null or missing file gives an empty list without reading anything.
            if (jsonFilePath != null && jsonFilePath.Exists)
            {
                var json = jsonFilePath.CheckExists().ReadAllText(Encoding.UTF8);
                NorvoFen.RuntimeBase.Sys.Json.JsonReadProtector.Protect(jsonFilePath, json, delegate
                {
                    // The cast throws when attributes holds a non-array value; if the lookup
                    // yields null, both loaders return an empty list.
                    var jattributes = (JArray)JObject.Parse(json).GetValueNoCase("attributes");
                    result.AddRange(quick ? LoadAttributesQuick(jattributes) : LoadAttributes(jattributes));

                });
            }
            return result;
        }

        public static IEnumerable<WebAttribute> LoadAttributes(JArray attributes)
        {
            var result = new List<WebAttribute>();
            if (attributes != null)
            {
                // The explicit JObject cast in the loop throws on any array item that is not an
                // object.
                foreach (JObject jattribute in attributes)
                {
                    var attribute = new WebAttribute((Webbing.Projects.WebProject)null) { IsTemplateAttribute = true };
                    attribute.Name = jattribute["name"]?.Value<string>();
                    attribute.CategoryName = jattribute["category"].ValueLazy<string>();
                    attribute.Value = jattribute["value"].ValueLazy<string>();
                    attribute.Entail = jattribute["entail"].ValueLazy(true);
                    attribute.HiddenIn = doLoadAttributeHiddenIn(jattribute);
                    // The ID is the absolute value of the name's hash code, or 0 when there is no
                    // name; the object SetID returns is what gets styled and added.
                    var si = attribute.SetID(Math.Abs((jattribute["name"]?.Value<string>())?.GetHashCode() ?? 0));
                    var jstyle = jattribute["style"] as JObject;
                    // Only an object-valued style is loaded; any other value leaves the field
                    // style unset.
                    if (jstyle != null)
                   {
                        var fieldStyle = new WebArticleStyle();
                        fieldStyle.LoadFromJson(jstyle, StyleCompatibilityAdapters.LegacyInMemoryAdapterBehavior.Run);
                        si.SetFieldStyle(fieldStyle);
                    }
                    result.Add(si);
                }
            }
            return result;
        }

        /// <summary>
        /// It does not load id nor fieldstyle
        /// </summary>
        public static IEnumerable<WebAttribute> LoadAttributesQuick(JArray attributes)
        {
            var result = new List<WebAttribute>();
            if (attributes != null)
            {
                foreach (JObject jattribute in attributes)
                {
                    // Unlike the full loader, category and the template flag are also left unset
                    // here.
                    var attribute = new WebAttribute((Webbing.Projects.WebProject)null);
                    attribute.Name = jattribute["name"]?.Value<string>();
                    attribute.Value = jattribute["value"].ValueLazy<string>();
                    attribute.Entail = jattribute["entail"].ValueLazy(true);
                    attribute.HiddenIn = doLoadAttributeHiddenIn(jattribute);
                    result.Add(attribute);
                }
            }
            return result;
        }

        /// <summary>
        /// Each non-empty string in hiddenIn is compared case-insensitively with every
        /// AttributeHiddenIn member, by symbolic name first and by enum name otherwise, and every
        /// match is OR-ed in. A string matching no member is skipped, and a missing or empty array
        /// gives None.
        /// </summary>
        private static AttributeHiddenIn doLoadAttributeHiddenIn(JObject a)
        {
            var jhiddenin = a["hiddenIn"] as JArray;
            if (jhiddenin != null && jhiddenin.Count > 0)
            {
                var hiddenin = AttributeHiddenIn.None;
                foreach (var jhi in jhiddenin)
                {
                    var ss = jhi.ValueLazy<string>();
                    if (!string.IsNullOrEmpty(ss))
                    {
                        foreach (AttributeHiddenIn hi in Enum.GetValues(typeof(AttributeHiddenIn)))
                        {
                            var sn = NorvoFen.RuntimeBase.Sys.SymbolicNameAttribute.GetSymbolicName(hi);
                            if (!string.IsNullOrEmpty(sn) && sn.EqualsNoCase(ss))
                            {
                                hiddenin |= hi;
                            }
                            else if (ss.EqualsNoCase(hi.ToString()))
                            {
                                hiddenin |= hi;
                            }
                        }
                    }
                }
                return hiddenin;
            }
            return AttributeHiddenIn.None;
        }
    }
}
