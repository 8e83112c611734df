/*
 * Exposes a system cache of strings keyed by string. Get takes a fallback value, and clearing the
 * whole cache takes a reason.
 */
namespace NorvoFen.RuntimeBusinessLogic.Persistance;

public interface IPersistanceEnvironment
{
    ISystemCache SystemCache { get; }
}

public interface ISystemCache
{
    void ClearCache(string reason);

    string Get(string key, string fallback);
    void Set(string key, string value);
    void Remove(string key);
}
