// Stand-in for the maker's Ralvenor.VoyagerLibrary: a text about the running program and its machine, for error reports.
namespace Ralvenor.VoyagerLibrary.Logging
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Text;

    public static class LoggingInformation
    {
        public static string All
        {
            get
            {
                var process = Process.GetCurrentProcess();
                var entry = Assembly.GetEntryAssembly();
                var result = new StringBuilder();
                result.AppendLine($"Date: {DateTime.Now:yyyy-MM-dd HH:mm:ss} (UTC {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss})");
                result.AppendLine($"Program: {entry?.GetName().Name} {entry?.GetName().Version} ({entry?.Location})");
                result.AppendLine($"Command line: {Environment.CommandLine}");
                result.AppendLine($"Operating system: {Environment.OSVersion} ({(Environment.Is64BitOperatingSystem ? 64 : 32)} bit)");
                result.AppendLine($"Runtime: {Environment.Version} ({(Environment.Is64BitProcess ? 64 : 32)} bit process){(Type.GetType("Mono.Runtime") != null ? ", Mono" : string.Empty)}");
                result.AppendLine($"Machine: {Environment.MachineName}, {Environment.ProcessorCount} processors");
                result.AppendLine($"User: {Environment.UserDomainName}\\{Environment.UserName}");
                result.AppendLine($"Culture: {CultureInfo.CurrentCulture.Name}, UI culture: {CultureInfo.CurrentUICulture.Name}");
                result.AppendLine($"Working folder: {Environment.CurrentDirectory}");
                result.AppendLine($"Memory: {process.WorkingSet64 / 1024 / 1024} MB working set, {GC.GetTotalMemory(false) / 1024 / 1024} MB managed");
                result.AppendLine($"Running since: {process.StartTime:yyyy-MM-dd HH:mm:ss}");
                return result.ToString();
            }
        }
    }
}
