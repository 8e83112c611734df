using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using SyvaZa.Runtime.Main;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Publishing
{
    /// <summary>
    /// The connection test and the PHP/server-requirement test of a publishing server whose folder
    /// a PHP web server (php-cli's built-in one) serves on 127.0.0.1, the project's WWW address.
    /// </summary>
    public class ServerRequirementsTests
    {
        /// <summary>What the editor hands in: no proxy.</summary>
        private sealed class NoProxy : IWebRequestAbstractor
        {
            public IWebProxy WebProxy => null;

            public void DoProxyProtect(ProxyProtecteeDelegate protectee) => protectee();
        }

        [Fact]
        public async Task TheConnectionAndPhpTestsFindPhpOnTheServer()
        {
            using var testProject = TestWebProject.Create();
            var site = Directory.CreateDirectory(Path.Combine(testProject.FolderPath, "site")).FullName;
            var server = PublishingTests.Server(testProject.Project, WebPublishingProtocolType.FileCopy, site);
            var port = freePort();
            using var php = serve("php", $"-S 127.0.0.1:{port} -t \"{site}\"", port);
            try
            {
                var www = new SimpleWwwAddressHolder($"http://127.0.0.1:{port}/");

                var connectionTest = new ConnectionTestController(testProject.Project.Context.GlobalFolderEnvironment, server, www, new NoProxy());
                await connectionTest.TestAsync(null, allowThrow: true);
                Assert.Null(connectionTest.FailedError);

                var engine = new PublishingEngineConfigFactory(server, www, null).GetConfiguredPublishingEngine();
                await engine.OpenAsync(new OpenInformation(), CancellationToken.None);
                var capabilities = await new WebServerRequirementsTestController(server, www, new NoProxy()).TestAsync(site, engine, null);

                Assert.True(capabilities.HasTestedPhpServer);
                Assert.Equal(Version.Parse(phpVersion()), capabilities.PhpServerVersion);
                Assert.Contains("json", capabilities.PhpExtensions);
                Assert.True(capabilities.HasWritePermission());
                Assert.Empty(Directory.GetFiles(site));
            }
            finally
            {
                if (!php.HasExited) php.Kill();
            }
        }

        /// <summary>A web server that serves the probe page as a plain file: no PHP version, no write permission.</summary>
        [Fact]
        public async Task ThePhpTestFindsNoPhpOnAServerThatDoesNotRunIt()
        {
            using var testProject = TestWebProject.Create();
            var site = Directory.CreateDirectory(Path.Combine(testProject.FolderPath, "site")).FullName;
            var server = PublishingTests.Server(testProject.Project, WebPublishingProtocolType.FileCopy, site);
            var port = freePort();
            using var plain = serve("python3", $"-m http.server {port} --bind 127.0.0.1 --directory \"{site}\"", port);
            try
            {
                var www = new SimpleWwwAddressHolder($"http://127.0.0.1:{port}/");
                var engine = new PublishingEngineConfigFactory(server, www, null).GetConfiguredPublishingEngine();
                await engine.OpenAsync(new OpenInformation(), CancellationToken.None);
                var capabilities = await new WebServerRequirementsTestController(server, www, new NoProxy()).TestAsync(site, engine, null);

                Assert.True(capabilities.HasTestedPhpServer);
                Assert.Equal(new Version(), capabilities.PhpServerVersion);
                Assert.False(capabilities.HasWritePermission());
            }
            finally
            {
                if (!plain.HasExited) plain.Kill();
            }
        }

        private static Process serve(string program, string arguments, int port)
        {
            var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            waitForPort(port);
            return process;
        }

        private static string phpVersion()
        {
            using var php = Process.Start(new ProcessStartInfo("php", "-r \"echo PHP_VERSION;\"") { UseShellExecute = false, RedirectStandardOutput = true });
            var version = php.StandardOutput.ReadToEnd();
            php.WaitForExit();
            return version.Trim();
        }

        private static int freePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void waitForPort(int port)
        {
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", port);
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
