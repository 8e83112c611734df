using System.IO;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Styles
{
    public class ArticleStyleTests
    {
        [Fact]
        public void StyleWrittenToTheProjectsWidgetsFolderIsReadBackByName()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var jsonFilePath = Path.Combine(project.SettingsGeneral.LocalWidgetsFolder.FullName, "opening-hours", "widget.json");

            new WebArticleStyle { Name = "opening-hours", UIName = "Opening hours", Description = "Days and times the shop is open" }
                .StoreToJsonFile(jsonFilePath, false);

            var read = project.StyleManager.GetArticleStyleByName("Opening-Hours");
            Assert.Equal("opening-hours", read.Name);
            Assert.Equal("Opening hours", read.UIName);
            Assert.Equal("Days and times the shop is open", read.Description);
            Assert.Equal(jsonFilePath, read.LoadedFromJsonFilePath);
        }
    }
}
