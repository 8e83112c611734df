/*
 * Holds the text buffer that write fills during a script run and that doRun reads and then clears.
 */
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;

public sealed class LayoutScriptEngineInformation
{
    public StringBuilder ScriptEngineResult { get; set; } = new();
}
