// Stand-in for the maker's Ralvenor.VoyagerLibrary: a pair storage could not be read or written.
namespace Ralvenor.VoyagerLibrary.Tools.Storage
{
    using System;

    [Serializable]
    public class PersistentPairStorageException : Exception
    {
        public PersistentPairStorageException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
