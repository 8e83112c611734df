// Part of NorvoFenPhpFileTransfer.ClientRuntime, the product's missing PHP file transfer client assembly, written here in 025 (see README).
namespace NorvoFenPhpFileTransfer.ClientRuntime.Main
{
    /// <summary>
    /// A local file and the path relative to the script's root folder that it is stored under.
    /// </summary>
    public class PhpFileTransferClientFilePathInfo
    {
        public string LocalFilePath { get; set; }
        public string RemoteFilePath { get; set; }
    }

    /// <summary>
    /// A file on the server.
    /// </summary>
    public class PhpFileTransferRemoteFileInfo
    {
        /// <summary>
        /// The path relative to the script's root folder, separated by '/'.
        /// </summary>
        public string RelativeFilePathToRoot { get; set; }
    }
}
