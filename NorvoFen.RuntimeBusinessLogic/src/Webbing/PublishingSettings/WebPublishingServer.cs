/*
 * Holds one publishing server's connection settings for a web project, and moves them between
 * memory, the project's XML and copies of itself. Load reads attributes plus optional
 * producerHostingSettings, tlssettings and sftpsshsettings child elements from a node. Store
 * writes the same data back, but only while the owning project is writable. CopyFrom and Clone
 * copy every setting. Passwords stay encrypted in the fields and are decrypted only when Password
 * or ProxyPassword is read. The port follows the chosen protocol until a port is set, loaded or
 * copied, and the visual name is rebuilt on every load and store.
 */
using System;
using System.Diagnostics;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using SyvaZa.Runtime.Protocols.Base;
using SyvaZa.Runtime.Proxy;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings
{
    /// <summary>
    /// Represents an ftp, sftp or other publishing server
    /// </summary>
    [DebuggerDisplay("ID = {_id}, type = {_webPublishingProtocolType}, name = {VisualName}")]
    public sealed class WebPublishingServer : WebEntityBase
    {
        /// <summary>
        /// No property exposes this: Load reads it, Store writes it back and CopyFrom copies it, so
        /// it passes through a round trip unchanged.
        /// </summary>
        private string _additionalConfigurationSettings;
        /// <summary>
        /// Like the additional configuration text, this flag is only loaded, stored and copied by
        /// this class.
        /// </summary>
        private bool _advancedSettingsConfigured;
        private bool
            _alternativeDirectoryDetection;

        private string _domain;
        private bool _enableImproperDataCloseWorkaround;
        private bool _ignorePassiveModeAddress;
        private bool _extendedPassiveMode;
        private bool _connectPassiveLater;
        private bool _forceExtendedDataChannelCommand;
        private bool _pauseBeforeUploadClose;

        #region Declarations

        /// <summary>
        /// Starts true, and the Load call for its attribute also passes true as its extra argument.
        /// </summary>
        private bool
            _enableBrokenShutdownWorkaround = true;

        /// <summary>
        /// Holds the password only in the form StringHelper.EncryptString returns. Store writes
        /// this text unchanged to the password attribute, and Load reads it back into this field
        /// the same way.
        /// </summary>
        private string _encryptedPassword;
        private string _encryptedProxyPassword;
        /// <summary>
        /// Set once a port has been chosen through the Port setter, Load or CopyFrom. While it is
        /// false, assigning WebPublishingProtocol replaces the port with that protocol's default.
        /// </summary>
        private bool _everPortSet;
        /// <summary>
        /// Zero or below means no ID yet. IsEmpty reports this state, and the constructor and Load
        /// then replace it through AutoGenerateID.
        /// </summary>
        private int _id;

        /// <summary>
        /// Starts true, and Load passes true alongside the ignoreSftpCloseErrors attribute as well.
        /// </summary>
        private bool
            _ignoreSftpCloseErrors = true;

        private int _maxTransferRate;
        private PassiveMode _passiveMode;

        /// <summary>
        /// The constructor starts this at 21. Protocol changes set 21, 22 or 0 as long as
        /// _everPortSet is still false.
        /// </summary>
        private int _port;

        private ProducerHostingSettingsExt
            _producerHostingSettings;

        private string _proxyName;
        private int _proxyPort;
        private ProxyType _proxyType;
        private string _proxyUserName;
        /// <summary>
        /// Only loaded, stored and copied here; no property reads or writes it.
        /// </summary>
        private string _remarks;
        /// <summary>
        /// Raw folder as set or loaded; the ServerFolder getter adds the trailing slash on each
        /// read.
        /// </summary>
        private string _serverFolder;
        private string _serverName;

        private SftpSshSettingsExt
            _sftpSshSettings;

        private FtpTlsSettingsExt _tlsSettings;
        private bool _useCompression;
        private bool _disableSftp4;
        private bool _enableRedundantCreateTimeWorkaround;
        private bool _useProxy;
        private string _userName;
        /// <summary>
        /// Regenerated on demand by the VisualName getter and unconditionally by Load and Store.
        /// </summary>
        private string _visualName;
        /// <summary>
        /// Only loaded, stored and copied in this class; no property exposes it.
        /// </summary>
        private bool _wantPublishAssets;

        /// <summary>
        /// This initial value is a field initialiser, so the protocol setter's port defaults are
        /// not applied to it.
        /// </summary>
        private WebPublishingProtocolType _webPublishingProtocolType =
            WebPublishingProtocolType.Sftp;

        #endregion

        public WebPublishingServer(WebProject project) : base(project)
        {
            // Keeps an existing positive ID. Clone relies on the later CopyFrom call to overwrite
            // the ID generated here with the source's ID.
            if (_id <= 0)
            {
                AutoGenerateID();
            }

            _serverFolder = "/";
            // Setting the field directly leaves _everPortSet false. The first protocol assignment
            // therefore still installs that protocol's default, for example 22 for Sftp.
            _port = 21;
            _passiveMode = PassiveMode.Automatic;
        }

        /// <summary>
        /// Empty means the ID is zero or negative, the same test the constructor and Load use
        /// before generating one.
        /// </summary>
        public override bool IsEmpty => _id <= 0;

        public int ID => _id;

        /// <summary>
        /// The name that is shown to the user in data tree and dialogs containing several publishing servers
        /// </summary>
        public string VisualName
        {
            // The getter is private, so outside code can only set this value; ToString is how the
            // name is read from outside. An empty name is rebuilt on first read.
            private get
            {
                if (string.IsNullOrEmpty(_visualName))
                {
                    autoGenerateVisualName();
                }

                return _visualName;
            }

            // A value set here lasts only until the next Load or Store, because both call
            // autoGenerateVisualName without checking for an existing name.
            set => _visualName = value;
        }

        public string ServerName
        {
            get => _serverName;

            set => _serverName = value;
        }

        public string ServerFolder
        {
            // Returns the normalised folder while the field keeps the raw value. Store writes the
            // normalised form, because it reads through this getter.
            get => ensureEndSlash(_serverFolder);

            set => _serverFolder = value;
        }

        private string ensureEndSlash(
            string folder
        )
        {
            // File copy targets are returned untouched, so they can be empty or null and get no
            // slash added.
            if (_webPublishingProtocolType == WebPublishingProtocolType.FileCopy)
            {
                return folder;
            }

            // Trims whitespace and every trailing slash before adding one: " /www// " gives
            // "/www/", "/" stays "/", and null, empty or blank input gives "/".
            return !string.IsNullOrEmpty(folder)
                ? folder.Trim().TrimEnd('/') + "/"
                : "/";
        }

        public string UserName
        {
            get => _userName;

            set => _userName = value;
        }

        public int Port
        {
            get => _port;

            set
            {
                _port = value;
                // Marks the port as chosen, so later protocol changes keep it even when the value
                // equals a protocol default.
                _everPortSet = true;
            }
        }



        public PassiveMode PassiveMode
        {
            get =>
                _passiveMode;

            set =>
                _passiveMode = value;
        }

        public bool UseProxy
        {
            get => _useProxy;

            set => _useProxy = value;
        }

        /// <summary>
        /// Proxy to use (if enabled) // or null
        /// </summary>
        public PublishingProxy Proxy
        {
            get
            {
                // Callers get null whenever the proxy is switched off, its type is None or it has
                // no host name.
                if (
                    !_useProxy ||
                    _proxyType == ProxyType.None ||
                    string.IsNullOrEmpty(_proxyName)
                )
                {
                    return null;
                }

                // A new object is built on every read, with the proxy password decrypted at that
                // moment; if decryption fails, its Password is null.
                PublishingProxy result =
                    new()
                    {
                        Host = _proxyName,
                        Port = _proxyPort,
                        Type = _proxyType,
                        UserName = _proxyUserName,
                        Password = ProxyPassword
                    };

                return result;
            }
        }

        public ProxyType ProxyType
        {
            get => _proxyType;

            set => _proxyType = value;
        }

        public string ProxyName
        {
            get => _proxyName;

            set => _proxyName = value;
        }

        public int ProxyPort
        {
            get => _proxyPort;

            set => _proxyPort = value;
        }

        public string ProxyUserName
        {
            get => _proxyUserName;

            set => _proxyUserName = value;
        }

        public string Password
        {
            get
            {
                // Empty stored text reads back as an empty string, which differs from the null
                // returned after a failed decryption.
                if (string.IsNullOrEmpty(_encryptedPassword))
                {
                    return string.Empty;
                }

                try
                {
                    return StringHelper.DecryptString(
                        _encryptedPassword,
                        false
                    );
                }
                catch (
                    System.Security.Cryptography.CryptographicException cr
                )
                {
                    // A CryptographicException during decryption is logged as a warning and not
                    // rethrown.
                    LogAndTraceHelper.LogWarn(
                        cr,
                        "Ignoring CryptographicException while decrypting publishing server's password."
                    );
                    // Callers can therefore receive the plain password, an empty string, or null.
                    return null;
                }
            }

            set
            {
                // Null and empty both store an empty string, so a later read yields string.Empty
                // rather than null.
                if (string.IsNullOrEmpty(
                        value
                    ))
                {
                    _encryptedPassword = string.Empty;
                }
                else
                {
                    // Only the encrypted text is kept in the object; the plain value is not stored
                    // anywhere here.
                    _encryptedPassword =
                        StringHelper.EncryptString(
                            value
                        );
                }
            }
        }

        public string ProxyPassword
        {
            get
            {
                // Same rules as Password: empty stored text reads back as an empty string.
                if (string.IsNullOrEmpty(_encryptedProxyPassword))
                {
                    return string.Empty;
                }

                try
                {
                    return StringHelper.DecryptString(
                        _encryptedProxyPassword,
                        false
                    );
                }
                catch (
                    System.Security.Cryptography.CryptographicException cr
                )
                {
                    // Decryption failure is logged and yields null, which the Proxy getter passes
                    // on as the proxy's password.
                    LogAndTraceHelper.LogWarn(
                        cr,
                        "Ignoring CryptographicException while decrypting user's password."
                    );
                    return null;
                }
            }

            set
            {
                if (string.IsNullOrEmpty(
                        value
                    ))
                {
                    // Null or empty clears the stored encrypted text.
                    _encryptedProxyPassword = string.Empty;
                }
                else
                {
                    _encryptedProxyPassword =
                        StringHelper.EncryptString(
                            value
                        );
                }
            }
        }

        public int MaxTransferRate
        {
            get => _maxTransferRate;

            set => _maxTransferRate = value;
        }

        public bool UseCompression
        {
            get => _useCompression;

            set => _useCompression = value;
        }

        public bool DisableSftp4
        {
            get =>
                _disableSftp4;

            set =>
                _disableSftp4 = value;
        }

        public bool IgnoreSftpCloseErrors
        {
            get =>
                _ignoreSftpCloseErrors;

            set =>
                _ignoreSftpCloseErrors = value;
        }

        public bool EnableRedundantCreateTimeWorkaround
        {
            get =>
                _enableRedundantCreateTimeWorkaround;

            set =>
                _enableRedundantCreateTimeWorkaround = value;
        }

        public WebPublishingProtocolType WebPublishingProtocol
        {
            get => _webPublishingProtocolType;

            set
            {
                // Protocol defaults apply only while no port has been chosen. After Port is set,
                // or Load or CopyFrom has run, both the port and the folder stay as they are.
                if (
                    !_everPortSet
                )
                {
                    // Example: on a new server, switching to Ftp or Ftpssl gives port 21, Sftp
                    // gives 22, and FileCopy or ProducerHosting give 0.
                    switch (value)
                    {
                        case WebPublishingProtocolType.Ftp:
                            _port = 21;
                            break;

                        case WebPublishingProtocolType.Ftpssl:
                            _port = 21;
                            break;

                        case WebPublishingProtocolType.Sftp:
                            _port = 22;
                            break;

                        case WebPublishingProtocolType.FileCopy:
                            _port = 0;
                            // File copy also clears the folder, and ServerFolder then returns it
                            // as empty because ensureEndSlash leaves file copy folders alone.
                            _serverFolder = string.Empty;
                            break;

                        case
                            WebPublishingProtocolType.ProducerHosting:
                            _port = 0;
                            break;

                        // An unlisted value throws before the protocol field is written, leaving
                        // the server unchanged. Once the port has been chosen, this switch is
                        // skipped and any value is stored.
                        default:
                            throw new
                                ArgumentOutOfRangeException();
                    }
                }

                _webPublishingProtocolType = value;
            }
        }

        /// <summary>
        /// Unlike the other settings, this is an auto-property; Load and Store convert it to and
        /// from an integer attribute.
        /// </summary>
        public WebPublishingProtocolUploadBlockStyle UploadBlockStyle { get; set; }

        public bool EnableImproperDataCloseWorkaround
        {
            get => _enableImproperDataCloseWorkaround;

            set => _enableImproperDataCloseWorkaround = value;
        }

        public bool IgnorePassiveModeAddress
        {
            get =>
                _ignorePassiveModeAddress;

            set =>
                _ignorePassiveModeAddress = value;
        }

        public bool ExtendedPassiveMode
        {
            get => _extendedPassiveMode;

            set => _extendedPassiveMode = value;
        }

        public bool ConnectPassiveLater
        {
            get => _connectPassiveLater;

            set => _connectPassiveLater = value;
        }

        public bool ForceExtendedDataChannelCommand
        {
            get =>
                _forceExtendedDataChannelCommand;

            set =>
                _forceExtendedDataChannelCommand = value;
        }

        public bool PauseBeforeUploadClose
        {
            get =>
                _pauseBeforeUploadClose;

            set =>
                _pauseBeforeUploadClose = value;
        }

        public bool EnableBrokenShutdownWorkaround
        {
            get =>
                _enableBrokenShutdownWorkaround;

            set =>
                _enableBrokenShutdownWorkaround = value;
        }

        public bool AlternativeDirectoryDetection
        {
            get => _alternativeDirectoryDetection;

            set => _alternativeDirectoryDetection = value;
        }

        public FtpTlsSettingsExt TlsSettings
        {
            // Reading creates an empty settings object on demand. Store skips only null settings,
            // so from then on it writes a tlssettings element.
            get => _tlsSettings ??= new FtpTlsSettingsExt();

            set => _tlsSettings = value;
        }

        public SftpSshSettingsExt
            SftpSshSettings
        {
            // Uses the same on-demand creation as TlsSettings; once created, the object is written
            // by Store as an sftpsshsettings element.
            get =>
                _sftpSshSettings ??=
                    new SftpSshSettingsExt();
            set =>
                _sftpSshSettings = value;
        }





        public ProducerHostingSettingsExt ProducerHostingSettings
        {
            // Created with the owning project. autoGenerateVisualName reads this property for
            // ProducerHosting servers, so naming such a server creates the object if it was
            // missing.
            get =>
                _producerHostingSettings ??=
                    new
                        ProducerHostingSettingsExt(
                            WebProject
                        );
            set =>
                _producerHostingSettings = value;
        }

        public string Domain
        {
            get => _domain;

            set => _domain = value;
        }

        /// <summary>
        /// Only ProducerHosting servers can do without a server name; their visual name uses the
        /// producer hosting user name instead.
        /// </summary>
        public bool RequiresServerName => !(_webPublishingProtocolType == WebPublishingProtocolType.ProducerHosting);

        public void AutoGenerateID()
        {
            // Overwrites any existing ID; the constructor and Load call it only when the ID is
            // zero or below.
            _id =
                RandomHelper
                    .GetNextRandomNumberInt();
        }

        private void autoGenerateVisualName()
        {
            // Builds "server name — (protocol description)", using the producer hosting user name
            // in place of the server name for ProducerHosting. A null name concatenates as empty
            // text.
            _visualName =
                _webPublishingProtocolType == WebPublishingProtocolType.ProducerHosting
                    ?
                    ProducerHostingSettings
                        .UserName +
                    " — (" +
                    _webPublishingProtocolType
                        .GetEnumDescription(
                            true
                        ) +
                    ")"
                    :
                    _serverName +
                    " — (" +
                    _webPublishingProtocolType
                        .GetEnumDescription(
                            true
                        ) +
                    ")";

            // Strips spaces, hyphens, tabs and line breaks from both ends. With no server name,
            // the leading space goes but the dash remains, because '—' is a different character
            // from '-'.
            _visualName =
                _visualName.Trim(
                    ' ',
                    '-',
                    '\r',
                    '\n',
                    '\t'
                );
        }

        public override void CopyFrom(
            WebObjectBase source,
            StoreInformation storeInformation
        )
        {
            // Base data is copied first. The rest is copied only when the source is also a
            // WebPublishingServer; otherwise this server keeps its own settings.
            base.CopyFrom(
                source,
                storeInformation
            );

            if (source is WebPublishingServer wpsServer)
            {
                // The ID is copied too, so Clone produces a server with the same ID as its source.
                _id = wpsServer._id;
                _wantPublishAssets =
                    wpsServer
                        ._wantPublishAssets;
                _visualName =
                    wpsServer._visualName;
                _serverName =
                    wpsServer._serverName;
                _serverFolder =
                    wpsServer._serverFolder;
                _userName =
                    wpsServer._userName;
                // Passwords are copied as encrypted text, with no decryption or re-encryption in
                // between.
                _encryptedPassword =
                    wpsServer._encryptedPassword;
                _domain =
                    wpsServer._domain;
                _port = wpsServer._port;
                // Marks the port as chosen, so a later protocol change does not reset the copied
                // port.
                _everPortSet = true;
                _passiveMode =
                    wpsServer._passiveMode;
                _useProxy =
                    wpsServer._useProxy;
                _additionalConfigurationSettings =
                    wpsServer
                        ._additionalConfigurationSettings;
                _proxyType =
                    wpsServer._proxyType;
                _proxyName =
                    wpsServer._proxyName;
                _proxyPort =
                    wpsServer._proxyPort;
                _proxyUserName =
                    wpsServer._proxyUserName;
                _encryptedProxyPassword =
                    wpsServer
                        ._encryptedProxyPassword;
                _remarks =
                    wpsServer._remarks;

                _maxTransferRate =
                    wpsServer._maxTransferRate;
                _useCompression =
                    wpsServer._useCompression;
                _disableSftp4 =
                    wpsServer._disableSftp4;
                _ignoreSftpCloseErrors =
                    wpsServer._ignoreSftpCloseErrors;
                _enableRedundantCreateTimeWorkaround =
                    wpsServer.
                        _enableRedundantCreateTimeWorkaround;
                _advancedSettingsConfigured =
                    wpsServer
                        ._advancedSettingsConfigured;
                _enableImproperDataCloseWorkaround =
                    wpsServer
                        ._enableImproperDataCloseWorkaround;
                _ignorePassiveModeAddress =
                    wpsServer._ignorePassiveModeAddress;
                _extendedPassiveMode =
                    wpsServer._extendedPassiveMode;
                _connectPassiveLater =
                    wpsServer._connectPassiveLater;
                _forceExtendedDataChannelCommand =
                    wpsServer
                        ._forceExtendedDataChannelCommand;
                _alternativeDirectoryDetection =
                    wpsServer.
                        _alternativeDirectoryDetection;
                _pauseBeforeUploadClose =
                    wpsServer._pauseBeforeUploadClose;
                _enableBrokenShutdownWorkaround =
                    wpsServer
                        ._enableBrokenShutdownWorkaround;

                // Nested settings are taken through their own Clone methods. A null source field
                // leaves this one null, and the object is recreated on its next property read.
                _tlsSettings =
                    (FtpTlsSettingsExt)wpsServer._tlsSettings?.Clone();
                _sftpSshSettings =
                    (SftpSshSettingsExt)wpsServer._sftpSshSettings?.Clone();

                _producerHostingSettings =
                    (ProducerHostingSettingsExt)wpsServer._producerHostingSettings?.Clone();


                // The protocol is written to the field, not through the property, so no default
                // port or folder overwrites the copied values.
                _webPublishingProtocolType =
                    wpsServer
                        ._webPublishingProtocolType;
                // The one copied setting that goes through a property, because it has no backing
                // field of its own.
                UploadBlockStyle =
                    wpsServer.UploadBlockStyle;
            }
        }

        public override string ToString()
        {
            // Reading VisualName here rebuilds the name first if it is empty.
            return VisualName;
        }

        public override void Load(
            XmlNode node
        )
        {
            // Base data loads first. Attributes are read only when the node has an attribute
            // collection, while the child settings elements are read in either case.
            base.Load(node);

            LogAndTraceHelper.LogInfo(
                $"[HC {GetHashCode()}]. Loading single publishing server."
            );

            if (node.Attributes != null)
            {
                XmlHelper.ReadAttribute(
                    out _id,
                    node.Attributes["id"]
                );
                XmlHelper.ReadAttribute(
                    out _visualName,
                    node.Attributes[
                        "visualName"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _serverName,
                    node.Attributes["name"]
                );
                XmlHelper.ReadAttribute(
                    out _serverFolder,
                    node.Attributes[
                        "folder"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _userName,
                    node.Attributes[
                        "username"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _encryptedPassword,
                    node.Attributes[
                        "password"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _domain,
                    node.Attributes[
                        "domain"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _port,
                    node.Attributes["port"]
                );
                // The port counts as chosen after any load, even when the port attribute was
                // absent, so later protocol changes keep the loaded value.
                _everPortSet = true;
                // Accepts both the older boolean form and the named form of the passive attribute.
                _passiveMode =
                    intelligentReadPassiveMode(
                        node.Attributes[
                            "passive"
                        ]
                    );

                XmlHelper.ReadAttribute(
                    out _useProxy,
                    node.Attributes[
                        "useProxy"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _useCompression,
                    node.Attributes[
                        "useCompression"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _disableSftp4,
                    node.Attributes[
                        "disableSftp4"
                    ]
                );
                // Passes true here, as the enableBrokenShutdownWorkaround read below does; both
                // fields also start out true.
                XmlHelper.ReadAttribute(
                    out _ignoreSftpCloseErrors,
                    node.Attributes[
                        "ignoreSftpCloseErrors"
                    ],
                    true
                );
                XmlHelper.ReadAttribute(
                    out _enableRedundantCreateTimeWorkaround,
                    node.Attributes[
                        "enableRedundantCreateTimeWorkaround"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _additionalConfigurationSettings,
                    node.Attributes[
                        "additionalConfigurationSettings"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _wantPublishAssets,
                    node.Attributes[
                        "wantPublishAssets"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _remarks,
                    node.Attributes[
                        "remarks"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _enableImproperDataCloseWorkaround,
                    node.Attributes[
                        "enableImproperDataCloseWorkaround"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _ignorePassiveModeAddress,
                    node.Attributes[
                        "ignorePassiveModeAddress"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _extendedPassiveMode,
                    node.Attributes[
                        "extendedPassiveMode"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _connectPassiveLater,
                    node.Attributes[
                        "connectPassiveLater"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _forceExtendedDataChannelCommand,
                    node.Attributes[
                        "forceExtendedDataChannelCommand"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _pauseBeforeUploadClose,
                    node.Attributes[
                        "pauseBeforeUploadClose"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _enableBrokenShutdownWorkaround,
                    node.Attributes[
                        "enableBrokenShutdownWorkaround"
                    ],
                    true
                );
                XmlHelper.ReadAttribute(
                    out _alternativeDirectoryDetection,
                    node.Attributes[
                        "alternativeDirectoryDetection"
                    ]
                );

                XmlHelper.ReadAttribute(
                    out int tmp,
                    node.Attributes[
                        "proxyType"
                    ]
                );
                // The integer is cast without checking that ProxyType defines that value.
                _proxyType = (ProxyType)tmp;
                XmlHelper.ReadAttribute(
                    out _proxyName,
                    node.Attributes[
                        "proxyName"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _proxyPort,
                    node.Attributes[
                        "proxyPort"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _proxyUserName,
                    node.Attributes[
                        "proxyUsername"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _encryptedProxyPassword,
                    node.Attributes[
                        "proxyPassword"
                    ]
                );
                XmlHelper.ReadAttribute(
                    out _maxTransferRate,
                    node.Attributes[
                        "maxTransferRate"
                    ]
                );

                XmlHelper.ReadAttribute(
                    out _advancedSettingsConfigured,
                    node.Attributes[
                        "advancedSettingsConfigured"
                    ]
                );

                // Unlike the other integer reads, this one passes 2 as an extra argument.
                XmlHelper.ReadAttribute(
                    out int i,
                    node.Attributes[
                        "publishingProtocolType"
                    ], 2
                );
                // Cast straight into the field, which bypasses the setter's port defaults and its
                // range check.
                _webPublishingProtocolType =
                    (WebPublishingProtocolType)i;
                XmlHelper.ReadAttribute(
                    out int j,
                    node.Attributes[
                        "publishingProtocolUploadBlockStyle"
                    ]);
                UploadBlockStyle =
                    (WebPublishingProtocolUploadBlockStyle)j;
            }

            // ProducerHostingSettings, if there

            XmlElement producerHostingSettingsElement =
                (XmlElement)
                node.SelectSingleNode(
                    "producerHostingSettings"
                );

            // An existing settings object is reused and loaded into; otherwise one is created with
            // the owning project.
            if (producerHostingSettingsElement != null)
            {
                _producerHostingSettings ??=
                    new
                        ProducerHostingSettingsExt(
                            WebProject
                        );

                _producerHostingSettings.Load(
                    producerHostingSettingsElement
                );
            }

            // TlsSettings, if there

            XmlElement tlsSettingsElement =
                (XmlElement)node.SelectSingleNode(
                    "tlssettings"
                );

            if (tlsSettingsElement != null)
            {
                // Same reuse-or-create step for the TLS settings element.
                _tlsSettings ??= new FtpTlsSettingsExt();

                _tlsSettings.Load(
                    tlsSettingsElement
                );
            }

            // SSH settings, if there

            XmlElement sftpSshSettingsElement =
                (XmlElement)
                node.SelectSingleNode(
                    "sftpsshsettings"
                );

            if (sftpSshSettingsElement !=
                null)
            {
                // SSH settings are loaded relative to the project's base folder, or with null when
                // there is no project.
                _sftpSshSettings ??=
                    new
                        SftpSshSettingsExt();

                _sftpSshSettings.Load(
                    WebProject
                        ?.BaseFolderPath,
                    sftpSshSettingsElement
                );
            }

            // Ensures a server loaded without a usable id attribute still gets a positive-tested
            // ID.
            if (_id <= 0)
            {
                AutoGenerateID();
            }

            // Always rebuilds the name, replacing whatever the visualName attribute supplied.
            autoGenerateVisualName();

            LogAndTraceHelper.LogInfo(
                $"[HC {GetHashCode()}]. Loaded single publishing server. ID is {_id}."
            );
        }

        private static PassiveMode intelligentReadPassiveMode(XmlNode attrib)
        {
            // A missing attribute or an empty value means automatic mode.
            string value = attrib?.Value;

            if (string.IsNullOrEmpty(value))
            {
                return
                    PassiveMode.Automatic;
            }

            // Matching is case-insensitive: "TRUE" becomes "true" and maps to passive.
            value = value.ToLowerInvariant();

            switch (value)
            {
                // Boolean text is the older form of the attribute: true or 1 means passive, and
                // false or 0 means active.
                case
                    "1":
                case
                    "true":
                    return
                        PassiveMode.Passive;
                case
                    "0":
                case
                    "false":
                    return
                        PassiveMode.Active;

                case
                    "automatic":
                    return
                        PassiveMode.Automatic;
                case
                    "active":
                    return
                        PassiveMode.Active;
                case
                    "passive":
                    return
                        PassiveMode.Passive;
                // Unrecognised text falls back to automatic instead of failing the load.
                default:
                    return
                        PassiveMode.Automatic;
            }
        }

        private static string
            intelligentWritePassiveMode(
                PassiveMode passiveMode
            )
        {
            string result;

            // Writes only the named form, so a file read with "1" is saved back as "passive".
            switch (passiveMode)
            {
                case
                    PassiveMode
                        .Automatic:
                    result = "automatic";
                    break;
                case
                    PassiveMode
                        .Active:
                    result = "active";
                    break;
                case
                    PassiveMode
                        .Passive:
                    result =
                        "passive";
                    break;
                // Only the three defined modes have names; any other value throws.
                default:
                    throw new
                        ArgumentOutOfRangeException(
                            "passiveMode");
            }

            return result;
        }

        public void Store(XmlElement element)
        {
            // When the project is missing or not writable, nothing is written, not even
            // attributes, and the element is left as the caller passed it.
            if (WebProject?.ReadOnlyMode == ReadOnlyMode.Writable)
            {
                LogAndTraceHelper.LogInfo(
                    $"[HC {GetHashCode()}]. Storing single publishing server. ID is {_id}."
                );

                // Storing also changes this object: the server name, folder and user name are
                // trimmed in place.
                _serverName = _serverName?.Trim();
                _serverFolder = _serverFolder?.Trim();

                if (!string.IsNullOrEmpty(_userName))
                {
                    _userName = _userName.Trim();
                }

                // The visual name is rebuilt from the trimmed server name before it is written.
                autoGenerateVisualName();

                // Each nested settings block becomes a child element only if its object exists,
                // which happens after a load, a copy or a read of its property.
                if (_producerHostingSettings != null)
                {
                    if (element?.OwnerDocument !=
                        null)
                    {
                        XmlElement tempNode =
                            element
                                .OwnerDocument
                                .CreateElement(
                                    "producerHostingSettings"
                                );

                        _producerHostingSettings.Store(
                            tempNode
                        );
                        element.AppendChild(
                            tempNode
                        );
                    }
                }

                // TLS settings follow the same rule: written only when present and when the
                // element belongs to a document.
                if (_tlsSettings != null)
                {
                    if (element?.OwnerDocument !=
                        null)
                    {
                        XmlElement tempNode =
                            element
                                .OwnerDocument
                                .CreateElement(
                                    "tlssettings"
                                );

                        _tlsSettings.Store(
                            tempNode
                        );
                        element.AppendChild(
                            tempNode
                        );
                    }
                }

                // SSH settings are stored against the project's base folder. WebProject cannot be
                // null here, because the writable check above passed.
                if (_sftpSshSettings != null)
                {
                    if (element?.OwnerDocument !=
                        null)
                    {
                        XmlElement tempNode =
                            element
                                .OwnerDocument
                                .CreateElement(
                                    "sftpsshsettings"
                                );

                        _sftpSshSettings.Store(
                            WebProject
                                .BaseFolderPath,
                            tempNode
                        );
                        element.AppendChild(
                            tempNode
                        );
                    }
                }

                // Each attribute write is null-conditional, so a null element skips all of them
                // without error.
                element?.SetAttribute(
                    "id",
                    Convert.ToString(
                        _id
                    )
                );
                element?.SetAttribute(
                    "visualName",
                    VisualName
                );
                element?.SetAttribute(
                    "name",
                    ServerName
                );
                // Written through ServerFolder, so folders of protocols other than file copy carry
                // exactly one trailing slash in the file.
                element?.SetAttribute(
                    "folder",
                    ServerFolder
                );
                element?.SetAttribute(
                    "username",
                    UserName
                );
                element?.SetAttribute(
                    "enableImproperDataCloseWorkaround",
                    Convert.ToString(
                        _enableImproperDataCloseWorkaround
                    )
                );
                element?.SetAttribute(
                    "ignorePassiveModeAddress",
                    Convert.ToString(
                        _ignorePassiveModeAddress
                    )
                );
                element?.SetAttribute(
                    "extendedPassiveMode",
                    Convert.ToString(
                        _extendedPassiveMode
                    )
                );
                element?.SetAttribute(
                    "connectPassiveLater",
                    Convert.ToString(
                        _connectPassiveLater
                    )
                );
                element?.SetAttribute(
                    "forceExtendedDataChannelCommand",
                    Convert.ToString(
                        _forceExtendedDataChannelCommand
                    )
                );
                element?.SetAttribute(
                    "pauseBeforeUploadClose",
                    Convert.ToString(
                        _pauseBeforeUploadClose
                    )
                );
                element?.SetAttribute(
                    "enableBrokenShutdownWorkaround",
                    Convert.ToString(
                        _enableBrokenShutdownWorkaround
                    )
                );
                element?.SetAttribute(
                    "alternativeDirectoryDetection",
                    Convert.ToString(
                        _alternativeDirectoryDetection
                    )
                );

                // Logs only whether a password is set, never its text.
                LogAndTraceHelper.LogInfo(
                    $"[HC {GetHashCode()}]. Encrypted pw is {(string.IsNullOrEmpty(_encryptedPassword) ? "empty" : "set")}."
                );

                // The encrypted text is written as held, matching what Load reads back into the
                // same field.
                element?.SetAttribute(
                    "password",
                    _encryptedPassword
                );
                element?.SetAttribute(
                    "domain",
                    _domain
                );
                element?.SetAttribute(
                    "port",
                    Convert.ToString(
                        _port
                    )
                );
                // Always written by name, whatever form was read.
                element?.SetAttribute(
                    "passive",
                    intelligentWritePassiveMode(
                        _passiveMode
                    )
                );

                element?.SetAttribute(
                    "useProxy",
                    Convert.ToString(
                        _useProxy
                    )
                );
                element?.SetAttribute(
                    "useCompression",
                    Convert.ToString(
                        _useCompression
                    )
                );
                element?.SetAttribute(
                    "disableSftp4",
                    Convert.ToString(
                        _disableSftp4
                    )
                );
                element?.SetAttribute(
                    "ignoreSftpCloseErrors",
                    Convert.ToString(
                        _ignoreSftpCloseErrors
                    )
                );
                element?.SetAttribute(
                    "enableRedundantCreateTimeWorkaround",
                    Convert.ToString(
                        _enableRedundantCreateTimeWorkaround
                    )
                );
                element?.SetAttribute(
                    "additionalConfigurationSettings",
                    _additionalConfigurationSettings
                );
                element?.SetAttribute(
                    "wantPublishAssets",
                    Convert.ToString(
                        _wantPublishAssets
                    )
                );
                element?.SetAttribute(
                    "remarks",
                    _remarks
                );
                // Enums are written as integers, the same form Load casts back.
                element?.SetAttribute(
                    "proxyType",
                    Convert.ToString(
                        (int)_proxyType
                    )
                );
                element?.SetAttribute(
                    "proxyName",
                    _proxyName
                );
                element?.SetAttribute(
                    "proxyPort",
                    Convert.ToString(
                        _proxyPort
                    )
                );
                element?.SetAttribute(
                    "proxyUsername",
                    _proxyUserName
                );
                element?.SetAttribute(
                    "proxyPassword",
                    _encryptedProxyPassword
                );
                element?.SetAttribute(
                    "maxTransferRate",
                    Convert.ToString(
                        _maxTransferRate
                    )
                );

                element?.SetAttribute(
                    "advancedSettingsConfigured",
                    Convert.ToString(
                        _advancedSettingsConfigured
                    )
                );

                // The protocol is stored as its integer value, which Load later casts back into
                // the field.
                element?.SetAttribute(
                    "publishingProtocolType",
                    Convert.ToString(
                        (int)
                        _webPublishingProtocolType
                    )
                );
                element?.SetAttribute(
                    "publishingProtocolUploadBlockStyle",
                    Convert.ToString(
                        (int)
                        UploadBlockStyle
                    )
                );

                // The log copy is deep, so it also contains the child settings elements. Both
                // password attributes are removed from it, and any remaining "password" text is
                // renamed before logging.
                XmlElement logElement = (XmlElement)element?.CloneNode(true);
                logElement?.RemoveAttribute("password");
                logElement?.RemoveAttribute("proxyPassword");

                LogAndTraceHelper.LogInfo(
                    $"[HC {GetHashCode()}]. About to store WebPublishingServer-XML:\\r\\n{logElement?.OuterXml.Replace("password", "pw(modified)")}."
                );
            }
        }

        public WebPublishingServer
            Clone(WebProject webProject)
        {
            // The constructor generates an ID first, and CopyFrom then overwrites it with this
            // server's ID and settings. The new server is constructed with the given project
            // rather than this one.
            WebPublishingServer newWebPublishingServer =
                new(webProject);

            newWebPublishingServer
                .CopyFrom(
                    this,
                    StoreInformation.All
                );

            return newWebPublishingServer;
        }
    }
}
