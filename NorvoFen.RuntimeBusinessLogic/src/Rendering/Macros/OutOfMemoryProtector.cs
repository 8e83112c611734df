/*
 * Runs the delegate once. On a first OutOfMemoryException it forces a garbage collection and runs
 * the delegate again, and a second OutOfMemoryException is rethrown. Other exceptions pass
 * straight through without a retry.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros
{
    public static class OutOfMemoryProtector
    {
        public static void Protect(ProtectOutOfMemoryDelegate del)
        {
            if (del == null)
                throw new ArgumentNullException("del");

            int count = 0;
            for (; ; )
            {
                try
                {
                    del();
                    break;
                }
                catch (OutOfMemoryException)
                {
                    if (count > 0)
                        throw;
                    count++;
                    GC.Collect();
                }
            }
        }
    }
}
