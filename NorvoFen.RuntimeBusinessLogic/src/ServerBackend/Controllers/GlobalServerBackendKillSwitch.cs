/*
 * Reads the persisted "serverBackend.allowed" value anew on every access, passing true as the
 * fallback to ToBoolean.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;

public static class GlobalServerBackendKillSwitch
{
    public static bool IsAllowedToUseServerBackend
        => PersistanceHelper.RestoreValue("serverBackend.allowed").ToBoolean(true);
}
