/*
 * Item kinds a lock can guard; None is last, with value 5, not 0.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Locking
{
    public enum LockGuardingType
    {
        Page,
        Article,
        Database,
        Asset,
        Area,
        None,
    }
}
