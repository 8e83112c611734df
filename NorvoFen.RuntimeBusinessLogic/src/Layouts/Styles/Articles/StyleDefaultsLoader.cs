/*
 * Turns the "defaults" settings token into its stored text form.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

static class StyleDefaultsLoader
{
    public static string LoadDefaults(JToken propertyValue)
    {
        if (propertyValue == null)
        {
            return null;
        }

        // Both branches return the token's ToString text, so a JObject is kept as its JSON text. A
        // null token gives null.
        return !(propertyValue is JObject) ? propertyValue?.ToString() : propertyValue?.ToString();
    }
}
