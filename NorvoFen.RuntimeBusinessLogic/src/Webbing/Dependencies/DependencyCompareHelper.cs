using Path = System.IO.Path;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;

internal static class DependencyCompareHelper
{
    // some children may not have parents in this shortened import variant:
    //   old? => new! not older, but different!

    public static bool SafeCompareNonEqual(this int a, int b) => !(a == b);

    public static bool SafeCompareNonEqual(this bool a, bool b) => !(a == b);

    /// <summary>
    /// Null and empty count as equal, so null against "" is not a change.
    /// </summary>
    public static bool SafeCompareNonEqual(this string? a, string? b)
    {
        if (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
        {
            return false;
        }

        return a != b;
    }

    public static bool SafeCompareNonEqual(this DateTime a, DateTime b) => a != b;
}
