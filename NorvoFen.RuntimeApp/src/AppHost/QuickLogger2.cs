/*
 * Appends timestamped lines, tagged with the Windows domain and user name, to a log file that sits
 * next to the entry assembly and has its extension changed to ".log". Every message is also
 * written to Trace and to the console. The first Log call deletes any existing file, so a process
 * starts with a fresh log. The path is computed once and cached. Errors while deleting or writing
 * go to Trace and the console and are not thrown.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

namespace NorvoFen.RuntimeApp.AppHost;

internal static class QuickLogger2
{
    /// <summary>
    /// Cached log path. It stays null until the first read of LogFilePath fills it.
    /// </summary>
    [AllowNull] [MaybeNull] private static string _logFilePath;
    private static bool _didClear;

    public static string LogFilePath
    {
        get
        {
            if (_logFilePath == null)
            {
                // When there is no entry assembly, the executing assembly's location is used
                // instead; for example C:\App\Tool.exe becomes C:\App\Tool.log.
                string logFile = Path.ChangeExtension(
                    Assembly.GetEntryAssembly()?.Location ?? Assembly.GetExecutingAssembly().Location,
                    ".log");
                string? dir = Path.GetDirectoryName(logFile);
                if (dir != null)
                {
                    Directory.CreateDirectory(dir);
                }
                _logFilePath = logFile;
            }
            return _logFilePath;
        }
    }

    private static void checkClear()
    {
        if (_didClear)
        {
            return;
        }

        // The flag is set before the delete is tried, so a delete that fails is not retried on
        // later calls and the log is simply appended to.
        _didClear = true;
        try
        {
            if (File.Exists(LogFilePath))
            {
                File.Delete(LogFilePath);
            }
        }
        catch (Exception ex)
        {
            Trace.TraceInformation(ex.Message);
            Trace.TraceInformation(ex.ToString());
            Console.WriteLine(ex.Message);
            Console.WriteLine(ex.ToString());
        }
    }

    public static void Log(string text)
    {
        checkClear();
        // Null or empty text skips the file write but still reaches Trace and the console below.
        if (!string.IsNullOrEmpty(text))
        {
            try
            {
                string s = string.Format("[{0}, {1}\\{2}] {3}{4}",
                    DateTime.Now,
                    Environment.UserDomainName, Environment.UserName,
                    text, Environment.NewLine);
                File.AppendAllText(LogFilePath, s);
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(ex.Message);
                Trace.TraceInformation(ex.ToString());
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.ToString());
            }
        }
        Trace.TraceInformation(text);
        Console.WriteLine(text);
    }
}
