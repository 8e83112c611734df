/*
 * Text kind, HTML or CSS; Unknown is first and so the default.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;

public enum TextType
{
    Unknown,

    Html,

    Css
}
