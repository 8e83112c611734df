/*
 * Represents one lock on an item, identified by a guarding type and an id, together with who holds
 * it. When disposed it releases the lock through WebLockManager. CanEdit is true only when the
 * guarding type is not None. In that case Dispose calls ClearLock and then drops the manager
 * reference, so later Dispose calls and the finalizer do nothing. CheckCanEdit turns a refused
 * lock into a LockException.
 */
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Locking;

public class LockGuard : System.IDisposable
{
    private LockGuardingType  lockGuardingType;
    private int               id;
    private WebLockManager    _manager;


    public LockGuard(WebLockManager manager, LockGuardingType guardingType, int id, LockedByInformation lockedByInfo)
    {
        this.lockGuardingType = guardingType;
        this.id               = id;

        this._manager = manager;

        CurrentLockInfo = lockedByInfo;
    }


    public bool CanEdit => this.lockGuardingType != LockGuardingType.None;


    public LockedByInformation CurrentLockInfo { get; private set; }


    void System.IDisposable.Dispose()
    {
        if (this._manager != null)
        {
            if (this.lockGuardingType != LockGuardingType.None)
            {
                this._manager.ClearLock(this.lockGuardingType, this.id);
            }

            this._manager = null;
        }
    }


    /// <summary>
    /// The finalizer goes through the same Dispose, so a guard that was never disposed still clears
    /// its lock when it is collected.
    /// </summary>
    ~LockGuard()
    {
        ((System.IDisposable)this).Dispose();
    }


    public void CheckCanEdit()
    {
        CheckCanEdit(Resources.Str_LockGuard_LockedByComputer);
    }


    public void CheckCanEdit(string errorMessage)
    {
        if (!CanEdit)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                // The {LockedByUser} and {LockedByComputer} placeholders are filled from
                // CurrentLockInfo. A null or empty message skips this and is thrown as is.
                errorMessage = errorMessage.Replace("{LockedByUser}"    , CurrentLockInfo.UserName    );
                errorMessage = errorMessage.Replace("{LockedByComputer}", CurrentLockInfo.ComputerName);
            }

            throw new LockException(errorMessage);
        }
    }
}
