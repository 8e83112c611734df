/*
 * Holds the connection, login, proxy and upload settings of one publishing target in a web
 * project, and moves them to and from XML. The constructor gives each new instance an ID and
 * FTP-style defaults. Load reads attributes and child elements into the fields. Store trims names,
 * fills a missing display name, and writes everything back. CopyFrom and Clone duplicate the
 * fields and clone the nested settings objects. Password fields hold encrypted text, and the
 * getters decrypt it on each read. The _everPortSet flag links Port and WebPublishingProtocol:
 * once a port has been set, loaded or copied, changing the protocol no longer resets it.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings {
   using System;
   using System.Xml;
   using LegacyRuntimeBase.Sys;
   using Properties;
   using Rendering.Flavoring;
   using Webbing.Assets;
   using Webbing.Base;
   using Webbing.Projects;
   using ZetaLongPaths;
   using Ralvenor.VoyagerLibrary.Common;
   using Ralvenor.VoyagerLibrary.Logging;
   using Ralvenor.VoyagerLibrary.Tools;

   /// <summary>
   /// Represents web publishing settings for a specific server.
   /// </summary>
   [System.Diagnostics.DebuggerDisplay("ID = {_id}, type = {_webPublishingProtocolType}, name = {VisualName}")]
   public class WebPublishingServer : WebEntityBase {
      /// <summary>
      /// Passed to the capability lookup in the constructor and in Load, and handed on by Clone so
      /// the new instance uses the same host.
      /// </summary>
      private readonly AppHost.IRuntimeBusinessLogicHost _host;
      /// <summary>
      /// Has no property here; it is only carried as opaque text through Load, Store and CopyFrom.
      /// </summary>
      private string _additionalConfigurationSettings;
      private bool _advancedSettingsConfigured;
      private bool _alternativeDirectoryDetection;
      private string _domain;
      private bool _enableImproperDataCloseWorkaround;

      /// <summary>
      /// Stores el password.
      /// </summary>
      private string _encryptedPassword;

      /// <summary>
      /// Stores all proxy el password.
      /// </summary>
      private string _encryptedProxyPassword;

      /// <summary>
      /// Set to true by the Port setter, by Load and by CopyFrom. While it is false, the
      /// WebPublishingProtocol setter overwrites _port, and for FileCopy also _serverFolder, with
      /// protocol defaults.
      /// </summary>
      private bool _everPortSet;
      
      /// <summary>
      /// Can stay null. Load assigns it only when at least one externalprocessstartconfig child
      /// exists, and Store skips it when it is null.
      /// </summary>
      private ExternalProcessStartConfigurationExtCollection _externalProcessStartConfigurations;
      
      /// <summary>
      /// Stores the ID.
      /// </summary>
      private int _id;

      /// <summary>
      /// Legacy, ignored.
      /// </summary>
      private bool _legacyIsPrimary;

      /// <summary>
      /// Stores the max transfer rate.
      /// </summary>
      private int _maxTransferRate;

      /// <summary>
      /// Stores active/passive mode.
      /// </summary>
      private SyvaZa.Runtime.Protocols.Base.PassiveMode _passiveMode;

      /// <summary>
      /// Rebuilt from the host's required capabilities in both the constructor and Load, then
      /// overlaid with any stored XML.
      /// </summary>
      private NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing.WebServerAvailableCapabilities _phpServerCapabilities;

      /// <summary>
      /// Stores the remote port.
      /// </summary>
      private int _port;

      /// <summary>
      /// Created on first read of ProducerHostingSettings, or by Load when a
      /// producerHostingSettings child exists.
      /// </summary>
      private ProducerHostingSettingsExt _producerHostingSettings;

      /// <summary>
      /// Stores the Name of the proxy server.
      /// </summary>
      private string _proxyName;

      /// <summary>
      /// Stores the port of the proxy server.
      /// </summary>
      private int _proxyPort;

      /// <summary>
      /// Stores the type of the proxy server.
      /// </summary>
      private SyvaZa.Runtime.Proxy.ProxyType _proxyType;

      /// <summary>
      /// Stores the user name for the proxy server,
      /// if available.
      /// </summary>
      private string _proxyUserName;

      /// <summary>
      /// Stores remarks for this publishing server.
      /// </summary>
      private string _remarks;

      /// <summary>
      /// Stores the server folder.
      /// </summary>
      private string _serverFolder;

      /// <summary>
      /// Stores the publishing server's ip/name.
      /// </summary>
      private string _serverName;

      /// <summary>
      /// Created on first read of SftpSshSettings. Merely reading that property therefore makes
      /// Store write an sftpsshsettings element.
      /// </summary>
      private SftpSshSettingsExt _sftpSshSettings;

      /// <summary>
      /// Created on first read of TlsSettings. Merely reading that property therefore makes Store
      /// write a tlssettings element.
      /// </summary>
      private FtpTlsSettingsExt _tlsSettings;

      private bool _useCompression;

      /// <summary>
      /// Stores a value indicating whether to use proxy or not.
      /// </summary>
      private bool _useProxy;

      /// <summary>
      /// Stores the user name for the login on the remote publishing server.
      /// </summary>
      private string _userName;

      /// <summary>
      /// Stores the display name.
      /// </summary>
      private string _visualName;

      /// <summary>
      /// Stores a flag indicating whether publishing the web assets is requested 
      /// for this publishing server or not.
      /// </summary>
      private bool _wantPublishAssets;

      /// <summary>
      /// Written to XML as its integer value and read back by an unchecked int cast in Load.
      /// </summary>
      private WebPublishingProtocolType _webPublishingProtocolType;

      /// <summary>
      /// Stored as an integer in the same way as the protocol type.
      /// </summary>
      private WebPublishingProtocolUploadBlockStyle _webPublishingProtocolUploadBlockStyle;

      /// <summary>
      /// Default c'tor.
      /// </summary>
      public WebPublishingServer(AppHost.IRuntimeBusinessLogicHost host, WebProject webProject)
         : base(webProject) {
         // Must be assigned before the capability lookup below, which receives _host.
         _host = host;
         // Generates an ID when none is set. Load later replaces it with the stored id and runs
         // this check again only if that id is zero or negative.
         if (_id <= 0) {
            AutoGenerateID();
         }
         // These defaults fit plain FTP: root folder and port 21. _everPortSet stays false, so a
         // later protocol change can still replace them.
         _serverFolder = "/";
         _port = 21;
         _passiveMode = SyvaZa.Runtime.Protocols.Base.PassiveMode.Automatic;
         // Capabilities start from the set the host reports as required. Load rebuilds them the
         // same way before applying stored values.
         _phpServerCapabilities =
            new NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing.WebServerAvailableCapabilities(
               NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing.WebServerRequirementsTestController.
                  GetRequiredCapabilities(_host));
      }

      /// <summary>
      /// Returns a value indicating whether this instance is empty or not.
      /// </summary>
      public override bool IsEmpty {
         // A zero or negative ID counts as empty, and Delete throws for such an instance.
         get { return (_id <= 0); }
      }

      /// <summary>
      /// The ID of the publishing profile.
      /// </summary>
      public int ID {
         get { return _id; }
      }

      /// <summary>
      /// Gets or sets a value indicating whether the webassets should be 
      /// published to this publishing server. 
      /// </summary>
      public bool WantPublishAssets {
         get { return _wantPublishAssets; }
         set { _wantPublishAssets = value; }
      }

      /// <summary>
      /// Publishing Server display name.
      /// </summary>
      public string VisualName {
         get {
            // The getter writes _visualName on first use. The generated name then sticks even if
            // ServerName or the protocol changes later.
            if (string.IsNullOrEmpty(_visualName)) {
               AutoGenerateVisualName();
            }
            return _visualName;
         }
         set { _visualName = value; }
      }

      /// <summary>
      /// Gets or sets the name or IP-Address of the FTP server.
      /// </summary>
      public string ServerName {
         get { return _serverName; }
         set { _serverName = value; }
      }

      /// <summary>
      /// Target directory on server.
      /// </summary>
      public string ServerFolder {
         get { return _serverFolder; }
         set { _serverFolder = value; }
      }

      /// <summary>
      /// User name for the FTP server.
      /// </summary>
      public string UserName {
         get { return _userName; }
         set { _userName = value; }
      }

      /// <summary>
      /// Port to connect to.
      /// </summary>
      public int Port {
         get { return _port; }
         set {
            // Any assignment, even one that repeats the current value, marks the port as chosen.
            // After that, protocol changes stop overriding it.
            _port = value;
            _everPortSet = true;
         }
      }

      /// <summary>
      /// A value indicating whehter to use passive mode or not.
      /// </summary>
      public SyvaZa.Runtime.Protocols.Base.PassiveMode PassiveMode {
         get { return _passiveMode; }
         set { _passiveMode = value; }
      }

      /// <summary>
      /// A value indicating whether the server is to be accessed through proxy or not.
      /// </summary>
      public bool UseProxy {
         get { return _useProxy; }
         set { _useProxy = value; }
      }

      /// <summary>
      /// Gets or sets a flag indicating whether the advanced settings has been configured or not.
      /// </summary>
      public bool AdvancedSettingsConfigured {
         get { return _advancedSettingsConfigured; }
         set { _advancedSettingsConfigured = value; }
      }

      /// <summary>
      /// Gets the proxy.
      /// </summary>
      public SyvaZa.Runtime.Proxy.PublishingProxy Proxy {
         get {
            // Returns null unless all three conditions hold: UseProxy is true, the type is not
            // None, and a proxy name is present. For example, UseProxy true with ProxyType None
            // still yields null.
            if (!_useProxy || _proxyType == SyvaZa.Runtime.Proxy.ProxyType.None || string.IsNullOrEmpty(_proxyName)) {
               return null;
            }
            var ret = new SyvaZa.Runtime.Proxy.PublishingProxy {
               Host = _proxyName,
               Port = _proxyPort,
               Type = _proxyType,
               UserName = _proxyUserName,
               Password = ProxyPassword
            };
            return ret;
         }
      }

      /// <summary>
      /// Gets or sets the (proxy) server's type to be displayed to
      /// the user.
      /// </summary>
      public SyvaZa.Runtime.Proxy.ProxyType ProxyType {
         get { return _proxyType; }
         set { _proxyType = value; }
      }

      /// <summary>
      /// Gets or sets the (proxy) server's IP/name to be displayed to
      /// the user.
      /// </summary>
      public string ProxyName {
         get { return _proxyName; }
         set { _proxyName = value; }
      }

      /// <summary>
      /// Gets or sets the (proxy) server's remote port to be displayed to
      /// the user.
      /// </summary>
      public int ProxyPort {
         get { return _proxyPort; }
         set { _proxyPort = value; }
      }

      /// <summary>
      /// Gets or sets the (proxy) server's user name to be displayed to
      /// the user.
      /// </summary>
      public string ProxyUserName {
         get { return _proxyUserName; }
         set { _proxyUserName = value; }
      }

      /// <summary>
      /// Filled only from the isPrimary attribute in Load. Store does not write it, and CopyFrom
      /// does not copy it.
      /// </summary>
      internal bool LegacyIsPrimary {
         get {
            return _legacyIsPrimary;
         }
      }

      /// <summary>
      /// Returns empty when nothing is stored, the decrypted text otherwise, and null when
      /// decryption throws a CryptographicException (logged as a warning). Callers see null and
      /// empty as distinct outcomes.
      /// </summary>
      public string Password {
         get {
            if (string.IsNullOrEmpty(_encryptedPassword)) {
               return string.Empty;
            }
            try {
               return StringHelper.DecryptString(_encryptedPassword);
            }
            catch (System.Security.Cryptography.CryptographicException ex) {
               LogCentral.Current.LogWarn("Ignoring CryptographicException while decrypting publishing server's password.", ex);
               return null;
            }
         }
         set {
            // Null and empty input are both stored as an empty string, so reading back gives
            // empty, not null.
            if (string.IsNullOrEmpty(value)) {
               _encryptedPassword = string.Empty;
               return;
            }
            _encryptedPassword = StringHelper.EncryptString(value);
         }
      }

      /// <summary>
      /// Gets or sets the proxy password.
      /// </summary>
      public string ProxyPassword {
         // Same three outcomes as Password: empty when unset, decrypted text, or null after a
         // logged CryptographicException.
         get {
            if (string.IsNullOrEmpty(_encryptedProxyPassword)) {
               return string.Empty;
            }
            try {
               return StringHelper.DecryptString(_encryptedProxyPassword);
            }
            catch (System.Security.Cryptography.CryptographicException ex) {
               LogCentral.Current.LogWarn("Ignoring CryptographicException while decrypting user's password.", ex);
               return null;
            }
         }
         set {
            // Clearing stores an empty string, which the getter reports as empty.
            if (string.IsNullOrEmpty(value)) {
               _encryptedProxyPassword = string.Empty;
               return;
            }
            _encryptedProxyPassword = StringHelper.EncryptString(value);
         }
      }

      /// <summary>
      /// Gets or sets the maximal transfer rate in kb/sec.
      /// "0" for unlimited. Defaults to 0.
      /// </summary>
      public int MaxTransferRate {
         get { return _maxTransferRate; }
         set { _maxTransferRate = value; }
      }

      /// <summary>
      /// Use compression while transferring data of all sorts to server?
      /// </summary>
      public bool UseCompression {
         get { return _useCompression; }
         set { _useCompression = value; }
      }

      /// <summary>
      /// Gets or sets the used web publishing protocol.
      /// </summary>
      public WebPublishingProtocolType WebPublishingProtocol {
         get {
            return _webPublishingProtocolType;
         }
         set {
            // Protocol defaults apply only while no port has been chosen. Example: a new server
            // has port 21, and setting SFTP changes it to 22. Setting Port to 2222 first and then
            // FTP keeps 2222. After Load or CopyFrom the flag is true, so switching protocol never
            // touches the port or the folder.
            if (!_everPortSet) {
               switch (value) {
                  case WebPublishingProtocolType.FTP:
                     _port = 21;
                     break;
                  case WebPublishingProtocolType.FTPSSL:
                     _port = 21;
                     break;
                  case WebPublishingProtocolType.SFTP:
                     _port = 22;
                     break;
                  // FileCopy also clears the folder, replacing the constructor's "/" default.
                  case WebPublishingProtocolType.FileCopy:
                     _port = 0;
                     _serverFolder = string.Empty;
                     break;
                  case WebPublishingProtocolType.ExternalApplication:
                     _port = 0;
                     break;
                  case WebPublishingProtocolType.ProducerHosting:
                     _port = 0;
                     break;
                  default:
                     // Throws before the assignment below, so the protocol keeps its old value.
                     // This check runs only while _everPortSet is false; once it is true, any
                     // value is stored unchecked.
                     throw new ArgumentOutOfRangeException();
               }
            }
            _webPublishingProtocolType = value;
         }
      }

      public WebPublishingProtocolUploadBlockStyle UploadBlockStyle {
         get {
            return _webPublishingProtocolUploadBlockStyle;
         }
         set {
            _webPublishingProtocolUploadBlockStyle = value;
         }
      }

      public NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing.WebServerAvailableCapabilities PhpServerCapabilities {
         get {
            return _phpServerCapabilities;
         }
         set {
            _phpServerCapabilities = value;
         }
      }

      public bool EnableImproperDataCloseWorkaround {
         get {
            return _enableImproperDataCloseWorkaround;
         }
         set {
            _enableImproperDataCloseWorkaround = value;
         }
      }

      public bool AlternativeDirectoryDetection {
         get {
            return _alternativeDirectoryDetection;
         }
         set {
            _alternativeDirectoryDetection = value;
         }
      }

      public FtpTlsSettingsExt TlsSettings {
         get {
            // Creates and keeps an empty TLS settings object on first read, so the getter never
            // returns null.
            return _tlsSettings ?? (_tlsSettings = new FtpTlsSettingsExt());
         }
         set {
            _tlsSettings = value;
         }
      }

      public SftpSshSettingsExt SftpSshSettings {
         get {
            return _sftpSshSettings ?? (_sftpSshSettings = new SftpSshSettingsExt());
         }
         set {
            _sftpSshSettings = value;
         }
      }

      public ProducerHostingSettingsExt ProducerHostingSettings {
         get {
            // A lazily created object is bound to the current WebProject.
            return _producerHostingSettings ?? (_producerHostingSettings = new ProducerHostingSettingsExt(WebProject));
         }
         set {
            _producerHostingSettings = value;
         }
      }

      public ExternalProcessStartConfigurationExtCollection ExternalProcessStartConfigurations {
         get {
            // Can return null when nothing was loaded, set or copied.
            return _externalProcessStartConfigurations;
         }
         set {
            _externalProcessStartConfigurations = value;
         }
      }

      /// <summary>
      /// Gets or sets the login domain.
      /// </summary>
      public string Domain {
         get { return _domain; }
         set { _domain = value; }
      }

      /// <summary>
      /// Returns a value indicating whether the server name needs to
      /// be specified.
      /// </summary>
      public bool RequiresServerName {
         get {
            // Only ProducerHosting goes without a server name; its display name is built from the
            // producer hosting user name instead.
            return _webPublishingProtocolType != WebPublishingProtocolType.ProducerHosting;
         }
      }

      /// <summary>
      /// Generates a new ID for this publishing server.
      /// </summary>
      public void AutoGenerateID() {
         // Overwrites any existing ID. Delete and Load rely on the ID: Delete removes the server
         // from the project by this value.
         _id = RandomHelper.GetNextRandomNumber();
      }

      private void AutoGenerateVisualName() {
         // For ExternalApplication, ServerName is treated as a local file path. The display name
         // uses that file's name, or a resource error text when the file is missing.
         if (_webPublishingProtocolType == WebPublishingProtocolType.ExternalApplication) {
            // Checks the path with the ZetaLongPaths helpers, so long paths are handled. A missing
            // file leaves fileInfo null.
            var fileInfo = ZlpIOHelper.FileExists(_serverName) ? new ZlpFileInfo(_serverName) : null;
            var genFileName = fileInfo == null
               ? AssetResources.WebPublishingServer_AutoGenerateVisualName_Error__File_not_found_
               : fileInfo.Name;
            // Produces "name - (protocol description)".
            _visualName = string.Format("{0} - ({1})",
               genFileName,
               _webPublishingProtocolType.GetEnumDescription());
         }
         else if (_webPublishingProtocolType == WebPublishingProtocolType.ProducerHosting) {
            // Reading ProducerHostingSettings here creates that object if it is missing. Store
            // calls this method first, so it then also writes a producerHostingSettings element.
            _visualName = string.Format("{0} - ({1})",
               ProducerHostingSettings.UserName,
               _webPublishingProtocolType.GetEnumDescription());
         }
         else {
            _visualName = string.Format("{0} - ({1})",
               _serverName,
               _webPublishingProtocolType.GetEnumDescription());
         }
         // Strips spaces, hyphens and line breaks from both ends. Example: a null server name
         // formats as " - (X)", which trims to "(X)", so no empty name or dangling dash remains.
         _visualName = _visualName.Trim(' ', '-', '\r', '\n', '\t');
      }

      /// <summary>
      /// Delete this object from the project.
      /// </summary>
      public override void Delete(StoreInformation storeInformation) {
         // A read-only project returns silently, skipping both base.Delete and the removal.
         if (WebProject.IsReadOnly) {
            return;
         }
         // The base deletion runs before the empty check, so an empty instance goes through the
         // base step and then throws.
         base.Delete(storeInformation);
         if (IsEmpty) {
            throw new Exception(Resources.WebPublishingServer_Delete_Trying_to_delete_empty_publishing_server_);
         }
         // Removal from the project's publishing settings is by ID, so the ID must still match the
         // stored entry.
         WebProject.SettingsPublishing.RemovePublishingServerByID(ID);
      }

      /// <summary>
      /// Copies the values of a source object into this object.
      /// </summary>
      public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation) {
         // The base part is copied first; the fields below are copied only when the source is also
         // a WebPublishingServer.
         base.CopyFrom(source, storeInformation);

         var src = source as WebPublishingServer;
         if (src != null) {
            // The ID is copied too, so a copy, including one made by Clone, carries the source's
            // ID.
            _id = src._id;
            _wantPublishAssets = src._wantPublishAssets;
            _visualName = src._visualName;
            _serverName = src._serverName;
            _serverFolder = src._serverFolder;
            _userName = src._userName;
            // The encrypted text is copied as is; no decryption or re-encryption takes place.
            _encryptedPassword = src._encryptedPassword;
            _domain = src._domain;
            _port = src._port;
            // The port is marked as chosen whatever the source's flag, so protocol changes on the
            // copy keep the copied port.
            _everPortSet = true;
            _passiveMode = src._passiveMode;
            _useProxy = src._useProxy;
            _additionalConfigurationSettings = src._additionalConfigurationSettings;
            _proxyType = src._proxyType;
            _proxyName = src._proxyName;
            _proxyPort = src._proxyPort;
            _proxyUserName = src._proxyUserName;
            _encryptedProxyPassword = src._encryptedProxyPassword;
            _remarks = src._remarks;
            _maxTransferRate = src._maxTransferRate;
            _useCompression = src._useCompression;

            _advancedSettingsConfigured = src._advancedSettingsConfigured;
            _enableImproperDataCloseWorkaround = src._enableImproperDataCloseWorkaround;
            _alternativeDirectoryDetection = src._alternativeDirectoryDetection;
            // Nested settings are cloned, so later edits on the copy do not reach the source. A
            // null stays null, and the copy's getters create their own object on demand.
            _tlsSettings = (src._tlsSettings == null ? null : (FtpTlsSettingsExt)src._tlsSettings.Clone());
            _sftpSshSettings = (src._sftpSshSettings == null ? null : (SftpSshSettingsExt)src._sftpSshSettings.Clone());
            _externalProcessStartConfigurations = (src._externalProcessStartConfigurations == null ? null : (ExternalProcessStartConfigurationExtCollection)src._externalProcessStartConfigurations.Clone());
            _producerHostingSettings = (src._producerHostingSettings == null ? null : (ProducerHostingSettingsExt)src._producerHostingSettings.Clone());
            _webPublishingProtocolType = src._webPublishingProtocolType;
            _webPublishingProtocolUploadBlockStyle = src._webPublishingProtocolUploadBlockStyle;
            // Assigned directly, unlike the nested settings above, which go through Clone.
            _phpServerCapabilities = src._phpServerCapabilities;
         }
      }

      /// <summary>
      /// Goes through VisualName, so calling ToString may generate and keep a display name.
      /// </summary>
      public override string ToString() {
         return VisualName;
      }

      /// <summary>
      /// Loads XML data.
      /// </summary>
      /// <param name="node">The XML-node containing the data.</param>
      public override void Load(XmlNode node) {
         // The base part loads first; this class then reads its own attributes and child elements
         // from the same node.
         base.Load(node);

         // The hash code tags the log lines, tying the start and end messages of one instance's
         // load together.
         LogCentral.Current.LogInfo(string.Format("[HC {0}]. Loading single publishing server.", GetHashCode()));
         // When the node has no attributes, every attribute-backed field keeps its current value,
         // but child elements are still read below.
         if (node.Attributes != null) {
            XmlHelper.ReadAttribute(out _id, node.Attributes["id"]);
            XmlHelper.ReadAttribute(out _legacyIsPrimary, node.Attributes["isPrimary"]);
            XmlHelper.ReadAttribute(out _visualName, node.Attributes["visualName"]);
            XmlHelper.ReadAttribute(out _serverName, node.Attributes["name"]);
            XmlHelper.ReadAttribute(out _serverFolder, node.Attributes["folder"]);
            XmlHelper.ReadAttribute(out _userName, node.Attributes["username"]);
            XmlHelper.ReadAttribute(out _encryptedPassword, node.Attributes["password"]);
            XmlHelper.ReadAttribute(out _domain, node.Attributes["domain"]);
            XmlHelper.ReadAttribute(out _port, node.Attributes["port"]);
            // Set after reading the port whether or not a port attribute was present, so later
            // protocol changes keep the loaded port.
            _everPortSet = true;

            // A custom parser accepts both older boolean values and the named modes.
            _passiveMode = intelligentReadPassiveMode(node.Attributes["passive"]);

            XmlHelper.ReadAttribute(out _useProxy, node.Attributes["useProxy"]);
            XmlHelper.ReadAttribute(out _useCompression, node.Attributes["useCompression"]);
            XmlHelper.ReadAttribute(out _additionalConfigurationSettings, node.Attributes["additionalConfigurationSettings"]);
            XmlHelper.ReadAttribute(out _wantPublishAssets, node.Attributes["wantPublishAssets"]);
            XmlHelper.ReadAttribute(out _remarks, node.Attributes["remarks"]);
            XmlHelper.ReadAttribute(out _enableImproperDataCloseWorkaround, node.Attributes["enableImproperDataCloseWorkaround"]);
            XmlHelper.ReadAttribute(out _alternativeDirectoryDetection, node.Attributes["alternativeDirectoryDetection"]);

            int proxyType;
            XmlHelper.ReadAttribute(out proxyType, node.Attributes["proxyType"]);
            // The int is cast without a range check, so an unknown number becomes an unnamed enum
            // value.
            _proxyType = (SyvaZa.Runtime.Proxy.ProxyType)proxyType;
            XmlHelper.ReadAttribute(out _proxyName, node.Attributes["proxyName"]);
            XmlHelper.ReadAttribute(out _proxyPort, node.Attributes["proxyPort"]);
            XmlHelper.ReadAttribute(out _proxyUserName, node.Attributes["proxyUsername"]);
            XmlHelper.ReadAttribute(out _encryptedProxyPassword, node.Attributes["proxyPassword"]);
            XmlHelper.ReadAttribute(out _maxTransferRate, node.Attributes["maxTransferRate"]);
            XmlHelper.ReadAttribute(out _advancedSettingsConfigured, node.Attributes["advancedSettingsConfigured"]);

            int webPublishingProtocolType;
            XmlHelper.ReadAttribute(out webPublishingProtocolType, node.Attributes["publishingProtocolType"]);
            // Also an unchecked cast. Because _everPortSet is now true, the protocol setter's
            // range check will not run for this instance either.
            _webPublishingProtocolType = (WebPublishingProtocolType)webPublishingProtocolType;

            int webPublishingProtocolUploadBlockStyle;
            XmlHelper.ReadAttribute(out webPublishingProtocolUploadBlockStyle, node.Attributes["publishingProtocolUploadBlockStyle"]);
            _webPublishingProtocolUploadBlockStyle = (WebPublishingProtocolUploadBlockStyle)webPublishingProtocolUploadBlockStyle;
         }

         var nodeProducerHostingSettings = node.SelectSingleNode("producerHostingSettings") as XmlElement;
         if (nodeProducerHostingSettings != null) {
            // Reuses an existing settings object if present; otherwise creates one bound to the
            // current project, then loads into it.
            if (_producerHostingSettings == null) {
               _producerHostingSettings = new ProducerHostingSettingsExt(WebProject);
            }
            _producerHostingSettings.Load(nodeProducerHostingSettings);
         }

         var nodeFtpTlsSettingsExt = node.SelectSingleNode("tlssettings") as XmlElement;
         if (nodeFtpTlsSettingsExt != null) {
            if (_tlsSettings == null) {
               _tlsSettings = new FtpTlsSettingsExt();
            }
            _tlsSettings.Load(nodeFtpTlsSettingsExt);
         }

         var nodeSftpSshSettingsExt = node.SelectSingleNode("sftpsshsettings") as XmlElement;
         if (nodeSftpSshSettingsExt != null) {
            if (_sftpSshSettings == null) {
               _sftpSshSettings = new SftpSshSettingsExt();
            }
            _sftpSshSettings.Load(nodeSftpSshSettingsExt);
         }

         var nodePhpServerCapabilities = node.SelectSingleNode("phpServerCapabilities") as XmlElement;
         // Discards the previous capabilities and starts again from the host's required set on
         // every Load, so stale values from an earlier load do not survive.
         _phpServerCapabilities =
            new NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing.WebServerAvailableCapabilities(
               NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing.WebServerRequirementsTestController.
                  GetRequiredCapabilities(_host));
         if (nodePhpServerCapabilities != null) {
            // The capability data is itself XML, stored as the element's text by Store through
            // SaveToXml and read back here through InnerText.
            var xmlString = nodePhpServerCapabilities.InnerText;
            if (!string.IsNullOrEmpty(xmlString)) {
               _phpServerCapabilities.LoadFromXml(xmlString);
            }
         }

         var externalProcessStartConfigNodes = node.SelectNodes("externalprocessstartconfig");
         // Missing config nodes leave any existing collection in place. Present nodes replace the
         // collection rather than appending to it.
         if (externalProcessStartConfigNodes != null && externalProcessStartConfigNodes.Count > 0) {
            var externalProcessStartConfigurationColl = new ExternalProcessStartConfigurationExtCollection();
            foreach (XmlElement xmlExternalProcessStartConfig in externalProcessStartConfigNodes) {
               var externalProcessStartConfiguration = new ExternalProcessStartConfigurationExt();
               externalProcessStartConfiguration.Load(xmlExternalProcessStartConfig);
               externalProcessStartConfigurationColl.Add(externalProcessStartConfiguration);
            }
            _externalProcessStartConfigurations = externalProcessStartConfigurationColl;
         }

         // Same rule as the constructor: a missing, zero or negative stored id gets a fresh random
         // ID.
         if (_id <= 0) {
            AutoGenerateID();
         }
         // The fallback here is the plain server name with no protocol suffix, unlike
         // AutoGenerateVisualName.
         if (string.IsNullOrEmpty(_visualName)) {
            _visualName = _serverName;
         }

         LogCentral.Current.LogInfo(String.Format("[HC {0}]. Loaded single publishing server. ID is {1}.", GetHashCode(), _id));
      }

      /// <summary>
      /// Maps the passive attribute as follows: missing or empty gives Automatic; "1" or "true"
      /// gives Passive; "0" or "false" gives Active; otherwise the mode name is matched
      /// case-insensitively. Example: "True" lowercases to "true" and yields Passive, while
      /// "sometimes" falls through to Automatic.
      /// </summary>
      private static SyvaZa.Runtime.Protocols.Base.PassiveMode intelligentReadPassiveMode(XmlNode attrib) {
         string sourceOfTruth = attrib == null ? null : attrib.Value;
         if (string.IsNullOrEmpty(sourceOfTruth)) {
            return SyvaZa.Runtime.Protocols.Base.PassiveMode.Automatic;
         }
         sourceOfTruth = sourceOfTruth.ToLowerInvariant();

         #region Back compat

         if (sourceOfTruth == "1" || sourceOfTruth == "true") {
            return SyvaZa.Runtime.Protocols.Base.PassiveMode.Passive;
         }

         if (sourceOfTruth == "0" || sourceOfTruth == "false") {
            return SyvaZa.Runtime.Protocols.Base.PassiveMode.Active;
         }

         #endregion

         switch (sourceOfTruth) {
            case "automatic":
               return SyvaZa.Runtime.Protocols.Base.PassiveMode.Automatic;
            case "active":
               return SyvaZa.Runtime.Protocols.Base.PassiveMode.Active;
            case "passive":
               return SyvaZa.Runtime.Protocols.Base.PassiveMode.Passive;
         }
         return SyvaZa.Runtime.Protocols.Base.PassiveMode.Automatic;
      }

      /// <summary>
      /// Inverse of the reader, always writing the named form. Boolean values from older files are
      /// therefore turned into names on the next Store.
      /// </summary>
      private static string intelligentWritePassiveMode(SyvaZa.Runtime.Protocols.Base.PassiveMode passiveMode) {
         switch (passiveMode) {
            case SyvaZa.Runtime.Protocols.Base.PassiveMode.Automatic:
               return "automatic";
            case SyvaZa.Runtime.Protocols.Base.PassiveMode.Active:
               return "active";
            case SyvaZa.Runtime.Protocols.Base.PassiveMode.Passive:
               return "passive";
            default:
               // An undefined mode throws here, by which point Store has already appended the
               // child elements.
               throw new ArgumentOutOfRangeException("passiveMode");
         }
      }

      /// <summary>
      /// Kind of serialization.
      /// </summary>
      /// <param name="element">The XML-node to serialize to.</param>
      public void Store(XmlElement element) {
         // A read-only project writes nothing, leaving the element untouched.
         if (WebProject.IsReadOnly) {
            return;
         }
         LogCentral.Current.LogInfo(String.Format("[HC {0}]. Storing single publishing server. ID is {1}.", GetHashCode(), _id));
         // Trimming changes the fields themselves, not only the written output.
         _serverName = _serverName == null ? null : _serverName.Trim();
         _serverFolder = _serverFolder == null ? null : _serverFolder.Trim();

         if (!string.IsNullOrEmpty(_userName)) {
            _userName = _userName.Trim();
         }

         // Fills a missing display name before writing. For ProducerHosting this can create the
         // settings object that the next check then writes.
         if (string.IsNullOrEmpty(_visualName)) {
            AutoGenerateVisualName();
         }

         // Children are appended with AppendChild, while attributes are replaced with
         // SetAttribute. Storing into an element that already holds children therefore adds a
         // second set of them.
         if (_producerHostingSettings != null && element.OwnerDocument != null) {
            var nodeProducerHostingSettings = element.OwnerDocument.CreateElement("producerHostingSettings");
            _producerHostingSettings.Store(nodeProducerHostingSettings);
            element.AppendChild(nodeProducerHostingSettings);
         }

         if (_tlsSettings != null && element.OwnerDocument != null) {
            var nodeTlsSettings = element.OwnerDocument.CreateElement("tlssettings");
            _tlsSettings.Store(nodeTlsSettings);
            element.AppendChild(nodeTlsSettings);
         }

         if (_sftpSshSettings != null && element.OwnerDocument != null) {
            var nodeFtpSshSettings = element.OwnerDocument.CreateElement("sftpsshsettings");
            _sftpSshSettings.Store(nodeFtpSshSettings);
            element.AppendChild(nodeFtpSshSettings);
         }

         if (_externalProcessStartConfigurations != null) {
            // Each configuration is written as its own externalprocessstartconfig element, which
            // Load reads back one by one in document order.
            foreach (ExternalProcessStartConfigurationExt externalProcessStartConfiguration in _externalProcessStartConfigurations) {
               if (element.OwnerDocument != null) {
                  var nodeExternalProcessStartConfiguration = element.OwnerDocument.CreateElement("externalprocessstartconfig");
                  externalProcessStartConfiguration.Store(nodeExternalProcessStartConfiguration);
                  element.AppendChild(nodeExternalProcessStartConfiguration);
               }
            }
         }

         if (_phpServerCapabilities != null && element.OwnerDocument!=null) {
            var nodePhpServerCapabilities = element.OwnerDocument.CreateElement("phpServerCapabilities");
            // Written as text content, so the capability XML is escaped inside this element.
            nodePhpServerCapabilities.InnerText = _phpServerCapabilities.SaveToXml();
            element.AppendChild(nodePhpServerCapabilities);
         }

         element.SetAttribute("id", Convert.ToString(_id));
         // Uses the property, which holds the name filled in above.
         element.SetAttribute("visualName", VisualName);
         element.SetAttribute("name", ServerName);
         element.SetAttribute("folder", ServerFolder);
         element.SetAttribute("username", UserName);
         element.SetAttribute("enableImproperDataCloseWorkaround", Convert.ToString(_enableImproperDataCloseWorkaround));
         element.SetAttribute("alternativeDirectoryDetection", Convert.ToString(_alternativeDirectoryDetection));
         // Logs only whether an encrypted password is present, never its value.
         LogCentral.Current.LogInfo(string.Format("[HC {0}]. Encrypted pw is {1}.", GetHashCode(), string.IsNullOrEmpty(_encryptedPassword) ? "empty" : "set"));
         // The encrypted text is written as is; Load reads it straight back into
         // _encryptedPassword.
         element.SetAttribute("password", _encryptedPassword);
         element.SetAttribute("domain", _domain);
         element.SetAttribute("port", Convert.ToString(_port));
         // Passive mode is written as its name, through the helper above, rather than as an
         // integer.
         element.SetAttribute("passive", intelligentWritePassiveMode(_passiveMode));
         element.SetAttribute("useProxy", Convert.ToString(_useProxy));
         element.SetAttribute("useCompression", Convert.ToString(_useCompression));
         element.SetAttribute("additionalConfigurationSettings", _additionalConfigurationSettings);
         element.SetAttribute("wantPublishAssets", Convert.ToString(_wantPublishAssets));
         element.SetAttribute("remarks", _remarks);
         // The proxy type and both protocol enums are stored as integers to match the int casts in
         // Load.
         element.SetAttribute("proxyType", Convert.ToString((int)_proxyType));
         element.SetAttribute("proxyName", _proxyName);
         element.SetAttribute("proxyPort", Convert.ToString(_proxyPort));
         element.SetAttribute("proxyUsername", _proxyUserName);
         element.SetAttribute("proxyPassword", _encryptedProxyPassword);
         element.SetAttribute("maxTransferRate", Convert.ToString(_maxTransferRate));
         element.SetAttribute("advancedSettingsConfigured", Convert.ToString(_advancedSettingsConfigured));
         element.SetAttribute("publishingProtocolType", Convert.ToString((int)_webPublishingProtocolType));
         element.SetAttribute("publishingProtocolUploadBlockStyle", Convert.ToString((int)_webPublishingProtocolUploadBlockStyle));

         // A deep copy, so removing the password attributes for the log line leaves the real
         // element intact.
         var loggedElement = (XmlElement)element.CloneNode(true);
         loggedElement.RemoveAttribute("password");
         loggedElement.RemoveAttribute("proxyPassword");
         LogCentral.Current.LogInfo(string.Format("[HC {0}]. About to store WebPublishingServer-XML:\\r\\n{1}.", GetHashCode(), loggedElement.OuterXml));
      }


      /// <summary>
      /// Clones a server into a new project.
      /// </summary>
      /// <param name="webProject">The new project</param>
      /// <returns>A clone of the server.</returns>
      public WebPublishingServer Clone(WebProject webProject) {
         // The constructor generates a random ID and a fresh capability set, and CopyFrom then
         // overwrites both. The clone therefore keeps the source's ID and belongs to the given
         // project.
         var ret = new WebPublishingServer(_host, webProject);
         ret.CopyFrom(this, StoreInformation.All);
         return ret;
      }
   }
}
