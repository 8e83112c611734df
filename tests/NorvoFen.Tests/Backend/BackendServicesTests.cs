using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NorvoFen.BackendRuntime.WebApiAccessor;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.AI;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Misc;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.TaskBarBuddy;
using Xunit;

namespace NorvoFen.Tests.Backend
{
    /// <summary>
    /// Stock images, AI alt text and tokens, TaskBarBuddy and the misc telemetry calls.
    /// </summary>
    [Collection("Backend")]
    public class BackendServicesTests
    {
        private readonly BackendFixture _backend;

        public BackendServicesTests(BackendFixture backend)
        {
            _backend = backend;
        }

        [Fact]
        public async Task StockImagesAreListedPagedAndSearched()
        {
            var manager = new StockImagesRestApiManager(_backend.ServerInformation);

            var ping = manager.PingSync(new StockImagesPingInformation { LicenseKey = "" });
            Assert.False(ping.CanDownloadImages);

            var categories = (await manager.GetCategories(new StockImagesCategoriesInformation())).Categories;
            Assert.Equal(new[] { "Animals", "Nature" }, categories.Select(c => c.Name));
            Assert.Equal(2, categories[0].ImageCount);

            var page = manager.GetPhotosSync(new StockImagesPhotosInformation { CategoryId = categories[0].ID, Page = 2, PerPage = 1 });
            Assert.Equal(2, page.Total);
            Assert.Equal(2, page.TotalPages);
            Assert.Equal("dog.png", page.Photos.Single().FileName);

            var found = await manager.SearchPhotos(new StockImagesSearchInformation { Query = "TRE" });
            Assert.Equal("tree", found.Photos.Single().Name);

            // Unsplash: a blank query lists, any other searches.
            var unsplash = new UnsplashRestApiManager(_backend.ServerInformation);
            Assert.Equal(3, (await unsplash.GetOrSearchPhotos(new UnsplashSearchInformation { Query = " " })).Total);
            Assert.Equal("cat", (await unsplash.GetOrSearchPhotos(new UnsplashSearchInformation { Query = "cat" })).Photos.Single().Description);
        }

        [Fact]
        public async Task AltTextNeedsTokensAndConsumesThem()
        {
            var manager = new AiRestApiManager(_backend.ServerInformation);
            byte[] png;
            using (var bitmap = new Bitmap(100, 20))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }

            var request = new AiGenerateImageAltTextRequestApiModel { LicenseKey = "ai-test", ImageBytes = png, MimeType = "image/png", Language = "en" };
            var refused = await manager.GenerateImageAltText(request);
            Assert.False(refused.Succeeded);
            Assert.False(refused.CanStartRequest);

            _backend.Service.SetAiTokenBalance("ai-test", 10);
            var altText = await manager.GenerateImageAltText(request);
            Assert.True(altText.Succeeded);
            Assert.Equal("Png image, 100 × 20 pixels", altText.ResultText);
            Assert.Equal(2, altText.UsedTokens);

            var status = await manager.GetTokenStatus(new AiTokenStatusRequestApiModel { LicenseKey = "ai-test" });
            Assert.Equal(8, status.BalanceTokens);
            Assert.Equal(2, status.ConsumedTokens);
        }

        [Fact]
        public async Task TaskBarBuddyFunctionCallComesBack()
        {
            var response = await new TaskBarBuddyCommunicationRestApiManager(_backend.ServerInformation).CallFunction(new TaskBarBuddyFunctionCallRequestApiModel
            {
                Data = new[] { new TaskBarBuddyPairApiModel { Name = "function", Value = "status", ValueBinary = new byte[] { 1, 2 } } }
            });

            Assert.Equal("status", response.Data.Single().Value);
            Assert.Equal(new byte[] { 1, 2 }, response.Data.Single().ValueBinary);
        }

        [Fact]
        public async Task TelemetryCallsReachTheBackend()
        {
            var manager = new MiscRestApiManager(_backend.ServerInformation);

            Assert.Equal("hello", manager.PingSync(new MiscPingRequestApiModel { Ping = "hello" }).Pong);

            var text = "log " + Guid.NewGuid();
            await manager.Log(new MiscLogRequestApiModel { Level = "Warn", Text = text });
            Assert.Contains("Warn: " + text, File.ReadAllText(Path.Combine(_backend.ContentFolder, "misc", "log.txt")));

            var report = await manager.ReportImport(new MiscReportImportRequestApiModel { Website = "https://example.com", IsMenuWrong = true });
            var reportFile = report.UiNotificationResult.AdditionalInfos.Single(i => i.Key == "ReportFileName").Value;
            Assert.Contains("example.com", File.ReadAllText(Path.Combine(_backend.ContentFolder, "misc", "import-reports", reportFile)));

            Assert.Equal("Maintenance on Sunday", manager.QueryUINotificationSync(new MiscUiNotificationRequestApiModel()).AdditionalInfos.Single(i => i.Key == "message").Value);
            Assert.Equal(2, (await manager.GetFreewareVersionNotify(new MiscFreewareVersionNotifyRequestApiModel())).LinkDestinations.Single().Count);

            var settings = await manager.GetAdditionalClientSettings(new MiscAdditionalClientSettingsRequestApiModel());
            Assert.True(settings.ShouldStore);
            Assert.Equal("additional-client-settings.json", settings.SuggestedFileName);
            Assert.Contains("fontsCdn", settings.FileContent);
        }
    }
}
