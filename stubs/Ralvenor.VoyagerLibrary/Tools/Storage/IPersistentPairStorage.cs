// Stand-in for the maker's Ralvenor.VoyagerLibrary: a store of name/value pairs that outlives the program run.
namespace Ralvenor.VoyagerLibrary.Tools.Storage
{
    public interface IPersistentPairStorage
    {
        RetrieveValueDelegate ExternalValueRetriever { get; set; }

        string[] GetAllNames();

        /// <summary>Stores the value; null removes the pair.</summary>
        void PersistValue(string name, object value);

        object RetrieveValue(string name);

        object RetrieveValue(string name, object fallBackValue);

        void DeleteValue(string name);

        void Flush();
    }
}
