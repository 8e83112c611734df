using System.IO;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Template
{
    public class TemplateProjectUpgradeTests
    {
        /// <summary>
        /// A template project of database version 0 is raised step by step (each step found by its name)
        /// to the latest version, which is stored in its file.
        /// </summary>
        [Fact]
        public void RaisesAnOlderTemplateProjectToTheLatestVersion()
        {
            var host = TestHost.Instance;
            TemplateProjectTests.PutWidgetsTemplateProject(host);
            var folderPath = TemplateProjectTests.CopyToTemporaryFolder("TestTemplate");
            var filePath = Path.Combine(folderPath, "test.zptpl");
            File.WriteAllText(filePath, File.ReadAllText(filePath).Replace("<databaseversion>27<", "<databaseversion>0<")
                .Replace("<items />", "<items><item type=\"Article\" articlestyle=\"Header\"><text><![CDATA[<div class=\"slide\">x</div>]]></text></item></items>"));
            var project = new TemplateProjectsManager(host).GetTemplateProjectByFolder(folderPath);

            using (var converter = new TemplateProjectUpgradeConverter(null, host, project, false, null))
            {
                Assert.True(converter.NeedUpgradeDatabase);
                converter.UpgradeDatabase();
                Assert.False(converter.NeedUpgradeDatabase);
            }

            Assert.Contains("<databaseversion>27</databaseversion>", File.ReadAllText(filePath));
            // A header whose slide div starts its text gets the inline editing markers.
            Assert.Contains("<div class=\"slide\">#text(inline-editing-article-start)x#text(inline-editing-article-end)</div>", File.ReadAllText(filePath));
        }
    }
}
