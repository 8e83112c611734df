using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Engine;

internal static class LayoutScriptingInterpreterBuilder
{
    /// <summary>
    /// Wraps the formula in a prototype method so "this.iif" resolves, and writes the formula's
    /// value through lessContext.
    /// </summary>
    public static string BuildRunString(string preparedFormula)
    {
        var sb = new StringBuilder();
        sb.AppendLine("function SE##RND##() {}");
        sb.AppendLine();
        sb.AppendLine("    SE##RND##.prototype.iif = function(expr, truepart, falsepart) {");
        sb.AppendLine("        return expr ? truepart : falsepart;");
        sb.AppendLine("    };");
        sb.AppendLine();
        sb.AppendLine("    SE##RND##.prototype.executeScript = function() {");
        sb.AppendLine($"        lessContext.write({preparedFormula});");
        sb.AppendLine ("};");
        sb.AppendLine();
        sb.AppendLine ("new SE##RND##().executeScript();");
        // The tick count gives the wrapper a name that differs between runs.
        sb.Replace("##RND##", DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture));
        return sb.ToString();
    }

    /// <summary>
    /// Order matters: literals are quoted first, then references and function names are rewritten,
    /// and single quotes become double quotes last.
    /// </summary>
    public static string PrepareFormula(string formula)
    {
        // Simplified items are made to complex formulas.
        // Example: 150px => '150px'
        string? result = formula;
        result = makeSimplifiedItemsComplex(result);

        // Replace
        // 1) $(...) syntax
        result = result?.Replace("$(", "lessContext.value(");

        // 2) @bla syntax
        result = Regex.Replace(result ?? string.Empty,
                               @"(@[a-z_]+[a-z0-9_\-+]*)",
                               @"lessContext.value(""$1"")",
                               RegexOptions.IgnoreCase);

        // Replace
        // lessContext.X where X is an element of the series
        foreach (string name in GlobalLayoutScriptingFunctions.GlobalFunctionNames)
        {
            // The word boundary keeps names inside longer identifiers from matching, so "fadein("
            // is not split by "in"; "e(" still matches after any non-word character.
            result = Regex.Replace(result, $@"\b{name}\(", $"lessContext.{name}(");
        }
        
        // Last, but not least: Replace single quotes with double quotes!
        result = result.Replace('\'', '"');

        return result;
    }

    /// <summary>
    /// Quotes bare literals so JavaScript reads them as strings; each pattern needs one character
    /// before and after the literal, so a literal at the very start or end of the formula stays
    /// unquoted.
    /// </summary>
    private static string makeSimplifiedItemsComplex(string result)
    {
        if (string.IsNullOrEmpty(result))
        {
            return result;
        }

        // Color hex 3 chars, like #FFF
        result = Regex.Replace(result, @"([^'])(\#[0-9A-F]{3,3}\b)([^'])", "$1'$2'$3", RegexOptions.IgnoreCase);

        // Color hex 6 chars, like #FFFFFF
        result = Regex.Replace(result, @"([^'])(\#[0-9A-F]{6,6}\b)([^'])", "$1'$2'$3", RegexOptions.IgnoreCase);

        // Numerics like 500, 0.8
        // Positive and negative
        // Absolute and relative units (https://developer.mozilla.org/en-US/docs/Web/CSS/CSS_Values_and_Units/CSS_Units_and_Values)
        result = Regex.Replace(result, @"([^'])([\x16\-+]{0,1}[0-9\.]+(?:%|px|pt|pc|in|mm|cm|em|ex|deg))([^'])", "$1'$2'$3", RegexOptions.IgnoreCase);

        // The alternation is grouped, so the word boundaries apply to every colour word;
        // the colour words do not match inside longer words.
        result = Regex.Replace(result, @"([^'])(\b(?:black|silver|gray|white|transparent|maroon|red|purple|fuchsia|green|lime|olive|yellow|navy|blue|teal|aqua)\b)([^'])", "$1'$2'$3", RegexOptions.IgnoreCase);

        // NOTE: iif is not a valid function in JavaScript, so add it.
        result = Regex.Replace(result, @"\biif\b", "this.iif", RegexOptions.Singleline);

        return result;
    }
}
