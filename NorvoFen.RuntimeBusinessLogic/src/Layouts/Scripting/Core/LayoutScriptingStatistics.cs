/*
 * Counts script engine calls and shows the count as text in the debugger and in ToString.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;

using System.Diagnostics;

[DebuggerDisplay("{ScriptEngineCallCount} script engine calls.")]
public sealed class LayoutScriptingStatistics
{
    public int ScriptEngineCallCount { get; set; }


    public override string ToString() => $"{ScriptEngineCallCount} script engine calls.";
}
