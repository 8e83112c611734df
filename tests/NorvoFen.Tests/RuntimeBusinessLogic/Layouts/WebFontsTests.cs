using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using NorvoFen.BackendRuntime.WebApiAccessor;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.WebFonts;
using NorvoFen.RuntimeBase.App.AdditionalClientSettings;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;
using NorvoFen.Tests.Backend;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Layouts
{
    [Collection("Backend")]
    public class WebFontsTests
    {
        /// <summary>
        /// The host's side of the web fonts (the editor hands both in): the backend calls go to 008's web-fonts
        /// manager, answered by the backend stand-in; the client settings folder is a temporary one.
        /// </summary>
        private sealed class HostWebFontsServices : IBackendServerCaller, IAdditionalClientSettingsEnvironment
        {
            private readonly WebFontsRestApiManager _manager;

            public HostWebFontsServices(BackendFixture backend)
            {
                _manager = new WebFontsRestApiManager(backend.ServerInformation);
                MiscSettingsFolderPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NorvoFenMisc-" + Guid.NewGuid().ToString("N")));
            }

            public DirectoryInfo MiscSettingsFolderPath { get; }

            public bool IsOnline => true;

            public IEnumerable<Tuple<string, object>> CallServer(IEnumerable<Tuple<string, object>> information, bool allowOffline = false) =>
                new[] { Tuple.Create("content", (object)_manager.GetJsonSync().Content) };

            public byte[] DirectDownloadData(string url, string userAgent) =>
                _manager.DownloadFileSync(new WebFontsDownloadRequestApiModel { Url = url, UserAgent = userAgent }).Content;
        }

        private readonly BackendFixture _backend;

        public WebFontsTests(BackendFixture backend)
        {
            _backend = backend;
        }

        /// <summary>
        /// A web font file is downloaded from the backend stand-in in the background and kept in the local fonts
        /// cache, from where the next request takes it.
        /// </summary>
        [Fact]
        public void WebFontFileIsDownloadedAndKeptLocally()
        {
            var services = new HostWebFontsServices(_backend);
            var controller = new WebFontsBusinessController(services, TestHost.Instance, services);
            const string url = "https://fonts.example/roboto.woff2";

            var file = controller.GetRawTtfFontFile(url);
            for (var i = 0; file == null && i < 100; i++)
            {
                Thread.Sleep(100);
                file = controller.GetRawTtfFontFile(url);
            }

            Assert.NotNull(file);
            Assert.Equal("wOF2 font", File.ReadAllText(file.FullName, Encoding.UTF8));
            Assert.Equal(file.FullName, new WebFontsBusinessController(services, TestHost.Instance, services).GetRawTtfFontFile(url).FullName);
        }
    }
}
