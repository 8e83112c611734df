/*
 * Holds one keyed text in several languages as a list of items matched by language code through
 * EqualsNoCase. Reading the indexer for an unknown code appends an empty item, so lookups also
 * grow Items; setting removes every matching item and, unless the value is null, adds it with its
 * LanguageCode overwritten.
 */
using ZetaShortPaths;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.MultiLanguage;

[DebuggerDisplay("{InfoForDebuggerDisplay}")]
public sealed class MultiLanguageText
{
    public string Key { get; set; }
    
    public List<MultiLanguageTextItem> Items { get; } = new List<MultiLanguageTextItem>();
    
    public MultiLanguageTextItem this[string languageCode]
    {
        get
        {
            var properStringInLanguage = this.Items.FirstOrDefault(item => item.LanguageCode.EqualsNoCase(languageCode));
            if (properStringInLanguage is null)
            {
                properStringInLanguage = new MultiLanguageTextItem()
                {
                    LanguageCode = languageCode,
                };
                this.Items.Add(properStringInLanguage);
            }

            return properStringInLanguage;
        }

        set
        {
            // Removing first leaves the new value as the only item for that code, even if Items
            // held duplicates.
            this.Items.RemoveAll(text => text.LanguageCode.EqualsNoCase(languageCode));
            if (value is not null)
            {
                value.LanguageCode = languageCode;
                this.Items.Add(value);
            }
        }
    }

    internal string InfoForDebuggerDisplay
    {
        get
        {
            var shortInfos = this.Items?.Select(i => i.InfoForDebuggerDisplay) ?? new List<string>();
            return $"{this.Key}: {this.Items?.Count} elements: {string.Join("; ", shortInfos)}";
        }
    }
}
