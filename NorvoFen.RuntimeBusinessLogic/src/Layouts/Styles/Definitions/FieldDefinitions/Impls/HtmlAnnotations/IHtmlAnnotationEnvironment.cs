/*
 * Supplies the font face, point size, text and link colors, and a command-to-URL lookup for HTML
 * annotations.
 */
using System.Drawing;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.HtmlAnnotations;

public interface IHtmlAnnotationEnvironment
{
    string FontFace { get; }
    float FontSizeInPt { get; }
    Color TextColor { get; }
    Color LinkColor { get; }
    string GetOnlineCommandUrl(string command);
}
