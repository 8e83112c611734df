/*
 * Loads the shop option-value definitions from option-values.json in the shop files folder and
 * caches them in a static field for the whole process. GetAllInfos reads categories first, then
 * values that each point to a category by id, then an optional integrations section whose settings
 * fill ShopIntegrationsStyle.DynamicSettings and whose fields become its field definitions.
 * ShopIntegrationsStyle exposes dialog size options as typed properties stored as strings in
 * DynamicSettings, so loaded settings and property setters share one dictionary.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using ZetaShortPaths;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;

public static class KnownShopOptionValueHelper
{
    /// <summary>
    /// Shared by every caller for the life of the process; no shown code resets it.
    /// </summary>
    private static ShopOptionValueInformations _infos;

    public static ShopOptionValueInformations GetAllInfos(IGlobalFolderEnvironment env)
    {
        // Only the first successful call reads the file. Later calls return the same instance,
        // even when a different env is passed.
        if (_infos is null)
        {
            // The object is built locally and stored in _infos only after parsing has completed,
            // so a failed load is retried on the next call.
            var infos = new ShopOptionValueInformations();
            // Both are created before parsing because the lambda adds to them directly.
            infos.AllKeys = new List<ShopOptionValueInfo>();
            infos.Style = new ShopIntegrationsStyle();
            var filePath = env.FolderStorageManager.ShopFilesFolder.CombineFile("option-values.json");
            if (filePath.Exists is false)
            {
                throw new ZpRuntimeBusinessLogicException($"Shop-Option-Value-JSON „{filePath}“ wurde nicht gefunden.");
            }
            
            var json = filePath.ReadAllText();
            var categories = new List<ShopOptionValueInfoCategory>();
            // The ?? string.Empty only guards a null read; an empty string still makes
            // JObject.Parse throw inside the lambda, which leaves _infos unset.
            JsonReadProtector.Protect(filePath, json ?? string.Empty,
                () =>
                {
                    var root = JObject.Parse(json ?? string.Empty);
                    // A missing categories property falls back to an empty-string token, which has
                    // no children, so the loop runs zero times; any element that is not an object
                    // fails the JObject cast.
                    foreach (JObject j in root["categories"] ?? string.Empty)
                    {
                        var t = new ShopOptionValueInfoCategory()
                        {
                            Id = j["id"].ValueLazy<string>(null),
                            Name = j["name"].ValueLazy<string>(null),
                        };
                        categories.Add(t);
                    }

                    foreach (JObject j in root["values"] ?? string.Empty)
                    {
                        var t = new ShopOptionValueInfo()
                        {
                            Category = categories.Single(cat => cat.Id.EqualsNoCase(j["categoryId"].ValueLazy<string>(null))),
                            Key = j["key"].ValueLazy<string>(null),
                            Description = j["description"].ValueLazy<string>(null),
                            Placeholder = j["placeholder"].ValueLazy<string>(null),
                            DefaultValue = j["defaultValue"].ValueLazy<string>(null),
                            MinIntValue = j["minIntValue"].ValueLazy<int>(0),
                            MaxIntValue = j["maxIntValue"].ValueLazy<int>(0),
                            VisibleInAutomaticPropertyGrid = j["visibleInAutomaticPropertyGrid"].ValueLazy<bool>(false),
                            CanContainNorvoFenScripting = j["canContainNorvoFenScripting"].ValueLazy<bool>(false),
                            Kind = j["kind"].ValueLazyEnumFromString<ShopOptionValueKind>(ShopOptionValueKind.SingleLine),
                            DropDownValues = checkReadDropDownValues(j["dropDownValues"]),
                            Validation = checkReadValidation(j["validation"]),
                        };
                        // Keys are not checked for uniqueness; every value entry is added.
                        infos.AllKeys.Add(t);
                    }

                    // Die Stil-Daten sind auch optional, da kann nix sein...
                    var integrationsToken = root["integrations"];
                    var styleSettingsToken = integrationsToken?["settings"];
                    if (styleSettingsToken is not null)
                    {
                        StyleSettingsLoader.Load(styleSettingsToken, infos.Style.DynamicSettings);
                    }
                    // May be null when integrations or fields are absent; it is passed to
                    // LoadFields as is.
                    var fieldsToken = integrationsToken?["fields"];
                    // Set before LoadFields runs, which receives infos.Style and can therefore
                    // read this folder.
                    infos.Style.LoadedFromJsonFolderPath = filePath.Directory.FullName;
                    infos.Style.RealFieldDefinitions.AddRange(FieldDefinitionLoader.LoadFields(fieldsToken, infos.Style));
                    _infos = infos;
                });
        }

        return _infos;
    }
    
    /// <summary>
    /// Round-trips the token through its JSON text into the target type; an absent property gives
    /// null, not an empty array.
    /// </summary>
    private static ShopOptionValueDropDownValue[] checkReadDropDownValues(JToken token)
    {
        if (token is not null)
        {
            var options = JsonConvert.DeserializeObject<ShopOptionValueDropDownValue[]>(token.ToString());
            return options;
        }

        return null;
    }
    
    /// <summary>
    /// Same pattern for validation rules, so Validation is null whenever the entry has none.
    /// </summary>
    private static ShopOptionValueValidation checkReadValidation(JToken token)
    {
        if (token is not null)
        {
            var val = JsonConvert.DeserializeObject<ShopOptionValueValidation>(token.ToString());
            return val;
        }

        return null;
    }
}

public sealed class ShopIntegrationsStyle : IArticleStyleLike
{
    /// <summary>
    /// Falls das Objekt von einem JSON geladen wird / wurde, dann ist hier der Ordner gesetzt, von dem es geladen wurde.
    /// </summary>
    public string LoadedFromJsonFolderPath { get; set; }

    /// <summary>
    /// Always empty for this style.
    /// </summary>
    public string WidgetName => string.Empty;

    /// <summary>
    /// Die hier von diesem Stil ausgelistete Felder
    /// </summary>
    [JsonIgnore]
    public WebStyleFieldDefinitionBase[] FieldDefinitions => this.RealFieldDefinitions.ToArray();
    
    // Noch mehr Einstellungen
    public DialogSizeType DialogWidthType
    {
        // Enum values are written by name, e.g. DialogSizeType.Pixel as "Pixel", and read back
        // through ConvertHelper.ToEnum with Pixel passed as the fallback.
        get => ConvertHelper.ToEnum<DialogSizeType>(DynamicSettings["DialogWidthType"], DialogSizeType.Pixel);
        set => DynamicSettings["DialogWidthType"] = value.ToString();
    }
    
    public int DialogWidthValue
    {
        get => ConvertHelper.ToInt32(DynamicSettings["DialogWidthValue"]);
        // Numbers and flags are written with invariant culture, e.g. 600 as "600" and true as
        // "True".
        set => DynamicSettings["DialogWidthValue"] = value.ToString(CultureInfo.InvariantCulture);
    }
    
    public bool UseDialogWidth
    {
        get => ConvertHelper.ToBoolean(DynamicSettings["UseDialogWidth"]);
        set => DynamicSettings["UseDialogWidth"] = value.ToString(CultureInfo.InvariantCulture);
    }
    
    public DialogSizeType DialogHeightType
    {
        get => ConvertHelper.ToEnum<DialogSizeType>(DynamicSettings["DialogHeightType"], DialogSizeType.Pixel);
        set => DynamicSettings["DialogHeightType"] = value.ToString();
    }
    
    public int DialogHeightValue
    {
        get => ConvertHelper.ToInt32(DynamicSettings["DialogHeightValue"]);
        set => DynamicSettings["DialogHeightValue"] = value.ToString(CultureInfo.InvariantCulture);
    }
    
    public bool UseDialogHeight
    {
        get => ConvertHelper.ToBoolean(DynamicSettings["UseDialogHeight"]);
        set => DynamicSettings["UseDialogHeight"] = value.ToString(CultureInfo.InvariantCulture);
    }
    
    public bool UserCanResizeDialog
    {
        // Unlike the other flags, this one passes true to ConvertHelper.ToBoolean as its default.
        get => ConvertHelper.ToBoolean(DynamicSettings["UserCanResizeDialog"], true);
        set => DynamicSettings["UserCanResizeDialog"] = value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Hersteller-spezifische Einstellungen
    /// </summary>
    public StringStringDictionary DynamicSettings { get; } = new StringStringDictionary();

    /// <summary>
    /// Die hier von diesem Stil ausgelistete Felder
    /// </summary>
    [JsonIgnore]
    internal List<WebStyleFieldDefinitionBase> RealFieldDefinitions { get; } = new List<WebStyleFieldDefinitionBase>();
}
