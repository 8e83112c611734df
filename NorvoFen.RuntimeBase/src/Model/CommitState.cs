namespace NorvoFen.RuntimeBase.Model;

/// <summary>
/// Unmodified is the zero value and therefore the default for unset fields.
/// </summary>
public enum CommitState
{
    /// <summary>
    /// unveränderter Zustand
    /// </summary>
    Unmodified,

    /// <summary>
    /// Das Objekt zum Beispiel gerade von großen neu/um-benannt o.ä.;
    /// es wird erwartet, daß am Ende ein Commit aufgerufen wird;
    /// OnCommit wird in dem Fall aber nicht unbedingt aufgerufen -
    /// das hängt vom Objekt ab.
    /// </summary>
    Modified
}
