/*
 * Replaces each {{scriptInclude 'path'}} or {{scriptInclude "path"}} tag with the trimmed content
 * of that include. The content is read through RenderingInterpreterUser and expanded again one
 * nesting level deeper; without a user, the tags are simply removed.
 */
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;

internal static class RenderingInterpreterScriptIncludeHelper
{
    #region consts

    private const string IncludePattern = @"{{scriptInclude\s*['""]([^'""]*)['""]\s*}}";

    #endregion

    #region public members

    public static string? ExpandScriptIncludes(RenderingInterpreterUser? user, string? text, int depth = 0)
    {
        if (text?.Contains("{{scriptInclude") != true)
        {
            return text;
        }

        // With depth starting at 0, the call at depth RenderingHelper.MaxDepth + 1 throws, which
        // bounds the include chain.
        if (depth > RenderingHelper.MaxDepth)
        {
            throw new ApplicationException(Resources.Str_BaseInterpreter_NestingDepthOfTheIncludesIsTooDeep);
        }

        string newText = text;

        foreach (Match match in Regex.Matches(newText, IncludePattern))
        {
            List<Group> groups = match.GetEffectiveMatchGroups();

            if (user != null)
            {
                string includeFilePath = groups[1].Value;

                string? includeFileContent = user.ReadIncludeFileContent(includeFilePath);

                string? allInOneValue = ExpandScriptIncludes(user, includeFileContent, depth + 1) ?? string.Empty;
                // Replace swaps every occurrence of the same tag text at once, and an include with
                // no content becomes an empty string.
                newText = newText.Replace(match.Value, allInOneValue.Trim());
            }
            else
            {
                newText = newText.Replace(match.Value, string.Empty);
            }
        }

        return newText;
    }

    #endregion

    #region private members

    #endregion
}
