/*
 * Read-only record of a lock state and who holds it. The field initializers default the computer
 * name to the local machine and the lock time to the current local time. The two-argument
 * constructor keeps both defaults, while the four-argument one overwrites them. The parameterless
 * constructor leaves the lock state at its default value and the user name null.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Locking
{
    public class LockedByInformation
    {
        readonly ItemLockState _lockState;
        readonly string _computerName = Environment.MachineName;
        readonly string _userName;
        readonly DateTime _lockTime = DateTime.Now;

        public LockedByInformation()
        {
        }

        public LockedByInformation(ItemLockState lockState, string userName)
        {
            _lockState = lockState;
            _userName = userName;
        }

        public LockedByInformation(ItemLockState lockState, string computerName, string userName, DateTime lockTime)
        {
            _lockState = lockState;
            _computerName = computerName;
            _userName = userName;
            _lockTime = lockTime;
        }

        public ItemLockState LockState
        {
            get { return _lockState; }
        }

        public string ComputerName
        {
            get { return _computerName; }
        }

        public string UserName
        {
            get { return _userName; }
        }

        public DateTime LockTime
        {
            get { return _lockTime; }
        }
    }
}
