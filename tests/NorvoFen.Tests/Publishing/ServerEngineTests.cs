using System;
using System.IO;
using SyvaZa.Runtime.Configuration;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.FtpProtocol;
using SyvaZa.Runtime.Protocols.ScpProtocol;
using SyvaZa.Runtime.Protocols.SftpProtocol;
using Xunit;

namespace NorvoFen.Tests.Publishing
{
    /// <summary>
    /// FTP, FTPS, SFTP and SCP against the servers that tests/servers/start-ftp-ssh.sh starts on
    /// 127.0.0.1 (same variables, same defaults). A server that is not running fails the test.
    /// </summary>
    public class ServerEngineTests : IDisposable
    {
        internal static readonly string User = setting("NORVOFEN_TEST_USER", "norvofentest");
        internal static readonly string Password = setting("NORVOFEN_TEST_PASSWORD", "Norvofen-Test-1");
        internal static readonly int FtpPort = int.Parse(setting("NORVOFEN_TEST_FTP_PORT", "2121"));
        private static readonly int Tls10FtpPort = int.Parse(setting("NORVOFEN_TEST_FTP_TLS10_PORT", "2122"));
        internal static readonly int SshPort = int.Parse(setting("NORVOFEN_TEST_SSH_PORT", "2222"));
        private static readonly string State = setting("NORVOFEN_TEST_STATE", "/var/lib/norvofen-test");
        internal static readonly string Home = setting("NORVOFEN_TEST_HOME", "/home/" + User);

        /// <summary>
        /// The site's folder in the test user's home; servers see the same absolute path.
        /// </summary>
        private readonly string _site = Path.Combine(Home, "pub-" + Guid.NewGuid().ToString("N"));

        private static string setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

        public void Dispose()
        {
            if (Directory.Exists(_site)) Directory.Delete(_site, true);
        }

        private static FtpConfiguration ftp(string password = null) => new FtpConfiguration
        {
            ServerName = "127.0.0.1", Port = FtpPort, UserName = User, Password = password ?? Password
        };

        [Fact]
        public void FtpUploadsListsDownloadsAndRemovesASite()
        {
            var sink = new RecordingSink();
            var engine = new FtpEngine(sink);
            engine.Configure(ftp());
            PublishingRoundTrip.Run(engine, _site, _site, RoundTrip.All, sink: sink);
        }

        [Fact]
        public void FtpsUploadsAFolderOverExplicitTls()
        {
            var configuration = ftp();
            configuration.TlsSettings = new FtpTlsSettings();
            configuration.PassiveMode = SyvaZa.Runtime.Protocols.Base.PassiveMode.Passive;
            var engine = new FtpEngine(null);
            engine.Configure(configuration);
            PublishingRoundTrip.Run(engine, _site, _site, RoundTrip.All, sendFolder: true);
        }

        [Fact]
        public void FtpsSpeaksTls10OnlyWhenTheSettingsAskForIt()
        {
            var configuration = ftp();
            configuration.Port = Tls10FtpPort;
            configuration.TlsSettings = new FtpTlsSettings();
            using (var byDefault = new FtpEngine(null))
            {
                byDefault.Configure(configuration);
                Assert.ThrowsAny<Exception>(() => byDefault.Open(new OpenInformation()));
            }

            configuration.TlsSettings.TlsVersion = TlsVersion.TLS10;
            using (var chosen = new FtpEngine(null))
            {
                chosen.Configure(configuration);
                chosen.Open(new OpenInformation());
            }
        }

        [Fact]
        public void FtpOpenNamesARefusedLoginAndAnUnknownServer()
        {
            var refused = new FtpEngine(null);
            refused.Configure(ftp("wrong"));
            Assert.Equal("Invalid user name or password.", Assert.Throws<PublishingException>(() => refused.Open(new OpenInformation())).Message);

            var unknown = new FtpEngine(null);
            var configuration = ftp();
            configuration.Port = 1;
            unknown.Configure(configuration);
            Assert.Equal("Unknown server.", Assert.Throws<PublishingException>(() => unknown.Open(new OpenInformation())).Message);
        }

        [Fact]
        public void SftpUploadsChecksAndRemovesASite()
        {
            var sink = new RecordingSink();
            var engine = new SftpEngine(sink);
            engine.Configure(new SftpConfiguration { ServerName = "127.0.0.1", Port = SshPort, UserName = User, Password = Password });
            PublishingRoundTrip.Run(engine, _site, _site, RoundTrip.Exists | RoundTrip.Remove, sink: sink);
        }

        [Fact]
        public void SftpLogsInWithThePrivateKey()
        {
            var engine = new SftpEngine(null);
            engine.Configure(new SftpConfiguration
            {
                ServerName = "127.0.0.1", Port = SshPort, UserName = User,
                SshPrivateKey = new ZetaSshPrivateKey(Path.Combine(State, "id_ed25519"), null)
            });
            PublishingRoundTrip.Run(engine, _site, _site, RoundTrip.Exists);
        }

        [Fact]
        public void ScpUploadsASite()
        {
            var engine = new ScpEngine();
            engine.Configure(new ScpConfiguration { ServerName = "127.0.0.1", Port = SshPort, UserName = User, Password = Password });
            PublishingRoundTrip.Run(engine, _site, _site, RoundTrip.UploadOnly);
        }
    }
}
