/*
 * Holds the result of a lock request on one item: the guarding type, the item id, who holds the
 * lock and the manager that issued it. A guard of type None cannot edit, and CheckCanEdit turns
 * that into a LockException, filling {LockedByUser} and {LockedByComputer} in the message.
 * Disposing, either directly or from the finalizer, asks the manager to clear the lock, then drops
 * the manager so later disposes do nothing.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Locking
{
    public class LockGuard :IDisposable
    {
        LockGuardingType _guardingType;
        int _id;
        LockedByInformation _lockedByInfo;
        WebLockManager _manager;

        public LockGuard(WebLockManager manager, LockGuardingType guardingType, int id, LockedByInformation lockedByInfo)
        {
            _manager = manager;
            _guardingType = guardingType;
            _id = id;
            _lockedByInfo = lockedByInfo;
        }

        public bool CanEdit
        {
            get
            {
                return _guardingType != LockGuardingType.None;
            }
        }

        public LockedByInformation CurrentLockInfo
        {
            get { return _lockedByInfo; }
        }

        void IDisposable.Dispose()
        {
            if (_manager != null)
            {
                if (_guardingType != LockGuardingType.None)
                {
                    _manager.ClearLock(_guardingType, _id);
                }
                _manager = null;
            }
        }

        ~LockGuard()
        {
            ((IDisposable)this).Dispose();
        }

        public void CheckCanEdit()
        {
            CheckCanEdit(Properties.Resources.Str_LockGuard_LockedByComputer);
        }

        public void CheckCanEdit(string errorMessage)
        {
            if (!CanEdit)
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = errorMessage.Replace("{LockedByUser}", _lockedByInfo.UserName);
                    errorMessage = errorMessage.Replace("{LockedByComputer}", _lockedByInfo.ComputerName);
                }
                throw new LockException(errorMessage);
            }
        }
        
        /// <summary>
        /// Detaches the guard without clearing the lock at the manager; a fresh LockedByInformation
        /// keeps CurrentLockInfo non-null.
        /// </summary>
        public void Reset()
        {
            _guardingType = LockGuardingType.None;
            _id = 0;
            _lockedByInfo = new LockedByInformation();
            _manager = null;
        }
    }
}
