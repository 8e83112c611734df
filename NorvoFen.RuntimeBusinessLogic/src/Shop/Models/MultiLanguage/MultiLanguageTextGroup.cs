/*
 * Holds MultiLanguageText entries by key, one level above MultiLanguageText and with the same
 * indexer rules: reading an unknown key appends an empty text, and the setter removes all texts
 * matched through EqualsNoCase before adding the value with its Key overwritten. Create copies a
 * sequence into a new group, with null giving an empty one.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MoreLinq;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.MultiLanguage;

[DebuggerDisplay("{InfoForDebuggerDisplay}")]
public sealed class MultiLanguageTextGroup
{
    public static MultiLanguageTextGroup Create(IEnumerable<MultiLanguageText> texts)
    {
        var result = new MultiLanguageTextGroup();
        if (texts is not null)
        {
            // Texts are added by reference in order without checking keys, so with duplicates the
            // indexer returns the first.
            texts.ForEach(t => result.Texts.Add(t));
        }

        return result;
    }
    
    public List<MultiLanguageText> Texts { get; } = new List<MultiLanguageText>();
    
    public MultiLanguageText this[string key]
    {
        get
        {
            var result = this.Texts.FirstOrDefault(text => text.Key.EqualsNoCase(key));
            if (result is null)
            {
                result = new MultiLanguageText()
                {
                    Key = key,
                };
                this.Texts.Add(result);
            }

            return result;
        }
        
        set
        {
            this.Texts.RemoveAll(text => text.Key.EqualsNoCase(key));
            if (value is not null)
            {
                value.Key = key;
                this.Texts.Add(value);
            }
        }
    }
    
    private string InfoForDebuggerDisplay
    {
        get
        {
            var shortInfos = this.Texts?.Select(i => i.InfoForDebuggerDisplay) ?? new List<string>();
            return $"{this.Texts?.Count} elements: {string.Join("; ", shortInfos)}";
        }
    }
}
