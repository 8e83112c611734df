/*
 * Builds view models for the shop's option settings by merging the known option definitions with
 * the values stored in the database, and reads a single value with fallbacks. Named style fields
 * that are not already known keys are added as extra keys with their raw defaults. Every key
 * yields one view model; a key without a database row gets a new, unsaved model that carries only
 * the key. The display text depends on the option kind: passwords are masked, booleans become "Ja"
 * or "Nein", image assets show a readable name and list options show their dropdown label.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
    public sealed class ShopOptionValueController : LocalBaseController<ShopOptionValueModel>
    {
        public ShopOptionValueController(ShopContext context) : base(context, true, true)
        {
        }

        public ShopOptionValueViewModel[] GetAllOptionValues()
        {
            var viewModels = new List<ShopOptionValueViewModel>();
            var shopOptionValueInformations = KnownShopOptionValueHelper.GetAllInfos(Context.Project.Context.GlobalFolderEnvironment);
            var optionValuesFromDB = GetAll();
            var allKnownKeys = shopOptionValueInformations.AllKeys;

            // Einbezug von Keys vom Styletreffer der nicht in der Liste der bekannten Keys ist
            foreach (var fd in shopOptionValueInformations.Style.FieldDefinitions.Where(fd => !string.IsNullOrEmpty(fd.Name) && allKnownKeys.All(a => a.Key != fd.Name)))
            {
                var shopOptionValueInfo = new ShopOptionValueInfo
                {
                    Key = fd.Name,
                    DefaultValue = fd.RawDefaults
                };
                allKnownKeys.Add(shopOptionValueInfo);
            }

            foreach (var known in allKnownKeys)
            {
                // A stored key "shopname" matches the known key "ShopName". If there are
                // duplicates, the first row wins.
                var optionValueFromDb = optionValuesFromDB.FirstOrDefault(x => x.Key.EqualsNoCase(known.Key));
                if (optionValueFromDb == null)
                {
                    optionValueFromDb = new ShopOptionValueModel();
                    optionValueFromDb.Key = known.Key;
                }

                var optionValueValueFromDB = optionValueFromDb.Value;
                var value = optionValueValueFromDB;
                var knownDefaultValue = known.DefaultValue;
                // A null or empty stored value falls back to the default. ValueFromDB still keeps
                // the raw stored value, so the view can tell an override apart from a default.
                if (string.IsNullOrEmpty(value))
                {
                    value = knownDefaultValue;
                }

                var textPlain = value.MakePureTextFromHtmlForExcerpts();

                if (known.Kind == ShopOptionValueKind.Password && !string.IsNullOrEmpty(textPlain))
                {
                    // Masks only non-empty text, so an unset password without a default shows as
                    // empty.
                    textPlain =  "●●●●●●";
                }
                else if (known.Kind == ShopOptionValueKind.Boolean)
                {
                    // The current value and the default are converted the same way, so both show
                    // as "Ja" or "Nein".
                    textPlain = ConvertHelper.ToBoolean(textPlain?.Trim()) ? "Ja" : "Nein";
                    knownDefaultValue = ConvertHelper.ToBoolean(knownDefaultValue?.Trim()) ? "Ja" : "Nein";
                }
                else if (known.Kind == ShopOptionValueKind.ImageAssetSelect && !string.IsNullOrEmpty(value))
                {
                    var imageAsset = Context.Project.AssetManager.GetImageAssetByObjectIDLazy(value);// kein BuildOrWarning, da sich der Wert seitens DB:Value im ViewModel nicht ändert
                    // If the asset cannot be found, the plain text of the value is shown instead.
                    textPlain = imageAsset?.GetUserReadableName() ?? textPlain;
                }
                else if (known.Kind == ShopOptionValueKind.List)
                {
                    // Maps the stored key to its dropdown label, ignoring case. The result is null
                    // when no entry matches, and SingleOrDefault throws if two entries match.
                    textPlain = known.DropDownValues.SingleOrDefault(k => k.Key.EqualsNoCase(textPlain))?.Value;
                    knownDefaultValue = known.DropDownValues.SingleOrDefault(k => k.Key.EqualsNoCase(knownDefaultValue))?.Value;
                }

                var viewModel = new ShopOptionValueViewModel
                {
                    Info = known,
                    Model = optionValueFromDb,
                    Category = known.Category?.Name,
                    Name = known.Description,
                    ValueExcerpt = textPlain.SubstringIntelligent(100, "…"),
                    ValueFullIntelli = value,
                    ValueFromDB = optionValueValueFromDB,
                    ValueDefault = knownDefaultValue,
                    FilterSearchString = known.Description + " " + textPlain
                };
                viewModels.Add(viewModel);
            }

            return viewModels.ToArray();
        }

        /// <summary>
        /// Reads the row whose key equals the given key. If there is no row, its value is null, or
        /// the flag is set and the value is empty, it returns the known default for that exact key,
        /// or else fallBack. An empty stored value is returned as is when the flag is false.
        /// </summary>
        public string GetValue(string key, string fallBack = null, bool treatEmptyStringAsMissing = false)
        {
            using (var conn = GetDbConnection())
            {
                var value = conn.Conn.FindWithQuery<ShopOptionValueModel>("SELECT * FROM OptionValues WHERE `Key` = ?", key);
                if (value?.Value == null || (treatEmptyStringAsMissing && string.IsNullOrEmpty(value.Value)))
                {
                    return KnownShopOptionValueHelper.GetAllInfos(Context.Project.Context.GlobalFolderEnvironment).AllKeys.FirstOrDefault(k => k.Key == key)?.DefaultValue ?? fallBack;
                }
                return value.Value;
            }
        }
    }
}
