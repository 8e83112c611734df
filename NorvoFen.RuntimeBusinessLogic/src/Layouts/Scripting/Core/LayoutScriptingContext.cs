/*
 * Carries the state of one formula evaluation: the layout, variant and file, its own output
 * buffer, a ParentContext link for nesting, and the Shared object that all nested contexts reuse.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;

public class LayoutScriptingContext
{
    public LayoutScriptingContext? ParentContext { get; set; }

    public Layout Layout { get; set; }
    public LayoutVariant Variant { get; set; }
    public string FilePath { get; set; }
    public LayoutScriptEngineInformation ScrintEngineInfo { get; set; } = new();

    public LayoutScriptingContextShared Shared { get; set; } = new();
}
