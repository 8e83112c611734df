using System;
using System.Security.Cryptography;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using SyvaZa.Runtime.Protocols.SftpProtocol;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings
{
	/// <summary>
	/// Represents the extended settings for publishing over Sftp via SSH.
	/// </summary>
	public class SftpSshSettingsExt : SftpSshSettings, ICloneable
	{
		/// <summary>
		/// Gets or sets the passphrase of the key file specified with <see cref="KeyFilePath"/>.
		/// </summary>
		/// <remarks>
		///   The passphrase is kept encrypted in memory. If the key file is unprotected,
		///   specify <see cref="String.Empty"/>.
		/// </remarks>
		public override string KeyFilePassphrase
		{
			get
			{
				// Null or empty ciphertext means no passphrase. In that case the getter returns an
				// empty string, never null.
				if (string.IsNullOrEmpty(_encryptedKeyFilePassphrase))
				{
					return string.Empty;
				}

				try
				{
					return StringHelper.DecryptString(_encryptedKeyFilePassphrase);
				}
				catch (CryptographicException unexpectedCryptographicException)
				{
					LogCentral.Current.LogWarn(
						"Ignoring CryptographicException while decrypting key file passphrase from SftpSshSettings.",
						unexpectedCryptographicException);
					// A passphrase that cannot be decrypted comes back as null, unlike the empty
					// string for an unset one, so callers can tell the two cases apart.
					return null;
				}
			}

			set
			{
				if (string.IsNullOrEmpty(value))
				{
					// Null and empty input are both stored as an empty string and are not
					// encrypted, so Store writes an empty keyFilePassphrase attribute.
					_encryptedKeyFilePassphrase = string.Empty;
				}
				else
				{
					_encryptedKeyFilePassphrase = StringHelper.EncryptString( value );
				}
			}
		}

		#region Cloning and Comparison

		/// <summary>
		/// Performs a deep copy of this instance.
		/// </summary>
		/// <returns>The deep-copied instance.</returns>
		public object Clone()
		{
			SftpSshSettingsExt result = new SftpSshSettingsExt();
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
				"[HC {0}]. Loading SftpSshSettings for publishing server.",
				GetHashCode()));

			// Attributes is null for nodes that are not elements. Then nothing is read and the
			// previous path and passphrase are kept.
			if (node.Attributes != null)
			{
				XmlHelper.ReadAttribute( out string keyFilePathValue, node.Attributes["keyFilePath"] );
				this.KeyFilePath = keyFilePathValue;

				// The attribute is read straight into the encrypted field, so the file holds only
				// ciphertext and nothing is decrypted while loading.
				XmlHelper.ReadAttribute( out _encryptedKeyFilePassphrase, node.Attributes["keyFilePassphrase"] );
			}

			LogCentral.Current.LogInfo(string.Format(
				"[HC {0}]. Finished loading SftpSshSettings.",
				GetHashCode()));
		}

		/// <summary>
		/// Stores the settings into the specified <see cref="XmlElement"/>.
		/// </summary>
		/// <param name="element">The element to store the settings into.</param>
		public void Store(XmlElement element)
		{
			LogCentral.Current.LogInfo(string.Format(
				"[HC {0}]. Storing SftpSettings for current publishing server.",
				GetHashCode()));

			element.SetAttribute( "keyFilePath",   this.KeyFilePath );
			LogCentral.Current.LogInfo(string.Format(
				"[HC {0}]. Encrypted keyfilepassphrase is set: {1}.",
				GetHashCode(), !string.IsNullOrEmpty(_encryptedKeyFilePassphrase)));
			element.SetAttribute( "keyFilePassphrase",   _encryptedKeyFilePassphrase );

			// A deep clone with the passphrase replaced is logged. The element itself keeps the
			// ciphertext, and the log never shows it.
			XmlElement loggedElement = (XmlElement)element.CloneNode(true);
			loggedElement.SetAttribute( "keyFilePassphrase", "(modified)" );
			LogCentral.Current.LogInfo(string.Format(
				"[HC {0}]. About to store SftpSshSetting-XML:\\r\\n{1}.",
				GetHashCode(), loggedElement.OuterXml ));
		}

		/// <summary>
		/// Copies all values of this object from the specified source object.
		/// </summary>
		/// <param name="source">The source object to copy the values from.</param>
		protected void CopyFrom(SftpSshSettings source)
		{
			// The cast throws InvalidCastException unless source is a SftpSshSettingsExt.
			SftpSshSettingsExt localSource = (SftpSshSettingsExt)source;
			KeyFilePassphrase = source.KeyFilePassphrase;
			KeyFilePath       = source.KeyFilePath;
			// This runs after the setter above and overwrites what it encrypted, so the copy holds
			// exactly the source's ciphertext. A passphrase that failed to decrypt is therefore
			// carried over rather than lost as null.
			_encryptedKeyFilePassphrase = localSource._encryptedKeyFilePassphrase;
		}

		#endregion

		private string _encryptedKeyFilePassphrase;
	}
}
