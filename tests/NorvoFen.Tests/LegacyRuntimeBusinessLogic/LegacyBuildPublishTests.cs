using System;
using System.IO;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;
using Xunit;

namespace NorvoFen.Tests.LegacyRuntimeBusinessLogic
{
    public class LegacyBuildPublishTests
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "legacy-build-" + Guid.NewGuid().ToString("N"));

        private WebProject openProject(LegacyTestHost host)
        {
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));
            return project;
        }

        [Fact]
        public void FullRebuildRendersThePagesToHtmlFiles()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = openProject(host);

            var ids = project.PageManager.GetAllPageIDs(NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.PageRetrieveActiveMode.OnlyActive, NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.PageRetrieveDirtyMode.DirtyAndClean, new StoreInformation(OutputFlavor.OutputFlavor));
            Assert.Equal(1, ids.Count);
            Assert.Equal(1, project.SettingsTemplateLink.TemplateLinks.Length);
            Assert.True(project.SettingsTemplateLink.TemplateLinks[0].IsPrimary);
            var pg = project.PageManager.GetPageByID(ids[0], Ralvenor.VoyagerLibrary.Data.Caching.DataCacheUsage.Default);
            Assert.NotNull(pg);
            Assert.False(pg.IsProjectFolder);
            new FullRebuildAllController(host, project, OutputFlavor.OutputFlavor).Run(_ => Ralvenor.VoyagerLibrary.Common.IO.CancelMode.None);

            var html = File.ReadAllText(Path.Combine(_folder, "Test", "Output", "index.html"));
            Assert.Contains("<title>Home</title>", html);
            Assert.Contains("Hello legacy world.", html);
        }
    }
}
