// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): holds a querier's lock object
// for the length of a using block.
using System;
using System.Threading;

namespace NorvoFen.Data.Abstract
{
    public sealed class DataLockGuard : IDisposable
    {
        private readonly object _lockObject;

        public DataLockGuard(object lockObject)
        {
            _lockObject = lockObject;
            if (_lockObject != null) Monitor.Enter(_lockObject);
        }

        public void Dispose()
        {
            if (_lockObject != null) Monitor.Exit(_lockObject);
        }
    }
}
