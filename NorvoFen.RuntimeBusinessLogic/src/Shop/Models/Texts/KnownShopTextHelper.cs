/*
 * Loads the catalogue of shop text definitions from Texts/texts.json in the shop files folder and
 * caches it for the process. Each JSON entry becomes a ShopTextInfo with category, key,
 * description, kind and per-language default values. Defaults starting with "file:" are replaced
 * by the contents of a file next to the JSON. The first call parses the file; later calls return a
 * fresh array built from the cached list.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts;

/// <summary>
/// Diese Klasse hält die Schlüssel der Texte, die vom System des Shops initial erzeugt werden müssen.
/// </summary>
public static class KnownShopTextHelper
{
	/// <summary>
	/// Process-wide cache; null means not loaded yet. Once filled, nothing here resets it, so
	/// texts.json edits are not seen until restart.
	/// </summary>
	private static List<ShopTextInfo> _allKeys = null;

    #region P
    /// <summary>
    /// Gibt alle bekannten Keys zurück.
    /// </summary>
    public static IEnumerable<ShopTextInfo> GetAllInfos(IGlobalFolderEnvironment env)
    {
        if (_allKeys == null)
        {
            // The cache is assigned before parsing starts, so the code that follows fills this
            // same list.
            _allKeys = [];

            string json;
            var folderPath = env.FolderStorageManager.ShopFilesFolder.CombineDirectory("Texts");
            var jsonFile = folderPath.CombineFile("texts.json");
            
            // A missing texts.json throws instead of producing an empty list.
            if (!jsonFile.Exists)
            {
                throw new ZpRuntimeBusinessLogicException($"Shop-Texte-JSON-Datei „{jsonFile}“ wurde nicht gefunden.");
            }

            json = jsonFile.ReadAllText();

            JsonReadProtector.Protect(jsonFile, json ?? string.Empty, () =>
            {
                var doc = JObject.Parse(json ?? string.Empty);
                // If "texts" is absent, the fallback string becomes a JValue with no children, so
                // the loop runs zero times. Each entry must be a JSON object or the cast fails.
                foreach (var jsonText in (doc["texts"] ?? string.Empty))
                {
                    var obj = (JObject)jsonText;

                    var theInfo = new ShopTextInfo
                    {
                        Category = obj["category"].ValueLazy<string>(),
                        Key = obj["key"].ValueLazy<string>(),
                        Description = obj["description"].ValueLazy<string>(),
                        Kind = obj["kind"].ValueLazyEnumFromString<ShopTextKind>(ShopTextKind.SingleLine)
                    };

                    // Same empty fallback as above: a text without "defaultValues" gets an empty
                    // DefaultValues list.
                    foreach (var theDefaultsEntry in (jsonText["defaultValues"] ?? string.Empty))
                    {
                        var obj2 = (JObject)theDefaultsEntry;
                        // Each default entry is an object whose first property gives language and
                        // text, e.g. {"de": "Hallo"} yields LanguageCode "de" and Value "Hallo";
                        // any further properties are ignored, and an empty object yields null for
                        // both.
                        var firstJProperty = obj2.First as JProperty;
                
                        var defaultValues = new ShopTextInfoDefaultValue
                        {
                            LanguageCode = firstJProperty?.Name,
                            Value = firstJProperty?.Value.ValueLazy<string>()
                        };
                        
                        // E.g. "file:agb.html" becomes Texts/agb.html read as the value; if that
                        // file does not exist the value is an empty string rather than an error.
                        const string fileIndicator = "file:";
                        if (defaultValues.Value != null && defaultValues.Value.StartsWith(fileIndicator))
                        {
                            var relativePath = defaultValues.Value.Substring(fileIndicator.Length);
                            var fullPath = folderPath.CombineFile(relativePath);

                            defaultValues.Value = fullPath.Exists ? fullPath.ReadAllText() : string.Empty;
                        }

                        theInfo.DefaultValues.Add(defaultValues);
                    }

                    _allKeys.Add(theInfo);
                }
            });
        }

        // Returns a new array, so callers cannot change the cached list through the result.
        return _allKeys.ToArray();
    }
    #endregion
}
