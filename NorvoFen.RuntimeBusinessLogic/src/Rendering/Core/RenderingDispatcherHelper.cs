/*
 * Decides whether a text contains any marker the rendering dispatcher acts on, either directly or
 * through the cache of a RenderingContextShared.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core;

public static class RenderingDispatcherHelper
{
    public static bool DoesContainDispatchableCode(this string textToProcess)
    {
        return DoesContainDispatchableCodeUncached(textToProcess);
    }

    public static bool DoesContainDispatchableCode(this string textToProcess, RenderingContextShared shared)
    {
        // A null shared object means there is no cache, so the text is checked directly.
        return shared?.DoesContainDispatchableCode(textToProcess) ?? DoesContainDispatchableCodeUncached(textToProcess);
    }

    internal static bool DoesContainDispatchableCodeUncached(string textToProcess)
    {
        // string.Contains compares ordinally, so markers must match case exactly; "#valOrDefault("
        // needs its own test because it does not contain "#val(".
        return string.IsNullOrEmpty(textToProcess) == false
            && (textToProcess.Contains("oid://")
                || RenderingInterpreterHelper.ContainsScript(textToProcess)
                || textToProcess.Contains("#attribute(")
                || textToProcess.Contains("#val(")
                || textToProcess.Contains("#valOrDefault("));
    }
}
