/*
 * Gives the reasons a page can be marked dirty. Each value has a LocalizableDescription naming a
 * key in Resources, so its display text is localized. Unknown comes first, so it is the default
 * (0).
 */
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
    {
    public enum PageDirtyReason
        {
        [LocalizableDescription("Str_Description_Unknown", typeof(Resources))]
        Unknown,

        [LocalizableDescription("Str_Description_PageItemModified", typeof(Resources))]
        PageItemModified,

        [LocalizableDescription("Str_Description_PageNavigation", typeof(Resources))]
        PageNavigation,

        [LocalizableDescription("Str_Description_PageReference", typeof(Resources))]
        PageReference,

        [LocalizableDescription("Str_Description_PageSelfModified", typeof(Resources))]
        PageSelfModified
        }
    }
