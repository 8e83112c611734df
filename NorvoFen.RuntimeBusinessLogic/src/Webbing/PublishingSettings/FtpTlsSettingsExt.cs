using System;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Text;
using SyvaZa.Runtime.Protocols.FtpProtocol;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings
{
    /// <summary>
    /// The TLS settings of a publishing server as the project stores them: the key file passphrase
    /// is held and written encrypted, and the settings load from and store to the server's
    /// "tlssettings" element.
    /// </summary>
    public class FtpTlsSettingsExt : FtpTlsSettings, ICloneable
    {
        private string _encryptedKeyFilePassphrase = string.Empty;

        public override string KeyFilePassphrase
        {
            get => string.IsNullOrEmpty(_encryptedKeyFilePassphrase) ? string.Empty : StringHelper.DecryptString(_encryptedKeyFilePassphrase, false);
            set => _encryptedKeyFilePassphrase = string.IsNullOrEmpty(value) ? string.Empty : StringHelper.EncryptString(value);
        }

        public object Clone()
        {
            return new FtpTlsSettingsExt
            {
                SecurityType = SecurityType,
                AllowedCipherSuites = AllowedCipherSuites,
                TlsVersion = TlsVersion,
                KeyFilePath = KeyFilePath,
                _encryptedKeyFilePassphrase = _encryptedKeyFilePassphrase
            };
        }

        public void Load(XmlNode node)
        {
            if (node.Attributes == null)
            {
                return;
            }

            XmlHelper.ReadAttribute(out int securityType, node.Attributes["securityType"], (int)SecurityType);
            XmlHelper.ReadAttribute(out int allowedCipherSuites, node.Attributes["allowedCipherSuites"], (int)AllowedCipherSuites);
            XmlHelper.ReadAttribute(out int tlsVersion, node.Attributes["tlsVersion"], (int)TlsVersion);
            XmlHelper.ReadAttribute(out string keyFilePath, node.Attributes["keyFilePath"], KeyFilePath);
            XmlHelper.ReadAttribute(out _encryptedKeyFilePassphrase, node.Attributes["keyFilePassphrase"], string.Empty);

            SecurityType = (FtpSecurity)securityType;
            AllowedCipherSuites = (TlsCipherSuite)allowedCipherSuites;
            TlsVersion = (TlsVersion)tlsVersion;
            KeyFilePath = keyFilePath;
        }

        public void Store(XmlElement element)
        {
            element.SetAttribute("securityType", ((int)SecurityType).ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("allowedCipherSuites", ((int)AllowedCipherSuites).ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("tlsVersion", ((int)TlsVersion).ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("keyFilePath", KeyFilePath);
            element.SetAttribute("keyFilePassphrase", _encryptedKeyFilePassphrase);
        }
    }
}
