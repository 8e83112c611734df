/*
 * Records whether a lock request for one id was granted and, on Dispose or finalization, asks the
 * WebLockManager to clear that lock. CanEdit is false only when the guarding type is None, and
 * CheckCanEdit then throws a LockException. Reset detaches the guard so that disposing it later
 * leaves the lock in place.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Locking
{
	public class LockGuard : IDisposable
	{
		LockGuardingType _guardingType;
		int _id;
		LockedByInformation _lockedByInfo;
		WebLockManager _manager;

		public LockGuard(WebLockManager manager, LockGuardingType guardingType, int id, LockedByInformation lockedByInfo) {
			_manager = manager;
			_guardingType = guardingType;
			_id = id;
			_lockedByInfo = lockedByInfo;
		}

		~LockGuard() {
			Dispose();
		}

		public void CheckCanEdit() {
			CheckCanEdit(Properties.Resources.Str_LockGuard_LockedByComputer);
		}

		public void CheckCanEdit(string errorMessage) {
			if(!CanEdit) {
				if(!string.IsNullOrEmpty(errorMessage)) {
					// Placeholders are filled from the lock holder's info, so "{LockedByUser} on
					// {LockedByComputer}" names that user and computer; a null or empty message is
					// thrown unchanged.
					errorMessage = errorMessage.Replace("{LockedByUser}", _lockedByInfo.UserName);
					errorMessage = errorMessage.Replace("{LockedByComputer}", _lockedByInfo.ComputerName);
				}

				throw new LockException( errorMessage );
			}
		}

		public void Reset() {
			_guardingType = LockGuardingType.None;
			_id = 0;
			_lockedByInfo = new LockedByInformation();
			_manager = null;
		}

		public bool CanEdit { get { return _guardingType != LockGuardingType.None; } }
		public LockedByInformation CurrentLockInfo { get { return _lockedByInfo; } }

		#region IDisposable Members

		public void Dispose() {
			if(_manager != null) {
				if(_guardingType != LockGuardingType.None) {
					_manager.ClearLock( _guardingType, _id );
				}
				// Nulling the manager makes any later Dispose, including the one from the
				// finalizer, do nothing, so ClearLock runs at most once.
				_manager = null;
			}
		}

		#endregion
	}
}
