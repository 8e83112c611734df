// Stand-in for the maker's Ralvenor.VoyagerLibrary: a pair storage that lives as long as the object (nothing to flush).
namespace Ralvenor.VoyagerLibrary.Tools.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class PersistentInMemoryPairStorage : IPersistentPairStorage
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public RetrieveValueDelegate ExternalValueRetriever { get; set; }

        public string[] GetAllNames()
        {
            lock (_values) return _values.Keys.ToArray();
        }

        public void PersistValue(string name, object value)
        {
            lock (_values)
            {
                if (value == null) _values.Remove(name);
                else _values[name] = value;
            }
        }

        public object RetrieveValue(string name) => RetrieveValue(name, null);

        public object RetrieveValue(string name, object fallBackValue)
        {
            lock (_values)
            {
                if (_values.TryGetValue(name, out var value)) return value;
            }
            return ExternalValueRetriever?.Invoke(name) ?? fallBackValue;
        }

        public void DeleteValue(string name)
        {
            lock (_values) _values.Remove(name);
        }

        public void Clear()
        {
            lock (_values) _values.Clear();
        }

        public void Flush()
        {
        }
    }
}
