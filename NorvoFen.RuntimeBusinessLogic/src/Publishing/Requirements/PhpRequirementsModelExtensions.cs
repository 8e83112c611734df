/*
 * Turns the minimum and maximum PHP versions of a requirements model into short display text. A
 * null model, a null version or 0.0 gives null.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

public static class PhpRequirementsModelExtensions
{
    public static string? GetMinimumVersionIntelligent(this PhpRequirementsModel? p)
    {
        if (p != null)
        {
            return formatVersionIntelligent(p.MinimumVersion);
        }
        return null;
    }

    public static string? GetMaximumVersionIntelligent(this PhpRequirementsModel? p)
    {
        if (p != null)
        {
            return formatVersionIntelligent(p.MaximumVersion);
        }
        return null;
    }

    private static string? formatVersionIntelligent(System.Version? version)
    {
        // An unset version is taken to be 0.0 (new Version()) and is shown as nothing.
        if (version == null || version == new System.Version())
        {
            return null;
        }
        string text = version.ToString();
        // Trailing ".0" parts are removed one at a time. For example, "8.0.0" becomes "8.0" and
        // then "8", while "7.4" and "8.10" are left as they are.
        while (!string.IsNullOrEmpty(text) && text.EndsWith(".0", System.StringComparison.Ordinal))
        {
            int num = ".0".Length;
            text = text.Substring(0, text.Length - num);
        }
        return text;
    }
}
