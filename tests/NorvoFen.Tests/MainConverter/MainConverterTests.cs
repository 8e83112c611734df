using System.Data.Common;
using System.IO;
using NorvoFen.Tests.LegacyRuntimeBusinessLogic;
using VistaDB.Provider;
using Xunit;

namespace NorvoFen.Tests.MainConverter
{
    public class MainConverterTests
    {
        // The pre-checks before any conversion (-p, as the converter runs on its own): a project older than 0.9 (database
        // version below 47, no 0.9-beta settings), and one of an older program (below 199) whose layout is no longer supported.
        [Fact]
        public void TooOldProjectAndDisallowedLayoutAreRefused()
        {
            var packaging = ZpUpgrader.NewFolder("packaging");

            var tooOld = LegacyTestHost.MakeProject(ZpUpgrader.NewFolder("too-old"), 40);
            using (DbConnection connection = new VistaDBConnection("Data Source=" + Path.Combine(tooOld, "web", "web.vdb4")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "DELETE FROM [Settings] WHERE [Name]='WebSettingsXml'";
                    command.ExecuteNonQuery();
                }
            }
            Assert.Equal(1, ZpUpgrader.Run($"-p \"{tooOld}\" -a \"{packaging}\"", out var output));
            Assert.Equal("Project is too old to upgrade by additional checks.", File.ReadAllText(ZpUpgrader.ExceptionMessageFilePath));

            var popart = LegacyTestHost.MakeProject(ZpUpgrader.NewFolder("popart"), 180);
            LegacyTestHost.SetSetting(popart, "layoutSettings", "<settings layoutFolderName=\"Popart\" />");
            Assert.Equal(1, ZpUpgrader.Run($"-p \"{popart}\" -a \"{packaging}\"", out output));
            Assert.Equal("Das Projekt kann nicht aktualisiert werden, weil es das nicht mehr unterstützte Layout 'Popart' verwendet.",
                File.ReadAllText(ZpUpgrader.ExceptionMessageFilePath));
        }
    }
}
