/*
 * Keeps a most-recently-used list of font family names in pair storage under "webFontsHistory",
 * stored as an indented JSON string array. Every read parses storage afresh, and every write
 * serializes, persists and flushes. Names are passed through EnsureQuotes and deduplicated on both
 * read and write. Adding a family moves an existing entry to the end, and the oldest entries
 * beyond the limit are trimmed.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NorvoFen.RuntimeBase.Sys;
using Ralvenor.VoyagerLibrary.Tools.Storage;

public sealed partial class WebProjectWebFontsHistoryController
{
  public const string Key = "webFontsHistory";

  private IPersistentPairStorage _storage;

  public WebProjectWebFontsHistoryController(IPersistentPairStorage storage) => _storage = storage;

  const string OldSeparator = "|||||";

  private List<string> families
  {
    get
    {
      var s = _storage.RetrieveValue(Key)?.ToString() ?? string.Empty;
      // Text holding the old separator, or text that is not valid JSON, is split on "|||||"; for
      // example, "Arial|||||Roboto" gives two entries. Empty storage gives an empty list on either
      // path.
      if (s.Contains(OldSeparator) || !NorvoFenJsonHelper.IsValidJson(s))
      {
        return s.Split(OldSeparator, StringSplitOptions.RemoveEmptyEntries).Select(WebFontsQuotationHelper.EnsureQuotes).Distinct().ToList(); 
      }

      return (JsonConvert.DeserializeObject<string[]>(s) ?? []).Select(WebFontsQuotationHelper.EnsureQuotes).Distinct().ToList();
    }
    set
    {
      // Distinct here is case-sensitive, whereas RemoveFontFamily ignores case.
      var s = JsonConvert.SerializeObject(value.ToArray().Select(WebFontsQuotationHelper.EnsureQuotes).Distinct(), Formatting.Indented);
      _storage.PersistValue(Key, s);
      _storage.Flush();
    }
  }

  public IEnumerable<string> GetUsedFontFamilies()
  {
    return families.Where(s => !string.IsNullOrEmpty(s));
  }

  public void AddUsedFontFamily(string family, int maxItems = 10)
  {
    // Removing first moves a re-added family to the newest position; for example, adding A to
    // [A,B,C] gives [B,C,A].
    RemoveFontFamily(family);

    if (string.IsNullOrEmpty(family))
      return;

    List<string> x = families;

    x.Add(family);

    // The oldest entries at index 0 go first. With maxItems 10 and 11 entries, one entry is
    // dropped, and a maxItems of 0 or less empties the list.
    while (x.Count > maxItems)
      x.RemoveAt(0);

    families = x;
  }

  /// <summary>
  /// Drops the family from the list, compared with the same quoting as stored and ignoring case.
  /// </summary>
  public void RemoveFontFamily(string family)
  {
    if (string.IsNullOrEmpty(family))
      return;

    var quoted = WebFontsQuotationHelper.EnsureQuotes(family);
    families = families.Where(f => !string.Equals(f, quoted, StringComparison.OrdinalIgnoreCase)).ToList();
  }

  public void RemoveAllFontFamilies()
  {
      families = [];
  }
}
