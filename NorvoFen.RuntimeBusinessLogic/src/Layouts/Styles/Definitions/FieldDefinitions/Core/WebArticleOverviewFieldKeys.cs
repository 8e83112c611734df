/*
 * Names the keys for an article overview field's settings as string constants, each equal to its
 * own member name, so every caller uses the same spelling. Because they are const, their values
 * are copied into calling assemblies at compile time, and those callers must be rebuilt if a value
 * changes.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;

public static class WebArticleOverviewFieldKeys
{
    public const string DateBegin = "DateBegin";
    public const string DateEnd = "DateEnd";
    public const string Area = "Area";
    public const string Count = "Count";
    public const string SortField = "SortField";
    public const string SortDescending = "SortDescending";
    public const string SqlFilter = "SqlFilter";
    public const string SqlSort = "SqlSort";
    public const string Pages = "Pages";
    public const string EnhancedPages = "EnhancedPages";
    public const string PageObjectIDs = "PageObjectIDs";
    public const string Filter = "Filter";
    public const string Sort = "Sort";
    public const string DateCreated = "DateCreated";
    public const string Position = "Position";
    public const string Creator = "Creator";
    public const string Name = "Name";
}
