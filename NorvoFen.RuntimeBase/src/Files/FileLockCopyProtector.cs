/*
 * Runs a caller-supplied file operation and retries it after failures judged transient: an
 * IOException, an UnauthorizedAccessException, or a Win32Exception carrying one of two specific
 * codes. Attempts are two seconds apart. Both Protect overloads use the same loop; their paths
 * serve only for logging and exception data, never for file access. Other failures are rethrown
 * unchanged, and a failure on the last attempt is wrapped in a new Exception. With enable false
 * the action runs once, unguarded.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;

using Ralvenor.VoyagerLibrary.Logging;

using ZetaLongPaths;


namespace NorvoFen.RuntimeBase.Files
{
    /// <summary>
    /// Utility-Klasse, um Operationen auszuführen, die möglicherweise fehlschlagen, da
    /// andere Prozesse kurzfristig auf die Datei zugreifen.
    /// </summary>
    public static class FileLockCopyProtector 
    {
        /// <summary>
        /// Retries after the first attempt; since the loop stops at i &gt;= TryCount, the action
        /// runs up to four times (i = 0 to 3).
        /// </summary>
        private const int TryCount = 3;
        /// <summary>
        /// Three pauses occur before the final failure, so a caller can be blocked about six
        /// seconds plus the time spent in the action.
        /// </summary>
        private static readonly TimeSpan WaitDelay = TimeSpan.FromSeconds(2);


        public static void Protect(ZlpFileInfo sourceFilePath, ZlpFileInfo destinationFilePath, Action actionToProtect, bool enable = true)
        {
            if (enable)
            {
                // No exit condition; the loop ends only by break after success or by a throw from
                // the catch block.
                for (int i=0; true; i++)
                {
                    try
                    {
                        actionToProtect();

                        break;
                    }
                    catch (Exception exception)
                    {
                        LogCentral.Current.Info(exception, 
                            "Caught exception while protecting file access. " +
                            "Source file '{0}', destination file '{1}'. Loop count: {2} of {3}.", 
                            sourceFilePath, destinationFilePath, i, TryCount);

                        // The bare throw keeps the original stack trace, and non-retryable
                        // failures surface at once without any waiting.
                        if (!isRetryable(exception))
                            throw;

                        // Trace: failures at i = 0, 1 and 2 sleep and retry, and a failure at i =
                        // 3 reaches this branch.
                        if (i >= TryCount)
                        {
                            var newException = new Exception("Zu oft versucht, eine Dateioperation auszuführen.", exception);

                            // These entries go on the caught exception, which the new exception
                            // carries as its InnerException.
                            exception.Data["Try count"] = i;
                            exception.Data["Source file path"] = sourceFilePath?.FullName;
                            exception.Data["Destination file path"] = destinationFilePath?.FullName;

                            throw newException;
                        }

                        LogCentral.Current.Info(exception, "Waiting {0} until trying again.", WaitDelay);

                        // Blocks the calling thread for the whole delay.
                        Thread.Sleep(WaitDelay);
                    }
                }
            }
            else
                actionToProtect();
        }

        /// <summary>
        /// Same retry rule and counts as the two-path overload, with only the source path logged
        /// and attached.
        /// </summary>
        public static void Protect(ZlpFileInfo sourceFilePath, Action actionToProtect, bool enable = true)
        {
            if (enable)
            {
                for (int i = 0; true; i++)
                {
                    try
                    {
                        actionToProtect();
                        break;
                    }
                    catch (Exception exception)
                    {
                        LogCentral.Current.Info(exception, 
                            "Caught exception while protecting file access. " +
                            "Source file '{0}'. Loop count: {1} of {2}.", 
                            sourceFilePath, i, TryCount);

                        if (!isRetryable(exception))
                            throw;

                        if (i >= TryCount)
                        {
                            var newException = new Exception("Zu oft versucht, eine Dateioperation auszuführen.", exception);

                            exception.Data["Try count"] = i;
                            exception.Data["Source file path"] = sourceFilePath?.FullName;

                            throw newException;
                        }

                        LogCentral.Current.Info(exception, "Waiting {0} until trying again.", WaitDelay);

                        Thread.Sleep(WaitDelay);
                    }
                }
            }
            else
                actionToProtect();
        }




        /// <summary>
        /// Null gives false, so nothing is retried without an exception to inspect.
        /// </summary>
        private static bool isRetryable(Exception exception)
        {
            if (exception == null)
                return false;

            var win32Exception = exception as Win32Exception;
            
            // A Win32Exception is decided here alone: both ErrorCode and NativeErrorCode are
            // checked for the two codes, and any other code returns false instead of reaching the
            // checks below.
            if (win32Exception != null)
                return (win32Exception.ErrorCode == 0x00000005) || (win32Exception.ErrorCode == 0x00000020) || 
                       (win32Exception.NativeErrorCode == 0x00000005) || (win32Exception.NativeErrorCode == 0x00000020);

            // The is test also matches subclasses of IOException, so they are retried too.
            if (exception is IOException)
                return true;

            if (exception is UnauthorizedAccessException)
                return true;

            return false;
        }
    }
}
