using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using NorvoFen.Upgrading.ClientLibrary.Converter.Core;
using NorvoFen.Upgrading.ClientLibrary.Converter.Information;
using NorvoFen.Tests.MainConverter;
using NorvoFen.Upgrading.ClientLibrary.Helper;
using VistaDB.Provider;
using Xunit;

namespace NorvoFen.Tests.UpgradingClient
{
    public class WebProjectUpgraderTests
    {
        private static readonly Version mainVersion = new Version(17, 2, 0, 0);

        // A project folder as the version reader finds it: <name>.zpproject beside content/content.sdf or content/content.vdbx,
        // whose [Settings] table holds DatabaseVersion and ProgramVersion.
        private static string makeProject(bool vistaDB, int databaseVersion)
        {
            var folder = Path.Combine(Path.GetTempPath(), "upgrading-client-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "content"));
            File.WriteAllText(Path.Combine(folder, "project.zpproject"), "<norvoFen><webProject><configuration version=\"1\" /></webProject></norvoFen>");
            var file = Path.Combine(folder, "content", vistaDB ? "content.vdbx" : "content.sdf");
            File.WriteAllBytes(file, new byte[0]);
            using (DbConnection connection = vistaDB ? new VistaDBConnection("Data Source=" + file) : new SqlCeConnection("Data Source=" + file))
            {
                connection.Open();
                run(connection, "CREATE TABLE [Settings] ([Name] nvarchar(100) NOT NULL, [Value] nvarchar(4000) NULL)");
                run(connection, "INSERT INTO [Settings] ([Name], [Value]) VALUES ('DatabaseVersion', @Value)", databaseVersion.ToString());
                run(connection, "INSERT INTO [Settings] ([Name], [Value]) VALUES ('ProgramVersion', @Value)", databaseVersion < 250 ? "16.4.0.0" : "17.2.0.0");
            }
            return folder;
        }

        private static void run(DbConnection connection, string sql, string value = null)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (value != null)
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "@Value";
                    parameter.Value = value;
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }

        private static NeedConvertResultParameter checkNeedConvert(string folder) =>
            WebProjectUpgrader.CheckNeedConvert(new NeedConvertInputParameter { MainVersion = mainVersion, ProjectBaseFolderPath = folder });

        [Fact]
        public void OldSqlCeProjectNeedsMajorLegacyConversion()
        {
            var result = checkNeedConvert(makeProject(false, 207));

            Assert.True(result.NeedConvert);
            Assert.True(result.IsMajorVersionUpgrade);
            Assert.True(result.NeedLegacyConverter);
            Assert.Equal(12, result.MajorUpgradeFromVersion);
        }

        [Fact]
        public void CurrentVistaDBProjectNeedsNoConversion()
        {
            var result = checkNeedConvert(makeProject(true, VersionNumbers.LatestWebProjectDatabaseVersion));

            Assert.False(result.NeedConvert);
            Assert.False(result.IsMajorVersionUpgrade);
            Assert.Equal(17, result.MajorUpgradeFromVersion);
        }

        [Fact]
        public void LegacyVistaDBFileBesideTheSettingsFileIsRead()
        {
            var folder = makeProject(true, 230);
            File.Move(Path.Combine(folder, "content", "content.vdbx"), Path.Combine(folder, "content.vdb4"));

            var result = checkNeedConvert(folder);

            Assert.True(result.NeedConvert);
            Assert.True(result.NeedLegacyConverter);
        }

        [Fact]
        public void TooOldAndTooNewProjectsAreRefused()
        {
            var tooOld = Assert.Throws<ApplicationException>(() => checkNeedConvert(makeProject(false, 198)));
            Assert.Contains("12.5", tooOld.Message);

            Assert.Throws<MustUpdateProgramException>(() => checkNeedConvert(makeProject(false, VersionNumbers.LatestWebProjectDatabaseVersion + 1)));
        }

        // The latest version is the highest performUpdateToVersion<N> step of 014's converter (250). The test project
        // references 014; where 014 can't be loaded, VersionNumbers scans the loaded assemblies, and finds the type below.
        [Fact]
        public void LatestDatabaseVersionIsTheConvertersLastStep()
        {
            Assert.Equal(250, VersionNumbers.LatestWebProjectDatabaseVersion);
        }

        // The guard before the converter process starts: the exe must exist, with NorvoFen.AppVersion.dll of the same
        // major version beside it. The run of the converter itself is tested with 027.
        [Fact]
        public void ConverterOfAnotherMajorVersionIsRefusedBeforeItStarts()
        {
            var folder = Path.Combine(Path.GetTempPath(), "upgrading-client-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var input = new PerformConvertInputParameter { EntryAssemblyFilePath = Path.Combine(folder, "zpupgrader.exe"), MainVersion = new Version(16, 0) };

            Assert.Contains("nicht vorhanden", Assert.Throws<Exception>(() => WebProjectUpgrader.CheckPerformConvert(input)).Message);

            File.WriteAllText(input.EntryAssemblyFilePath, string.Empty);
            Assert.Contains("unvollständig", Assert.Throws<InvalidOperationException>(() => WebProjectUpgrader.CheckPerformConvert(input)).Message);

            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorvoFen.AppVersion.dll"), Path.Combine(folder, "NorvoFen.AppVersion.dll"));
            Assert.Contains("NorvoFen 17", Assert.Throws<InvalidOperationException>(() => WebProjectUpgrader.CheckPerformConvert(input)).Message);
        }

        // The converter run: the built 027 (zpupgrader.exe) is started with 010's JSON files; its progress reaches the
        // caller, its result is read back (the project converted into the forced destination: it needs no converting now).
        [Fact]
        public void ConverterIsRunAndItsResultRead()
        {
            var folder = ZpUpgrader.NewFolder("perform-convert");
            var project = ZpUpgrader.CopyTestProject(folder, "Website");
            var destination = Path.Combine(folder, "Converted", "Website");
            var progress = new List<string>();

            var result = WebProjectUpgrader.CheckPerformConvert(new PerformConvertInputParameter
            {
                EntryAssemblyFilePath = ZpUpgrader.ExeFilePath, MainVersion = mainVersion, WebProjectFileOrFolderPath = project,
                AlternativePackagingBaseFolderPath = Directory.CreateDirectory(Path.Combine(folder, "Packaging")).FullName,
                DestinationProjectBaseFolderPath = destination, ForceRealWebProjectBaseFolder = true, ShowUI = false, Force = true,
                IsMajorVersionUpgrade = true, MajorUpgradeFromVersion = 16, ProgressAction = text => { lock (progress) progress.Add(text); }
            });

            Assert.Equal(0, result.ExternalProcessExitCode);
            Assert.Empty(result.Exceptions ?? new Exception[0]);
            Assert.Equal(destination, result.ProjectBasePath);
            Assert.Contains("Schritt 2 von 2 ‒ Projekt verschieben", progress);
            Assert.False(checkNeedConvert(destination).NeedConvert);
        }

        // Stands for 014's NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.WebProjectUpgradeConverter where 014 can't
        // be loaded: its last update steps.
        private sealed class NewConverterRuntimeWebProjectUpgradeConverter
        {
            private void performUpdateToVersion249() { }
            private void performUpdateToVersion250() { }
        }
    }
}
