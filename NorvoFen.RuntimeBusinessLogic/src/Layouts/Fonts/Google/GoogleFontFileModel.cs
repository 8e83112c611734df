/*
 * Pairs one font variant name with a file reference, shown as "variant = file" in the debugger.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;

[DebuggerDisplay("{Variant} = {File}")]
public sealed class GoogleFontFileModel
{
    public string? Variant { get; set; }
    public string? File { get; set; }
}
