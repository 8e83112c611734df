// Part of NorvoFenPhpFileTransfer.ClientRuntime, the product's missing PHP file transfer client assembly, written here in 025 (see README).
using NorvoFenPhpFileTransfer.ClientRuntime.Main;

namespace NorvoFenPhpFileTransfer.ClientRuntime.Parameters
{
    /// <summary>
    /// Files to upload; the upload stops between files when <see cref="ProgressNotify"/> wants to cancel.
    /// </summary>
    public class PhpFileTransferSendFilesInformation
    {
        public PhpFileTransferClientFilePathInfo[] Files { get; set; }
        public IPhpFileTransferClientProgressNotify ProgressNotify { get; set; }
    }

    /// <summary>
    /// Lists the files below a folder whose names match a pattern ('*' and '?').
    /// </summary>
    public class PhpFileTransferRemoteFilesInformation
    {
        public string RelativeFolderPath { get; set; }
        public string SearchPattern { get; set; }
        public bool Recursive { get; set; }
    }

    public class PhpFileTransferRemoteFilesResult
    {
        public PhpFileTransferRemoteFileInfo[] RemoteFileInfos { get; set; }
    }

    /// <summary>
    /// Downloads one file into a local folder, under its own name.
    /// </summary>
    public class PhpFileTransferDownloadFileInformation
    {
        public string RelativeRemoteFilePath { get; set; }
        public string LocalFolderPath { get; set; }
    }

    public class PhpFileTransferRemoveFilesInformation
    {
        public string[] RemoteFilePaths { get; set; }
    }

    /// <summary>
    /// Removes folders with their contents, or only the empty ones.
    /// </summary>
    public class PhpFileTransferRemoveFoldersInformation
    {
        public string[] RemoteFolderPaths { get; set; }
        public bool OnlyIfEmpty { get; set; }
    }

    public class PhpFileTransferFileExistsInformation
    {
        public string RelativeRemoteFilePath { get; set; }
    }

    public class PhpFileTransferFileExistsResult
    {
        public bool Exists { get; set; }
    }

    /// <summary>
    /// A command for the script, e.g. "SITE CHMOD 755 folder".
    /// </summary>
    public class PhpFileTransferCommandInformation
    {
        public string CommandName { get; set; }
    }
}
