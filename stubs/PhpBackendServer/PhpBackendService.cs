// Stand-in for the PHP backend that a user uploads to the own web server ({site}/{code folder}/web-api/zp-backend.php):
// answers the JSON POST actions of 006's ServerBackendWebApiCaller (project sync, ping, notify) and ShopBackendWebApiCaller
// (orders, accounts, the orders' Excel export) on 127.0.0.1, and keeps projects, accounts and orders as files below a data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PhpBackendServer
{
    public sealed class PhpBackendService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _apiKey;
        private readonly object _lock = new object();

        /// <summary>
        /// Listens on 127.0.0.1 at the given port, or at a free one when it is 0. A null API key
        /// accepts every caller.
        /// </summary>
        public PhpBackendService(string dataFolderPath, string apiKey, int port = 0)
        {
            DataFolderPath = Path.GetFullPath(dataFolderPath);
            Directory.CreateDirectory(DataFolderPath);
            _apiKey = apiKey;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            SiteUri = new Uri($"http://127.0.0.1:{port}/");
            _listener.Prefixes.Add(SiteUri.ToString());
            _listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public string DataFolderPath { get; }

        /// <summary>
        /// The site's base address; the script answers below any code folder at web-api/zp-backend.php.
        /// </summary>
        public Uri SiteUri { get; }

        public void Dispose() => _listener.Close();

        /// <summary>
        /// The download token and password that the backend's download page shows for a project.
        /// </summary>
        public (string DownloadToken, string Password) GetDownloadCredentials(string projectToken)
        {
            var project = readProject(projectToken);
            return ((string)project["downloadToken"], (string)project["password"]);
        }

        /// <summary>
        /// Keeps an order as the shop pages of the site send it (with its positions), numbering it.
        /// </summary>
        public int AddOrder(JObject order, JArray positions)
        {
            lock (_lock)
            {
                var orders = readList("orders");
                var id = orders.Count + 1;
                order["id"] = id;
                order["positions"] = positions ?? new JArray();
                order["events"] = new JArray();
                orders.Add(order);
                writeList("orders", orders);
                return id;
            }
        }

        /// <summary>
        /// Keeps a customer account as the shop pages of the site send it, numbering it.
        /// </summary>
        public int AddAccount(JObject account)
        {
            lock (_lock)
            {
                var accounts = readList("accounts");
                var id = accounts.Count + 1;
                account["id"] = id;
                accounts.Add(account);
                writeList("accounts", accounts);
                return id;
            }
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => handle(context));
            }
        }

        private void handle(HttpListenerContext context)
        {
            JObject result;
            try
            {
                if (!context.Request.Url.AbsolutePath.EndsWith("/web-api/zp-backend.php", StringComparison.OrdinalIgnoreCase))
                {
                    reply(context.Response, 404, "Not found.");
                    return;
                }

                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var input = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);

                if (_apiKey != null && (string)input["apiKey"] != _apiKey)
                    throw new InvalidOperationException("Invalid API key.");

                lock (_lock)
                    result = run(context.Request.QueryString["action"] ?? (string)input["action"], input);
                result["success"] = true;
            }
            catch (Exception x)
            {
                result = new JObject { ["success"] = false, ["message"] = x.Message, ["msg"] = x.Message };
            }
            reply(context.Response, 200, result.ToString(Formatting.None));
        }

        private static void reply(HttpListenerResponse response, int status, string text)
        {
            var content = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }

        private JObject run(string action, JObject input)
        {
            switch (action)
            {
                case "authenticate-for-backend":
                {
                    // The server backend reads "authToken", the shop "token".
                    var token = Guid.NewGuid().ToString("N");
                    return new JObject { ["authToken"] = token, ["token"] = token };
                }
                case "ping":
                    return new JObject
                    {
                        ["action"] = input["pingAction"], ["threadId"] = input["threadId"], ["anyAction"] = false,
                        ["result"] = "pong", ["values"] = pairsToObject(input["values"])
                    };
                case "notify":
                    remember("notifications", input);
                    return new JObject { ["action"] = input["notifyAction"], ["message"] = "Received.", ["values"] = new JObject() };
                case "notify-raw":
                    remember("notifications", input);
                    return new JObject { ["values"] = input["values"] ?? new JObject() };
                case "is-same-client":
                {
                    var project = tryReadProject((string)input["projectToken"]);
                    return new JObject
                    {
                        ["doesMatch"] = project != null && (string)project["clientToken"] == (string)input["clientToken"]
                                        && (string)project["instanceToken"] == (string)input["instanceToken"]
                    };
                }
                case "start-upload-project":
                    return startUpload(input);
                case "do-upload-delete-project-files":
                {
                    var project = readProject((string)input["projectToken"]);
                    var deletions = (JArray)project["pendingDeletions"] ?? new JArray();
                    foreach (var path in input["relativePaths"] ?? new JArray())
                        deletions.Add(path);
                    project["pendingDeletions"] = deletions;
                    writeProject(project);
                    return new JObject();
                }
                case "do-upload-project-files":
                {
                    var project = readProject((string)input["projectToken"]);
                    var staging = projectFolder(project, "staging");
                    using (var archive = new ZipArchive(new MemoryStream(Convert.FromBase64String((string)input["zipData"])), ZipArchiveMode.Read))
                    {
                        foreach (var entry in archive.Entries)
                        {
                            var path = local(staging, entry.FullName);
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            entry.ExtractToFile(path, true);
                        }
                    }
                    return new JObject();
                }
                case "finish-upload-project":
                    return finishUpload(input);
                case "get-current-server-stored-revision":
                    return new JObject { ["revision"] = readProject((string)input["projectToken"])["revision"] };
                case "start-download-project":
                    return startDownload(input);
                case "do-download-project-files":
                {
                    var project = readProject((string)input["projectToken"]);
                    var files = projectFolder(project, "files");
                    using (var memory = new MemoryStream())
                    {
                        using (var archive = new ZipArchive(memory, ZipArchiveMode.Create, true))
                        {
                            foreach (var relativePath in (input["relativePaths"] ?? new JArray()).Select(p => (string)p))
                                archive.CreateEntryFromFile(local(files, relativePath), relativePath.Replace('\\', '/'));
                        }
                        return new JObject { ["zipData"] = Convert.ToBase64String(memory.ToArray()) };
                    }
                }
                case "finish-download-project":
                    return new JObject { ["revision"] = readProject((string)input["projectToken"])["revision"] };
                case "pre-verify-download-credentials":
                    findByDownloadCredentials(input);
                    return new JObject { ["message"] = "The download credentials are valid." };
                case "verify-download-credentials":
                {
                    var project = findByDownloadCredentials(input);
                    return new JObject { ["projectToken"] = project["projectToken"], ["projectName"] = project["projectName"] };
                }
                case "get-orders":
                    return new JObject { ["orders"] = new JArray(readList("orders").Select(withoutDetails)) };
                case "get-order":
                {
                    var order = find(readList("orders"), (int)input["id"]);
                    return new JObject { ["order"] = withoutDetails(order), ["positions"] = order["positions"], ["events"] = order["events"] };
                }
                case "get-accounts":
                    return new JObject { ["accounts"] = readList("accounts") };
                case "get-account":
                    return new JObject { ["account"] = find(readList("accounts"), (int)input["id"]) };
                case "do-excel-export":
                    return new JObject { ["xlsxContent"] = Convert.ToBase64String(excelExport(readList("orders"))) };
                case "add-order-event":
                case "modify-order-state":
                {
                    var orders = readList("orders");
                    var order = find(orders, (int)input["orderId"]);
                    if (action == "modify-order-state")
                        order["state"] = (int)input["state"];
                    ((JArray)order["events"]).Add(new JObject
                    {
                        ["date"] = DateTime.UtcNow, ["user"] = input["user"], ["type"] = input["type"] ?? "state",
                        ["title"] = input["title"] ?? input["state"], ["remarks"] = input["remarks"]
                    });
                    writeList("orders", orders);
                    return new JObject();
                }
                default:
                    throw new InvalidOperationException("Unknown action '" + action + "'.");
            }
        }

        /// <summary>
        /// A first upload (no or unknown token) creates the project; an upload based on an older
        /// revision than the server's is refused unless forced. Returns the server's file list.
        /// </summary>
        private JObject startUpload(JObject input)
        {
            var project = tryReadProject((string)input["projectToken"]);
            if (project == null)
            {
                project = new JObject
                {
                    ["projectToken"] = Guid.NewGuid().ToString("N"), ["revision"] = 0,
                    ["downloadToken"] = Guid.NewGuid().ToString("N"), ["password"] = Guid.NewGuid().ToString("N").Substring(0, 8)
                };
            }
            else if ((int)input["revision"] < (int)project["revision"] && !(bool)input["force"])
            {
                throw new InvalidOperationException($"The server holds revision {project["revision"]}, newer than the project's; update the project first.");
            }

            project["projectName"] = input["projectName"];
            project["databaseVersion"] = input["databaseVersion"];
            project["clientToken"] = input["clientToken"];
            project["instanceToken"] = input["instanceToken"];
            project["pendingDeletions"] = new JArray();
            writeProject(project);
            var staging = projectFolder(project, "staging");
            if (Directory.Exists(staging))
                Directory.Delete(staging, true);

            return new JObject
            {
                ["projectToken"] = project["projectToken"], ["serverRevision"] = project["revision"].ToString(),
                ["state"] = project["state"] ?? "new", ["fileList"] = fileList(project), ["date"] = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Applies the announced removals and the uploaded files, and counts a new revision.
        /// </summary>
        private JObject finishUpload(JObject input)
        {
            var project = readProject((string)input["projectToken"]);
            var files = projectFolder(project, "files");
            foreach (var path in ((JArray)project["pendingDeletions"] ?? new JArray()).Select(p => local(files, (string)p)))
            {
                if (File.Exists(path))
                    File.Delete(path);
            }

            var staging = projectFolder(project, "staging");
            if (Directory.Exists(staging))
            {
                foreach (var source in Directory.GetFiles(staging, "*", SearchOption.AllDirectories))
                {
                    var destination = local(files, source.Substring(staging.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(source, destination, true);
                }
                Directory.Delete(staging, true);
            }

            project["pendingDeletions"] = new JArray();
            project["revision"] = (int)project["revision"] + 1;
            project["projectName"] = input["projectName"];
            project["databaseVersion"] = input["databaseVersion"];
            project["state"] = (bool)input["markAsCheckedIn"] ? "checked-in" : "checked-out";
            writeProject(project);
            return new JObject { ["revision"] = project["revision"] };
        }

        /// <summary>
        /// Compares the client's list with the server's files as the client does: by size, and by hash
        /// where both have one.
        /// </summary>
        private JObject startDownload(JObject input)
        {
            var project = readProject((string)input["projectToken"]);
            var local = ((JArray)input["fileList"] ?? new JArray()).ToDictionary(i => normalize((string)i["path"]), StringComparer.OrdinalIgnoreCase);
            var server = fileList(project);
            var serverPaths = new HashSet<string>(server.Select(i => normalize((string)i["path"])), StringComparer.OrdinalIgnoreCase);

            var modified = server.Where(s =>
            {
                if (!local.TryGetValue(normalize((string)s["path"]), out var l)) return true;
                if ((long)l["size"] != (long)s["size"]) return true;
                return !string.IsNullOrEmpty((string)l["hash"]) && !string.IsNullOrEmpty((string)s["hash"]) && (string)l["hash"] != (string)s["hash"];
            });
            var removed = local.Where(l => !serverPaths.Contains(l.Key)).Select(l => l.Value);

            return new JObject
            {
                ["projectToken"] = project["projectToken"], ["modifiedItems"] = new JArray(modified), ["removedItems"] = new JArray(removed)
            };
        }

        /// <summary>
        /// The orders as an Excel workbook (one sheet "Orders": a header row of the order fields, then one
        /// row an order), written as the plain Office Open XML parts.
        /// </summary>
        private static byte[] excelExport(JArray orders)
        {
            var rows = orders.Select(withoutDetails).ToList();
            var columns = rows.SelectMany(r => r.Properties().Select(p => p.Name)).Distinct().ToList();
            var sheet = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            var cells = new[] { columns }.Concat(rows.Select(r => columns.Select(c => (string)r[c] ?? string.Empty).ToList()));
            foreach (var row in cells)
            {
                sheet.Append("<row>");
                foreach (var value in row)
                    sheet.Append("<c t=\"inlineStr\"><is><t>").Append(System.Security.SecurityElement.Escape(value)).Append("</t></is></c>");
                sheet.Append("</row>");
            }
            sheet.Append("</sheetData></worksheet>");

            var parts = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                    "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                    "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>" +
                    "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
                ["_rels/.rels"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                    "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                ["xl/workbook.xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" " +
                    "xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Orders\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                    "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = sheet.ToString()
            };

            using (var memory = new MemoryStream())
            {
                using (var archive = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (var part in parts)
                    {
                        using (var writer = new StreamWriter(archive.CreateEntry(part.Key).Open(), new UTF8Encoding(false)))
                            writer.Write(part.Value);
                    }
                }
                return memory.ToArray();
            }
        }

        private JObject findByDownloadCredentials(JObject input)
        {
            var projects = Path.Combine(DataFolderPath, "projects");
            var project = (Directory.Exists(projects) ? Directory.GetDirectories(projects) : new string[0])
                .Select(folder => tryReadProject(Path.GetFileName(folder)))
                .FirstOrDefault(p => p != null && (string)p["downloadToken"] == (string)input["downloadToken"]);
            if (project == null || (string)project["password"] != (string)input["password"])
                throw new InvalidOperationException("Wrong download token or password.");
            return project;
        }

        private JArray fileList(JObject project)
        {
            var files = projectFolder(project, "files");
            if (!Directory.Exists(files))
                return new JArray();

            return new JArray(Directory.GetFiles(files, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).Select(path =>
            {
                var info = new FileInfo(path);
                return new JObject
                {
                    ["path"] = path.Substring(files.Length + 1).Replace('/', '\\'), ["size"] = info.Length,
                    ["modified"] = info.LastWriteTime, ["isCompressed"] = false,
                    ["hash"] = info.Extension.Equals(".sdf", StringComparison.OrdinalIgnoreCase) ? md5(path) : string.Empty
                };
            }));
        }

        private static string md5(string path)
        {
            using (var hash = MD5.Create())
            using (var stream = File.OpenRead(path))
                return BitConverter.ToString(hash.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
        }

        private static JObject pairsToObject(JToken pairs)
        {
            var result = new JObject();
            foreach (var pair in pairs as JArray ?? new JArray())
                result[(string)pair["Name"] ?? (string)pair["name"]] = pair["Value"] ?? pair["value"];
            return result;
        }

        private static JObject withoutDetails(JToken order)
        {
            var copy = (JObject)order.DeepClone();
            copy.Remove("positions");
            copy.Remove("events");
            return copy;
        }

        private static JObject find(JArray list, int id) =>
            (JObject)list.FirstOrDefault(i => (int)i["id"] == id) ?? throw new InvalidOperationException($"No entry with ID {id}.");

        private void remember(string name, JObject input)
        {
            var list = readList(name);
            var copy = (JObject)input.DeepClone();
            copy.Remove("apiKey");
            list.Add(copy);
            writeList(name, list);
        }

        private JArray readList(string name)
        {
            var path = Path.Combine(DataFolderPath, name + ".json");
            return File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
        }

        private void writeList(string name, JArray list) =>
            File.WriteAllText(Path.Combine(DataFolderPath, name + ".json"), list.ToString());

        private JObject tryReadProject(string projectToken)
        {
            if (string.IsNullOrEmpty(projectToken) || projectToken.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return null;
            var path = Path.Combine(DataFolderPath, "projects", projectToken, "project.json");
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
        }

        private JObject readProject(string projectToken) =>
            tryReadProject(projectToken) ?? throw new InvalidOperationException("Unknown project token.");

        private void writeProject(JObject project)
        {
            var folder = Path.Combine(DataFolderPath, "projects", (string)project["projectToken"]);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "project.json"), project.ToString());
        }

        private string projectFolder(JObject project, string name) =>
            Path.Combine(DataFolderPath, "projects", (string)project["projectToken"], name);

        private static string normalize(string path) => (path ?? string.Empty).Replace('/', '\\').TrimStart('\\');

        /// <summary>
        /// The local path of a path relative to a folder; paths that leave the folder are refused.
        /// </summary>
        private static string local(string folder, string relativePath)
        {
            var path = Path.GetFullPath(Path.Combine(folder, (relativePath ?? string.Empty).Replace('\\', '/').TrimStart('/')));
            if (!path.StartsWith(folder + Path.DirectorySeparatorChar))
                throw new UnauthorizedAccessException("Path outside the project.");
            return path;
        }
    }
}
