// Stand-in for the maker's Ralvenor.VoyagerLibrary: a pair storage kept as values of a registry key (HKEY_CURRENT_USER).
namespace Ralvenor.VoyagerLibrary.Tools.Storage
{
    using System;
    using System.Globalization;
    using Microsoft.Win32;

    public class PersistentRegistryPairStorage : IPersistentPairStorage
    {
        /// <summary>The key below HKEY_CURRENT_USER, e.g. "Software\Vendor\Program".</summary>
        public string KeyPath { get; set; }

        public RetrieveValueDelegate ExternalValueRetriever { get; set; }

        private RegistryKey open(bool writable) =>
            writable ? Registry.CurrentUser.CreateSubKey(KeyPath) : Registry.CurrentUser.OpenSubKey(KeyPath);

        public string[] GetAllNames()
        {
            using (var key = open(false)) return key?.GetValueNames() ?? new string[0];
        }

        public void PersistValue(string name, object value)
        {
            if (value == null)
            {
                DeleteValue(name);
                return;
            }
            using (var key = open(true))
            {
                key.SetValue(name, value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString());
            }
        }

        public object RetrieveValue(string name) => RetrieveValue(name, null);

        public object RetrieveValue(string name, object fallBackValue)
        {
            using (var key = open(false))
            {
                var value = key?.GetValue(name);
                if (value != null) return value;
            }
            return ExternalValueRetriever?.Invoke(name) ?? fallBackValue;
        }

        public void DeleteValue(string name)
        {
            using (var key = open(true)) key.DeleteValue(name, false);
        }

        public void Flush()
        {
        }
    }
}
