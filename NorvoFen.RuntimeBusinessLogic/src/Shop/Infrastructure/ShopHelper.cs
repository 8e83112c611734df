/*
 * Formats shop amounts, percentages and weights with the current culture, and holds the widget
 * names for article lists and article details.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure 
{
    public static class ShopHelper
    {
        public const string WidgetNameArticleList = "articlelist";
        public const string WidgetNameArticleDetails = "articledetails";


        public static string FormatCurrency(this decimal currency)
        {
            return currency.ToString("N2");
        }


        public static string FormatPercentage(this decimal percentage)
        {
            return trimEndZeros(percentage.ToString("N2"));
        }


        public static string FormatWeight(this decimal weight)
        {
            return trimEndZeros(weight.ToString("N2"));
        }


        /// <summary>
        /// Removes the last three characters when they equal the decimal part the current culture
        /// gives 0 in N2 format. In German, for example, 19,00 becomes 19 while 19,50 stays as it
        /// is.
        /// </summary>
        private static string trimEndZeros(string s)
        {
            var zero = (0m).ToString("N2");
            zero = zero.Substring(zero.Length - 3);
            return !s.EndsWith(zero) ? s : s.Substring(0, s.Length - 3);
        }
    }
}
