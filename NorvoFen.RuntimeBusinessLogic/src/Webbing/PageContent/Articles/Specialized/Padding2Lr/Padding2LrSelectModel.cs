/*
 * Holds a left and a right padding value as strings for Padding2LrSelectController.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding2Lr;

[DebuggerDisplay("left = {PaddingLeft}, right = {PaddingRight}")]
public sealed class Padding2LrSelectModel
{
    public string PaddingLeft { get; set; }
    public string PaddingRight { get; set; }
}
