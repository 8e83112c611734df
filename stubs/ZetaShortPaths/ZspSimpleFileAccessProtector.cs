// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its ZspSimpleFileAccessProtector, which retries a file access that fails while a file is busy.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ZetaShortPaths
{
    public static class ZspSimpleFileAccessProtector
    {
        private const int SleepDelayMilliseconds = 500;

        public static void Protect(Action action, ZspSimpleFileAccessProtectorInformation info = null)
        {
            Protect(() =>
            {
                action();
                return true;
            }, info);
        }

        public static T Protect<T>(Func<T> func, ZspSimpleFileAccessProtectorInformation info = null)
        {
            info ??= new ZspSimpleFileAccessProtectorInformation();
            for (var tryNumber = 1;; tryNumber++)
            {
                try
                {
                    return func();
                }
                catch (Exception x) when (info.Use && isBusy(x))
                {
                    if (tryNumber > info.RetryCount) throw new ZspSimpleFileAccessProtectorException($"File access failed {tryNumber} times.", x);
                    beforeRetry(info);
                    Thread.Sleep(SleepDelayMilliseconds);
                }
            }
        }

        public static async Task Protect(Func<Task> func, ZspSimpleFileAccessProtectorInformation info = null)
        {
            info ??= new ZspSimpleFileAccessProtectorInformation();
            for (var tryNumber = 1;; tryNumber++)
            {
                try
                {
                    await func().ConfigureAwait(false);
                    return;
                }
                catch (Exception x) when (info.Use && isBusy(x))
                {
                    if (tryNumber > info.RetryCount) throw new ZspSimpleFileAccessProtectorException($"File access failed {tryNumber} times.", x);
                    beforeRetry(info);
                    await Task.Delay(SleepDelayMilliseconds).ConfigureAwait(false);
                }
            }
        }

        private static bool isBusy(Exception x)
        {
            return x is IOException && !(x is FileNotFoundException || x is DirectoryNotFoundException) || x is UnauthorizedAccessException;
        }

        private static void beforeRetry(ZspSimpleFileAccessProtectorInformation info)
        {
            if (!info.DoGarbageCollectBeforeSleep) return;
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
