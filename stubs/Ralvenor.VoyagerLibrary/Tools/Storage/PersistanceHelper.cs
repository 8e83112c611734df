// Stand-in for the maker's Ralvenor.VoyagerLibrary: reads and writes settings through the storage that the program set.
namespace Ralvenor.VoyagerLibrary.Tools.Storage
{
    public static class PersistanceHelper
    {
        /// <summary>The storage that the one-storage methods use; the program sets it at start.</summary>
        public static IPersistentPairStorage Storage { get; set; }

        public static object RestoreValue(string name) => RestoreValue(Storage, name, null);

        public static object RestoreValue(string name, object fallBackValue) => RestoreValue(Storage, name, fallBackValue);

        public static object RestoreValue(IPersistentPairStorage storage, string name) => RestoreValue(storage, name, null);

        public static object RestoreValue(IPersistentPairStorage storage, string name, object fallBackValue) =>
            storage == null ? fallBackValue : storage.RetrieveValue(name, fallBackValue);

        public static void SaveValue(string name, object value) => SaveValue(Storage, name, value);

        public static void SaveValue(IPersistentPairStorage storage, string name, object value) => storage?.PersistValue(name, value);

        public static void DeleteValue(string name) => Storage?.DeleteValue(name);
    }
}
