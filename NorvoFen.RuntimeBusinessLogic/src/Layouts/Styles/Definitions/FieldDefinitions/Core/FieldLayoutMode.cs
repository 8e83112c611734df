


namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;

/// <summary>
/// Selects the layout logic used for fields. The values are explicit, so stored numbers stay
/// stable.
/// </summary>
public enum FieldLayoutMode
{
    /// <summary>
    /// Original layout logic
    /// </summary>
    Classic = 0,

    /// <summary>
    /// New layout logic: Using pixels as base, working with two columns mainly, label on left 
    /// </summary>
    Pixel = 1
}
