using System.IO;
using NorvoFen.BackendRuntime.Code;
using NorvoFen.BackendRuntime.Helper;
using Xunit;

namespace NorvoFen.Tests.Backend
{
    [Collection("Backend")]
    public class BackendHelperTests
    {
        private readonly BackendFixture _backend;

        public BackendHelperTests(BackendFixture backend)
        {
            _backend = backend;
        }

        [Fact]
        public void OnlineCommandUrlGoesToTheDispatchOfTheSetBackend()
        {
            // As 009, 019, 026 and 027 build it; the host fills in the default parameters.
            Assert.Equal(
                _backend.Service.BaseUrl + "/dispatch?Cmd=dev-converter-more-infos&{DefaultAppParams}",
                BackendHelper.ExpandBackendUrlPlaceholder("{DispatchUrl}?Cmd=dev-converter-more-infos&{DefaultAppParams}"));
            Assert.Equal(
                _backend.Service.BaseUrl + "/layouts/clean.zip",
                BackendHelper.ReplaceDefaultBackendUrl(BackendHelper.DefaultBackendBaseUrl + "/layouts/clean.zip"));
        }

        [Fact]
        public void LayoutAndWidgetJsonAreRead()
        {
            var layout = OnlineLayoutsHelper.GetLayoutConfigurationInfos(Path.Combine(_backend.ContentFolder, "layouts", "Clean") + Path.DirectorySeparatorChar);
            Assert.Equal("clean", layout.LayoutID);
            Assert.Equal("Clean", layout.LayoutFolderName);
            Assert.Equal("Clean", OnlineLayoutsHelper.GetLayoutConfigurationInfos(Path.Combine(_backend.ContentFolder, "layouts", "Clean")).LayoutFolderName);
            Assert.Equal(new System.Version(2, 1), layout.Version);
            Assert.Equal(2, layout.MinLic);

            var widget = OnlineWidgetsHelper.GetWidgetConfigurationInfos(Path.Combine(_backend.ContentFolder, "widgets", "Clock"));
            Assert.Equal("clock", widget.WidgetID);
            Assert.Equal("Clock", widget.WidgetFolderName);
            Assert.Equal(new System.Version(1, 2), widget.Version);

            Assert.Null(OnlineWidgetsHelper.GetWidgetConfigurationInfos(Path.Combine(_backend.ContentFolder, "widgets")));
        }

        [Fact]
        public void SentDateOfAProjectInfoFileIsReadUnderAnotherCulture()
        {
            // Sent with a day-first culture, received with a month-first one.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                var sent = new SendReceiveProjectInfoXmlFile();
                sent.LoadFromString("<root sentDate=\"2024-04-03T10:00:00\" />");
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
                var text = sent.StoreToString();

                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                var received = new SendReceiveProjectInfoXmlFile();
                received.LoadFromString(text);
                Assert.Equal(new System.DateTime(2024, 4, 3, 10, 0, 0), received.SentDate);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
