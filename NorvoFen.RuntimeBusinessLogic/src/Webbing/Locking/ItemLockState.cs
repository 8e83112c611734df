/*
 * Outcome of trying to lock an item: established or not.
 */
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Locking
{
    public enum ItemLockState
    {
        LockWasEstablished,
        LockCannotBeEstablished, 
    }
}
