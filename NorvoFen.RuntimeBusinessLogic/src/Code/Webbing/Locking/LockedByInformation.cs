/*
 * Immutable record of who holds a lock: the lock state, user, computer and time.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Locking
{
	/// <summary>
	/// Summary description for LockedByInformation.
	/// </summary>
	public class LockedByInformation
	{
		private readonly ItemLockState lockState;
		private readonly string userName;
		/// <summary>
		/// The machine name and the current local time are the defaults for the first two
		/// constructors; only the four-argument constructor replaces them.
		/// </summary>
		private readonly string computerName = Environment.MachineName;
		private readonly DateTime lockTime = DateTime.Now;

		/// <summary>
		/// Leaves the lock state at its default value and the user name null.
		/// </summary>
		public LockedByInformation()
		{
		}

		public LockedByInformation(ItemLockState lockState, string userName)
		{
			this.lockState = lockState;
			this.userName = userName;
		}

		public LockedByInformation(ItemLockState lockState, string computerName, string userName, DateTime lockTime)
		{
			this.lockState = lockState;
			this.computerName = computerName;
			this.userName = userName;
			this.lockTime = lockTime;
		}
		
		public ItemLockState LockState
		{
			get
			{
				return this.lockState;
			}
		}

		public string ComputerName
		{
			get
			{
				return this.computerName;
			}
		}

		public string UserName
		{
			get
			{
				return this.userName;
			}
		}

		public DateTime LockTime
		{
			get
			{
				return this.lockTime;
			}
		}
	}
}
