/*
 * Serialises style defaults into one JSON object with one property per default.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

internal static class StyleDefaultsWriter
{
    public static JToken StoreDefaults(IEnumerable<StyleDefault> defaults)
    {
        if (defaults != null)
        {
            // A null name becomes an empty property name. Two defaults that resolve to the same
            // name make the JObject constructor throw. A null sequence returns null.
            var def = new JObject(defaults.Select(d => new JProperty(d.Name ?? string.Empty, d.Value)));
            return def;
        }

        return null;
    }
}
