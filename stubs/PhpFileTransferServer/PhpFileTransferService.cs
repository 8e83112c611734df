// Stand-in for the PHP file transfer script that a user uploads to a web server (folder "_zppft",
// "index.php", key in config.inc.php): answers the POST actions of 025's PHP file transfer client on
// 127.0.0.1 and keeps the files below a root folder, as the script keeps them below its web root.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

using LoopbackHttp;

namespace PhpFileTransferServer
{
    public sealed class PhpFileTransferService : LoopbackHttpService
    {
        private readonly string _apiKey;

        /// <summary>
        /// Listens on 127.0.0.1 at the given port, or at a free one when it is 0.
        /// </summary>
        public PhpFileTransferService(string rootFolderPath, string apiKey, int port = 0)
            : base(port)
        {
            RootFolderPath = Path.GetFullPath(rootFolderPath);
            Directory.CreateDirectory(RootFolderPath);
            _apiKey = apiKey;
            ScriptUri = new Uri($"http://127.0.0.1:{Port}/_zppft/");
            Start(ScriptUri.ToString());
        }

        public string RootFolderPath { get; }
        public Uri ScriptUri { get; }

        protected override void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var query = context.Request.QueryString;
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }
                if (query["apiKey"] != _apiKey)
                {
                    reply(response, 403, Encoding.UTF8.GetBytes("Invalid API key."));
                    return;
                }
                reply(response, 200, run(query["action"], query, body));
            }
            catch (Exception x)
            {
                reply(response, 500, Encoding.UTF8.GetBytes(x.Message));
            }
        }

        private static void reply(HttpListenerResponse response, int status, byte[] content)
        {
            response.StatusCode = status;
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }

        private byte[] run(string action, System.Collections.Specialized.NameValueCollection query, byte[] body)
        {
            switch (action)
            {
                case "upload":
                {
                    string path = local(query["path"]);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, body);
                    return text("OK");
                }
                case "list":
                {
                    string folder = local(query["path"]);
                    if (!Directory.Exists(folder)) return text(string.Empty);
                    var option = query["recursive"] == "1" ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                    var pattern = new Regex("^" + Regex.Escape(query["pattern"] ?? "*").Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
                    var paths = Directory.GetFiles(folder, "*", option)
                        .Where(file => pattern.IsMatch(Path.GetFileName(file)))
                        .Select(file => file.Substring(RootFolderPath.Length).Replace('\\', '/').TrimStart('/'));
                    return text(string.Join("\n", paths));
                }
                case "exists":
                    return text(File.Exists(local(query["path"])) ? "1" : "0");
                case "download":
                    return File.ReadAllBytes(local(query["path"]));
                case "removeFiles":
                    foreach (var path in lines(body).Select(local).Where(File.Exists)) File.Delete(path);
                    return text("OK");
                case "removeFolders":
                    foreach (var path in lines(body).Select(local).Where(Directory.Exists))
                    {
                        if (query["onlyIfEmpty"] == "1" && Directory.EnumerateFileSystemEntries(path).Any()) continue;
                        Directory.Delete(path, true);
                    }
                    return text("OK");
                case "command":
                    return text(command(query["name"]));
                default:
                    throw new InvalidOperationException("Unknown action '" + action + "'.");
            }
        }

        /// <summary>
        /// The script knows "SITE CHMOD mode path", as PHP's chmod.
        /// </summary>
        private string command(string name)
        {
            var match = Regex.Match(name ?? string.Empty, @"^SITE\s+CHMOD\s+([0-7]{3,4})\s+(.+)$", RegexOptions.IgnoreCase);
            if (!match.Success) throw new InvalidOperationException("Unknown command '" + name + "'.");
            string path = local(match.Groups[2].Value);
            if (!File.Exists(path) && !Directory.Exists(path)) throw new FileNotFoundException("No such file or folder.", match.Groups[2].Value);
            var chmod = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("chmod", match.Groups[1].Value + " \"" + path + "\"") { UseShellExecute = false });
            chmod.WaitForExit();
            return "OK";
        }

        private static string[] lines(byte[] body) =>
            Encoding.UTF8.GetString(body).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        private static byte[] text(string value) => Encoding.UTF8.GetBytes(value);

        /// <summary>
        /// The local path of a path relative to the root; paths that leave the root are refused.
        /// </summary>
        private string local(string relativePath)
        {
            string path = Path.GetFullPath(Path.Combine(RootFolderPath, (relativePath ?? string.Empty).Replace('\\', '/').TrimStart('/')));
            if (path != RootFolderPath && !path.StartsWith(RootFolderPath + Path.DirectorySeparatorChar))
                throw new UnauthorizedAccessException("Path outside the script's root folder.");
            return path;
        }
    }
}
