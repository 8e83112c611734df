namespace NorvoFen.RuntimeBase.Files;

/// <summary>
/// RealLookup is the zero value and therefore the default for unset fields.
/// </summary>
public enum FileUniqueMode
{
    /// <summary>
    /// create a real unique name (write in gbSuggested)
    /// </summary>
    RealLookup,

    /// <summary>
    /// <para>just unique in given directory</para>
    /// </summary>
    JustUnique
}
