/*
 * Holds a single internal integer constant for the scripting code.
 */
#region using
using System.Diagnostics.CodeAnalysis;


#endregion

namespace NorvoFen.RuntimeBusinessLogic.Scripting
    {
    internal static class ComConstants
        {
        public const int INTERFACE_USES_SECURITY_MANAGER = 8;
        }
    }
