/*
 * Where a font is used, with fixed numbers from Article 0 to Project 7.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;

public enum FontUsageKind
{
    Article = 0,

    Attribute = 1,

    Layout = 2,

    Page = 3,

    Container = 4,

    Paragraph = 5,

    ParagraphColumn = 6,

    Project = 7
}
