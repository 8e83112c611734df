/*
 * Two lock depths; Deep is 0, so it is the default value.
 */
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Locking
{
    public enum LockDepth
    {
        Deep, Shallow,
    }
}
