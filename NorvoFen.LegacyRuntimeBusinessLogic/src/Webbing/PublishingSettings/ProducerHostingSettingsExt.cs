using System;
using System.Net;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBase.Http;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings
{
	/// <summary>
	/// Represents the 'extended' settings used for the communication with a NorvoFen Online-Modules.
	/// </summary>
	public class ProducerHostingSettingsExt : ICloneable
	{
		/// <summary>
		/// Creates a new instance of <see cref="ProducerHostingSettingsExt"/>.
		/// </summary>
		/// <param name="webProject"></param>
		public ProducerHostingSettingsExt(WebProject webProject)
		{
			// The web project is held by reference and never replaced, so UserName and Password
			// always read and write that project's general settings rather than fields of this
			// instance.
			_webProject = webProject;
		}

		#region ProducerHostingSettings implementation

		// Remark: The account-relevant data username and password for the access to NorvoFen Online-Modules for special
		// file transfer is stored in the website's settings, not in the publishing server settings!

		/// <summary>
		/// Gets or sets the username used for the NorvoFen Online-Modules authentication.
		/// </summary>
		public string UserName
		{
			get
			{
				return _webProject.SettingsGeneral.NorvoFenOnlineModulesUserName;
			}
			set
			{
				_webProject.SettingsGeneral.NorvoFenOnlineModulesUserName = value;
			}
		}

		/// <summary>
		/// Gets or sets the password used for the NorvoFen Online-Modules authentication.
		/// </summary>
		public string Password
		{
			get
			{
				return _webProject.SettingsGeneral.NorvoFenOnlineModulesPassword;
			}
			set
			{
				_webProject.SettingsGeneral.NorvoFenOnlineModulesPassword = value;
			}
		}

		/// <summary>
		/// Gets the proxy used for the HTTP features of this producer.
		/// </summary>
		public IWebProxy WebProxy
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _webProxy;
			}

			private set
			{
				_webProxy = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the 100-continue setting (otherwise 'default behavior')
		/// is to be used.
		/// </summary>
		/// <remarks>
		///   From Microsoft: "An appropriate wininet.dll must be installed on the client computer to use 100-Continue."
		///   http://support.microsoft.com/kb/819450/en-us
		/// </remarks>
		public bool Expect100Continue
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _expect100Continue;
			}

			set
			{
				_expect100Continue = value;
			}
		}

		#endregion

		#region Cloning and Comparison

		/// <summary>
		/// Performs a deep copy of this instance.
		/// </summary>
		/// <returns>The deep-copied instance.</returns>
		public object Clone()
		{
			// The clone is bound to the same web project, so CopyFrom writing UserName and
			// Password writes back into the shared project settings. Only the proxy reference and
			// the Expect100Continue flag are held per instance.
			ProducerHostingSettingsExt result = new ProducerHostingSettingsExt( _webProject );
			result.CopyFrom( this );

			return result;
		}

		/// <summary>
		/// Loads the settings of the subclass from the specified <see cref="XmlNode"/>.
		/// </summary>
		/// <param name="node">The XML-Node which holds the subclass-specific settings.</param>
		public void Load(XmlNode node)
		{
			LogCentral.Current.LogInfo(string.Format(
				"[HC {0}]. Loading ProducerHostingSettingsExt for publishing server.",
				GetHashCode()));

			XmlHelper.ReadNode( out bool expect100ContinueValue, node.SelectSingleNode("expect100Continue"), true );
			this.Expect100Continue = expect100ContinueValue;

			XmlHelper.ReadNode(out string webProxyValue, node.SelectSingleNode("webProxy") );
			WebProxySerializator newProxySerializator = StringHelper.DeserializeFromString(webProxyValue) as WebProxySerializator;
			// Any string that does not deserialize to a WebProxySerializator yields null through
			// the 'as' cast. That clears a proxy set earlier instead of keeping it.
			_webProxy = newProxySerializator == null ? null : newProxySerializator.WebProxy;

			LogCentral.Current.LogInfo(string.Format(
				"[HC {0}]. Finished loading ProducerHostingSettingsExt.",
				GetHashCode()));
		}

		/// <summary>
		/// Stores the settings into the specified <see cref="XmlElement"/>.
		/// </summary>
		/// <param name="element">The element to store the settings into.</param>
		public void Store(XmlElement element)
		{
			LogCentral.Current.LogInfo(string.Format(
				"[HC {0}]. Storing ProducerHostingSettingsExt for current publishing server.",
				GetHashCode()));

			XmlDocument doc = element.OwnerDocument;
			// Without an owner document no child elements can be created, so nothing is written.
			// The start and finish log lines still run.
			if (doc != null)
			{
				XmlElement node1 = doc.CreateElement("expect100Continue");
				element.AppendChild(node1);
				// bool.ToString() writes "True" or "False" under the element name that Load reads
				// back.
				node1.InnerText = Expect100Continue.ToString();

				XmlElement node2 = doc.CreateElement("webProxy");
				element.AppendChild(node2);
				// A null WebProxy is still wrapped and serialized, so the webProxy element is
				// written even when no proxy is configured.
				node2.InnerText = StringHelper.SerializeToString( new WebProxySerializator(WebProxy) );
			}

			LogCentral.Current.LogInfo(string.Format(
				"[HC {0}]. Finished storing ProducerHostingSettingsExt.",
				GetHashCode()));
		}

		/// <summary>
		/// Sets the web proxy to be used.
		/// </summary>
		/// <param name="webProxy">Specifies the clientwise configured webproxy to be used, or <c>NULL</c> if none.</param>
		public void SetProxySettings(IWebProxy webProxy)
		{
			WebProxy = webProxy;
		}

		/// <summary>
		/// Copies all values of this object from the specified source object.
		/// </summary>
		/// <param name="source">The source object to copy the values from.</param>
		protected void CopyFrom(ProducerHostingSettingsExt source)
		{
			Password = source.Password;
			UserName = source.UserName;
			// The private setter is reachable here because source and target are the same class.
			// The proxy instance is shared, not rebuilt.
			WebProxy = source.WebProxy;
			Expect100Continue = source.Expect100Continue;
		}

		#endregion

		private readonly WebProject _webProject;

		private IWebProxy _webProxy;
		/// <summary>
		/// A new instance uses 100-continue until Load or the setter changes it.
		/// </summary>
		private bool _expect100Continue = true;
	}
}
