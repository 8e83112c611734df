/*
 * Helpers for context nesting and shared data. CloneAsChild creates the context that a nested
 * evaluation runs in, and its ParentContext chain is what CheckNestingDepth measures.
 * CheckCreateScriptingInformations builds the item collection lazily, once for each Shared object.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;

internal static class LayoutScriptingContextExtensions
{
    public static LayoutScriptingContext CloneAsChild(this LayoutScriptingContext contextToClone)
    {
        // Layout, Variant, FilePath and the Shared reference are copied; ScrintEngineInfo is not,
        // so the child starts with an empty buffer of its own.
        return new LayoutScriptingContext
        {
            ParentContext = contextToClone,
            Layout = contextToClone.Layout!,
            FilePath = contextToClone.FilePath,
            Variant = contextToClone.Variant!,
            Shared = contextToClone.Shared
        };
    }

    /// <summary>
    /// Changes the given context in place, stores empty for null, and returns the same context for
    /// chaining.
    /// </summary>
    public static LayoutScriptingContext SetFilePath(this LayoutScriptingContext contextToClone, string filePath)
    {
        contextToClone.FilePath = filePath ?? string.Empty;
        return contextToClone;
    }

    /// <summary>
    /// Counts ancestors, not the context itself: a root gives 0, its child 1, a grandchild 2.
    /// </summary>
    private static int getNestingDepth(this LayoutScriptingContext context)
    {
        int depth = 0;
        while (context != null)
        {
            context = context.ParentContext!;
            if (context != null)
            {
                ++depth;
            }
        }
        return depth;
    }

    public static void CheckCreateScriptingInformations(this LayoutScriptingContext context, LayoutScriptingController? sc = null)
    {
        // Only the first call creates the collection; later calls, and their sc argument, have no
        // effect while it exists.
        if (context.Shared.ScriptingInformations == null)
        {
            context.Shared.ScriptingInformations = new LayoutScriptingInformationCollection(context.Layout,
                                                                                           context.Variant,
                                                                                           LayoutElementVisibility.All,
                                                                                           context.Shared.IgnoreLayoutItemUniqueIDs,
                                                                                           sc);
        }
    }

    public static void CheckNestingDepth(this LayoutScriptingContext context)
    {
        // A depth equal to MaxDepth is still allowed; one level more throws.
        if (context.getNestingDepth() > RenderingHelper.MaxDepth)
        {
            throw new NestingLevelTooDeepException(context);
        }
    }
}
