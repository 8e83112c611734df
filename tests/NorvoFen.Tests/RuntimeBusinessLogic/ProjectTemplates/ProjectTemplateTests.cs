using System;
using System.IO;
using System.Linq;
using System.Threading;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.Tests.RuntimeBusinessLogic.Rendering;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;
using ZetaShortPaths;

namespace NorvoFen.Tests.RuntimeBusinessLogic.ProjectTemplates
{
    public class ProjectTemplateTests
    {
        /// <summary>
        /// A project template (the test project, its pages linking to the page "About") in the user's project templates
        /// folder is found, and a new project is created from it in the projects folder, in a folder named after the web
        /// name ("My Web" → "my-web"), built in full (the default, preview included), and loads.
        /// </summary>
        [Fact]
        public void ProjectTemplateCreatesAndBuildsAProject()
        {
            var host = TestHost.Instance;
            var templateFolderPath = Path.Combine(host.FolderStorageManager.UserProjectTemplatesFolder.FullName, "Starter");
            using (var web = TestWebProject.Create())
            {
                File.AppendAllText(Path.Combine(web.Project.GetLayout().PageTemplatesFolderPath.FullName, "default.html"),
                    $"<a href=\"{WebHelper.BuildObjectIDString(BuildTests.PageNamed(web.Project, "About"))}\">About</a>");
                web.Project.Close(WaitFinishedInfo.MainGroup, true);
                TestWebProject.CopyFolder(web.FolderPath, templateFolderPath);
            }
            Directory.CreateDirectory(Path.Combine(templateFolderPath, "infos"));
            File.WriteAllText(Path.Combine(templateFolderPath, "infos", "project.json"), "{ \"settings\": { \"version\": \"1.0\" } }");
            string projectFolderPath = null;
            try
            {
                var template = ProjectTemplateSelectionController.GetAllProjectTemplates(
                    new FolderScopeSearchHelper(new FolderScopeSearchContext(host, host, host)).GetFolders(FolderKind.ProjectTemplates))
                    .Single(t => t.Name == "Starter");
                var context = new WebProjectContext
                    { WebEnvironment = host, CachingEnvironment = host, PersistanceEnvironment = host, GlobalFolderEnvironment = host, PreviewOutputWebServerEnvironment = host };

                var result = new WebProjectCreationController(new WebProjectCreateContext { Context = context })
                    .CreateProjectAsync(new WebProjectCreateInformation2 { ProjectTemplate = template, WebName = "My Web" }, CancellationToken.None)
                    .Result;

                projectFolderPath = result.ProjectFileOrFolderPath.FullName;
                Assert.Equal(Path.Combine(host.ProjectsFolder.FullName, "my-web"), projectFolderPath.TrimEnd('/'));
                using (var project = host.ManufactureNewWebProject(false))
                {
                    project.Load(new ZspFileOrDirectoryInfo(projectFolderPath));
                    Assert.True(project.IsLoaded);
                    var output = project.SettingsOutput.GetOutputBaseFolder().FullName;
                    Assert.Contains("<a href=\"about.html\">About</a>", File.ReadAllText(Path.Combine(output, "index.html")));
                    Assert.True(File.Exists(Path.Combine(output, "about.html")));
                    Assert.True(File.Exists(Path.Combine(output, "team.html")));
                    project.Close(WaitFinishedInfo.MainGroup, true);
                }
            }
            finally
            {
                Directory.Delete(templateFolderPath, true);
                if (projectFolderPath != null) Directory.Delete(projectFolderPath, true);
            }
        }
    }
}
