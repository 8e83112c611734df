/*
 * Describes one hosted font family: category, variant and subset names, version, modification time
 * and per-variant font files. ToString yields the family name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;

[DebuggerDisplay("{Kind}, {Family} ({Category})")]
public sealed class GoogleFontModel
{
    public string? Kind { get; set; }
    public string? Family { get; set; }
    public string? Category { get; set; }
    /// <summary>
    /// Matched case-insensitively when building URL parts, where the first entry serves as the
    /// fallback variant.
    /// </summary>
    public List<string>? Variants { get; set; }
    public List<string>? Subsets { get; set; }
    public string? Version { get; set; }
    public DateTime LastModified { get; set; }
    public List<GoogleFontFileModel>? TtfFiles { get; set; }

    public override string? ToString()
    {
        return Family;
    }
}
