/*
 * Builds the prepared text table: for every known text definition and every legal entity's
 * language it writes one resolved row. Stored values come from ShopTextModel rows if non-blank,
 * otherwise from the texts.json defaults. PrepareAllTexts can point all database access at another
 * SQLite file for the duration of one run; the file is held in a field, so runs on one instance
 * must not overlap.
 */
using MoreLinq;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All;

public sealed class ShopPreparedTextController: LocalBaseController<ShopPreparedTextModel>
{
    /// <summary>
    /// Set only inside PrepareAllTexts and reset in its finally block.
    /// </summary>
    private FileInfo _alternativeDbFilePath;

    public ShopPreparedTextController(ShopContext context): base(context, true, false, true)
    {

    }

    /// <summary>
    /// Unless SafeExists reports the alternative file present, the base connection is used;
    /// otherwise a connection to that file is opened.
    /// </summary>
    protected override SQLiteConnectionWrapperLock GetDbConnection()
    {
        if (!_alternativeDbFilePath.SafeExists())
            return base.GetDbConnection();

        return new SQLiteConnectionWrapperLock(ShopLocalStorageController.CoreGetDbConnection(_alternativeDbFilePath));
    }

    /// <summary>
    /// The finally block clears the override even when preparation throws or is cancelled, so later
    /// calls on this instance go back to the default database.
    /// </summary>
    public void PrepareAllTexts(FileInfo dbFilePath, Ralvenor.VoyagerLibrary.Common.IO.Cancelable cancelable)
    {
        _alternativeDbFilePath = dbFilePath;
        try
        {
            corePrepareAllTexts(cancelable);
        }
        finally
        {
            _alternativeDbFilePath = null;
        }
    }

    private void corePrepareAllTexts(Ralvenor.VoyagerLibrary.Common.IO.Cancelable cancelable)
    {
        // All inputs are loaded once up front and searched in memory for each text.
        var allDbTexts = new ShopTextController(Context).GetAll();
        var allTextInfos = KnownShopTextHelper.GetAllInfos(Context.Project.Context.GlobalFolderEnvironment);
        var toStore = new List<ShopPreparedTextModel>();

        var allLegalEntities = new ShopLegalEntityController(Context).GetAll();

        // Counts texts so cancellation is checked every 20th text: on texts 20, 40, 60 and so on.
        int index = 0;
        allTextInfos.ForEach(dt =>
        {
            int checkNo = index + 1;
            index = checkNo;
            if (checkNo % 20 == 0)
            {
                cancelable.CheckThrowCancel();
            }

            // Rows from all texts are collected first and then stored in one StoreAll call at the
            // end.
            var preparedTexts = prepareOneText(dt, allDbTexts, allLegalEntities);
            if (preparedTexts != null)
            {
                toStore.AddRange(preparedTexts);
            }
        });

        StoreAll(toStore, true);
    }

    private static IEnumerable<ShopPreparedTextModel> prepareOneText(ShopTextInfo textInfo, IEnumerable<ShopTextModel> allDbTexts, IEnumerable<ShopLegalEntityModel> allLegalEntities)
    {
        var toStore = new List<ShopPreparedTextModel>();

        // Key match ignores case. Without a stored entry, an unsaved model with only Key stands
        // in, so the defaults apply.
        var dbEntry = allDbTexts.FirstOrDefault(text => text.Key.EqualsNoCase(textInfo.Key));
        if (dbEntry == null)
        {
            dbEntry = new ShopTextModel
            {
                Key = textInfo.Key,
            };
        }

        // Same object as dbEntry, not a copy: the ??= below sets Languages on the instance loaded
        // by ShopTextController.
        var dbEntryCopy = dbEntry;

        dbEntryCopy.Languages ??= [];

        // One prepared row per legal entity; two entities with "de" and "en" give two rows for
        // this key, and entities sharing a language give duplicate rows.
        foreach (var le in allLegalEntities)
        {
            var languageDefaultValue = textInfo.DefaultValues.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(le.LanguageCode));
            var dbLanguage = dbEntryCopy.Languages.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(le.LanguageCode));

            // A stored value wins only if not null or whitespace; otherwise the default for that
            // exact language is used, and if that is missing too, Value is null, because this
            // lookup has no first-default fallback.
            var current = new ShopPreparedTextModel
            {
                Key = textInfo.Key,
                LanguageCode = le.LanguageCode,

                Value = !string.IsNullOrWhiteSpace(dbLanguage?.Value) ? dbLanguage.Value : languageDefaultValue?.Value
            };

            toStore.Add(current);
        }

        return toStore;
    }
}
