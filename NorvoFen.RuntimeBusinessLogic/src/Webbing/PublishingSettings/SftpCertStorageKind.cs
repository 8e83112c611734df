namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings
{
    /// <summary>
    /// Where the SSH private key of an SFTP server comes from: text held in the settings, a key
    /// file, or none (password only).
    /// </summary>
    public enum SftpCertStorageKind
    {
        None,
        Inline,
        OnDisk
    }
}
