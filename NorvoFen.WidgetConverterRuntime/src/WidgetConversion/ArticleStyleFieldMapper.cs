/*
 * Maps legacy field type names to the names the converted widgets use, as a single lookup with no
 * shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.ToolsConverterRuntime.Tools;

namespace NorvoFen.WidgetConverterRuntime.WidgetConversion
{
    static class ArticleStyleFieldMapper
    {
        /// <summary>
        /// The input is lowercased before the lookup, so every key must be lowercase, and several
        /// old names collapse into one new one. Example: "DropDownList" gives "list", and both
        /// "image-select" and "imageselect" give "image-selection".
        /// </summary>
        public static string TranslateType(string value)
        {
            // NOTE: Provides a mapping from Formulargenerator < 17.1 to Formulargenerator >= 17.1.

            var translations = new Dictionary<string, string>()
            {
                ["htmlannotation"] = "infotext",
                ["html-infotext"] = "infotext",
                ["text-multiline-br"] = "text-multiline",
                ["text-multiline-relative"] = "html-wysiwyg-editor",
                ["text-multiline-relative-advanced"] = "html-wysiwyg-editor",
                ["simplehtmlwysiwygeditor"] = "html-wysiwyg-editor",
                ["advancedhtmlwysiwygeditor"] = "html-wysiwyg-editor",
                ["custom"] = "article-overview",
                ["dropdownlist"] = "list",
                ["style-group"] = "group",
                ["textboxsingleline"] = "text-singleline",
                ["pageitemselect"] = "page-item-selection",
                ["colorselect"] = "color-selection",
                ["imageselect"] = "image-selection",
                ["image-select"] = "image-selection",
                ["urlselect"] = "url-selection",
                ["url-select"] = "url-selection",
                ["image-category-select"] = "image-category-selection",
                ["imagecategoryselect"] = "image-category-selection",
                ["fileselect"] = "file-selection",
                ["file-select"] = "file-selection",
                ["image-select-extended"] = "image-selection-extended"
            };

            string translatedValue;
            // Unknown names come back unchanged with their original casing, so "Checkbox" stays
            // "Checkbox". The value must not be null; the caller in this document passes only
            // non-empty text.
            return translations.TryGetValue(value.ToLowerInvariant(), out translatedValue) ? translatedValue : value;
        }
    }
}
