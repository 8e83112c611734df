/*
 * Writes attributes as a JSON array of objects with name, category, value and entail, the keys
 * AttributesLoader reads.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Attributes
{
    internal static class AttributesWriter
    {
        public static JArray WriteAttributesToObject(IEnumerable<WebAttribute> attributes)
        {
            var ja = new JArray();
            foreach (var a in attributes)
            {
                var jo = new JObject();
                jo.Add(new JProperty("name", a.Name));
                jo.Add(new JProperty("category", a.CategoryName));
                jo.Add(new JProperty("value", a.Value));
                // hiddenIn, style and ID are not written, so reloading this output gives HiddenIn
                // None and no field style.
                jo.Add(new JProperty("entail", a.Entail));

                ja.Add(jo);
            }
            return ja;
        }
    }
}
