/*
 * Normal or Shop zone; Normal is 0 and so the default.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles
{
    public enum StyleZone
    {
        Normal, Shop
    }
}
