namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core {
    using NorvoFen.RuntimeBase.Code.Localization;
    using NorvoFen.RuntimeBusinessLogic.Properties;

    /// <summary>
    /// Reasons why a page needs rebuilding. The values are implicit, from 0 to 5 in declaration
    /// order, so Unknown is the default. Each member's description comes from a resource key, and
    /// reordering the members would change their numeric values.
    /// </summary>
    public enum PageDirtyReason {
        [LocalizableDescription("Str_Description_Unknown", typeof(Resources))]                               Unknown,
        [LocalizableDescription("Str_Description_PageItemModified", typeof(Resources))]                      PageItemModified,
        [LocalizableDescription("Str_Description_PageNavigation", typeof(Resources))]                       PageNavigation,
        [LocalizableDescription("Str_Description_PageReference", typeof(Resources))]                                 PageReference,
        [LocalizableDescription("Str_Description_PageSelfModified", typeof(Resources))]                           PageSelfModified,
        [LocalizableDescription("Str_Description_PageTemplateFileModified", typeof(Resources))]     PageTemplateFileModified
    }
}
