using System;
using System.IO;
using HostingServer;
using PhpFileTransferServer;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.ExternalProtocol;
using SyvaZa.Runtime.Protocols.FileProtocol;
using SyvaZa.Runtime.Protocols.PhpFileTransferProtocol;
using SyvaZa.Runtime.Protocols.ProducerHostingProtocol;
using Xunit;

namespace NorvoFen.Tests.Publishing
{
    /// <summary>
    /// Copying to a local folder, running an external program, and uploading through the hosting
    /// service and the PHP script (their stand-ins run in-process on 127.0.0.1).
    /// </summary>
    public class LocalAndWebEngineTests : IDisposable
    {
        private readonly string _folderPath = Path.Combine(Path.GetTempPath(), "publishing-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folderPath)) Directory.Delete(_folderPath, true);
        }

        /// <summary>
        /// Configured as for a share with its own account: under Mono the folder is used as it is.
        /// </summary>
        [Fact]
        public void FileEngineCopiesToALocalFolder()
        {
            string target = Path.Combine(_folderPath, "www", "site");
            var sink = new RecordingSink();
            var engine = new FileEngine(sink);
            engine.Configure(new FileConfiguration
            {
                ServerFolder = target, UseImpersonation = true, RemoteName = target, UserName = "publisher", Password = "secret"
            });
            PublishingRoundTrip.Run(engine, target, target, RoundTrip.All, sink: sink);
        }

        private static ExternalProcessStartConfiguration shell(string command) => new ExternalProcessStartConfiguration
        {
            ProgramFilePath = "/bin/sh",
            ProgramArguments = "-c \"" + command + "\"",
            InitialWindowState = WindowState.Hidden
        };

        [Fact]
        public void ExternalEngineRunsTheCommandsWithFilledPlaceholders()
        {
            string target = Path.Combine(_folderPath, "www", "site");
            var engine = new ExternalEngine(null);
            engine.Configure(new ExternalConfiguration
            {
                SendFileCommand = shell("mkdir -p '{DestinationFolderName}' && cp '{SourceFilePath}' '{DestinationFilePath}'"),
                RemoveFileCommand = shell("rm '{DestinationFolderName}/{DestinationFileName}'"),
                RemoveFolderCommand = shell("rm -r '{DestinationFolderName}'")
            });
            PublishingRoundTrip.Run(engine, target, target, RoundTrip.Remove);
        }

        [Fact]
        public void ExternalEngineReportsAFailingCommand()
        {
            var engine = new ExternalEngine(null);
            engine.Configure(new ExternalConfiguration { RemoveFileCommand = shell("echo 'cannot remove {DestinationFileName}'; exit 3") });
            engine.Open(new OpenInformation());
            var information = new RemoveFileInformation();
            information.RemoteFilePaths.Add("/www/index.html");
            var exception = Assert.Throws<PublishingException>(() => engine.RemoveFile(information));
            Assert.Equal("Error removing file: /www/index.html.", exception.Message);
            Assert.Equal(3, exception.Data["Exit code"]);
            Assert.Contains("cannot remove index.html", (string)exception.Data["Recorded output"]);
        }

        // The command fills the error pipe (more than 64 KB) before it closes standard output.
        [Fact]
        public void ExternalEngineReadsALongErrorOutputWithoutHanging()
        {
            var engine = new ExternalEngine(null);
            engine.Configure(new ExternalConfiguration { RemoveFileCommand = shell("yes failed | head -n 20000 >&2; exit 3") });
            engine.Open(new OpenInformation());
            var information = new RemoveFileInformation();
            information.RemoteFilePaths.Add("/www/index.html");
            var exception = Assert.Throws<AggregateException>(() =>
                System.Threading.Tasks.Task.Run(() => engine.RemoveFile(information)).Wait(TimeSpan.FromSeconds(30)));
            Assert.Contains("failed", (string)exception.InnerException.Data["Recorded output"]);
        }

        [Fact]
        public void ProducerHostingEngineUploadsThroughTheHostingService()
        {
            using (var service = new HostingService(Path.Combine(_folderPath, "hosting")))
            {
                var sink = new RecordingSink();
                var engine = new ProducerHostingEngine(sink);
                engine.Configure(new ProducerHostingConfiguration
                {
                    ApiKey = "key",
                    ProducerUserEMailAddress = "user@example.com",
                    ProducerUserPassword = "password",
                    ServerWebServiceUri = service.ServiceUri.ToString()
                });
                PublishingRoundTrip.Run(engine, "site", Path.Combine(service.RootFolderPath, "site"),
                    RoundTrip.Exists | RoundTrip.Download | RoundTrip.Remove, sendFolder: true, sink: sink, downloadsKeepRemotePath: true);
            }
        }

        [Fact]
        public void PhpFileTransferEngineUploadsThroughTheScript()
        {
            using (var service = new PhpFileTransferService(Path.Combine(_folderPath, "webroot"), "script-key"))
            {
                var sink = new RecordingSink();
                var engine = new PhpFileTransferEngine(sink);
                engine.Configure(new PhpFileTransferConfiguration { ApiKey = "script-key", ServerWebServiceUri = service.ScriptUri.ToString() });
                PublishingRoundTrip.Run(engine, "site", Path.Combine(service.RootFolderPath, "site"),
                    RoundTrip.Exists | RoundTrip.Download | RoundTrip.Remove, sendFolder: true, sink: sink, downloadsKeepRemotePath: true);
            }
        }
    }
}
