/*
 * Exposes one shop legal entity to scripts: its id, name, language and currency codes, number
 * separators and VAT factors. Each value is read from the wrapped ShopLegalEntityModel on each
 * access.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class ShopLegalEntityModelScriptObject : BaseScriptObject
    {
        private readonly ShopLegalEntityModel _associatedObject;

        internal ShopLegalEntityModelScriptObject(RenderingContext renderingContext, ShopLegalEntityModel associatedObject) : base(renderingContext)
        {
            _associatedObject = associatedObject;
        }

        /// <summary>
        /// A missing Id is reported as 0.
        /// </summary>
        public int id => _associatedObject.Id ?? default(int);
        public string name => _associatedObject.Name;
        public string languageCode => _associatedObject.LanguageCode;
        public string currencyCode => _associatedObject.CurrencyCode;
        public string decimalSeparator => _associatedObject.DecimalSeparator;
        public string thousandsSeparator => _associatedObject.ThousandsSeparator;
        /// <summary>
        /// The factors come from GetVatFactors on every read, so scripts get whatever array it
        /// returns each time.
        /// </summary>
        public decimal[] vatFactors => _associatedObject.GetVatFactors();
    }
}
