/*
 * Asset is explicitly 5, so the values 3 and 4 have no member.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities
{
    public enum BackpackInfoType
    {
        Unknown,
        Page,
        PageItem,
        Asset = 5
    }
}
