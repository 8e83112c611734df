/*
 * Copies the attributes of an XML node into a JObject as typed JSON properties, with a predicate
 * choosing which attribute names to take.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Xml;
using NorvoFen.ToolsConverterRuntime.Tools;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.VariantConversion
{
    /// <summary>
    /// Hilfsmethoden für JSON-Objekte.
    /// </summary>
    internal static class SmartJson
    {
        /// <summary>
        /// Fügt alle Attribute eines Setups zu einem JObject hinzu.
        /// </summary>
        public static void AddAttributesAsProperties(XmlNode nodeToAddFrom, JObject addTo, Func<string, Boolean> wantAdd)
        {
            addAttributesAsProperties(nodeToAddFrom.Attributes, addTo, wantAdd);
        }

        private static void addAttributesAsProperties(XmlAttributeCollection attributesToAddFrom, JObject addTo, Func<string, Boolean> wantAdd)
        {
            // A null collection, which XmlNode.Attributes gives for non-element nodes, adds
            // nothing.
            if (attributesToAddFrom != null)
            {
                foreach (XmlAttribute xa in attributesToAddFrom)
                {
                    if (wantAdd(xa.Name))
                    {
                        // Values are typed via JsonHelper.GetRealTypedForJson; a name already
                        // present in addTo makes JObject.Add throw.
                        addTo.Add(new JProperty(xa.Name, JsonHelper.GetRealTypedForJson(xa.InnerText)));
                    }
                }
            }
        }
    }
}
