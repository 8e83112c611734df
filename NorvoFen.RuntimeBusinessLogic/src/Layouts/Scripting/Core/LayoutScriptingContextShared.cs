using NorvoFen.JavaScriptEngineRunner;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Supplemental;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;

/// <summary>
/// Contains everything that must be shared between
/// all elements in recursive rendering 
/// </summary>
public class LayoutScriptingContextShared
{
    /// <summary>
    /// Every nested evaluation reuses this one engine.
    /// </summary>
    public JsRunner? ScriptEngine { get; set; }

    /// <summary>
    /// Names read through value() during evaluation, each listed once.
    /// </summary>
    public IList<string> TouchedItemNames { get; } = new List<string>();

    public LayoutScriptingInformationCollection? ScriptingInformations { get; set; }

    public IList<string> IgnoreLayoutItemUniqueIDs { get; } = new List<string>();
    
    public LayoutScriptingStatistics Statistics { get; } = new();
}
