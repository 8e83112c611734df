/*
 * Result types for style reading: one style paired with the folder scope it came from, and the
 * pair of unique and complete lists that one read produces.
 */
using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesReading;

[DebuggerDisplay(@"{Style}, {Scope}")]
public sealed class ReadArticleStyle
{
    public FolderScope Scope { get; set; }

    public WebArticleStyle? Style { get; set; }
}

public sealed class ReadArticleStyleInformation
{
    public ReadArticleStyle[]? UniqueStyles { get; set; }

    public ReadArticleStyle[]? AllStyles { get; set; }
}
