/*
 * Supplies the shop option values to a dynamic dialog and writes edited values back. The Values
 * getter loads all option values once, caches them, and returns a key-to-value dictionary that the
 * dialog edits in place. StoreModifiedOnes walks that dictionary, creates option rows for keys
 * that have none and stores changed values. After any key is handled, both caches are dropped, so
 * the next read of Values reloads from storage. StoreModifiedOnes does nothing until Values has
 * been read.
 */
using MoreLinq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    public sealed class ShopSettingsDynamicDialogPartProvider
        : IDynamicDialogPartProvider
    {
        public ShopSettingsDynamicDialogPartProvider(
            ShopContext shopContext)
        {
            ctx = shopContext;
        }

        private readonly ShopContext ctx;
        private ShopOptionValueViewModel[] _optionValues;
        private StringObjectDictionary _result;

        IArticleStyleLike IDynamicDialogPartProvider.ArticleStyle
        {
            // The style is fetched again from the known-option infos on every read.
            get { return KnownShopOptionValueHelper.GetAllInfos(ctx.Project.Context.GlobalFolderEnvironment).Style; }
        }

        bool IDynamicDialogPartProvider.IsNew
        {
            get { return false; }
        }

        StringObjectDictionary IDynamicDialogPartProvider.Values
        {
            get
            {
                // _optionValues is the load flag, and _result is built in the same step, so both
                // are set together and cleared together.
                if (_optionValues == null)
                {
                    _optionValues = new ShopOptionValueController(ctx).GetAllOptionValues();
                    _result = new StringObjectDictionary();
                    // A null key is stored under the empty string.
                    _optionValues.ForEach(v => _result.Add(v.Info.Key ?? string.Empty, 
                                                           v.ValueFullIntelli));
                }
                return _result;
            }
        }

        WebArticle IDynamicDialogPartProvider.Article => null;

        public void StoreModifiedOnes()
        {
            if (_optionValues == null)
            {
                return;
            }
            // saved is set for every handled key, even when the comparison below skips the write,
            // so the caches are dropped in that case too.
            bool saved = false;
            if (_result != null)
            {
                foreach (string key in _result.Keys)
                {
                    // An entry that is not a string becomes null through the as cast.
                    var val = _result[key] as string;
                    // A key with no loaded option value gets a new row that holds the dialog's
                    // value.
                    if (_optionValues.None(m => m.Info.Key == key))
                    {
                        // this is the first time, this key exists, because the user wants it
                        var model = new ShopOptionValueModel
                        {
                            Key = key,
                            Value = val
                        };
                        var control = new ShopOptionValueController(ctx);
                        control.Store(model);
                        saved = true;
                    }
                    else
                    {
                        var entity = _optionValues.First(m => m.Info.Key == key);
                        // The value is written only when it differs from the stored value, and a
                        // value never stored only when it differs from the default. This avoids
                        // writes that would change nothing.
                        if (entity.Model.Value.SafeCompareNonEqual(val)
                            && (!string.IsNullOrEmpty(entity.Model.Value)
                                || entity.Info.DefaultValue.SafeCompareNonEqual(val)))
                        {
                            // the value differs from the stored value, so we have to save it with DDP value
                            entity.Model.Value = val;
                            // Example: with nothing stored and a default of "EUR", a dialog value
                            // of "EUR" is skipped and "USD" is stored. With "EUR" already stored,
                            // "EUR" is skipped.
                            var control = new ShopOptionValueController(ctx);
                            control.Store(entity.Model);
                        }
                        saved = true;
                    }
                }
                if (saved)
                {
                    // The next Values read reloads everything, including rows created above.
                    _optionValues = null;
                    _result = null;
                }
            }
        }
    }
}
