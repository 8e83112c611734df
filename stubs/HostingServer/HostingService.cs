// Stand-in for the vendor's hosting upload web service (SOAP 1.1 over HTTP on 127.0.0.1): answers the
// operations that TordaLor.ClientRuntime's proxy calls and keeps the uploaded files in a folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using LoopbackHttp;

namespace HostingServer
{
    public sealed class HostingService : LoopbackHttpService
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "http://services.tordalor.com/hosting";
        private static readonly Regex SubdomainPattern = new Regex("^[a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?$", RegexOptions.IgnoreCase);

        private readonly object _lock = new object();
        private readonly Dictionary<string, Upload> _uploads = new Dictionary<string, Upload>();
        private readonly Dictionary<string, string> _subdomainOwners = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Listens on 127.0.0.1 at the given port, or at a free one when it is 0.
        /// </summary>
        public HostingService(string rootFolderPath, int port = 0)
            : base(port)
        {
            RootFolderPath = Path.GetFullPath(rootFolderPath);
            Directory.CreateDirectory(RootFolderPath);
            BaseUrl = $"http://127.0.0.1:{Port}/";
            Start(BaseUrl);
        }

        public string RootFolderPath { get; }
        public string BaseUrl { get; }
        public Uri ServiceUri => new Uri(BaseUrl + "Web/HostingCommunicationService.asmx");

        /// <summary>
        /// Reads the SOAP envelope, runs its operation and writes either the wrapped result or a
        /// fault worded as an ASMX service words it.
        /// </summary>
        protected override void Handle(HttpListenerContext context)
        {
            XElement body;
            try
            {
                var request = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                var operation = request.Name.LocalName;
                object[] result;
                lock (_lock)
                {
                    result = perform(operation, request.Elements().First());
                }
                body = new XElement(Ns + (operation + "Response"), new XElement(Ns + (operation + "Result"), result));
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                body = new XElement(Soap + "Fault",
                    new XElement("faultcode", "soap:Server"),
                    new XElement("faultstring", $"Server was unable to process request. ---> {ex.GetType().FullName}: {ex.Message}"),
                    new XElement("detail"));
                context.Response.StatusCode = 500;
            }
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body));
            var bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object[] perform(string operation, XElement information)
        {
            switch (operation)
            {
                case "SendFileInitialize": return sendFileInitialize(information);
                case "SendFileTransfer": return sendFileTransfer(information);
                case "DownloadFolderList": return downloadFolderList(information);
                case "FileExists": return new object[] { element("Exists", File.Exists(fullPath(value(information, "RelativeFilePath")))) };
                case "DownloadFile": return downloadFile(information);
                case "RemoveFiles": return removeFiles(information);
                case "RemoveFolders": return removeFolders(information);
                case "PerformCommand": return performCommand(value(information, "CommandName"));
                case "GetServerInformation": return getServerInformation(information);
                case "GetSubdomainAvailability":
                    return new object[] { element("IsAvailable", isAvailable(value(information, "DesiredSubdomain"), value(information, "ProducerUserEMailAddress"))) };
                default: throw new ApplicationException($"Unknown operation '{operation}'.");
            }
        }

        private object[] sendFileInitialize(XElement information)
        {
            var token = Guid.NewGuid().ToString("N");
            var upload = new Upload
            {
                FilePathOnServer = value(information, "FilePathOnServer"),
                FilePath = fullPath(value(information, "FilePathOnServer")),
                TotalNumberOfPackets = (int)information.Element(Ns + "TotalNumberOfPackets")
            };
            _uploads[token] = upload;
            // An empty file has no packets, so it is written at once.
            tryFinish(token, upload);
            return new object[] { element("FilePathOnServer", upload.FilePathOnServer), element("UniqueToken", token) };
        }

        private object[] sendFileTransfer(XElement information)
        {
            var token = value(information, "UniqueToken");
            if (!_uploads.TryGetValue(token ?? string.Empty, out var upload))
            {
                throw new ApplicationException($"No upload is open for token '{token}'.");
            }
            upload.Packets[(int)information.Element(Ns + "PacketNumber")] = Convert.FromBase64String(value(information, "Bytes") ?? string.Empty);
            return new object[]
            {
                element("FilePathOnServer", upload.FilePathOnServer),
                element("UniqueToken", token),
                element("FinishedUploading", tryFinish(token, upload))
            };
        }

        /// <summary>
        /// Writes the file once every packet is there, in packet order.
        /// </summary>
        private bool tryFinish(string token, Upload upload)
        {
            if (upload.Packets.Count < upload.TotalNumberOfPackets)
            {
                return false;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(upload.FilePath));
            File.WriteAllBytes(upload.FilePath, upload.Packets.Values.SelectMany(bytes => bytes).ToArray());
            _uploads.Remove(token);
            return true;
        }

        private object[] downloadFolderList(XElement information)
        {
            var folderPath = fullPath(value(information, "RelativeFolderPath"));
            var searchPattern = value(information, "SearchPattern");
            var option = (bool)information.Element(Ns + "Recursive") ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            var files = Directory.Exists(folderPath)
                ? Directory.GetFiles(folderPath, string.IsNullOrEmpty(searchPattern) ? "*" : searchPattern, option)
                : new string[0];
            return new object[]
            {
                element("Files", files.Select(filePath => element("DownloadFileInfo",
                    element("RelativeFilePathToRequestedFolder", relativePath(folderPath, filePath)),
                    element("RelativeFilePathToRoot", relativePath(RootFolderPath, filePath)),
                    element("FileSize", new FileInfo(filePath).Length))))
            };
        }

        private object[] downloadFile(XElement information)
        {
            var filePath = fullPath(value(information, "RelativeFilePath"));
            if (!File.Exists(filePath))
            {
                throw new ApplicationException($"File '{value(information, "RelativeFilePath")}' does not exist.");
            }
            return new object[]
            {
                element("RelativeFilePath", relativePath(RootFolderPath, filePath)),
                element("FileContent", Convert.ToBase64String(File.ReadAllBytes(filePath)))
            };
        }

        private object[] removeFiles(XElement information)
        {
            foreach (var filePath in strings(information, "FilePathsOnServer").Select(fullPath))
            {
                File.Delete(filePath);
            }
            return new object[0];
        }

        private object[] removeFolders(XElement information)
        {
            var onlyIfEmpty = (bool)information.Element(Ns + "OnlyIfEmpty");
            foreach (var folderPath in strings(information, "FolderPathsOnServer").Select(fullPath))
            {
                if (Directory.Exists(folderPath) && !(onlyIfEmpty && Directory.EnumerateFileSystemEntries(folderPath).Any()))
                {
                    Directory.Delete(folderPath, true);
                }
            }
            return new object[0];
        }

        /// <summary>
        /// Knows the one command that the program sends: "SITE CHMOD mode path".
        /// </summary>
        private object[] performCommand(string commandName)
        {
            var parts = (commandName ?? string.Empty).Split(new[] { ' ' }, 4);
            if (parts.Length < 4 || !parts[0].Equals("SITE", StringComparison.OrdinalIgnoreCase) || !parts[1].Equals("CHMOD", StringComparison.OrdinalIgnoreCase))
            {
                throw new ApplicationException($"Unknown command '{commandName}'.");
            }
            var path = fullPath(parts[3]);
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                throw new ApplicationException($"'{parts[3]}' does not exist.");
            }
            using (var chmod = Process.Start(new ProcessStartInfo("chmod", $"{parts[2]} \"{path}\"") { UseShellExecute = false }))
            {
                chmod.WaitForExit();
                if (chmod.ExitCode != 0)
                {
                    throw new ApplicationException($"Mode '{parts[2]}' could not be set.");
                }
            }
            return new object[] { element("GenericResults", pair("Mode", parts[2]), pair("Path", relativePath(RootFolderPath, path))) };
        }

        /// <summary>
        /// A desired subdomain is claimed for the user; without one, the user's claimed subdomain or
        /// the server's own address is the public root.
        /// </summary>
        private object[] getServerInformation(XElement information)
        {
            var user = value(information, "ProducerUserEMailAddress");
            var subdomain = value(information, "DesiredSubdomain");
            if (!string.IsNullOrEmpty(subdomain))
            {
                if (!isAvailable(subdomain, user))
                {
                    throw new ApplicationException($"Subdomain '{subdomain}' is not available.");
                }
                _subdomainOwners[subdomain] = user;
            }
            else
            {
                subdomain = _subdomainOwners.FirstOrDefault(owner => owner.Value == user).Key;
            }
            var publicRootUrl = string.IsNullOrEmpty(subdomain) ? BaseUrl : $"http://{subdomain.ToLowerInvariant()}.localhost:{Port}/";
            return new object[] { element("PublicRootUrl", publicRootUrl) };
        }

        private bool isAvailable(string subdomain, string user)
        {
            return subdomain != null && SubdomainPattern.IsMatch(subdomain)
                && (!_subdomainOwners.TryGetValue(subdomain, out var owner) || owner == user);
        }

        private string fullPath(string relativePath)
        {
            var segments = (relativePath ?? string.Empty).Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Any(segment => segment.Trim() == ".."))
            {
                throw new ApplicationException($"Path '{relativePath}' leaves the storage folder.");
            }
            return Path.Combine(new[] { RootFolderPath }.Concat(segments).ToArray());
        }

        private static string relativePath(string folderPath, string filePath)
        {
            return filePath.Substring(folderPath.Length).Replace('\\', '/').TrimStart('/');
        }

        private static string value(XElement information, string name)
        {
            return (string)information.Element(Ns + name);
        }

        private static IEnumerable<string> strings(XElement information, string name)
        {
            return information.Elements(Ns + name).Elements(Ns + "string").Select(item => item.Value);
        }

        private static XElement element(string name, params object[] content)
        {
            return new XElement(Ns + name, content);
        }

        private static XElement pair(string name, string value)
        {
            return element("InfoPair", element("Name", name), element("Value", value));
        }

        private sealed class Upload
        {
            public string FilePathOnServer;
            public string FilePath;
            public int TotalNumberOfPackets;
            public readonly SortedDictionary<int, byte[]> Packets = new SortedDictionary<int, byte[]>();
        }
    }
}
