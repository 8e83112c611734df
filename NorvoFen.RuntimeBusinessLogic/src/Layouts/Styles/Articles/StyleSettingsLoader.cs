/*
 * Copies each top-level settings property into a string dictionary, keyed by the property name
 * exactly as it appears in the JSON.
 */
using Newtonsoft.Json.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

public static class StyleSettingsLoader
{
    public static void Load( JToken settings, StringStringDictionary dynamicSettings)
    {
        // Later properties overwrite earlier entries with the same key, and keys not present in
        // the JSON are left untouched.
        foreach (var prop in settings.Children<JProperty>())
        {
            if (prop.Name.EqualsNoCase("allowedAreas"))
            {
                // Arrays are flattened with the same separator that
                // ArticleStyleHelper.SplitAreaNames splits on. A null array becomes an empty
                // string.
                dynamicSettings[prop.Name] = string.Join(StyleDefaultHelper.SimpleArraySeparator, prop.Value.ToObject<string[]>()??new string[0]);
            }
            else if (prop.Name.EqualsNoCase("depdendentWidgets"))
            {
                dynamicSettings[prop.Name] = string.Join(StyleDefaultHelper.SimpleArraySeparator, prop.Value.ToObject<string[]>()??new string[0]);
            }
            else if (prop.Name.EqualsNoCase("defaults"))
            {
                // "defaults" is kept as raw JSON text rather than being split into single values.
                dynamicSettings[prop.Name] = StyleDefaultsLoader.LoadDefaults(prop.Value);
            }
            else
            {
                dynamicSettings[prop.Name] = prop.Value.ToObject<string>();
            }
        }
    }
}
