namespace NorvoFen.RuntimeBase.Caching;

/// <summary>
/// A cache that the application's cache manager can switch on and off and empty.
/// </summary>
public interface IActivatableCache
{
    /// <summary>
    /// While this is false the cache is bypassed; turning it off does not clear it.
    /// </summary>
    bool IsCacheActive { get; set; }

    void ClearCache();
}
