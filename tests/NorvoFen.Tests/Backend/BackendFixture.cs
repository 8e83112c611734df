using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using BackendServer;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using Xunit;

namespace NorvoFen.Tests.Backend
{
    /// <summary>
    /// The backend stand-in on a free port with a content folder, and the app settings pointing
    /// 008 at it.
    /// </summary>
    public sealed class BackendFixture : IDisposable
    {
        public BackendFixture()
        {
            ContentFolder = Path.Combine(Path.GetTempPath(), "backend-" + Guid.NewGuid().ToString("N"));
            write("layouts/Clean/layout.json", "{ \"settings\": { \"id\": \"clean\", \"version\": \"2.1\", \"minLic\": 2 } }");
            write("layouts/Clean/style.css", "body { color: black; }");
            write("layouts/Dark/layout.json", "{ \"settings\": { \"id\": \"dark\", \"version\": \"1.0\" } }");
            write("widgets/Clock/widget.json", "{ \"settings\": { \"id\": \"clock\", \"version\": \"1.2\" } }");
            write("project-templates/Shop/version.txt", "3.0");
            write("project-templates/Shop/template.xml", "<template />");
            write("article-groups/Team/version.txt", "1.0");
            write("article-groups/Team/group.xml", "<group />");
            write("modules/Minifier/version.txt", "1.5");
            write("modules/Minifier/Minifier.dll", "MZ module");
            write("fonts/fonts.json", "{ \"fonts\": [ { \"family\": \"Roboto\", \"url\": \"https://fonts.example/roboto.woff2\" } ] }");
            write("fonts/roboto.woff2", "wOF2 font");
            write("program-updates/setup-17.2.5.exe", "setup 17.2.5");
            write("program-updates/setup-18.0.1.exe", "setup 18.0.1");
            write("misc/additional-client-settings.json", "{ \"fontsCdn\": \"local\" }");
            write("misc/ui-notification.json", "{ \"message\": \"Maintenance on Sunday\" }");
            write("misc/freeware-version-notify.json", "{ \"AnchorTemplate\": \"<a href='{0}'>{1}</a>\", \"LinkDestinations\": [ { \"Url\": \"https://example.com/\", \"Count\": 2 } ] }");
            image("stock-images/Animals/cat.png", 40, 30);
            image("stock-images/Animals/dog.png", 20, 20);
            image("stock-images/Nature/tree.png", 10, 50);

            Service = new BackendService(ContentFolder, 0);

            SetAppSettings(("alternativeBackendBaseUrl", Service.BaseUrl), ("alternativeBackendBaseUrlForApiCalls", Service.ApiBaseUrl));
        }

        /// <summary>
        /// The test host's own config file gets the settings that the program's App.config would hold.
        /// </summary>
        internal static void SetAppSettings(params (string, string)[] settings)
        {
            // Under Mono the first SOAP client (013's tests) installs System.Web's config system once,
            // and that one doesn't read this host's config file: let it install now, then put a
            // fresh reader of the file back (Mono's RefreshSection doesn't reread it either).
            _ = System.Web.Services.Configuration.WebServicesSection.Current;

            var config = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile },
                ConfigurationUserLevel.None);
            foreach (var setting in settings)
            {
                config.AppSettings.Settings.Remove(setting.Item1);
                config.AppSettings.Settings.Add(setting.Item1, setting.Item2);
            }

            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");

            var monoConfigSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            monoConfigSystem?.SetValue(null, Activator.CreateInstance(
                typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true));
        }

        public string ContentFolder { get; }

        public BackendService Service { get; }

        /// <summary>
        /// As the program fills it: no URL of its own, so the app settings give it.
        /// </summary>
        public ServerInformation ServerInformation => new ServerInformation { EMail = "me@example.com", ApiKey = "key" };

        private void write(string path, string text)
        {
            var full = Path.Combine(ContentFolder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
        }

        private void image(string path, int width, int height)
        {
            var full = Path.Combine(ContentFolder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            using (var bitmap = new Bitmap(width, height))
            {
                bitmap.Save(full, ImageFormat.Png);
            }
        }

        public void Dispose()
        {
            Service.Dispose();
            Directory.Delete(ContentFolder, true);
        }
    }

    [CollectionDefinition("Backend")]
    public sealed class BackendCollection : ICollectionFixture<BackendFixture>
    {
    }
}
