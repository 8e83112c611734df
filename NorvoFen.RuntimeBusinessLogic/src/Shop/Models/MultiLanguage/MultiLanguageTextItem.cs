/*
 * One language's text: its code, stored with SQLite NOCASE collation, and the text itself, which
 * the debugger shows shortened through SubstringIntelligent.
 */
using System.Diagnostics;
using SQLite;
using Ralvenor.VoyagerLibrary.Tools.Text;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.MultiLanguage;

[DebuggerDisplay("{InfoForDebuggerDisplay}")]
public sealed class MultiLanguageTextItem
{
    [Collation("NOCASE")]
    public string LanguageCode { get; set; }
    
    public string Text { get; set; }
    
    internal string InfoForDebuggerDisplay => $"{this.LanguageCode} → {this.Text.SubstringIntelligent(20, "…")}";
}
