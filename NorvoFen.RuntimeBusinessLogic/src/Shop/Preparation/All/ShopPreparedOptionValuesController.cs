/*
 * Builds the prepared option-value rows. For each option-value key known from the global folder
 * environment, it takes the value stored in the shop database or, when that value is blank or
 * absent, the key's default value. It then appends three computed entries taken from the project's
 * general settings and the backend settings. PrepareAllOptionValues points GetDbConnection at a
 * given database file while it runs and writes all rows with one StoreAll call. GetArtificialKeys
 * exposes the keys of the computed entries, which are skipped in the disk-based pass so that each
 * of those keys is stored once.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using SQLite;
using SQLiteNetExtensions.Extensions;
using ZetaShortPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All
{
    public sealed class ShopPreparedOptionValuesController : LocalBaseController<ShopPreparedOptionValueModel>
    {
        private readonly IRenderingCentral _central;

        /// <summary>
        /// Non-null only inside PrepareAllOptionValues; GetDbConnection then opens this file if
        /// SafeExists reports it present.
        /// </summary>
        private FileInfo _alternativeDbFilePath;

        public ShopPreparedOptionValuesController(ShopContext context, IRenderingCentral central)
            : base(context, false, false, true)
        {
            _central = central;
        }

        protected override SQLiteConnectionWrapperLock GetDbConnection()
        {
            if (_alternativeDbFilePath.SafeExists())
                return new SQLiteConnectionWrapperLock(ShopLocalStorageController.CoreGetDbConnection(_alternativeDbFilePath));
            else
                return base.GetDbConnection();
        }

        public void PrepareAllOptionValues(FileInfo dbFilePath, Cancelable cancelable)
        {
            this._alternativeDbFilePath = dbFilePath;
            try
            {
                corePrepareAllOptionValues(cancelable);
            }
            finally
            {
                // Cleared in finally, so a cancellation leaves the controller on its base
                // connection.
                this._alternativeDbFilePath = null;
            }
		}

		private void corePrepareAllOptionValues(Cancelable cancelable)
        {
            // All database option values are loaded once and then searched in memory for each key.
            var allDbTexts =
                new ShopOptionValueController(Context).GetAll();

            var allKeyInfosFromDisk =
                KnownShopOptionValueHelper.GetAllInfos(Context.Project.Context.GlobalFolderEnvironment).AllKeys;
            var toStore = new List<ShopPreparedOptionValueModel>();
            // Getting the artificial keys builds the full artificial values, so backend settings
            // are read here and again when the values are appended at the end.
            var keys = GetArtificialKeys();
            var index = 0;
            allKeyInfosFromDisk.ForEach(
                (dbTextInformationFromDisk) => {
                    // Performance-Verbesserung
                    if (((++index) % 20) == 0)
                        cancelable.CheckThrowCancel();

                    // The key comparison is exact and case-sensitive.
                    if (keys.Any(k => k == dbTextInformationFromDisk.Key))
                    // es gibt nachfolgende "künstliche" Werte, die später hinzugefügt werden
                    // und die nicht als OptionValue implementiert werden dürfen
                        return;

                var prepared =
                        prepareOneOptionValue(dbTextInformationFromDisk, allDbTexts);
                    if (prepared != null)
                        toStore.Add(prepared);
                });

            // The artificial entries are appended last and are added regardless of which keys came
            // from disk.
            toStore.AddRange(prepareArtificialValues());

            StoreAll(toStore, true);
        }

        public string[] GetArtificialKeys()
        {
            return prepareArtificialValues().Select(v => v.Key).ToArray();
        }

        /// <summary>
        /// "www-address" and "full-www-address" both take the project's WwwAddress unchanged, while
        /// "server-code-folder" comes from the backend settings.
        /// </summary>
        private IEnumerable<ShopPreparedOptionValueModel> prepareArtificialValues()
        {
            var backendSettingsController =
                new ShopBackendSettingsController(Context);
            var backendSettings = backendSettingsController.GetSettings();

            return new List<ShopPreparedOptionValueModel>()
                {
                    new ShopPreparedOptionValueModel()
                    {
                        Key = "www-address",
                        Value = Context.Project.SettingsGeneral.WwwAddress,
                    },
                    new ShopPreparedOptionValueModel()
                    {
                        Key = "server-code-folder",
                        Value = backendSettings.ServerCodeFolder,
                    },
                    new ShopPreparedOptionValueModel()
                    {
                        Key = "full-www-address",
                        Value = Context.Project.SettingsGeneral.WwwAddress,
                    },
                };
        }

        /// <summary>
        /// Looks up the database entry by case-insensitive key, and uses an empty entry carrying
        /// the info's key when none exists. The returned Key is the database entry's key, so its
        /// casing can differ from the disk key.
        /// </summary>
        private ShopPreparedOptionValueModel prepareOneOptionValue(
            ShopOptionValueInfo optionValueInfo,
            IEnumerable<ShopOptionValueModel> allDbOptionValues)
        {
            var dbText = allDbOptionValues.FirstOrDefault(
                text => text.Key.EqualsNoCase(optionValueInfo.Key))
                ?? new ShopOptionValueModel() { Key = optionValueInfo.Key };

            // A null, empty or whitespace stored value falls back to DefaultValue, so a stored "
            // " yields the default. Scripting-capable values pass through checkProcessScript,
            // which returns its input unchanged.
            var textToProcess =
                string.IsNullOrWhiteSpace(dbText.Value)
                ? (optionValueInfo.CanContainNorvoFenScripting ? checkProcessScript(optionValueInfo.DefaultValue) : optionValueInfo.DefaultValue)
                : (optionValueInfo.CanContainNorvoFenScripting ? checkProcessScript(dbText.Value) : dbText.Value);

            return new ShopPreparedOptionValueModel()
            {
                Key = dbText.Key,
                Value = textToProcess,
            };
        }

        private string checkProcessScript(string textToProcess)
        {
            return textToProcess;
        }
    }
}
