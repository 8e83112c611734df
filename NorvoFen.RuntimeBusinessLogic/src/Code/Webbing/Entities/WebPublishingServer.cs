/*
 * Holds the settings for one FTP publishing target: host, folder, credentials, port, passive mode,
 * an optional proxy, and whether it is the project's primary server. Instances are kept in the
 * project settings: Load and Store map the fields to XML attributes, and Delete removes the server
 * from the settings list by ID. Both passwords are held only in encrypted form in the fields and
 * the XML, and are decrypted on each read of Password or ProxyPassword. CopyFrom and Clone
 * duplicate every field, so a clone has the same ID as its source.
 */
using System;
using System.Xml;
using Zeta.EnterpriseLibrary;
using Zeta.EnterpriseLibrary.Logging;
using Zeta.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBase.Code.Ftp;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities
{
	/// <summary>
	/// Summary description for WebPublishingServer.
	/// </summary>
	public class WebPublishingServer : WebEntityBase, IIdentifier, ICloneable
	{
		/// <summary>
		/// Zero only until the constructor or Load assigns a random number; IsEmpty is true while
		/// it is zero or below.
		/// </summary>
		private int _id;
		private bool _isPrimary = false;
		private bool _wantPublishAssets;
		private string _visualName = null;
		private string _serverName = null;
		private string _serverFolder = null;
		private string _userName = null;
		/// <summary>
		/// Holds the result of StringHelper.EncryptString, never the plain password; Load and Store
		/// move it to and from XML as is.
		/// </summary>
		private string _encryptedPassword = null;
		private int _port;
		private bool _usePassive;
		private bool _useProxy = false;
		private string _additionalConfigurationSettings = null;

		private FtpProxy.ProxyType _proxyType;
		private string _proxyName = null;
		private int _proxyPort;
		private string _proxyUserName = null;
		private string _encryptedProxyPassword = null;

		private string _remarks = null;
		
		#region Constructors
		public WebPublishingServer(WebProject webProject) : base(webProject)
		{
			// _id is still at its default of zero here, so every new instance receives a random
			// ID, which Load or CopyFrom may later replace.
			if(_id <= 0) {
				AutoGenerateID();
			}
		}
		#endregion

		public void AutoGenerateID()
		{
			_id = GetNextRandomNumber();
		}



		#region Delete
		/// <summary>
		/// Removes the <see cref="WebPublishingServer">publishing server</see> from the <see cref="WebProject"/>; but does not actually delete the <see cref="WebPublishingServer">publishing server</see>.
		/// </summary>
		public override void Delete()
		{
			// Remove the publishing server and write engine configuration to disk (this might throw an exception):
			base.Delete();
			// Removal is keyed on ID, so a clone with the same ID removes the same entry as its
			// source.
			WebProject.Settings.RemovePublishingServerByID(ID);
		}
		#endregion


		#region Load /CopyTo / Store
		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);

			WebPublishingServer typedSource = source as WebPublishingServer;
			if(typedSource != null) {
				// The ID is copied too, so the clone and its source count as the same server for
				// IsPrimary and RemovePublishingServerByID.
				this._id = typedSource._id;
				this._isPrimary = typedSource._isPrimary;
				this._wantPublishAssets = typedSource._wantPublishAssets;
				this._visualName = typedSource._visualName;
				this._serverName = typedSource._serverName;
				this._serverFolder = typedSource._serverFolder;
				this._userName = typedSource._userName;
				this._encryptedPassword = typedSource._encryptedPassword;
				this._port = typedSource._port;
				this._usePassive = typedSource._usePassive;
				this._useProxy = typedSource._useProxy;
				this._additionalConfigurationSettings = typedSource._additionalConfigurationSettings;

				this._proxyType = typedSource._proxyType;
				this._proxyName = typedSource._proxyName;
				this._proxyPort = typedSource._proxyPort;
				this._proxyUserName = typedSource._proxyUserName;
				this._encryptedProxyPassword = typedSource._encryptedProxyPassword;

				this._remarks = typedSource._remarks;
			}
		}
		#endregion

		#region ToString
		public override string ToString()
		{
			// Returns VisualName, which Load fills from ServerName when no visual name was stored.
			return this.VisualName;
		}
		#endregion


		#region Properties
		public override bool IsEmpty
		{
			get
			{
				return (_id <= 0);
			}
		}

		public int ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}
		
		public bool WantPublishAssets
		{
			get
			{
				return _wantPublishAssets;
			}
			set
			{
				_wantPublishAssets = value;
			}
		}
		
		public string VisualName
		{
			get
			{
				return _visualName;
			}
			set
			{
				_visualName = value;
			}
		}
		
		public string ServerName
		{
			get
			{
				return _serverName;
			}
			set
			{
				_serverName = value;
			}
		}

		public string ServerFolder
		{
			get
			{
				return _serverFolder;
			}
			set
			{
				_serverFolder = value;
			}
		}

		public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				_userName = value;
			}
		}

		public int Port
		{
			get
			{
				return _port;
			}
			set
			{
				_port = value;
			}
		}

		public bool UsePassive
		{
			get
			{
				return _usePassive;
			}
			set
			{
				_usePassive = value;
			}
		}

		public bool UseProxy
		{
			get
			{
				return _useProxy;
			}
			set
			{
				_useProxy = value;
			}
		}

		public string AdditionalConfigurationSettings
		{
			get
			{
				return _additionalConfigurationSettings;
			}
			set
			{
				_additionalConfigurationSettings = value;
			}
		}

		public FtpProxy Proxy
		{
			get
			{
				// No proxy object is built unless UseProxy is set, a proxy type other than None is
				// chosen and a host name is present.
				if(!_useProxy || 
					_proxyType == FtpProxy.ProxyType.None || 
					string.IsNullOrEmpty(_proxyName)) {
					return null;
				}

				// A new object is built on each read, with ProxyPassword decrypted at that moment;
				// a failed decryption leaves its Password null.
				return new FtpProxy{
					Host = _proxyName, 
					Port = _proxyPort, 
					Type = _proxyType,
					UserName = _proxyUserName,
					Password = this.ProxyPassword
				};
			}
		}

		public FtpProxy.ProxyType ProxyType
		{
			get
			{
				return _proxyType;
			}
			set
			{
				_proxyType = value;
			}
		}
		

		public string ProxyName
		{
			get
			{
				return _proxyName;
			}
			set
			{
				_proxyName = value;
			}
		}
		

		public int ProxyPort
		{
			get
			{
				return _proxyPort;
			}
			set
			{
				_proxyPort = value;
			}
		}
		

		public string ProxyUserName
		{
			get
			{
				return _proxyUserName;
			}
			set
			{
				_proxyUserName = value;
			}
		}
		
		public bool IsPrimary
		{
			get
			{
				return _isPrimary;
			}
			set
			{
				// Repeating the current value does nothing, and setting false changes only this
				// server.
				if(value != _isPrimary) {
					if(value) { // isPrimary changes from FALSE to TRUE...
						// Other servers are cleared only when the settings already report a
						// primary server.
						if(WebProject.Settings.PrimaryPublishingServer != null) {

							// We already have a primary publishing server, which should be reset to FALSE:
							foreach(WebPublishingServer publishingServer in WebProject.Settings.PublishingServers) {
								// A server is left alone if it has this server's ID or is this
								// instance, so a clone sharing the ID keeps its flag.
								if(publishingServer._isPrimary && publishingServer._id != this._id && publishingServer != this) {
									publishingServer._isPrimary = false;
								}
							}
						}
					}

					// Set scope value for this publishing server: 
					_isPrimary = value;
				}
			}
		}

		public string Password
		{
			get
			{
				// An empty stored value reads back as string.Empty, while a value that fails to
				// decrypt is logged and read back as null, so callers can tell the two apart.
				if(string.IsNullOrEmpty(_encryptedPassword)) {
					return string.Empty;
				}

				try {
					return StringHelper.DecryptString(_encryptedPassword);
				}
				catch(System.Security.Cryptography.CryptographicException p_ex) {
					LogCentral.Current.LogWarn("Ignoring CryptographicException while decrypting publishing server's password.", p_ex);
					return null;
				}
			}
			set
			{
				// Null and empty are both stored as string.Empty, so they read back as
				// string.Empty.
				if(string.IsNullOrEmpty(value)) {
					_encryptedPassword = string.Empty;
				}
				else {
					_encryptedPassword = StringHelper.EncryptString(value);
				}
			}
		}

		public string ProxyPassword
		{
			get
			{
				// Same rules as Password: string.Empty when nothing is stored, and null when
				// decryption fails.
				if(string.IsNullOrEmpty(_encryptedProxyPassword)) {
					return string.Empty;
				}

				try {
					return StringHelper.DecryptString(_encryptedProxyPassword);
				}
				catch(System.Security.Cryptography.CryptographicException p_ex) {
					LogCentral.Current.LogWarn("Ignoring CryptographicException while decrypting user's password.", p_ex);
					return null;
				}
			}
			set
			{
				if(string.IsNullOrEmpty(value)) {
					_encryptedProxyPassword = string.Empty;
				}
				else {
					_encryptedProxyPassword = StringHelper.EncryptString(value);
				}
			}
		}
		
		public string Remarks
		{
			get
			{
				return _remarks;
			}
			set
			{
				_remarks = value;
			}
		}
		#endregion


		#region Load / Store
		public override void Load(XmlNode node)
		{
			base.Load(node);

			// Attribute names differ from property names in places: ServerName is 'name' and
			// ProxyUserName is 'proxyUsername'. Store must write the same names.
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _id, node.Attributes["id"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _isPrimary, node.Attributes["isPrimary"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _visualName, node.Attributes["visualName"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _serverName, node.Attributes["name"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _serverFolder, node.Attributes["folder"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _userName, node.Attributes["username"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _encryptedPassword, node.Attributes["password"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _port, node.Attributes["port"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _usePassive, node.Attributes["passive"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _useProxy, node.Attributes["useProxy"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _additionalConfigurationSettings, node.Attributes["additionalConfigurationSettings"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _wantPublishAssets, node.Attributes["wantPublishAssets"]);

			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _remarks, node.Attributes["remarks"]);

			// The proxy type is stored as the enum's integer value, matching the (int) cast in
			// Store.
			int proxyType = 0;
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out proxyType, node.Attributes["proxyType"]);
			_proxyType = (FtpProxy.ProxyType)proxyType;
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _proxyName, node.Attributes["proxyName"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _proxyPort, node.Attributes["proxyPort"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _proxyUserName, node.Attributes["proxyUsername"]);
			Zeta.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _encryptedProxyPassword, node.Attributes["proxyPassword"]);

			//
			// Postprocessing:
			//
			if(_id <= 0) {
				// A file without a positive id gets a new random one, just as the constructor
				// does.
				AutoGenerateID();
			}
			
			// If the user did not enter a visual name, use the DNS-Name:
			if(string.IsNullOrEmpty(_visualName)) {
				// A server saved without a visual name therefore shows its host name, for example
				// in ToString.
				_visualName = _serverName;
			}
		}

		public void Store(XmlElement element)
		{
			// Clean up data:
			_serverName = _serverName.Trim();
			// Trimming writes back into the fields, so Store also changes this object. ServerName,
			// ServerFolder and UserName must not be null when Store runs.
			_serverFolder = _serverFolder.Trim();
			_userName = _userName.Trim();

			// Write attributes:
			element.SetAttribute("id", System.Convert.ToString(_id));
			// Booleans and numbers go through Convert.ToString, so a flag is written as 'True' or
			// 'False'.
			element.SetAttribute("isPrimary", System.Convert.ToString(this.IsPrimary));
			element.SetAttribute("visualName", VisualName);
			element.SetAttribute("name", ServerName);
			element.SetAttribute("folder", ServerFolder);
			element.SetAttribute("username", UserName);
			// Passwords are written still encrypted, exactly as Load read them.
			element.SetAttribute("password", _encryptedPassword);
			element.SetAttribute("port", System.Convert.ToString(_port));
			element.SetAttribute("passive", System.Convert.ToString(_usePassive));
			element.SetAttribute("useProxy", System.Convert.ToString(_useProxy));
			element.SetAttribute("additionalConfigurationSettings", _additionalConfigurationSettings);
			element.SetAttribute("wantPublishAssets", Convert.ToString(_wantPublishAssets));
			
			element.SetAttribute("remarks", _remarks);
			
			element.SetAttribute("proxyType", System.Convert.ToString((int)_proxyType));
			element.SetAttribute("proxyName", _proxyName);
			element.SetAttribute("proxyPort", System.Convert.ToString(_proxyPort));
			element.SetAttribute("proxyUsername", _proxyUserName);
			element.SetAttribute("proxyPassword", _encryptedProxyPassword);
		}
		#endregion
		
		#region ICloneable
		public object Clone()
		{
			// The new instance first draws a random ID in its constructor, which CopyFrom then
			// overwrites with this server's ID.
			WebPublishingServer clone = new WebPublishingServer(this.WebProject);
			clone.CopyFrom(this);
			return clone;
		}
		#endregion
	}
}
