/*
 * String constants that act as command identifiers. Callers must use these exact values, which mix
 * PascalCase and lowercase hyphenated spellings.
 */
namespace NorvoFen.RuntimeTaskBarBuddy;

internal static class TbbIpcCommands
{
    public const string ShowMainWindow = "ShowMainWindow";
    /// <summary>
    /// The value is lowercase, hyphenated and plural ("hyperlinks"), unlike the constant's name, so
    /// any match must use the value.
    /// </summary>
    public const string ShowCheckHyperLinkDialog = "show-check-hyperlinks-dialog";
    public const string ShowTimePlanningDialog = "show-time-planning-dialog";
    public const string ClearInternalLists = "clear-internal-lists";
    public const string GetLoadedProjectBaseFolderPath = "GetLoadedProjectBaseFolderPath";
    public const string GotoElement = "GotoElement";
}
