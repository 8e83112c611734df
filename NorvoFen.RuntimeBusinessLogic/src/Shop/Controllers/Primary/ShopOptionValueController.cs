/*
 * Reads and describes shop option values, key/value records in the OptionValues table.
 * GetAllOptionValues builds display rows by merging the known option infos with keys taken from
 * the style's field definitions. It pairs each key with its stored record or an unsaved
 * placeholder and formats the value by its kind. GetValue resolves one key through the stored
 * value, the known default and a caller fallback, and GetAllOptionValueValues lists the distinct
 * non-empty stored values.
 */
using LiteDB;
using SQLiteNetExtensions.Extensions;
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.ServiceModel.Syndication;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public sealed class ShopOptionValueController : LocalBaseController<ShopOptionValueModel>
    {
        public ShopOptionValueController(ShopContext context)
            : base(context, true, true, true)
        {
        }


        /// <summary>
        /// #since 17.1.1
        /// </summary>
        /// <param name="model"></param>
        public void StoreForAutomation(ShopOptionValueModel model)
        {
            // Unlike the legal-entity store, nothing is filled in or prepared before the write.
            StoreCore(model, true, false);
        }

        /// <summary>
        /// Rows come only from keys known to the helper or the style; stored records with other
        /// keys are left out, and known keys without a record get a placeholder model that is not
        /// saved here.
        /// </summary>
        public ShopOptionValueViewModel[] GetAllOptionValues(bool? recursiveSelectOverride = null)
        {
            var result = new List<ShopOptionValueViewModel>();

            // this is a combination of 
            // a) all known store settings - esp. the shipment entries available
            // b) all style definition items are beeing added too
            var knownOptionValues = KnownShopOptionValueHelper.GetAllInfos(Context.Project.Context.GlobalFolderEnvironment);

            // Loaded once so each known key is matched in memory rather than by a query per key.
            var all = GetAll(recursiveSelectOverride);

            // now step a)
            var allKnownKeys = knownOptionValues.AllKeys ?? new List<ShopOptionValueInfo>();

            // ----- NOW STEP b) - AUTO GENERATE OPTION VALUES BASED ON STYLE ------
            var missingKeys = knownOptionValues.Style
                ?.GetFieldDefinitionsDeepFlat()
                ?.Where(fd => !string.IsNullOrEmpty(fd.Name) &&
                              allKnownKeys.All(a => a.Key != fd.Name)) ?? Array.Empty<WebStyleFieldDefinitionBase>();
            // Style fields join only when they have a name and no known key equals it exactly;
            // their raw defaults become the default value.
            foreach (var missingKey in missingKeys)
            {
                var fi = new ShopOptionValueInfo()
                {
                    Key = missingKey.Name,
                    DefaultValue = missingKey.RawDefaults
                };
                allKnownKeys.Add(fi);
            }
            // -----------


            foreach (var known in allKnownKeys)
            {
                // Stored keys match case-insensitively, so a record saved as Shipping-Cost serves
                // the known key shipping-cost.
                var loaded = all.FirstOrDefault(x => x.Key.EqualsNoCase(known.Key));
                if (loaded == null)
                {
                    loaded = new ShopOptionValueModel()
                    {
                        Key = known.Key
                    };
                }
                var current = loaded;
                var val = current.Value;

                // value made out of val or the default if there isnt a value
                var valActual = val;
                // An empty stored value shows the default here, while ValueFromDB still carries
                // the raw stored value.
                if (string.IsNullOrEmpty(valActual))
                {
                    valActual = known.DefaultValue;
                }

                var textPlain = ProducerStringHelper.MakePureTextFromHtmlForExcerpts(valActual);
                // Kept apart from valActual so the default can be formatted for display next to
                // the current value.
                var taggableDefaults = known.DefaultValue;

                switch (known.Kind)
                {
                    case ShopOptionValueKind.Password:
                        // Non-empty secrets are masked with a fixed run of dots; an empty password
                        // stays empty so the row shows nothing is set.
                        if (!string.IsNullOrEmpty(textPlain))
                        {
                            textPlain = "●●●●●●";
                        }
                        break;
                    case ShopOptionValueKind.Boolean:
                        // Both current and default become Ja or Nein, so a stored true shows Ja
                        // and a default false shows Nein.
                        textPlain = ConvertHelper.ToBoolean(textPlain?.Trim()) ? "Ja" : "Nein";
                        taggableDefaults =
                            ConvertHelper.ToBoolean(taggableDefaults?.Trim()) ? "Ja" : "Nein";
                        break;
                    case ShopOptionValueKind.ImageAssetSelect:
                        // Looks up by valActual, the raw object ID, not the stripped text; if no
                        // image is found the plain text stays.
                        if (!string.IsNullOrEmpty(valActual))
                        {
                            // look up the image by its oid, keep the plain text if it doesnt exist.
                            var img = Context.Project.AssetManager.GetImageAssetByObjectIDLazy(valActual);
                            textPlain = img?.GetUserReadableName() ?? textPlain;
                        }
                        break;
                    case ShopOptionValueKind.List:
                        // The stored key is swapped for its drop-down label; a value with no
                        // matching key, or no drop-down list, becomes null.
                        textPlain = known.DropDownValues?.SingleOrDefault(k => k.Key.EqualsNoCase(textPlain))?.Value;
                        taggableDefaults = known.DropDownValues?.SingleOrDefault(k => k.Key.EqualsNoCase(taggableDefaults))?.Value;
                        break;
                }

                // FilterSearchString joins the description with the formatted text, so a search
                // finds what the user sees, such as Ja rather than true.
                var ovvms = new ShopOptionValueViewModel()
                {
                    Info = known,
                    Model = current,
                    Category = known.Category?.Name,
                    Name = known.Description,
                    ValueExcerpt = textPlain.SubstringIntelligent(100,"…"),
                    ValueFullIntelli = valActual,
                    ValueFromDB = val,
                    ValueDefault = taggableDefaults,
                    FilterSearchString = known.Description + " " + textPlain
                };
                result.Add(ovvms);
            }


            return result.ToArray();
        }

        /// <summary>
        /// Order: stored value, then the key's known default, then fallBack. A stored empty string
        /// is returned as is unless treatEmptyStringAsMissing is set; with the flag it gives the
        /// known default, or fallBack when the key has none.
        /// </summary>
        public string GetValue(string key, string fallBack = null, bool treatEmptyStringAsMissing = false)
        {
            using (var lck = GetDbConnection())
            {
                // Matched by plain SQL equality on Key rather than the case-insensitive comparison
                // GetAllOptionValues uses.
                var rec = lck.Conn.FindWithQuery<ShopOptionValueModel>("SELECT * FROM OptionValues WHERE `Key` = ?", key);
                if (rec?.Value == null || (treatEmptyStringAsMissing && string.IsNullOrEmpty(rec.Value)))
                {
                    // The known infos are reloaded on each miss and their keys compared exactly.
                    return KnownShopOptionValueHelper.GetAllInfos(Context.Project.Context.GlobalFolderEnvironment)
                        .AllKeys.FirstOrDefault(k => k.Key == key)?.DefaultValue ?? fallBack;
                }
                return rec.Value;
            }
        }

        /// <summary>
        /// returns the distinct option values that are not empty.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetAllOptionValueValues()
        {
            using (var lck = GetDbConnection())
            {
                // Aliasing Value as ImageOid lets the category controller's ImageOidModel receive
                // the column without a separate row type.
                var lrs = lck.Conn.Query<ShopCategoryController.ImageOidModel>("SELECT DISTINCT(Value) AS ImageOid FROM OptionValues");
                // ToList runs the projection while the connection lock is still held; null rows
                // and empty values are dropped.
                var r = lrs.Select(i => i?.ImageOid).Where(i => !string.IsNullOrEmpty(i)).ToList();
                return r;
            }
        }
    }
}
