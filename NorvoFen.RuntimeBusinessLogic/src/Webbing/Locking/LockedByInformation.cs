/*
 * Immutable record of a lock's state and of the computer and user holding it. The parameterless
 * and the two-argument constructors take ComputerName from Environment.MachineName. The
 * parameterless one also sets LockWasEstablished and leaves UserName null.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Locking;

public class LockedByInformation
{
    public LockedByInformation(ItemLockState lockState, string computerName, string userName)
    {
        LockState    = lockState;
        ComputerName = computerName;
        UserName     = userName;
    }


    public LockedByInformation()
        : this(ItemLockState.LockWasEstablished, System.Environment.MachineName, null)
    {
    }


    public LockedByInformation(ItemLockState lockState, string userName)
        : this(lockState, System.Environment.MachineName, userName)
    {
    }


    public ItemLockState LockState { get; }

    public string ComputerName { get; }

    public string UserName { get; }
}
