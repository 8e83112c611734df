/*
 * Handles the shop settings record plus a set of shop switches. The switches live as flags in the
 * project's SettingsDynamic store, which is flushed after every write. Store saves the record
 * through the base controller and then runs OneShopSettingsModelPreparer on it. GetSettings reads
 * the first settings row, inserting a default row if there is none. It then wraps that row with
 * the simple-mode flag and the default legal entity. Reading ServerApiKey can write to the store
 * and mark the shop server backend dirty.
 */
using System.Linq;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
	public sealed class ShopSettingsController : LocalBaseController<ShopSettingsModel>
	{
		public ShopSettingsController(ShopContext context) : base(context, true, true, true)
		{
		}

		public override void Store(ShopSettingsModel model)
		{
			base.Store(model);
			// The preparer runs after base.Store, so it sees the model as it was just saved.
			new OneShopSettingsModelPreparer(Context, null).Prepare(model);
		}

		#region Properties

		public bool WantOnlineShop
		{
			get
			{
				// A missing or unreadable "shop-enable" value falls back to false.
				return ConvertHelper.ToBoolean(Context.Project.SettingsDynamic["shop-enable"], false);
			}
			set
			{
				// Writing, flushing and firing NotifyWantOnlineShopChanged happen only on a real
				// change, so assigning the current value does not raise a change notification.
				if (this.WantOnlineShop != value)
				{
					Context.Project.SettingsDynamic["shop-enable"] = value;
					Context.Project.SettingsDynamic.Flush();
					Context.Project.NotifyWantOnlineShopChanged();
				}
				// WasEverEnabled is latched on every true assignment, even when the shop was
				// already on. No code in this class ever sets it back to false.
				if (value)
					this.WasEverEnabled = true;
			}
		}

		public bool WasEverEnabled
		{
			get
			{
				return ConvertHelper.ToBoolean(Context.Project.SettingsDynamic["shop-was-ever-enabled"], false);
			}
			private set
			{
				if (this.WasEverEnabled != value)
				{
					Context.Project.SettingsDynamic["shop-was-ever-enabled"] = value;
					Context.Project.SettingsDynamic.Flush();
				}
			}
		}

		public bool WantSimpleOnlineShop
		{
			get
			{
				return Context.Project.SettingsGeneral.UseSimplifiedMainTree;
			}
		}

		public bool AllowOnlySimpleOnlineShop
		{
			get
			{
				// The simple shop is forced when there are zero or one project folders. With one
				// folder this is true; with two folders and WantSimpleOnlineShop false,
				// CalculatedUseSimpleOnlineShop is false.
				return Context.Project.PageManager.GetAllProjectFolders().Count <= 1;
			}
		}

		public bool CalculatedUseSimpleOnlineShop
		{
			get
			{
				return this.WantSimpleOnlineShop || this.AllowOnlySimpleOnlineShop;
			}
		}

		public bool WantOnlineShopAttributes
		{
			get
			{
				return ConvertHelper.ToBoolean(Context.Project.SettingsDynamic["shop-attributes-enable"], false);
			}
			set
			{
				// Unlike WantOnlineShop, this writes and flushes on every assignment, even when
				// the value is unchanged, and sends no notification.
				Context.Project.SettingsDynamic["shop-attributes-enable"] = value;
				Context.Project.SettingsDynamic.Flush();
			}
		}

		public string ServerApiKey
		{
			get
			{
				var value = Context.Project.SettingsDynamic["shop-api-key"]?.ToString();
				// A missing or empty key is replaced by a new GUID in "N" format (32 hex digits,
				// no dashes). The new key is flushed and the shop server backend is marked dirty
				// for all output flavors, so the first read of the key has side effects.
				if (string.IsNullOrEmpty(value))
				{
					value = System.Guid.NewGuid().ToString("N");
					Context.Project.SettingsDynamic["shop-api-key"] = value;
					Context.Project.SettingsDynamic.Flush();
					new ShopDirtyController(Context, false).SetDirty(NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.OutputFlavor.All, true, ShopDirtyItem.ShopServerBackend, "Setze neuen Shop-Server-API-Key.");
				}
				return value;
			}
			private set
			{
				Context.Project.SettingsDynamic["shop-api-key"] = value;
				Context.Project.SettingsDynamic.Flush();
			}
		}

		public void GenerateNewServerApiKey()
		{
			// Clearing the key first makes the getter on the next line take its generation path,
			// so a fresh key is created and the backend is marked dirty. The fresh key is then
			// written back once more.
			this.ServerApiKey = null;
			this.ServerApiKey = this.ServerApiKey;
		}

		#endregion Properties

		public ShopEnrichedSettingsModel GetSettings(bool wantEnrich = true)
		{
			using (var connWrapper = this.GetDbConnection())
			{
				// Only the first settings row is used. When the table is empty, an initialized
				// default row is inserted on the open connection and returned.
				var option = this.GetAll().FirstOrDefault();
				if (option == null)
				{
					option = new ShopSettingsModel().Initialize();
					connWrapper.Conn.Insert(option);
				}
				return enrich(option, wantEnrich);
			}
		}

		private ShopEnrichedSettingsModel enrich(ShopSettingsModel option, bool wantEnrich)
		{
			var leController = new ShopLegalEntityController(this.Context);
			if (wantEnrich)
			{
				// Legal entities are set up only when wantEnrich is true. The default entity is
				// looked up in either case.
				leController.EnsureLegalEntitesSetUp();
			}
			var result = new ShopEnrichedSettingsModel
			{
				CoreModel = option,
				IsSimpleShopMode = (new ShopSettingsController(this.Context).CalculatedUseSimpleOnlineShop),
				SimpleModeLegalEntity = leController.GetDefaultEntity()
			};
			return result;
		}

		public string[] GetAllLanguageCodes()
		{
			// Folders of every active and visible state are included. Blank codes are skipped, and
			// the rest are upper-cased before Distinct, so "de", "DE" and "en" give ["DE", "EN"].
			var allLanguageCodes = Context.Project.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All).Where(p => !string.IsNullOrWhiteSpace(p.Language2)).Select(p => p.Language2.ToUpperInvariant()).Distinct().ToArray();
			return allLanguageCodes;
		}
	}
}
