/*
 * Builds the opening script for an interpreter run. The default includes, wrapped between
 * OmitSourceOutput marker sections, are expanded, split into eval items and turned into script by
 * RenderingInterpreterBuilderSubsequent.CoreProcessEvalItems. A blank line and the shortcut
 * variable declarations follow. A final pass then expands any include tags still in the assembled
 * text, using the context's nesting depth both times.
 */
using System.Text;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.EngineHelper;

internal static class RenderingInterpreterBuilderInitial
{
    #region public members

    public static string BuildRunString(RenderingContext? renderingContext, RenderingInterpreterUser interpreterUser)
    {
        StringBuilder runString = new();

        runString.AppendLine(expandScriptIncludes(interpreterUser, getDefaultScriptIncludes(), renderingContext.GetNestingDepth()));
        runString.AppendLine();

        runString.AppendLine(GetScopeShortcuts(true));
        runString.AppendLine();

        string result = runString.ToString();
        result = RenderingInterpreterScriptIncludeHelper.ExpandScriptIncludes(interpreterUser, result, renderingContext.GetNestingDepth());

        return result;
    }

    private static string? expandScriptIncludes(RenderingInterpreterUser? interpreterUser, string? text, int nestingDepth)
    {
        return buildIncludesRunString(RenderingInterpreterHelper.SplitText(RenderingInterpreterScriptIncludeHelper.ExpandScriptIncludes(interpreterUser, text, nestingDepth)));
    }

    private static string buildIncludesRunString(IEnumerable<RenderingInterpreterHelper.EvalItem> evalItems)
    {
        StringBuilder sb = new();

        RenderingInterpreterBuilderSubsequent.CoreProcessEvalItems(sb, evalItems);

        return sb.ToString();
    }

    public static string GetScopeShortcuts(bool declaration)
    {
        IList<string> shortcuts = RenderingInterpreterUser.Shortcuts;

        if (shortcuts.Any())
        {
            StringBuilder sbScopeShortcuts = new();
            sbScopeShortcuts.AppendLine("/* Shortcuts. */");

            foreach (string shortcut in shortcuts)
            {
                // With declaration true each name gives "var article = null;", otherwise "article
                // = context.article;". Since Shortcuts holds six names, the empty-string branch is
                // not reached with this list.
                sbScopeShortcuts.AppendLine(declaration ? "var " + shortcut + " = null;" : $"{shortcut} = context.{shortcut};");
            }

            return sbScopeShortcuts.ToString();
        }

        return string.Empty;
    }

    private static string getDefaultScriptIncludes()
    {
        StringBuilder sb = new();

        sb.AppendLine("<$ /* ------------- {{OmitSourceOutput:Begin}} -------------- */ $>");

        sb.AppendLine("{{scriptInclude \"global-includes.html\"}}");
        sb.AppendLine("{{scriptInclude \"global-includes-javascript.html\"}}");

        sb.AppendLine("<$ /* ------------- {{OmitSourceOutput:End}} -------------- */ $>");

        return sb.ToString();
    }

    #endregion

    #region private members

    #endregion
}
