/*
 * Runs a caller's JSON-reading code and turns a failure into a ProducerJsonReadException that
 * carries the JSON text and the file path. The two overloads differ only in whether the action
 * returns a value. Each wrapped failure is first logged as a warning.
 */
using System;
using System.IO;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBase.Sys.Json
{
    public static class JsonReadProtector
    {
        public static void Protect(FileInfo jsonFilePath, string json, Action actionToProtect)
        {

            try
            {
                // Thrown inside the try, so blank or whitespace-only input is logged and wrapped
                // as well, without running the action.
                if (string.IsNullOrWhiteSpace(json))
                {
                    throw new ZpRuntimeBaseException("JSON ist leer.");
                }

                actionToProtect();
            }
            catch (ProducerFileReadException)
            {
                // File read errors pass through unchanged with their stack trace instead of being
                // wrapped.
                throw;
            }
            catch (Exception ex)
            {
                LogAndTraceHelper.LogWarn(ex, "Fehler beim Lesen von JSON-Daten.");

                // A null jsonFilePath leaves the exception's path null.
                throw new ProducerJsonReadException(
                    json,
                    jsonFilePath?.FullName,
                    ex
                );
            }
        }

        /// <summary>
        /// Same handling as the overload above, returning the action's result on success.
        /// </summary>
        public static T Protect<T>(FileInfo jsonFilePath, string json, Func<T> actionToProtect)
        {

            try
            {
                if (string.IsNullOrWhiteSpace(json))
                {
                    throw new ZpRuntimeBaseException("JSON ist leer.");
                }

                return actionToProtect();
            }
            catch (ProducerFileReadException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogAndTraceHelper.LogWarn(ex, "Fehler beim Lesen von JSON-Daten.");

                throw new ProducerJsonReadException(
                    json,
                    jsonFilePath?.FullName,
                    ex
                );
            }
        }
    }
}
