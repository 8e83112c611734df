/*
 * Value kinds a shop option can hold, from single-line text to image asset selection.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues
{
    public enum ShopOptionValueKind
    {
        SingleLine,
        MultiLinePlainText,
        Password,
        Boolean,
        List,
        Integer,
        MultiLineHtmlSource,
        ImageAssetSelect,
    }
}
