using System;
using System.IO;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Text;
using SyvaZa.Runtime.Protocols.SftpProtocol;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings
{
    /// <summary>
    /// The SSH key settings of an SFTP publishing server as the project stores them: the key is
    /// either held inline or read from a file, the passphrase is held and written encrypted, and a
    /// key file inside the project's base folder is written relative to it.
    /// </summary>
    public class SftpSshSettingsExt : SftpSshSettings, ICloneable
    {
        private string _encryptedKeyFilePassphrase = string.Empty;

        public string KeyFileContent { get; set; }

        public override string KeyFilePassphrase
        {
            get => string.IsNullOrEmpty(_encryptedKeyFilePassphrase) ? string.Empty : StringHelper.DecryptString(_encryptedKeyFilePassphrase, false);
            set => _encryptedKeyFilePassphrase = string.IsNullOrEmpty(value) ? string.Empty : StringHelper.EncryptString(value);
        }

        public SftpCertStorageKind CertificateStorage()
        {
            if (!string.IsNullOrEmpty(KeyFileContent))
            {
                return SftpCertStorageKind.Inline;
            }

            return string.IsNullOrEmpty(KeyFilePath) ? SftpCertStorageKind.None : SftpCertStorageKind.OnDisk;
        }

        public object Clone()
        {
            return new SftpSshSettingsExt
            {
                KeyFilePath = KeyFilePath,
                KeyFileContent = KeyFileContent,
                _encryptedKeyFilePassphrase = _encryptedKeyFilePassphrase
            };
        }

        public void Load(DirectoryInfo baseFolderPath, XmlNode node)
        {
            if (node.Attributes == null)
            {
                return;
            }

            XmlHelper.ReadAttribute(out string keyFilePath, node.Attributes["keyFilePath"], string.Empty);
            XmlHelper.ReadAttribute(out string keyFileContent, node.Attributes["keyFileContent"], string.Empty);
            XmlHelper.ReadAttribute(out _encryptedKeyFilePassphrase, node.Attributes["keyFilePassphrase"], string.Empty);

            KeyFilePath = !string.IsNullOrEmpty(keyFilePath) && baseFolderPath != null && !Path.IsPathRooted(keyFilePath)
                ? ZspPathHelper.Combine(baseFolderPath.FullName, keyFilePath)
                : keyFilePath;
            KeyFileContent = keyFileContent;
        }

        public void Store(DirectoryInfo baseFolderPath, XmlElement element)
        {
            var keyFilePath = KeyFilePath ?? string.Empty;
            if (keyFilePath.Length > 0 && baseFolderPath != null &&
                keyFilePath.StartsWith(baseFolderPath.FullName, StringComparison.OrdinalIgnoreCase))
            {
                keyFilePath = ZspPathHelper.GetRelativePath(baseFolderPath.FullName, keyFilePath);
            }

            element.SetAttribute("keyFilePath", keyFilePath);
            element.SetAttribute("keyFileContent", KeyFileContent ?? string.Empty);
            element.SetAttribute("keyFilePassphrase", _encryptedKeyFilePassphrase);
        }
    }
}
