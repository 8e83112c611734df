/*
 * Outcome of a lock attempt; Unknown is 0, and so also the default.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Locking
{
    public enum ItemLockState
    {
        Unknown,
        LockWasEstablished,
        LockCannotBeEstablished
    }
}
