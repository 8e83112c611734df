using System;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;

namespace NorvoFen.Tests.MainConverter
{
    /// <summary>
    /// The built 027 converter (NorvoFen.Upgrading.MainConverter/bin/Debug/zpupgrader.exe), started under Mono in the
    /// test run's display (the tests run under xvfb-run).
    /// </summary>
    internal static class ZpUpgrader
    {
        public static readonly string ExeFilePath = Path.Combine(RepositoryFolder("NorvoFen.Upgrading.MainConverter"), "bin", "Debug", "zpupgrader.exe");

        public static string ExceptionMessageFilePath => Path.ChangeExtension(ExeFilePath, ".exception.msgtxt");

        public static string ExceptionFilePath => Path.ChangeExtension(ExeFilePath, ".exception.serialized");

        public static string RepositoryFolder(string part)
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "NorvoFen.sln"))) folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            return Path.Combine(folder, part);
        }

        /// <summary>
        /// Runs the converter with the arguments, after removing the exception files of an earlier run; calls whileRunning
        /// every 100 ms until it has ended.
        /// </summary>
        public static int Run(string arguments, out string output, Action whileRunning = null)
        {
            File.Delete(ExceptionMessageFilePath);
            File.Delete(ExceptionFilePath);
            var start = new ProcessStartInfo("mono", $"\"{ExeFilePath}\" {arguments}")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                var standardOutput = process.StandardOutput.ReadToEndAsync();
                var started = DateTime.Now;
                while (!process.WaitForExit(100))
                {
                    if (DateTime.Now - started > TimeSpan.FromMinutes(4)) { process.Kill(); throw new TimeoutException(arguments); }
                    whileRunning?.Invoke();
                }
                output = standardOutput.Result;
                output += error.Result;
                return process.ExitCode;
            }
        }

        /// <summary>
        /// The titles of the windows on the display (xwininfo of x11-utils).
        /// </summary>
        public static string WindowTitles()
        {
            using (var process = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                var text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }

        public static string NewFolder(string name)
        {
            var folder = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A copy of the shared test project (006's format: TestProject.zpproject, content\content.sdf, its layout) in a folder
        /// of the name, as a project of the previous program version (database version 249: the converter's last step, 250,
        /// is still to run).
        /// </summary>
        public static string CopyTestProject(string parentFolder, string name)
        {
            var folder = Path.Combine(parentFolder, name);
            using (var test = TestWebProject.Create())
            {
                test.Project.SettingsDynamic["DatabaseVersion"] = 249;
                test.Project.SettingsDynamic.Flush();
                TestWebProject.CopyFolder(test.FolderPath, folder);
            }
            return folder;
        }

        /// <summary>
        /// A project whose database holds only its settings (version 249): the converter's pre-checks pass, its conversion fails.
        /// </summary>
        public static string MakeSettingsOnlyProject(string parentFolder, string name)
        {
            var project = Path.Combine(parentFolder, name);
            Directory.CreateDirectory(Path.Combine(project, "content"));
            File.WriteAllText(Path.Combine(project, name + ".zpproject"), "<norvoFen><webProject><configuration version=\"1\" /></webProject></norvoFen>");
            var database = Path.Combine(project, "content", "content.sdf");
            File.WriteAllBytes(database, new byte[0]);
            using (DbConnection connection = new SqlCeConnection("Data Source=" + database))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "CREATE TABLE [Settings] ([Name] nvarchar(100) NOT NULL, [Value] ntext NULL, [UserName] nvarchar(100) NULL, [ComputerName] nvarchar(100) NULL)";
                    command.ExecuteNonQuery();
                    command.CommandText = "INSERT INTO [Settings] ([Name], [Value]) VALUES ('DatabaseVersion', '249')";
                    command.ExecuteNonQuery();
                }
            }
            return project;
        }
    }
}
