/*
 * Bit values for CSS and JavaScript, with All as their union, 3; no member is 0.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Core;
public enum ContentMode
{
    Css = 1,
    JavaScript = 2,
    All = Css | JavaScript,
}
