/*
 * Joins the shop settings row stored in SQLite with project-level shop flags stored in the
 * project's SettingsDynamic. Flag getters return false or null unless a loaded project exists, and
 * setters flush each write at once. GetSettings creates the settings row on first use and enriches
 * it with the simple-mode flag and the default legal entity.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    using System;
    using System.Linq;
    using NorvoFen.RuntimeBase.Sys;
    using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
    using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
    using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
    using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
    using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
    using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
    using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
    using ZetaShortPaths;
    using Ralvenor.VoyagerLibrary.Common;

    public sealed class ShopSettingsController : LocalBaseController<ShopSettingsModel>
    {
        public ShopSettingsController(ShopContext context)
            : base(context, true, true, true)
        {
        }

        public override void Store(ShopSettingsModel model)
        {
            // The preparer runs on the model after it has been saved.
            base.Store(model);
            new OneShopSettingsModelPreparer(this.Context, null).Prepare(model);
        }

        // === ALIAS-METHODEN FÜR AUTOMATIONSCODE ===

        public void StoreForAutomation(ShopSettingsModel model)
        {
            // Calls StoreCore directly, so unlike Store it does not run
            // OneShopSettingsModelPreparer.
            this.StoreCore(model, this.RecursiveSelect, false);
        }
        // === ENDE DER ALIAS-METHODEN ===

        public bool WantOnlineShop
        {
            get
            {
                // A missing "shop-enable" value reads as false.
                return Context.Project?.IsLoaded == true ? ConvertHelper.ToBoolean(Context.Project?.SettingsDynamic["shop-enable"], false) : false;
            }
            set
            {
                // Writing and the change notification happen only on a real change. A true value
                // still reaches the WasEverEnabled step even when it was already on.
                if (this.WantOnlineShop != value)
                {
                    if (this.Context.Project != null)
                    {
                        this.Context.Project.SettingsDynamic["shop-enable"] = value;
                        this.Context.Project.SettingsDynamic.Flush();
                        this.Context.Project.NotifyWantOnlineShopChanged();
                    }
                }
                if (value == true)
                {
                    this.WasEverEnabled = true; // Einmal eingeschaltet, nie ganz ausschalten
                }
            }
        }

        public bool WasEverEnabled
        {
            get
            {
                return Context.Project?.IsLoaded == true ? ConvertHelper.ToBoolean(Context.Project?.SettingsDynamic["shop-was-ever-enabled"], false) : false;
            }
            // Only WantOnlineShop calls this setter, and only with true, so the flag is never
            // cleared again.
            private set
            {
                if (this.WasEverEnabled != value)
                {
                    if (this.Context.Project != null)
                    {
                        this.Context.Project.SettingsDynamic["shop-was-ever-enabled"] = value;
                        this.Context.Project.SettingsDynamic.Flush();
                    }
                }
            }
        }

        public bool AllowOnlySimpleOnlineShop
        {
            get
            {
                if ((this.Context.Project?.IsLoaded == true) == false)
                {
                    return false;
                }

                // Simple mode applies when the project has at most one project folder, and zero
                // folders counts too.
                return this.Context.Project?.PageManager.ProjectFolderCount() <= 1;
            }
        }

        public bool CalculatedUseSimpleOnlineShop
        {
            get
            {
                return this.AllowOnlySimpleOnlineShop;
            }
        }

        public bool WantOnlineShopAttributes
        {
            get
            {
                return Context.Project?.IsLoaded == true ? ConvertHelper.ToBoolean(Context.Project?.SettingsDynamic["shop-attributes-enable"], false) : false;
            }
            set
            {
                // Unlike WantOnlineShop, this setter writes without a change check and does not
                // require the project to be loaded.
                if (this.Context.Project != null)
                {
                    this.Context.Project.SettingsDynamic["shop-attributes-enable"] = value;
                    this.Context.Project.SettingsDynamic.Flush();
                }
            }
        }

        public string ServerApiKey
        {
            get
            {
                string ret = Context.Project?.IsLoaded == true ? Context.Project?.SettingsDynamic["shop-api-key"]?.ToString() : null;
                // When no key is stored, a new 32-hex-digit GUID ("N" format) is made and saved.
                // The shop server backend is then marked dirty for all flavors so the new key gets
                // copied out.
                if (string.IsNullOrEmpty(ret))
                {
                    ret = Guid.NewGuid().ToString("N");

                    if (this.Context.Project != null)
                    {
                        this.Context.Project.SettingsDynamic["shop-api-key"] = ret;
                        this.Context.Project.SettingsDynamic.Flush();
                    }

                    ShopDirtyController sdc = new ShopDirtyController(this.Context, false);
                    sdc.SetDirty(OutputFlavor.All, true, ShopDirtyItem.ShopServerBackend, "Setze neuen Shop-Server-API-Key.");
                }

                return ret;
            }
            private set
            {
                // Writes only for a loaded project, so clearing the key has no effect otherwise.
                if (Context.Project?.IsLoaded == true)
                {
                    this.Context.Project.SettingsDynamic["shop-api-key"] = value;
                    this.Context.Project.SettingsDynamic.Flush();
                }
            }
        }

        public void GenerateNewServerApiKey()
        {
            // Clearing the key makes the getter below generate, store and mark dirty a new one.
            // Assigning that value back writes the same key once more.
            this.ServerApiKey = null;
            this.ServerApiKey = this.ServerApiKey;
        }

        public ShopEnrichedSettingsModel GetSettings(bool wantEnrich = true)
        {
            using (SQLiteConnectionWrapperLock conn = this.GetDbConnection())
            {
                // The first row is the only one used. If none exists, a default row is inserted so
                // later calls find it.
                ShopSettingsModel res = this.GetAll().FirstOrDefault();

                if (res == null)
                {
                    res = new ShopSettingsModel().Initialize();
                    conn.Conn.Insert(res);
                }

                return this.enrich(res, wantEnrich);
            }
        }

        private ShopEnrichedSettingsModel enrich(ShopSettingsModel option, bool wantEnrich)
        {
            ShopLegalEntityController sleController = new ShopLegalEntityController(this.Context);

            if (wantEnrich)
            {
                // The legal entities are only ensured when wantEnrich is true; GetDefaultEntity is
                // read in both cases.
                sleController.EnsureLegalEntitesSetUp(); // (!) Vorsicht bei übermäßigem Gebrauch → Performance!
            }

            return new ShopEnrichedSettingsModel()
            {
                CoreModel = option,
                IsSimpleShopMode = new ShopSettingsController(this.Context).CalculatedUseSimpleOnlineShop,
                SimpleModeLegalEntity = sleController.GetDefaultEntity()
            };
        }

        public string[] GetAllLanguageCodes()
        {
            const string Key = "ShopSettingsController.allDistinctLanguageCodesFromProjectFolders";
            // Project-folder languages are gathered once per cache lifetime. Blank codes are
            // skipped and the rest are upper-cased and deduplicated, so "de", "DE" and "en" give
            // ["DE", "EN"].
            string[] allDistinctLanguageCodesFromProjectFolders = this.Context.InMemCache.Get(Key) as string[];
            if (allDistinctLanguageCodesFromProjectFolders != null)
            {
                return allDistinctLanguageCodesFromProjectFolders;
            }

            allDistinctLanguageCodesFromProjectFolders = Context.Project?.IsLoaded == true ? (Context.Project?.PageManager.GetAllProjectFolders(NorvoFen.RuntimeBusinessLogic.Webbing.Pages.PageActiveMode.All, NorvoFen.RuntimeBusinessLogic.Webbing.Pages.PageVisibleMode.All).Where(p => !string.IsNullOrWhiteSpace(p?.Language2)).Select(p => p?.Language2?.ToUpperInvariant()).Distinct().ToArray() ?? Array.Empty<string>()) : Array.Empty<string>();
            this.Context.InMemCache.Set(Key, allDistinctLanguageCodesFromProjectFolders);
            return allDistinctLanguageCodesFromProjectFolders;
        }
    }
}
