/*
 * Keeps option values in step with the known defaults. Initialize fills an empty value with its
 * key's default. CheckResetIfDefault clears a value to null when it matches that default, so a
 * stored value is kept only where it differs. Both look up the key case-insensitively in the info
 * list, which they fetch anew on each call.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    public static class ShopOptionValueModelExtensions
    {
        public static void Initialize(
            this ShopOptionValueModel model,
            ShopContext context)
        {
            // Only a keyed model with no value yet is filled. A value already present, even
            // whitespace, is kept, and an unknown key leaves the value empty.
            if (!string.IsNullOrEmpty(model.Key) && string.IsNullOrEmpty(model.Value))
            {
                var infos = KnownShopOptionValueHelper.GetAllInfos(context.Project.Context.GlobalFolderEnvironment);
                var info = infos.AllKeys.FirstOrDefault(d => d.Key.EqualsNoCase(model.Key));
                if (info != null)
                {
                    model.Value = info.DefaultValue;
                }
            }
        }

        public static void CheckResetIfDefault(this ShopOptionValueModel model,
                                               ShopContext context,
                                               bool isHtml)
        {
            if (string.IsNullOrEmpty(model.Value))
            {
                return;
            }
            var infos = KnownShopOptionValueHelper.GetAllInfos(context.Project.Context.GlobalFolderEnvironment);
            var info = infos.AllKeys.FirstOrDefault(d => d.Key.EqualsNoCase(model.Key));
            // Nothing is cleared when the key is unknown or has an empty default.
            if (!string.IsNullOrEmpty(info?.DefaultValue))
            {
                if (isHtml)
                {
                    // compare html with collapsed whitespace
                    if (equalsHtml(model.Value, info.DefaultValue))
                    {
                        model.Value = null;
                    }
                }
                else
                {
                    // Plain values match case-insensitively, so "EUR" against a default of "eur"
                    // is cleared.
                    if (model.Value.EqualsNoCase(info.DefaultValue))
                    {
                        model.Value = null;
                    }
                }
            }
        }

        private static bool equalsHtml(string html1, string html2)
        {
            // in whitespaces: maximal 1 whitespace
            string h1 = Regex.Replace(html1, @"(\s){2,}", " ", RegexOptions.Singleline);
            string h2 = Regex.Replace(html2, @"(\s){2,}", " ", RegexOptions.Singleline);
            return h1.EqualsNoCase(h2);
        }

    }
}
