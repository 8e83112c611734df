// Part of NorvoFenPhpFileTransfer.ClientRuntime, the product's missing PHP file transfer client assembly, written here in 025 (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using NorvoFenPhpFileTransfer.ClientRuntime.Parameters;

namespace NorvoFenPhpFileTransfer.ClientRuntime.Main
{
    /// <summary>
    /// Client of the PHP file transfer script ("index.php" in the script folder): each operation is
    /// one POST request whose query names the action, the API key and the paths; an uploaded file
    /// is the request body, a downloaded file the response body, a listing one path per line.
    /// The script answers a refused or failed action with an error status and the reason as text.
    /// </summary>
    public class PhpFileTransferClientEngine
    {
        private PhpFileTransferClientConfiguration _configuration;

        public void Configure(PhpFileTransferClientConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void SendFiles(PhpFileTransferSendFilesInformation information)
        {
            foreach (var file in information.Files)
            {
                if (wantCancel(information.ProgressNotify)) return;
                post("upload", new[] { "path", remote(file.RemoteFilePath) }, File.ReadAllBytes(file.LocalFilePath));
            }
        }

        private bool wantCancel(IPhpFileTransferClientProgressNotify notify)
        {
            return (notify != null && notify.WantCancel) ||
                (_configuration.ProgressNotify != null && _configuration.ProgressNotify.WantCancel);
        }

        public PhpFileTransferRemoteFilesResult GetRemoteFiles(PhpFileTransferRemoteFilesInformation information)
        {
            string text = Encoding.UTF8.GetString(post("list", new[]
            {
                "path", remote(information.RelativeFolderPath),
                "pattern", information.SearchPattern ?? "*",
                "recursive", information.Recursive ? "1" : "0"
            }));
            return new PhpFileTransferRemoteFilesResult
            {
                RemoteFileInfos = text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(line => new PhpFileTransferRemoteFileInfo { RelativeFilePathToRoot = line.TrimEnd('\r') }).ToArray()
            };
        }

        public void DownloadFile(PhpFileTransferDownloadFileInformation information)
        {
            string path = remote(information.RelativeRemoteFilePath);
            byte[] content = post("download", new[] { "path", path });
            File.WriteAllBytes(Path.Combine(information.LocalFolderPath, path.Substring(path.LastIndexOf('/') + 1)), content);
        }

        public PhpFileTransferFileExistsResult FileExists(PhpFileTransferFileExistsInformation information)
        {
            byte[] answer = post("exists", new[] { "path", remote(information.RelativeRemoteFilePath) });
            return new PhpFileTransferFileExistsResult { Exists = Encoding.UTF8.GetString(answer).Trim() == "1" };
        }

        public void RemoveFiles(PhpFileTransferRemoveFilesInformation information)
        {
            post("removeFiles", new string[0], lines(information.RemoteFilePaths));
        }

        public void RemoveFolders(PhpFileTransferRemoveFoldersInformation information)
        {
            post("removeFolders", new[] { "onlyIfEmpty", information.OnlyIfEmpty ? "1" : "0" }, lines(information.RemoteFolderPaths));
        }

        public void ExecuteCommand(PhpFileTransferCommandInformation information)
        {
            post("command", new[] { "name", information.CommandName });
        }

        private static byte[] lines(IEnumerable<string> paths)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", paths.Select(remote)));
        }

        /// <summary>
        /// Server paths are separated by '/', whatever the local separator.
        /// </summary>
        private static string remote(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/');
        }

        /// <summary>
        /// Sends one action with its name-value pairs and returns the response body.
        /// </summary>
        private byte[] post(string action, string[] pairs, byte[] body = null)
        {
            var query = new StringBuilder("action=" + action + "&apiKey=" + Uri.EscapeDataString(_configuration.ApiKey ?? string.Empty));
            for (int index = 0; index < pairs.Length; index += 2)
                query.Append('&').Append(pairs[index]).Append('=').Append(Uri.EscapeDataString(pairs[index + 1]));
            var request = (HttpWebRequest)WebRequest.Create(new Uri(_configuration.ServerPhpBaseUri, "index.php?" + query));
            request.Method = "POST";
            if (_configuration.Proxy != null) request.Proxy = _configuration.Proxy;
            request.ServicePoint.Expect100Continue = _configuration.Expect100Continue;
            request.ContentType = "application/octet-stream";
            body = body ?? new byte[0];
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            try
            {
                using (var response = request.GetResponse())
                    return read(response);
            }
            catch (WebException x) when (x.Response != null)
            {
                using (x.Response)
                    throw new PhpFileTransferException(Encoding.UTF8.GetString(read(x.Response)), x);
            }
        }

        private static byte[] read(WebResponse response)
        {
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }

    /// <summary>
    /// The script refused or failed an action; the message is its reason.
    /// </summary>
    [Serializable]
    public class PhpFileTransferException : Exception
    {
        public PhpFileTransferException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
