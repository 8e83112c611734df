/*
 * Declares an empty serializable class that holds no data.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Common
{
    [Serializable]
    internal sealed class BackupContentInformation
    {
    }
}
