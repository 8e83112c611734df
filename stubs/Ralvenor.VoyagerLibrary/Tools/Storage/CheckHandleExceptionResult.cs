// Stand-in for the maker's Ralvenor.VoyagerLibrary: what an error handler asks a retrying operation to do next.
namespace Ralvenor.VoyagerLibrary.Tools.Storage
{
    public enum CheckHandleExceptionResult
    {
        /// <summary>Try the operation again.</summary>
        Retry,
        Repeat = Retry,

        /// <summary>Give up quietly.</summary>
        Ignore,
        Exit = Ignore,
        NoRetry = Ignore,

        /// <summary>Give up and throw.</summary>
        Error,
        HandleAsException = Error
    }
}
