/*
 * Holds a key file path and its passphrase as settable strings.
 */
namespace SyvaZa.Runtime.Protocols.SftpProtocol
{
    public class SftpSshSettings
    {
        public string KeyFilePath { get; set; }

        public virtual string KeyFilePassphrase { get; set; }
    }
}
