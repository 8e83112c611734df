/*
 * Holds top and bottom padding as strings; its extension methods normalize, compare and combine
 * the two values.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding2Tb;

[DebuggerDisplay("top = {PaddingTop}, bottom = {PaddingBottom}")]
public sealed class Padding2TbSelectModel
{
    public string PaddingTop { get; set; }
    public string PaddingBottom { get; set; }
}
