/*
 * Splits a semicolon-separated string into trimmed, non-empty tokens; null gives an empty array,
 * and " a; ;b " yields ["a", "b"].
 */
using System.Linq;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

public static class ShopArticleAttributeHelper
{
    public static string[] Split(string raw)
    {
        var tokens = new List<string>();
        if (raw is not null)
        {
            tokens.AddRange(raw.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)));
        }
        
        return tokens.ToArray();
    }
}
