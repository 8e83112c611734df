// The backend stand-in's content folder: one subfolder a kind of content, read on every request.
// Layouts, widgets, project templates, article groups and generic folders are folders with their id
// and version in layout.json/widget.json ("settings.id", "settings.version") or a version.txt;
// modules are folders with a file and a version.txt; fonts, program setups and stock images are files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace BackendServer
{
    public sealed class ContentStore
    {
        private readonly string _folderPath;
        private readonly string _downloadBaseUrl;
        private readonly object _sync = new object();

        public ContentStore(string folderPath, string downloadBaseUrl)
        {
            _folderPath = Path.GetFullPath(folderPath);
            _downloadBaseUrl = downloadBaseUrl;
        }

        public string GetFilePath(string kind, string fileName)
        {
            var folder = Path.Combine(_folderPath, kind);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        public string GetDownloadFilePath(string relativePath) => Path.Combine(_folderPath, relativePath);

        /// <summary>
        /// One result for each held item that the client asks for, and for the others too when
        /// addOthers is set: up to date when the client's version is the same or newer and complete,
        /// else with the item's folder zipped (unless only its existence is checked).
        /// </summary>
        public JArray CheckDownload(string folder, string kind, JToken requestedInfos, bool addOthers, bool onlyCheck)
        {
            var isGenericFolder = kind == "PackagingGenericFolder";
            var idName = kind + "ID";
            var haveName = isGenericFolder ? "HaveVersionNumber" : "Have" + kind + "VersionNumber";
            var folderName = isGenericFolder ? "RelativeContentFolderName" : kind + "FolderName";
            var resultFolderName = isGenericFolder ? "RelativeContentFolderName" : "ContentFolderName";

            var items = listItems(folder);
            var answered = new HashSet<Item>();
            var results = new JArray();
            foreach (var info in (requestedInfos as JArray ?? new JArray()).OfType<JObject>())
            {
                var id = BackendService.str(info, idName);
                var name = BackendService.str(info, folderName);
                var item = items.FirstOrDefault(i => string.Equals(i.Id, id, StringComparison.OrdinalIgnoreCase))
                    ?? items.FirstOrDefault(i => string.Equals(i.FolderName, name, StringComparison.OrdinalIgnoreCase));
                if (item != null && answered.Add(item))
                {
                    var upToDate = !BackendService.flag(info, "IsIncomplete") && isAtLeast(BackendService.str(info, haveName), item.Version);
                    results.Add(result(item, upToDate));
                }
            }

            if (addOthers)
            {
                foreach (var item in items.Where(i => !answered.Contains(i)))
                {
                    results.Add(result(item, false));
                }
            }

            return results;

            JObject result(Item item, bool upToDate) => new JObject
            {
                ["YourVersionIsUpToDate"] = upToDate,
                [idName] = item.Id,
                [resultFolderName] = item.FolderName,
                ["IsVersionNumber"] = item.Version,
                ["ContentBytes"] = upToDate || onlyCheck ? null : zip(item.Path)
            };
        }

        public JObject CheckDownloadModule(string moduleName, string haveVersion)
        {
            var folder = Path.Combine(_folderPath, "modules", moduleName ?? string.Empty);
            if (string.IsNullOrEmpty(moduleName) || !Directory.Exists(folder))
            {
                throw new RefusedException(404, "No such module: " + moduleName);
            }

            var version = File.ReadAllText(Path.Combine(folder, "version.txt")).Trim();
            var file = Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).First(f => Path.GetFileName(f) != "version.txt");
            var upToDate = isAtLeast(haveVersion, version);
            return new JObject
            {
                ["YourVersionIsUpToDate"] = upToDate,
                ["ModuleName"] = moduleName,
                ["ContentFileName"] = Path.GetFileName(file),
                ["ContentFileSize"] = new FileInfo(file).Length,
                ["ContentBytes"] = upToDate ? null : File.ReadAllBytes(file),
                ["IsVersionNumber"] = version
            };
        }

        /// <summary>
        /// The setups in program-updates carry their version in their file names
        /// ("setup-17.2.5.exe"). A newer one of the same major version is a maintenance update, one
        /// of a higher major version a major upgrade.
        /// </summary>
        public JObject CheckProgramUpdate(string currentVersion, int protocolVersion)
        {
            var current = parseVersion(currentVersion);
            var newer = listReleases().Where(r => r.Version > current).ToList();
            var maintenance = newer.LastOrDefault(r => r.Version.Major == current.Major);
            var major = newer.LastOrDefault(r => r.Version.Major > current.Major);
            var newest = newer.LastOrDefault();
            return new JObject
            {
                ["CatalogProtocolVersion"] = protocolVersion,
                ["IsPresent"] = newest != null,
                ["NewVersionNumber"] = newest?.Version.ToString(),
                ["IsMajorUpdate"] = major != null,
                ["IsMinorUpdate"] = major == null && maintenance != null,
                ["DirectDownloadUrl"] = newest == null ? null : downloadUrl(newest.Path),
                ["MaintenanceUpdate"] = offer(maintenance),
                ["MajorUpgrade"] = offer(major)
            };

            JToken offer(Release release) => release == null ? null : new JObject
            {
                ["ReleaseId"] = release.Id,
                ["VersionNumber"] = release.Version.ToString(),
                ["DirectDownloadUrl"] = downloadUrl(release.Path),
                ["FileName"] = Path.GetFileName(release.Path),
                ["FileSize"] = new FileInfo(release.Path).Length,
                ["Sha256"] = sha256(release.Path)
            };
        }

        /// <summary>
        /// The selected release, else the newest one above the current version.
        /// </summary>
        public JObject GetProgramUpdateDownload(string releaseId, string currentVersion)
        {
            var releases = listReleases();
            var release = string.IsNullOrEmpty(releaseId)
                ? releases.LastOrDefault(r => r.Version > parseVersion(currentVersion))
                : releases.FirstOrDefault(r => r.Id == releaseId);
            if (release == null)
            {
                return new JObject { ["IsPresent"] = false };
            }

            return new JObject
            {
                ["IsPresent"] = true,
                ["ReleaseId"] = release.Id,
                ["VersionNumber"] = release.Version.ToString(),
                ["FileName"] = Path.GetFileName(release.Path),
                ["FileSize"] = new FileInfo(release.Path).Length,
                ["Sha256"] = sha256(release.Path),
                ["DirectDownloadFromUrl"] = downloadUrl(release.Path)
            };
        }

        public JArray GetStockImageCategories()
        {
            return new JArray(listCategories().Select((folder, index) => new JObject
            {
                ["ID"] = index + 1,
                ["Name"] = Path.GetFileName(folder),
                ["ImageCount"] = Directory.GetFiles(folder).Length
            }));
        }

        /// <summary>
        /// One page ("Page" from 1, "PerPage") of the stock images that match, in the shape of the
        /// stock images routes or of the Unsplash routes.
        /// </summary>
        public JObject GetStockImages(Func<Photo, bool> match, JObject request, bool unsplashShape)
        {
            var page = Math.Max(1, (int?)request.GetValue("Page", StringComparison.OrdinalIgnoreCase) ?? 1);
            var perPage = (int?)request.GetValue("PerPage", StringComparison.OrdinalIgnoreCase) ?? 30;
            perPage = perPage > 0 ? perPage : 30;

            var categories = listCategories();
            var photos = categories
                .SelectMany((folder, index) => Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal)
                    .Select(file => new Photo { CategoryId = index + 1, Path = file, Name = Path.GetFileNameWithoutExtension(file) }))
                .Select((photo, index) => { photo.Id = index + 1; return photo; })
                .Where(match)
                .ToList();

            return new JObject
            {
                ["Photos"] = new JArray(photos.Skip((page - 1) * perPage).Take(perPage).Select(p => unsplashShape ? unsplashPhoto(p) : stockPhoto(p))),
                ["Total"] = photos.Count,
                ["TotalPages"] = (photos.Count + perPage - 1) / perPage
            };
        }

        public string StoreImportReport(JObject report)
        {
            lock (_sync)
            {
                var folder = Path.Combine(_folderPath, "misc", "import-reports");
                Directory.CreateDirectory(folder);
                var fileName = "report-" + (Directory.GetFiles(folder).Length + 1) + ".json";
                File.WriteAllText(Path.Combine(folder, fileName), report.ToString());
                return fileName;
            }
        }

        public JArray GetKeyValues(string kind, string fileName)
        {
            var path = Path.Combine(_folderPath, kind, fileName);
            return !File.Exists(path)
                ? new JArray()
                : new JArray(JObject.Parse(File.ReadAllText(path)).Properties().Select(p => new JObject { ["Key"] = p.Name, ["Value"] = (string)p.Value }));
        }

        public JObject GetJsonFile(string kind, string fileName) => JObject.Parse(File.ReadAllText(Path.Combine(_folderPath, kind, fileName)));

        public JObject GetAdditionalClientSettings()
        {
            var path = Path.Combine(_folderPath, "misc", "additional-client-settings.json");
            return !File.Exists(path)
                ? new JObject { ["ShouldStore"] = false }
                : new JObject { ["SuggestedFileName"] = Path.GetFileName(path), ["FileContent"] = File.ReadAllText(path), ["ShouldStore"] = true };
        }

        private JObject stockPhoto(Photo photo)
        {
            var file = new FileInfo(photo.Path);
            return new JObject
            {
                ["ID"] = photo.Id,
                ["CategoryID"] = photo.CategoryId,
                ["FileName"] = file.Name,
                ["Name"] = photo.Name,
                ["FileSize"] = file.Length,
                ["DateImported"] = file.LastWriteTimeUtc,
                ["ImageThumbnailUrl"] = downloadUrl(photo.Path),
                ["ImageDownloadUrl"] = downloadUrl(photo.Path)
            };
        }

        private JObject unsplashPhoto(Photo photo) => new JObject
        {
            ["id"] = photo.Id.ToString(),
            ["description"] = photo.Name,
            ["urls"] = new JObject { ["raw"] = downloadUrl(photo.Path), ["full"] = downloadUrl(photo.Path) },
            ["links"] = new JObject { ["download_location"] = downloadUrl(photo.Path) }
        };

        private List<string> listCategories()
        {
            var folder = Path.Combine(_folderPath, "stock-images");
            return Directory.Exists(folder) ? Directory.GetDirectories(folder).OrderBy(f => f, StringComparer.Ordinal).ToList() : new List<string>();
        }

        private List<Item> listItems(string kind)
        {
            var folder = Path.Combine(_folderPath, kind);
            if (!Directory.Exists(folder))
            {
                return new List<Item>();
            }

            return Directory.GetDirectories(folder).OrderBy(f => f, StringComparer.Ordinal).Select(path =>
            {
                var item = new Item { Path = path, FolderName = Path.GetFileName(path), Id = Path.GetFileName(path) };
                var json = new[] { "layout.json", "widget.json" }.Select(f => Path.Combine(path, f)).FirstOrDefault(File.Exists);
                if (json != null)
                {
                    var settings = JObject.Parse(File.ReadAllText(json))["settings"];
                    item.Id = (string)settings?["id"] ?? item.Id;
                    item.Version = (string)settings?["version"];
                }
                else if (File.Exists(Path.Combine(path, "version.txt")))
                {
                    item.Version = File.ReadAllText(Path.Combine(path, "version.txt")).Trim();
                }

                return item;
            }).ToList();
        }

        private List<Release> listReleases()
        {
            var folder = Path.Combine(_folderPath, "program-updates");
            return !Directory.Exists(folder)
                ? new List<Release>()
                : Directory.GetFiles(folder)
                    .Select(path => new { path, match = Regex.Match(Path.GetFileName(path), @"\d+(\.\d+){1,3}") })
                    .Where(f => f.match.Success)
                    .Select(f => new Release { Path = f.path, Id = Path.GetFileNameWithoutExtension(f.path), Version = new Version(f.match.Value) })
                    .OrderBy(r => r.Version)
                    .ToList();
        }

        private string downloadUrl(string path) => _downloadBaseUrl + string.Join("/", path.Substring(_folderPath.Length + 1).Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString));

        private static bool isAtLeast(string have, string held)
        {
            return Version.TryParse(have, out var haveVersion) && Version.TryParse(held, out var heldVersion) && haveVersion >= heldVersion;
        }

        private static Version parseVersion(string version) => Version.TryParse(version, out var result) ? result : new Version(0, 0);

        private static string sha256(string path)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(path))
            {
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        private static byte[] zip(string folder)
        {
            using (var stream = new MemoryStream())
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        archive.CreateEntryFromFile(file, file.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/'));
                    }
                }

                return stream.ToArray();
            }
        }

        private sealed class Item
        {
            public string Id;
            public string FolderName;
            public string Version;
            public string Path;
        }

        private sealed class Release
        {
            public string Id;
            public Version Version;
            public string Path;
        }

        public sealed class Photo
        {
            public int Id;
            public int CategoryId;
            public string Name;
            public string Path;
        }
    }
}
