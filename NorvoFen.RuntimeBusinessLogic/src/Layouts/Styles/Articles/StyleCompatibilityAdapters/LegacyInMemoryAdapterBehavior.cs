namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;

/// <summary>
/// Undocumented migration feature!
/// <br/>
/// Use together with the classic settings to improve writing multi-configuration compatible widget descriptions <br/>
/// Caution: you cannot run an add-on project having a widget which relies on this feature in concert with an enterprise edition <br/>
/// </summary>
public enum LegacyInMemoryAdapterBehavior
{
    /// <summary>
    /// Run means the adapter is applied.
    /// </summary>
    Run,
    DontRun /* Use this to write files compatible with enterprise */
}
