/*
 * Pairs a language code with a default text for a ShopTextInfo.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts;

public sealed class ShopTextInfoDefaultValue
{
    #region P
    public string LanguageCode { get; set; }

    public string Value { get; set; }
    #endregion
}
