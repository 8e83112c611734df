/*
 * Turns a web publishing server's stored settings into a ready-to-use publishing engine for its
 * protocol. GetConfiguredPublishingEngine first picks the engine class and hands it the event
 * sink. A second switch on the same protocol then builds the matching configuration object and
 * passes it to the engine's Configure. FTP and FTP over SSL share one engine class and differ only
 * in the TLS settings added to the configuration. Both switches must list the same protocols,
 * because a value missing from either one throws ArgumentOutOfRangeException.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using SyvaZa.Runtime.Configuration;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using SyvaZa.Runtime.Protocols.ExternalProtocol;
using SyvaZa.Runtime.Protocols.FileProtocol;
using SyvaZa.Runtime.Protocols.FtpProtocol;
using SyvaZa.Runtime.Protocols.ProducerHostingProtocol;
using SyvaZa.Runtime.Protocols.SftpProtocol;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
    public class PublishingEngineConfigFactory
    {
        private readonly IPublishingEventSink _eventSink;

        /// <summary>
        /// Every setting read by the Get...Configuration methods comes from this server, read at
        /// the moment an engine is requested.
        /// </summary>
        private readonly WebPublishingServer _publishingServer;

        public PublishingEngineConfigFactory(WebPublishingServer publishingServer, IPublishingEventSink eventSink)
        {
            _publishingServer = publishingServer;
            _eventSink = eventSink;
        }

        /// <summary>
        /// Returns an engine that is already configured, so callers never need to call Configure
        /// themselves.
        /// </summary>
        public BasePublishingEngine GetConfiguredPublishingEngine()
        {
            BasePublishingEngine result;
            switch (_publishingServer.WebPublishingProtocol)
            {
                case WebPublishingProtocolType.FTP:
                    result = new FtpEngine(_eventSink);
                    break;
                // FTP over SSL reuses the plain FTP engine; what sets it apart is the TlsSettings
                // that GetFtpsslConfiguration adds.
                case WebPublishingProtocolType.FTPSSL:
                    result = new FtpEngine(_eventSink);
                    break;
                case WebPublishingProtocolType.SFTP:
                    result = new SftpEngine(_eventSink);
                    break;
                case WebPublishingProtocolType.FileCopy:
                    result = new FileEngine(_eventSink);
                    break;
                case WebPublishingProtocolType.ExternalApplication:
                    result = new ExternalEngine(_eventSink);
                    break;
                case WebPublishingProtocolType.ProducerHosting:
                    result = new ProducerHostingEngine(_eventSink);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // The configuration is applied before returning, and any failure while building it
            // propagates to the caller instead of yielding an unconfigured engine.
            ApplyWebPublishingServerConfigToPublishingEngine(result);
            return result;
        }

        private void ApplyWebPublishingServerConfigToPublishingEngine(BasePublishingEngine publishingEngine)
        {
            BasePublishingConfiguration config;
            switch (_publishingServer.WebPublishingProtocol)
            {
                case WebPublishingProtocolType.FTP:
                    config = GetFtpConfiguration();
                    break;
                case WebPublishingProtocolType.FTPSSL:
                    config = GetFtpsslConfiguration();
                    break;
                case WebPublishingProtocolType.SFTP:
                    config = GetSftpConfiguration();
                    break;
                case WebPublishingProtocolType.FileCopy:
                    config = GetFileCopyConfiguration();
                    break;
                case WebPublishingProtocolType.ExternalApplication:
                    config = GetExternalConfiguration();
                    break;
                case WebPublishingProtocolType.ProducerHosting:
                    config = GetProducerHostingConfiguration();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            publishingEngine.Configure(config);
        }

        /// <summary>
        /// Without a user name the configuration keeps its defaults. With one, impersonation is
        /// turned on and the credentials, domain and server folder are copied over together.
        /// </summary>
        private FileConfiguration GetFileCopyConfiguration()
        {
            FileConfiguration result;
            var fileEngine = new FileConfiguration();
            result = fileEngine;
            // A null or empty UserName skips the whole block, so Password, Domain and ServerFolder
            // are ignored in that case.
            if (!string.IsNullOrEmpty(_publishingServer.UserName))
            {
                result.UseImpersonation = true;
                result.UserName = _publishingServer.UserName;
                result.Password = _publishingServer.Password;
                result.DomainName = _publishingServer.Domain;
                result.RemoteName = _publishingServer.ServerFolder;
            }
            return result;
        }

        private ExternalConfiguration GetExternalConfiguration()
        {
            var result = new ExternalConfiguration();
            // Each entry fills the slot for its command type. A later entry of the same type
            // replaces an earlier one, and types with no entry leave their slot as the new
            // configuration has it.
            foreach (ExternalProcessStartConfigurationExt externalCommandInfo in _publishingServer.ExternalProcessStartConfigurations)
            {
                switch (externalCommandInfo.CommandType)
                {
                    case ExternalProcessCommandType.SendFileCommand:
                        result.SendFileCommand = externalCommandInfo;
                        continue;
                    case ExternalProcessCommandType.SendFolderCommand:
                        result.SendFolderCommand = externalCommandInfo;
                        continue;
                    case ExternalProcessCommandType.RemoveFileCommand:
                        result.RemoveFileCommand = externalCommandInfo;
                        continue;
                    case ExternalProcessCommandType.RemoveFolderCommand:
                        result.RemoveFolderCommand = externalCommandInfo;
                        continue;
                    default:
                        // An unrecognised command type aborts building the whole configuration
                        // rather than skipping that entry.
                        throw new ArgumentOutOfRangeException();
                }
            }
            return result;
        }

        private ProducerHostingConfiguration GetProducerHostingConfiguration()
        {
            var producerHostingEngine = new ProducerHostingConfiguration();
            var result = producerHostingEngine;
            // Credentials come from ProducerHostingSettings, not from the server's own UserName
            // and Password fields.
            result.ProducerUserEMailAddress = _publishingServer.ProducerHostingSettings.UserName;
            result.ProducerUserPassword = _publishingServer.ProducerHostingSettings.Password;
            result.Proxy = _publishingServer.ProducerHostingSettings.WebProxy;
            // The service address and API key are fixed literals; they are not taken from the
            // server settings.
            result.ServerWebServiceUri = "http://hostingupload.example/12.0/HostingCommunicationService.asmx";
            result.ApiKey = "YOUR_API_KEY";
            result.Expect100Continue = _publishingServer.ProducerHostingSettings.Expect100Continue;
            return result;
        }

        private SftpConfiguration GetSftpConfiguration()
        {
            SftpConfiguration result;
            var sftpEngine = new SftpConfiguration();
            sftpEngine.ServerName = _publishingServer.ServerName;
            sftpEngine.Port = _publishingServer.Port;
            sftpEngine.UserName = _publishingServer.UserName;
            sftpEngine.Password = _publishingServer.Password;
            sftpEngine.SftpSshSettings = _publishingServer.SftpSshSettings;
            result = sftpEngine;
            // The key file path is resolved through the project's CompletePaths before the private
            // key is built from it and the passphrase. The resolved path is also written back into
            // the settings.
            if (!string.IsNullOrEmpty(_publishingServer.SftpSshSettings.KeyFilePath))
            {
                var keyFilePath = _publishingServer.WebProject.CompletePaths(result.SftpSshSettings.KeyFilePath);
                result.SftpSshSettings.KeyFilePath = keyFilePath;
                result.SshPrivateKey = new ZetaSshPrivateKey(keyFilePath, result.SftpSshSettings.KeyFilePassphrase);
            }
            // The proxy is copied only when UseProxy is set; otherwise Proxy stays as the new
            // configuration has it.
            if (_publishingServer.UseProxy)
            {
                result.Proxy = _publishingServer.Proxy;
            }
            return result;
        }

        /// <summary>
        /// Builds the full FTP configuration first, then adds TLS settings. Unlike the SFTP case,
        /// the key file path goes through CompletePaths even when it is empty.
        /// </summary>
        private FtpConfiguration GetFtpsslConfiguration()
        {
            var result = GetFtpConfiguration();
            result.TlsSettings = _publishingServer.TlsSettings;
            result.TlsSettings.KeyFilePath = _publishingServer.WebProject.CompletePaths(result.TlsSettings.KeyFilePath);
            return result;
        }

        private FtpConfiguration GetFtpConfiguration()
        {
            FtpConfiguration result;
            var ftpEngine = new FtpConfiguration();
            ftpEngine.ServerName = _publishingServer.ServerName;
            ftpEngine.Port = _publishingServer.Port;
            ftpEngine.UserName = _publishingServer.UserName;
            ftpEngine.Password = _publishingServer.Password;
            ftpEngine.PassiveMode = _publishingServer.PassiveMode;
            // The server's MaxTransferRate maps onto the engine's MaxUploadSpeed.
            ftpEngine.MaxUploadSpeed = _publishingServer.MaxTransferRate;
            ftpEngine.UseCompression = _publishingServer.UseCompression;
            ftpEngine.EnableImproperDataCloseWorkaround = _publishingServer.EnableImproperDataCloseWorkaround;
            ftpEngine.AlternativeDirectoryDetection = _publishingServer.AlternativeDirectoryDetection;
            result = ftpEngine;
            if (_publishingServer.UseProxy)
            {
                result.Proxy = _publishingServer.Proxy;
            }
            return result;
        }
    }
}
