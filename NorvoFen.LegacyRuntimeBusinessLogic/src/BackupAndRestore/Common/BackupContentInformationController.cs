/*
 * Declares an empty internal controller class that has no members.
 */
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Common
{
    internal sealed class BackupContentInformationController
    {
    }
}
