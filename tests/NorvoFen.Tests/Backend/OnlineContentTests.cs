using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NorvoFen.BackendRuntime.WebApiAccessor;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.ArticleGroups;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.DynamicModules;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Layouts;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.ProjectTemplates;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.WebFonts;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Widgets;
using Xunit;

namespace NorvoFen.Tests.Backend
{
    /// <summary>
    /// Download and update check of layouts, widgets, project templates, article groups, dynamic
    /// modules, web fonts and cumulated components.
    /// </summary>
    [Collection("Backend")]
    public class OnlineContentTests
    {
        private readonly BackendFixture _backend;

        public OnlineContentTests(BackendFixture backend)
        {
            _backend = backend;
        }

        private static string[] zipEntries(byte[] content)
        {
            using (var archive = new ZipArchive(new MemoryStream(content)))
            {
                return archive.Entries.Select(e => e.FullName).OrderBy(n => n).ToArray();
            }
        }

        [Fact]
        public async Task LayoutsAreUpToDateOrDownloaded()
        {
            var manager = new LayoutsRestApiManager(_backend.ServerInformation);
            var response = await manager.CheckDownloadLayout(new LayoutDownloadRequestApiModel
            {
                LayoutInfos = new[] { new LayoutInfoApiModel { LayoutID = "clean", LayoutFolderName = "Clean", HaveLayoutVersionNumber = "2.1" } }
            });

            var clean = response.LayoutResults.Single(r => r.LayoutID == "clean");
            Assert.True(clean.YourVersionIsUpToDate);
            Assert.Null(clean.ContentBytes);

            // Layouts not asked for come too, unless only the requested ones are wanted.
            var dark = response.LayoutResults.Single(r => r.LayoutID == "dark");
            Assert.False(dark.YourVersionIsUpToDate);
            Assert.Equal("1.0", dark.IsVersionNumber);
            Assert.Equal(new[] { "layout.json" }, zipEntries(dark.ContentBytes));

            var older = manager.CheckDownloadLayoutSync(new LayoutDownloadRequestApiModel
            {
                DownloadOnlyRequestedLayouts = true,
                LayoutInfos = new[] { new LayoutInfoApiModel { LayoutID = "clean", HaveLayoutVersionNumber = "2.0" } }
            });
            Assert.Equal("Clean", older.LayoutResults.Single().ContentFolderName);
            Assert.Equal(new[] { "layout.json", "style.css" }, zipEntries(older.LayoutResults.Single().ContentBytes));
        }

        [Fact]
        public void WidgetsTemplatesAndArticleGroupsAreDownloaded()
        {
            var si = _backend.ServerInformation;
            var widget = new WidgetsRestApiManager(si).CheckDownloadWidgetsSync(new WidgetDownloadRequestApiModel
            {
                WidgetInfos = new[] { new WidgetInfoApiModel { WidgetID = "clock", HaveWidgetVersionNumber = "1.2", IsIncomplete = true } }
            }).WidgetResults.Single();
            Assert.False(widget.YourVersionIsUpToDate);
            Assert.Equal(new[] { "widget.json" }, zipEntries(widget.ContentBytes));

            var template = new ProjectTemplatesRestApiManager(si).CheckDownloadProjectTemplateSync(new ProjectTemplateDownloadRequestApiModel
            {
                OnlyCheckForExistNoDownload = true,
                ProjectTemplateInfos = new ProjectTemplateInfoApiModel[0]
            }).ProjectTemplateResults.Single();
            Assert.Equal("Shop", template.ProjectTemplateID);
            Assert.Equal("3.0", template.IsVersionNumber);
            Assert.Null(template.ContentBytes);

            var groups = new ArticleGroupsRestApiManager(si).CheckDownloadArticleGroupSync(new ArticleGroupDownloadRequestApiModel
            {
                DoNotAddOthers = true,
                ArticleGroupInfos = new[] { new ArticleGroupInfoApiModel { ArticleGroupFolderName = "Team", HaveArticleGroupVersionNumber = "0.9" } }
            }).ArticleGroupResults;
            Assert.Equal(new[] { "group.xml", "version.txt" }, zipEntries(groups.Single().ContentBytes));
        }

        [Fact]
        public async Task DynamicModulesAreDownloadedWhenNewer()
        {
            var manager = new DynamicModulesRestApiManager(_backend.ServerInformation);

            var download = await manager.CheckDownloadModule(new DynamicModuleDownloadRequestApiModel { ModuleName = "Minifier", HaveVersionNumber = "1.0" });
            Assert.False(download.YourVersionIsUpToDate);
            Assert.Equal("Minifier.dll", download.ContentFileName);
            Assert.Equal("MZ module", Encoding.UTF8.GetString(download.ContentBytes));

            Assert.True(manager.CheckDownloadModuleSync(new DynamicModuleDownloadRequestApiModel { ModuleName = "Minifier", HaveVersionNumber = "1.5" }).YourVersionIsUpToDate);

            // A module that the backend doesn't hold fails with the call's name and the server's answer.
            var missing = Assert.Throws<System.Exception>(() => manager.CheckDownloadModuleSync(new DynamicModuleDownloadRequestApiModel { ModuleName = "Spellchecker" }));
            Assert.Contains("DynamicModulesRestApiManager.CheckDownloadModuleSync", missing.Message);
            Assert.Contains("No such module: Spellchecker", missing.Message);
        }

        [Fact]
        public async Task WebFontsListAndFileAreDownloaded()
        {
            var manager = new WebFontsRestApiManager(_backend.ServerInformation);

            var json = manager.GetJsonSync().Content;
            Assert.Contains("Roboto", json);

            var url = Newtonsoft.Json.Linq.JObject.Parse(json)["fonts"][0]["url"].ToString();
            var font = await manager.DownloadFile(new WebFontsDownloadRequestApiModel { Url = url, UserAgent = "NorvoFen" });
            Assert.Equal("wOF2 font", Encoding.UTF8.GetString(font.Content));
        }

        [Fact]
        public async Task CumulatedComponentsAreCheckedInOneCall()
        {
            var response = await new CumulatedComponentsRestApiManager(_backend.ServerInformation).CheckDownloadUpdates(new CumulatedComponentsUpdateCheckRequestApiModel
            {
                DontAddNewElements = true,
                LayoutInfo = new CumulatedLayoutCheckApiModel
                {
                    LayoutInfos = new[] { new CumulatedLayoutInfoApiModel { LayoutID = "clean", HaveLayoutVersionNumber = "2.1" } }
                },
                WidgetInfo = new CumulatedWidgetCheckApiModel
                {
                    WidgetInfos = new[] { new CumulatedWidgetInfoApiModel { WidgetID = "clock", HaveWidgetVersionNumber = "1.0" } }
                },
                ArticleGroupInfo = new CumulatedArticleGroupCheckApiModel { Ignore = true }
            });

            Assert.True(response.LayoutResults.Single().YourVersionIsUpToDate);
            Assert.Equal("1.2", response.WidgetResults.Single().IsVersionNumber);
            Assert.NotNull(response.WidgetResults.Single().ContentBytes);
            Assert.Empty(response.ArticleGroupResults);
        }
    }
}
