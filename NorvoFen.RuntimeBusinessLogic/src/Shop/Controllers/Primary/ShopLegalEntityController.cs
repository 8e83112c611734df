/*
 * Manages the shop's legal-entity records, one per project language, on top of the generic
 * local-storage controller. Reads through GetAll first run ensureLegalEntitiesPresent. That sync
 * adds a record for each project language that lacks one and deletes records whose language the
 * project no longer lists. CoreGetAll reads without the sync, so the sync can query without
 * calling itself. Store fills null guarantee overrides before saving and then runs the
 * single-entity preparer, while the automation variants skip the preparer and the sync.
 */
using LiteDB;
using MoreLinq;
using SQLiteNetExtensions.Extensions;
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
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
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public sealed class ShopLegalEntityController : LocalBaseController<ShopLegalEntityModel>
    {
        public ShopLegalEntityController(ShopContext context)
            : base(context, true, true, true)
        {
        }



        /// <summary>
        /// Counts rows in LegalEntities with a raw query, so no language sync runs; a missing
        /// connection yields 0.
        /// </summary>
        public int CountAllLegelEntities()
        {            
            using (var lk = GetDbConnection())
            {
                return lk.Conn?.ExecuteScalar<int>("SELECT COUNT(*) FROM LegalEntities") ?? 0;
            }
        }


        public override void Store(ShopLegalEntityModel model)
        {
            // Defaults are filled before base.Store so the persisted row never carries null
            // guarantee overrides.
            SetIndependentGuaranteeDefaults(model);
            base.Store(model);

            // The preparer runs only after the model is written, so it sees the stored state;
            // StoreForAutomation skips this step.
            var prep = new OneShopLegalEntityModelPreparer(Context);
            prep.Prepare(model);
        }

        /// <summary>
        /// #since 17.1.1
        /// </summary>
        /// <param name="model"></param>
        public void StoreForAutomation(ShopLegalEntityModel model)
        {
            SetIndependentGuaranteeDefaults(model);
            // Automation writes store recursively without marking the database dirty, and unlike Store they do not run
            // the preparer.
            StoreCore(model, true, false);
        }

        /// <summary>
        /// Only nulls are replaced: an override already set to true keeps true, a null one becomes
        /// false, and the two notice settings become 0.
        /// </summary>
        private static void SetIndependentGuaranteeDefaults(ShopLegalEntityModel model)
        {
            model.GuaranteeLabelsEnabledOverride ??= false;
            model.LegalGuaranteeNoticePlacementOverride ??= 0;
            model.LegalGuaranteeNoticeDisplayModeOverride ??= 0;
        }

        /// <summary>
        /// #since 17.2.6
        /// </summary>
        /// <param name="model"></param>
        public void DeleteForAutomation(ShopLegalEntityModel model)
        {
            // Recursive delete without marking the database dirty; ensureLegalEntitiesPresent may recreate the record on
            // the next GetAll if its language is still in the project.
            DeleteCore(model, true, false);
        }

        /// <summary>
        /// #since 17.2.6
        /// </summary>
        /// <returns></returns>
        public ShopLegalEntityModel[] GetAllForAutomation()
        {
            // Calls base.GetAll directly, so unlike GetAll it neither adds nor deletes records and
            // does not enter ProtectRecursive.
            return base.GetAll(recursiveSelectOverride: true);
        }

        /// <summary>
        /// Order: the shop-default-language-code setting, then the first project folder's
        /// Language2, then DE, upper-cased; e.g. no setting and a first folder of en gives EN.
        /// </summary>
        public string DefaultLanguageCode => ConvertHelper.ToString(Context.Project?.SettingsDynamic["shop-default-language-code"],
                Context.Project?.PageManager.GetFirstProjectFolder(PageActiveMode.All, PageVisibleMode.All)?.Language2 ?? "DE")
                ?.ToUpperInvariant() ?? "DE";
        /// <summary>
        /// Prefers the shop-default-currency-code setting, else the default-currency-code option
        /// value, which GetValue resolves to its stored value, its known default or EUR; each read
        /// creates an option controller and queries the database.
        /// </summary>
        public string DefaultCurrencyCode => ConvertHelper.ToString(Context.Project?.SettingsDynamic["shop-default-currency-code"],
            new ShopOptionValueController(Context).GetValue("default-currency-code", "EUR", false))?.ToUpperInvariant() ?? "EUR";
        /// <summary>
        /// Separators are not upper-cased; the fallbacks are a comma for decimals and a dot for
        /// thousands.
        /// </summary>
        public string DefaultDecimalSeparator =>
            ConvertHelper.ToString(Context.Project?.SettingsDynamic["shop-default-decimal-separator"], ",") ?? ",";
        public string DefaultThousandsSeparator =>
            ConvertHelper.ToString(Context.Project?.SettingsDynamic["shop-default-thousands-separator"], ".") ?? ".";
        /// <summary>
        /// Parsed with the invariant culture and exponent support, so a setting of 7.5 means seven
        /// and a half on any UI culture; otherwise 19.00.
        /// </summary>
        public decimal DefaultVatFactor1 =>
            ConvertHelper.ToDecimal(Context.Project?.SettingsDynamic["shop-default-vat-factor-1"], 19.00m,
                CultureInfo.InvariantCulture, NumberStyles.Number | NumberStyles.AllowExponent);

        public ShopLegalEntityModel GetDefaultEntity()
        {
            // The connection comes from a ShopLocalStorageController and the read goes straight to
            // it, so no language sync runs here.
            using (var lck = new ShopLocalStorageController(Context).GetDbConnection())
            {
                var def = this.DefaultLanguageCode;
                var e= lck.Conn.GetAllWithChildren<ShopLegalEntityModel>(recursive: RecursiveSelect).ToArray().
                    FirstOrDefault(l => l.LanguageCode.EqualsNoCase(def));
                // With no entity in the default language, a fresh one goes through Store, so
                // defaults and the preparer apply before it is returned.
                if (e == null)
                {
                    e = new ShopLegalEntityModel().Initialize(Context);
                    Store(e);
                }
                return e;
            }
        }

        public override ShopLegalEntityModel[] GetAll(bool? recursiveSelectOverride = null)
        {
            // Every call syncs records to the project languages first, so a read can insert or
            // delete rows.
            ensureLegalEntitiesPresent();
            using (var x = ProtectRecursive(true))
            {
                return base.GetAll(recursiveSelectOverride);
            }
        }

        /// <summary>
        /// core implementation without ensuring the legal entities are present
        /// </summary>
        /// <returns></returns>
        internal ShopLegalEntityModel[] CoreGetAll()
        {
            // Used inside the sync; calling GetAll there would re-enter the sync on every read.
            return base.GetAll();
        }

        public void EnsureLegalEntitesSetUp()
        {
            var settingsCon = new ShopSettingsController(Context);
            // In simple-shop mode only the first entity is kept in line with the first project
            // folder's language; the full per-language sync is skipped.
            if (settingsCon.CalculatedUseSimpleOnlineShop)
            {
                var allLegalPre = CoreGetAll();
                if (allLegalPre.None())
                {
                    ensureLegalEntitiesPresent();
                    allLegalPre = CoreGetAll();
                }
                var firstLang = Context.Project?.PageManager.GetFirstProjectFolder(PageActiveMode.All, PageVisibleMode.All)?.Language2;
                var firstEntity = allLegalPre.First();
                if (!firstEntity.LanguageCode.EqualsNoCase(firstLang))
                {
                    firstEntity.LanguageCode = firstLang;
                    // A currency is filled only when empty, so an existing choice survives a
                    // language change.
                    if (string.IsNullOrEmpty(firstEntity.CurrencyCode))
                    {
                        firstEntity.CurrencyCode = this.DefaultCurrencyCode;
                    }
                    // Going through Store means guarantee defaults and the preparer also run for
                    // the repaired entity.
                    Store(firstEntity);
                }
                return; // skip the rest, no more legal entity setup needed
            }
            ensureLegalEntitiesPresent();
        }

        private void ensureLegalEntitiesPresent()
        {
            // ensure all languages of project have a legalentity the user can edit
            var ls = new ShopSettingsController(Context).GetAllLanguageCodes().ToList();
            // With no configured languages the default language code stands in, so at least one
            // entity is kept.
            if (ls.None())
            {
                ls.Add(DefaultLanguageCode);
            }

            var les = CoreGetAll();
            // Example: languages DE and EN with stored entities DE and FR adds EN here and deletes
            // FR below; codes compare case-insensitively and new ones are stored upper-cased.
            ls.Where(l => les.None(m => m.LanguageCode.EqualsNoCase(l))).ForEach(l =>
            {
                var m = new ShopLegalEntityModel().Initialize(Context);
                m.LanguageCode = l?.ToUpperInvariant();
                Store(m);
            });

            // clean up legal entites with languages the project no longer supports
            CoreGetAll().Where(le => ls.None(m => m.EqualsNoCase(le.LanguageCode)))
                .ForEach(c => Delete(c));
        }

        public ShopLegalEntityModel GetLegalEntityById(int id)
        {
            return GetAll().FirstOrDefault(l => l.Id == id);
        }
    }
}
