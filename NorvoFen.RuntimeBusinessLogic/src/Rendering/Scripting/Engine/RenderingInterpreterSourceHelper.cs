/*
 * Turns a script into numbered listings for error reports. getRawLines splits the text into
 * LineInfo records and tracks nesting of {{OmitSourceOutput:Begin}} and {{OmitSourceOutput:End}}
 * marker lines. It pairs each Begin with its End and, when an error line is given, unhides the
 * blocks that contain it. The three-argument GetRunString renders hidden regions as placeholder
 * lines from the resources. GetLines and the two-argument GetRunString number every line and
 * ignore the markers.
 */
using System.Diagnostics;
using System.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;

internal static class RenderingInterpreterSourceHelper
{
    #region consts

    #endregion

    #region public members

    /// <summary>
    /// Without line numbers, the text is returned unchanged, null included. A displayed line prints
    /// as "NNN: content". A Begin line prints the BlockStart text when its block is expanded and
    /// the HiddenLines text when collapsed, and an End line prints BlockEnd.
    /// </summary>
    public static string GetRunString(string? runString, bool withLineNumbers, int errorInLine)
    {
        if (!withLineNumbers)
        {
            return runString;
        }

        try
        {
            IEnumerable<LineInfo> coreLines = getRawLines(runString, errorInLine);
            StringBuilder sb = new();
            foreach (LineInfo line in coreLines)
            {
                if (line.DisplayLine)
                {
                    if (line.IgnoreBlockStart)
                    {
                        if (line.ExpandBlock)
                        {
                            string blockStart = Resources.Str_BaseInterpreter_BlockStart;
                            sb.Append(blockStart + Environment.NewLine);
                        }
                        else
                        {
                            string hiddenLine = Resources.Str_BaseInterpreter_HiddenLines;
                            sb.Append(hiddenLine + Environment.NewLine);
                        }
                    }
                    else if (line.IgnoreBlockEnd)
                    {
                        string blockEnd = Resources.Str_BaseInterpreter_BlockEnd;
                        sb.Append(blockEnd + Environment.NewLine);
                    }
                    else
                    {
                        string lineWithNumber = $"{line.LineNumber:000}: {line.LineContent}";
                        sb.Append(lineWithNumber + Environment.NewLine);
                    }
                }
            }

            return sb.ToString();
        }
        catch (OutOfMemoryException oux)
        {
            // Running out of memory while building the listing falls back to the raw script
            // instead of failing the error report.
            LogAndTraceHelper.LogWarn(oux, "Ignoriere Out-Of-Memory-Exception in GetRunString().");
            GCHelper.SafeSimpleCollect();

            return runString;
        }
    }

    public static string GetRunString(string? runString, bool withLineNumbers)
    {
        string[] lines = GetLines(runString, withLineNumbers);

        return string.Join(Environment.NewLine, lines);
    }

    public static string[] GetLines(string? runString, bool withLineNumbers)
    {
        return getRawLines(runString, 0).Select(r => withLineNumbers ? $"{r.LineNumber:000}: {r.LineContent}" : r.LineContent).ToArray();
    }

    #endregion

    #region private members

    /// <summary>
    /// Per-line record. IgnoreLevel is the nesting depth after the line's own markers are counted,
    /// and MatchingIgnoreBlockEndLineNumber stays 0 when no End pairs with a Begin.
    /// </summary>
    [DebuggerDisplay("{LineContent}")]
    private sealed class LineInfo
    {
        public int LineNumber;

        public bool DisplayLine = true;
        public bool ExpandBlock;

        public bool IgnoreBlockEnd;
        public int MatchingIgnoreBlockEndLineNumber;
        public bool IgnoreBlockStart;
        public int IgnoreLevel;

        public string LineContent = string.Empty;
    }
    private static IEnumerable<LineInfo> getRawLines(string? runString, int errorInLine)
    {
        List<LineInfo> lineInfos = new();

        // Only text followed by Environment.NewLine becomes a line, so anything after the last
        // newline is not listed, and a null script yields no lines.
        int index = runString?.IndexOf(Environment.NewLine, 0, StringComparison.Ordinal) ?? -1;
        int lastLineStart = 0;
        int lineNumber = 1;

        int ignoreLevel = 0;

        // Blocks are handled only when both markers occur with exact case somewhere in the script,
        // though single lines are then matched ignoring case.
        bool handleIgnoreBlocks = runString?.Contains("{{OmitSourceOutput:Begin}}") == true && runString.Contains("{{OmitSourceOutput:End}}");
        int ignoresCount = 0;

        while (index != -1)
        {
            string? lineContent = runString?.Substring(lastLineStart, index - lastLineStart);
            bool ignoreBlockStart = false;
            bool ignoreBlockEnd = false;

            if (handleIgnoreBlocks)
            {
                if (lineContent.ContainsNoCase("{{OmitSourceOutput:Begin}}"))
                {
                    ignoresCount++;
                    ignoreBlockStart = true;
                    ignoreLevel++;
                }

                if (lineContent.ContainsNoCase("{{OmitSourceOutput:End}}"))
                {
                    ignoreBlockEnd = true;
                    ignoreLevel--;
                }
            }

            LineInfo lineInfo = new()
            {
                LineContent = lineContent,
                IgnoreLevel = ignoreLevel,
                LineNumber = lineNumber,
                IgnoreBlockStart = ignoreBlockStart,
                IgnoreBlockEnd = ignoreBlockEnd,
                DisplayLine = (ignoreLevel == 0 && !ignoreBlockStart && !ignoreBlockEnd) || (ignoreLevel == 1 & ignoreBlockStart)
            };

            lineInfos.Add(lineInfo);

            index += Environment.NewLine.Length;
            lastLineStart = index;

            lineNumber++;

            index = runString?.IndexOf(Environment.NewLine, index, StringComparison.Ordinal) ?? -1;
        }

        int ignoreBlockStartIndex = 0;
        // Block starts are paired in order with the next End line whose level after closing equals
        // the level before the start. Line numbers are 1-based, so MatchingIgnoreBlockEndLineNumber
        // is the list index plus one.
        for (int i = 0; i < ignoresCount; i++)
        {
            bool ignoreBlockStartFound = false;
            for (; ignoreBlockStartIndex < lineInfos.Count; ignoreBlockStartIndex++)
            {
                if (lineInfos[ignoreBlockStartIndex].IgnoreBlockStart)
                {
                    ignoreBlockStartFound = true;

                    break;
                }
            }

            if (!ignoreBlockStartFound)
            {
                throw new ZpRuntimeBusinessLogicException();
            }

            /// Nun sind wir am BlockStart angekommen

            int levelBeforeStart = ignoreBlockStartIndex > 0 ? lineInfos[ignoreBlockStartIndex - 1].IgnoreLevel : 0;
            int ignoreBlockEndIndex = ignoreBlockStartIndex;
            for (; ignoreBlockEndIndex < lineInfos.Count; ignoreBlockEndIndex++)
            {
                if (lineInfos[ignoreBlockEndIndex].IgnoreBlockEnd && lineInfos[ignoreBlockEndIndex].IgnoreLevel == levelBeforeStart)
                {
                    lineInfos[ignoreBlockStartIndex].MatchingIgnoreBlockEndLineNumber = ignoreBlockEndIndex + 1;

                    break;
                }
            }

            ignoreBlockStartIndex++;
        }

        if (errorInLine > 0)
        {
            int excessEndBlocks = 0;
            foreach (LineInfo lineInfo in lineInfos)
            {
                if (lineInfo.IgnoreBlockStart && errorInLine >= lineInfo.LineNumber && errorInLine <= lineInfo.MatchingIgnoreBlockEndLineNumber)
                {
                    int endLineIndex = lineInfo.MatchingIgnoreBlockEndLineNumber - 1;

                    lineInfo.ExpandBlock = true;
                    lineInfos[endLineIndex].ExpandBlock = true;

                    lineInfo.DisplayLine = true;
                    lineInfos[endLineIndex].DisplayLine = true;

                    excessEndBlocks++;
                }
                else if (lineInfo is { IgnoreBlockEnd: true, ExpandBlock: true })
                {
                    excessEndBlocks--;
                }

                if (excessEndBlocks > 0)
                {
                    lineInfo.DisplayLine = true;
                }
            }
        }

        return lineInfos.ToArray();
    }

    #endregion
}
