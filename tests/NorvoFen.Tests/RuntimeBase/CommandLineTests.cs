using System;
using System.Linq;
using System.Reflection;
using NorvoFen.RuntimeBase.App;
using RalroVik.Helper;
using Xunit;

namespace NorvoFen.Tests.RuntimeBase
{
    public class CommandLineTests
    {
        // Current parses this process's own command line once; a test cannot set that, so it hands
        // the arguments to the same parse step that Current's construction runs.
        private static ProducerCommandLineInfo parse(params string[] args)
        {
            var info = (ProducerCommandLineInfo)Activator.CreateInstance(typeof(ProducerCommandLineInfo), nonPublic: true);
            var parseMethod = typeof(ProducerCommandLineInfo).GetMethod("parse", BindingFlags.Instance | BindingFlags.NonPublic);
            try
            {
                parseMethod.Invoke(info, new object[] { args });
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
            return info;
        }

        [Fact]
        public void SwitchesBecomeCommandsInTheirFixedOrderAndTheLastArgumentIsTheProject()
        {
            var project = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var info = parse("--republish", "-build", "/compactdatabase", "–rebuild", "-publish", "-create-database-views",
                "-importad", "Corporate", "-username", "admin", "-password", "'secret'", "-uitest=no", "-Language=DE", "\"" + project + "\"");

            Assert.Equal(new[]
            {
                CommandLineCommands.Build, CommandLineCommands.Rebuild, CommandLineCommands.Publish, CommandLineCommands.Republish,
                CommandLineCommands.CompactDatabase, CommandLineCommands.ImportFromActiveDirectory, CommandLineCommands.CreateDatabaseViews,
            }, info.CommandsToPerform.ToArray());
            Assert.True(info.IsNonblockingGui);
            Assert.True(info.QuitAfterCommands);
            Assert.Equal("Corporate", info.ImportUsersAndGroupFromActiveDirectoryConfigurationName);
            Assert.Equal("admin", info.UserName);
            Assert.Equal("secret", info.Password);
            Assert.False(info.WantUiTestMode);
            Assert.Equal("de", info.GetValue("language"));
            Assert.Equal("de", info.Language2);
            Assert.Equal(project, info.WebFileOrFolderPath.FullName);
            Assert.True(info.WebFileOrFolderPath.IsDirectory);
        }

        [Fact]
        public void CommandAndMacroTakeAValueDialogCommandsKeepTheWindowAndAMissingValueIsRefused()
        {
            var macro = parse("-macro", "export-sitemap", "-ui-test");
            Assert.Equal("export-sitemap", macro.CommandToExecute);
            Assert.Equal(new[] { CommandLineCommands.ExecuteCommand }, macro.CommandsToPerform.ToArray());
            Assert.True(macro.QuitAfterCommands);
            Assert.True(macro.WantUiTestMode);

            var dialog = parse("-command", "show-time-planning-dialog");
            Assert.False(dialog.QuitAfterCommands);
            Assert.False(dialog.IsNonblockingGui);

            Assert.Throws<ZpRuntimeBaseException>(() => parse("-command", "-build"));
            Assert.Throws<ZpRuntimeBaseException>(() => parse("-username"));
        }

        [Fact]
        public void ALinkInTheUrlSchemeIsTakenAsUrlAndParsedIntoPartsAndParameters()
        {
            var info = parse("\"NorvoFen17://open/page/42?highlight=title&preview\"", "-build");

            Assert.Equal("NorvoFen17://open/page/42?highlight=title&preview", info.Url);
            Assert.Equal(new[] { CommandLineCommands.Build }, info.CommandsToPerform.ToArray());

            var link = info.GetObjectViaUrlInfo();
            Assert.Equal(new[] { "open", "page", "42" }, link.Parts);
            Assert.Equal("42", link.GetPart(2));
            Assert.Null(link.GetPart(3));
            Assert.Equal(Tuple.Create("highlight", "title"), link.Parameters[0]);
            Assert.Equal(Tuple.Create("preview", "preview"), link.Parameters[1]);

            info.ClearUrl();
            Assert.Null(info.GetObjectViaUrlInfo());
        }
    }
}
