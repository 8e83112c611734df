/*
 * Each instance owns one result buffer that is never replaced.
 */
using JetBrains.Annotations;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;

public sealed class ScriptEngineInformation
{
    public ScriptEngineResult ScriptEngineResult { [PublicAPI] get; } = new();
}
