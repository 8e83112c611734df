/*
 * Parse flags; doExecute passes None, so no flag such as DelayExecution or IsExpression is set.
 */
using System;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    [Flags]
    internal enum ScriptText : uint
    {
        None = 0U,
        DelayExecution = 1U,
        IsVisible = 2U,
        IsExpression = 32U,
        IsPersistent = 64U,
        HostManageSource = 128U,
    }
}
