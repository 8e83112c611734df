/*
 * Builds a publishing engine for a WebPublishingServer's protocol and configures it from that
 * server's settings. GetConfiguredPublishingEngine picks the engine class by protocol.
 * ApplyWebPublishingServerConfigToPublishingEngine then switches on the same protocol, builds the
 * matching configuration object through one of the Get…Configuration helpers, and passes it to
 * Configure. The two switches must stay in step: a protocol handled in one but not the other ends
 * in ArgumentOutOfRangeException.
 */
using System;
using System.Configuration;
using SyvaZa.Runtime.Configuration;
using SyvaZa.Runtime.Protocols.Base;
using SyvaZa.Runtime.Protocols.FileProtocol;
using SyvaZa.Runtime.Protocols.FtpProtocol;
using SyvaZa.Runtime.Protocols.SftpProtocol;
using SyvaZa.Runtime.Protocols.ProducerHostingProtocol;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using SyvaZa.Runtime.Main;

namespace NorvoFen.RuntimeBusinessLogic.Publishing;

public sealed class PublishingEngineConfigFactory
{
    private WebPublishingServer publishingServer;
    /// <summary>
    /// Handed to every engine created here; ConnectionTestController passes null, so engines built
    /// for connection tests get no sink.
    /// </summary>
    private IPublishingEventSink eventSink;

    public PublishingEngineConfigFactory(WebPublishingServer publishingServer, IWwwAddressHolder wwwAddressHolder, IPublishingEventSink eventSink)
    {
        this.publishingServer = publishingServer;
        this.eventSink = eventSink;
    }

    /// <exception cref="System.ArgumentOutOfRangeException"></exception>
    public BasePublishingEngine GetConfiguredPublishingEngine()
    {
        BasePublishingEngine publishingEngineRet;
        switch (this.publishingServer.WebPublishingProtocol)
        {
            // FTP and FTPS share FtpEngine; they differ only in the configuration, where
            // GetFtpsslConfiguration adds the TLS settings.
            case WebPublishingProtocolType.Ftp:
                publishingEngineRet = new FtpEngine(this.eventSink);
                break;
            case WebPublishingProtocolType.Ftpssl:
                publishingEngineRet = new FtpEngine(this.eventSink);
                break;
            case WebPublishingProtocolType.Sftp:
                publishingEngineRet = new SftpEngine(this.eventSink);
                break;
            case WebPublishingProtocolType.FileCopy:
                publishingEngineRet = new FileEngine(this.eventSink);
                break;
            case WebPublishingProtocolType.ProducerHosting:
                publishingEngineRet = new ProducerHostingEngine(this.eventSink);
                break;
            default:
                // Reached for any protocol value without an engine, before any configuration is
                // built.
                throw new ArgumentOutOfRangeException();
        }

        // Configuration is applied before returning, so callers receive an engine that is ready to
        // open.
        this.ApplyWebPublishingServerConfigToPublishingEngine(
            publishingEngineRet);

        return publishingEngineRet;
    }

    /// <exception cref="System.ArgumentOutOfRangeException"></exception>
    private void ApplyWebPublishingServerConfigToPublishingEngine(BasePublishingEngine publishingEngine)
    {
        BasePublishingConfiguration publishingEngineConfig;
        switch (this.publishingServer.WebPublishingProtocol)
        {
            case WebPublishingProtocolType.Ftp:
                publishingEngineConfig = GetFtpConfiguration();
                break;
            case WebPublishingProtocolType.Ftpssl:
                publishingEngineConfig = GetFtpsslConfiguration();
                break;
            case WebPublishingProtocolType.Sftp:
                publishingEngineConfig = GetSftpConfiguration();
                break;
            case WebPublishingProtocolType.FileCopy:
                publishingEngineConfig = GetFileCopyConfiguration();
                break;
            case WebPublishingProtocolType.ProducerHosting:
                publishingEngineConfig = GetProducerHostingConfiguration();
                break;
            default:
                // Unlike the engine switch, this reports the parameter name and the offending
                // protocol value.
                throw new ArgumentOutOfRangeException(
                    nameof(this.publishingServer.WebPublishingProtocol),
                    this.publishingServer.WebPublishingProtocol,
                    null);
        }

        publishingEngine.Configure(publishingEngineConfig);
    }

    /// <summary>
    /// Impersonation is switched on only when a user name is present. Example: with UserName empty,
    /// no credentials and no RemoteName are copied, and only ServerFolder is set.
    /// </summary>
    private FileConfiguration GetFileCopyConfiguration()
    {
        var publishingEngineConfig = new FileConfiguration();

        if (!String.IsNullOrEmpty(this.publishingServer.UserName))
        {
            publishingEngineConfig.UseImpersonation = true;
            publishingEngineConfig.UserName = this.publishingServer.UserName;
            publishingEngineConfig.Password = this.publishingServer.Password;
            publishingEngineConfig.DomainName = this.publishingServer.Domain;

            // With impersonation, the server folder also serves as the remote name used for the
            // authenticated connection.
            publishingEngineConfig.RemoteName = this.publishingServer.ServerFolder;
        }
        publishingEngineConfig.ServerFolder = this.publishingServer.ServerFolder;
        return publishingEngineConfig;
    }

    private ProducerHostingConfiguration GetProducerHostingConfiguration()
    {
        // A non-empty alternativeHostingWebServiceUrl app setting replaces the built-in hosting
        // upload URI.
        var alternative = ConfigurationManager.AppSettings["alternativeHostingWebServiceUrl"];
        return new ProducerHostingConfiguration()
        {
            ProducerUserEMailAddress = this.publishingServer.ProducerHostingSettings.UserName,
            ProducerUserPassword = this.publishingServer.ProducerHostingSettings.Password,
            Proxy = this.publishingServer.ProducerHostingSettings.WebProxy,
            ServerWebServiceUri = string.IsNullOrEmpty(alternative) ? "https://hostingupload.example/17.2/v1.0/hosting-communication/" : alternative,
            ApiKey = "YOUR_API_KEY",
            Expect100Continue = this.publishingServer.ProducerHostingSettings.Expect100Continue
        };
    }

    /// <summary>
    /// Copies the connection and SSH settings, then attaches a private key depending on where the
    /// key is stored.
    /// </summary>
    private SftpConfiguration GetSftpConfiguration()
    {
        var sftpConfig = new SftpConfiguration()
        {
            ServerName = this.publishingServer.ServerName,
            Port = this.publishingServer.Port,
            UserName = this.publishingServer.UserName,
            Password = this.publishingServer.Password,
            SftpSshSettings = this.publishingServer.SftpSshSettings,
        };

        // Inline builds the key from its stored content and OnDisk from its file path, both with
        // the passphrase; None leaves SshPrivateKey unset, and any other kind throws.
        switch(this.publishingServer.SftpSshSettings.CertificateStorage())
        {
            case SftpCertStorageKind.Inline:
                {
                    sftpConfig.SshPrivateKey = new ZetaSshPrivateKey(
                        this.publishingServer.SftpSshSettings.KeyFileContent,
                        this.publishingServer.SftpSshSettings.KeyFilePassphrase);
                    break;
                }

            case SftpCertStorageKind.OnDisk:
                {
                    sftpConfig.SshPrivateKey = new ZetaSshPrivateKey(
                        this.publishingServer.SftpSshSettings.KeyFilePath,
                        this.publishingServer.SftpSshSettings.KeyFilePassphrase);
                    break;
                }

            case SftpCertStorageKind.None:
                {
                    break;
                }
            default: throw new ArgumentOutOfRangeException();
        }

        // The proxy is copied only when UseProxy is set; otherwise the configuration keeps its
        // default proxy.
        if (this.publishingServer.UseProxy)
        {
            sftpConfig.Proxy = this.publishingServer.Proxy;
        }

        return sftpConfig;
    }

    /// <summary>
    /// Starts from the plain FTP configuration and adds only the TLS settings, so every FTP option
    /// also applies to FTPS.
    /// </summary>
    private FtpConfiguration GetFtpsslConfiguration()
    {
        var ftpsslConfig = GetFtpConfiguration();
        ftpsslConfig.TlsSettings = this.publishingServer.TlsSettings;
        ftpsslConfig.TlsSettings.KeyFilePath = ftpsslConfig.TlsSettings.KeyFilePath;
        return ftpsslConfig;
    }

    /// <summary>
    /// Maps the server's FTP options one to one onto the engine configuration.
    /// </summary>
    private FtpConfiguration GetFtpConfiguration()
    {
        var ftpConfig = new FtpConfiguration()
        {
            ServerName = this.publishingServer.ServerName,
            Port = this.publishingServer.Port,
            UserName = this.publishingServer.UserName,
            Password = this.publishingServer.Password,
            PassiveMode = this.publishingServer.PassiveMode,
            MaxUploadSpeed = this.publishingServer.MaxTransferRate,
            UseCompression = this.publishingServer.UseCompression,
            // Workaround for some errors when finishing upload at random servers.
            // Must be used when using OpcodeOnly (calling DataClose() / Abort())
            // and can be used if not using it normally.
            EnableImproperDataCloseWorkaround = this.publishingServer.EnableImproperDataCloseWorkaround,
            // Allows finding out if current folder (or an empty string) or a folder ""/""
            // does actually exist (instead of just returning false for that “folder”).
            AlternativeDirectoryDetection = this.publishingServer.AlternativeDirectoryDetection,
        };

        if (this.publishingServer.UseProxy)
        {
            // As with SFTP, the proxy is taken over only when UseProxy is set.
            ftpConfig.Proxy = this.publishingServer.Proxy;
        }

        return ftpConfig;
    }
}
