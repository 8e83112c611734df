using NorvoFen.RuntimeBase.Code.Localization;

using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering
{
  /// <summary>
  /// Markiert die Ursache, wenn eine Seite als geändert (dirty) gemarkt wurde
  /// </summary>
  public enum PageDirtyReason
  {
    /// <summary>
    /// unbekannte Ursache
    /// </summary>
    [LocalizableDescriptionAttribute("Str_Description_Unknown", typeof(Resources))]
    Unknown = 0,
    /// <summary>
    /// ein PageItem wurde modifiziert
    /// </summary>
    [LocalizableDescriptionAttribute("Str_Description_PageItemModified", typeof(Resources))]
    PageItemModified = 1,
    /// <summary>
    /// Navigation einer Seite wurde geändert
    /// </summary>
    [LocalizableDescriptionAttribute("Str_Description_PageNavigation", typeof(Resources))]
    PageNavigation = 2,
    /// <summary>
    /// der Dateiname einer verlinkten Seite wurde geändert
    /// </summary>
    [LocalizableDescriptionAttribute("Str_Description_PageReference", typeof(Resources))]
    PageReference = 3,
    /// <summary>
    /// eine Seite hat sich selbst markiert
    /// </summary>
    [LocalizableDescriptionAttribute("Str_Description_PageSelfModified", typeof(Resources))]
    PageSelfModified = 4,
    /// <summary>
    /// die Vorlagendatei einer Seite wurde geändert
    /// </summary>
    [LocalizableDescriptionAttribute("Str_Description_PageTemplateFileModified", typeof(Resources))]
    PageTemplateFileModified = 5,
  }
}
