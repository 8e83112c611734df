namespace NorvoFen.RuntimeBase.Model;

/// <summary>
/// <para>Um Objekte über Namespace-Grenzen eindeutg weiterverfolgen en können.</para>
/// <para>May be null or empty.</para>
/// </summary>
public interface IUniqueStoreID
{
    /// <summary>
    /// Callers must handle a null or empty ID, as the summary allows both.
    /// </summary>
    string? UniqueStoreID { get; }
}
