/*
 * Reads a typed entry from a raw notify model by key, handing both the lookup and the fallback to
 * the Values collection's own Value extension.
 */
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Helper
{
    public static class NotifyRawReceiveModelExtensions
    {
        public static T Value<T>(this NotifyRawReceiveModel model, string key, T fallback = default(T))
        {
            return model.Values.Value(key, fallback);
        }
    }
}
