/*
 * Font file formats EOT, TTF, SVG, WOFF and WOFF2; Eot is the default.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local;

public enum FontFileType
{
    Eot,
    Ttf,
    Svg,
    Woff,
    Woff2
}
