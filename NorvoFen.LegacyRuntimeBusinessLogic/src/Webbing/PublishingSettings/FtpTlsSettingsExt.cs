/*
 * Extends FTP TLS settings so that the key file passphrase is held only in encrypted form and
 * persisted that way in XML. The property setter encrypts through StringHelper and the getter
 * decrypts on every read. Load, Store and CopyFrom move the encrypted string directly, so the
 * passphrase is written to XML exactly as encrypted. The other settings are stored as integer enum
 * values and a plain path.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using SyvaZa.Runtime.Protocols.FtpProtocol;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings
{
    /// <summary>
    /// Provides an extented version of <c>FtpTlsSettings</c>.
    /// </summary>
    public class FtpTlsSettingsExt : FtpTlsSettings, ICloneable
    {
        /// <summary>
        /// Encrypted passphrase text, where empty means no passphrase; it is null until it is first
        /// set or loaded.
        /// </summary>
        private string _encryptedKeyFilePassphrase;

        public override string KeyFilePassphrase
        {
            get
            {
                if (string.IsNullOrEmpty(_encryptedKeyFilePassphrase))
                {
                    return string.Empty;
                }

                try
                {
                    // Decrypts on each access; nothing is cached.
                    return StringHelper.DecryptString(_encryptedKeyFilePassphrase);
                }
                catch (CryptographicException Exc)
                {
                    LogCentral.Current.LogWarn("Ignoring CryptographicException while decrypting key file passphrase from tls settings.", Exc);
                    // A failed decryption is logged as a warning and yields null, while a missing
                    // passphrase yields an empty string.
                    return null;
                }
            }
            set
            {
                // Null and empty both clear the stored value to empty, so the getter then returns
                // empty.
                if (string.IsNullOrEmpty(value))
                {
                    _encryptedKeyFilePassphrase = string.Empty;
                    return;
                }

                _encryptedKeyFilePassphrase = StringHelper.EncryptString(value);
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a copy of this FtpTlsSettingsExt.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public object Clone()
        {
            // CopyFrom carries over the encrypted field, so the clone holds the same ciphertext as
            // the original.
            FtpTlsSettingsExt result = new FtpTlsSettingsExt();
            result.CopyFrom(this);

            return result;
        }
        #endregion

        #region ISerializableXml Members

        /// <summary>
        /// Loads the state of the object from XML.
        /// </summary>
        /// <param name="node">The XmlNode from whose we can load the state.</param>
        public void Load(XmlNode node)
        {
            LogCentral.Current.LogInfo(
                string.Format("[HC {0}]. Loading TlsSettings for publishing server.", GetHashCode()));

            if (node.Attributes != null)
            {
                int securityTypeAsInt;
                XmlHelper.ReadAttribute(out securityTypeAsInt, node.Attributes["securityType"]);
                // Enum values are cast from the stored integers without range checks.
                SecurityType = (FtpSecurity)securityTypeAsInt;

                int allowedCipherSuitesAsInt;
                XmlHelper.ReadAttribute(out allowedCipherSuitesAsInt, node.Attributes["allowedCipherSuites"]);
                AllowedCipherSuites = (TlsCipherSuite)allowedCipherSuitesAsInt;

                int tlsVersionAsInt;
                XmlHelper.ReadAttribute(out tlsVersionAsInt, node.Attributes["tlsVersion"]);
                TlsVersion = (TlsVersion)tlsVersionAsInt;

                string keyFilePath;
                XmlHelper.ReadAttribute(out keyFilePath, node.Attributes["keyFilePath"]);
                KeyFilePath = keyFilePath;

                // Read straight into the field without decrypting; the attribute is expected to
                // hold the encrypted form that Store writes.
                XmlHelper.ReadAttribute(out _encryptedKeyFilePassphrase, node.Attributes["keyFilePassphrase"]);
            }

            LogCentral.Current.LogInfo(
                string.Format("[HC {0}]. Finished loading TlsSettings.", GetHashCode()));
        }

        /// <summary>
        /// Stores the state of the object to XML.
        /// </summary>
        /// <param name="element">The XmlElement representing the current object.</param>
        public void Store(XmlElement element)
        {
            LogCentral.Current.LogInfo(
                string.Format("[HC {0}]. Storing TlsSettings for current publishing server.", GetHashCode()));

            element.SetAttribute("securityType", Convert.ToString((int)SecurityType));
            element.SetAttribute("allowedCipherSuites", Convert.ToString((int)AllowedCipherSuites));
            element.SetAttribute("tlsVersion", Convert.ToString((int)TlsVersion));

            element.SetAttribute("keyFilePath", KeyFilePath);
            LogCentral.Current.LogInfo(
                string.Format(
                    "[HC {0}]. Encrypted keyfilepassphrase is set: {1}.", GetHashCode(), !string.IsNullOrEmpty(_encryptedKeyFilePassphrase)));

            // Writes the ciphertext unchanged, matching what Load reads back into the field.
            element.SetAttribute("keyFilePassphrase", _encryptedKeyFilePassphrase);

            LogCentral.Current.LogInfo(
                string.Format("[HC {0}]. Finished storing TlsSettings.", GetHashCode()));
        }
        #endregion

        /// <summary>
        /// Clones all properties from the specified source.
        /// </summary>
        /// <param name="source">The source FtpTlsSettings.</param>
        protected void CopyFrom(FtpTlsSettings source)
        {
            // The source must be an FtpTlsSettingsExt: any other FtpTlsSettings makes this cast
            // throw InvalidCastException, and a null source gives a NullReferenceException on the
            // next line.
            FtpTlsSettingsExt castedSource = (FtpTlsSettingsExt)source;

            AllowedCipherSuites = castedSource.AllowedCipherSuites;
            KeyFilePassphrase = castedSource.KeyFilePassphrase;
            KeyFilePath = castedSource.KeyFilePath;
            SecurityType = castedSource.SecurityType;
            TlsVersion = castedSource.TlsVersion;
            // Overwrites what the KeyFilePassphrase assignment above stored, so the result is the
            // source ciphertext itself rather than a fresh encryption of the decrypted text. If
            // the source could not be decrypted, the assignment above set the field to empty, and
            // this line still restores the original ciphertext.
            _encryptedKeyFilePassphrase = castedSource._encryptedKeyFilePassphrase;
        }
    }
}
