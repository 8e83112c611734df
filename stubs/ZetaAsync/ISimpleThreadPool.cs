// Stand-in for the maker's ZetaAsync library (order positions stored in the background): replaces its ISimpleThreadPool, a pool that runs work items; the program's thread pool manager implements it.
using System.Threading;

namespace ZetaAsync
{
    public interface ISimpleThreadPool
    {
        void QueueUserWorkItem(string description, WaitCallback waitCallback);
    }
}
