/*
 * Editor type id string for font family selection in layout values.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;

public static class PredefinedLayoutValueEditorTypes
{
    public const string FontFamilySelection = "zeta.fontfamilyselection";
}
