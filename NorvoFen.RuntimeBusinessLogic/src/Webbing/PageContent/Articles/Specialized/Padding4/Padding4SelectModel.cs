/*
 * Holds the four padding sides as strings; Padding4SelectModelExtensions normalizes them in place
 * and builds a CSS-style shorthand from them.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding4;

[DebuggerDisplay("top = {PaddingTop}, right = {PaddingRight}, bottom = {PaddingBottom}, left = {PaddingLeft}")]
public sealed class Padding4SelectModel
{
    public string PaddingLeft { get; set; }
    public string PaddingTop { get; set; }
    public string PaddingRight { get; set; }
    public string PaddingBottom { get; set; }
}
