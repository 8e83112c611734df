// NorvoFen.HtmlImporter.ClientLibrary (a product assembly that is not in the repository; only 006 uses it): imports a
// folder of HTML pages into an ImportedModel. Written from its callers (Webbing/Projects/Import); the pages are read
// with HtmlAgilityPack (served), in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using Newtonsoft.Json;
using NorvoFen.HtmlImporter.MainConsole.Shared;

namespace NorvoFen.HtmlImporter.ClientLibrary
{
	public static class HtmlImporterManager
	{
		private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp", ".svg" };

		/// <summary>
		/// Reads every .html/.htm file below the source folder: one page each, with one article holding the body,
		/// linked to the local images, files and pages it references. Hands the model on as JSON; an error
		/// goes to NotifyAboutException.
		/// </summary>
		public static void Process(HtmlImporterProcessInformation information)
		{
			try
			{
				var model = import(information.SourceFolderPath, information);
				information.OnFinished(JsonConvert.SerializeObject(model));
			}
			catch (Exception x)
			{
				information.OnException(x);
			}
		}

		private static ImportedModel import(string baseFolderPath, HtmlImporterProcessInformation information)
		{
			var baseFolder = new DirectoryInfo(baseFolderPath);
			var files = baseFolder.GetFiles(@"*.htm*", SearchOption.AllDirectories)
				.Where(f => f.Extension.Equals(@".html", StringComparison.OrdinalIgnoreCase) || f.Extension.Equals(@".htm", StringComparison.OrdinalIgnoreCase))
				.OrderBy(f => f.FullName, StringComparer.OrdinalIgnoreCase)
				.ToArray();

			var pages = files.ToDictionary(f => f.FullName, f => new ImportedPageModel
			{
				UniqueImportID = idOf(f.FullName),
				FilePath = f.FullName,
				FileName = f.Name,
				AbsoluteUrl = @"/" + relativeUrl(baseFolder, f.FullName),
			}, StringComparer.OrdinalIgnoreCase);
			var pageUrls = pages.Keys.ToDictionary(k => k, _ => new HashSet<string>(), StringComparer.OrdinalIgnoreCase);
			var resources = new Dictionary<string, ImportedResourceModel>(StringComparer.OrdinalIgnoreCase);
			var resourceUrls = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
			var articles = new List<ImportedArticleModel>();

			for (var index = 0; index < files.Length; index++)
			{
				information.OnProgress(index * 100 / files.Length);

				var file = files[index];
				var page = pages[file.FullName];
				var document = new HtmlDocument();
				document.Load(file.FullName);

				var title = HtmlEntity.DeEntitize(document.DocumentNode.SelectSingleNode(@"//title")?.InnerText ?? string.Empty).Trim();
				page.Title = string.IsNullOrEmpty(title) ? Path.GetFileNameWithoutExtension(file.Name) : title;
				page.Description = document.DocumentNode.SelectSingleNode(@"//meta[@name='description']")?.GetAttributeValue(@"content", null);

				var linkedResources = new List<string>();
				var linkedOthers = new List<string>();
				var linkedPages = new List<string>();

				foreach (var node in document.DocumentNode.SelectNodes(@"//*[@src or @href]") ?? Enumerable.Empty<HtmlNode>())
				{
					var url = node.GetAttributeValue(@"src", null) ?? node.GetAttributeValue(@"href", null);
					var path = localPath(file.Directory, url);
					if (path == null) continue;

					if (pages.ContainsKey(path))
					{
						pageUrls[path].Add(url);
						linkedPages.Add(idOf(path));
					}
					else if (node.Name != @"link" && node.Name != @"script")
					{
						var isImage = node.Name == @"img" || ImageExtensions.Contains(Path.GetExtension(path).ToLowerInvariant());
						if (!resources.ContainsKey(path))
						{
							resources[path] = new ImportedResourceModel
							{
								UniqueImportID = idOf(path),
								Type = isImage ? @"image" : @"file",
								FilePath = path,
								FileName = Path.GetFileName(path),
							};
							resourceUrls[path] = new HashSet<string>();
						}

						resourceUrls[path].Add(url);
						(isImage ? linkedResources : linkedOthers).Add(idOf(path));
					}
				}

				var body = document.DocumentNode.SelectSingleNode(@"//body") ?? document.DocumentNode;
				var article = new ImportedArticleModel
				{
					UniqueImportID = page.UniqueImportID + @"#article",
					Heading = HtmlEntity.DeEntitize(body.SelectSingleNode(@".//h1")?.InnerText ?? page.Title).Trim(),
					HtmlContent = body.InnerHtml.Trim(),
					LinkedResourceUniqueImportIDs = linkedResources.Distinct().ToArray(),
					LinkedOtherUniqueImportIDs = linkedOthers.Distinct().ToArray(),
					LinkedPageUniqueImportIDs = linkedPages.Distinct().ToArray(),
				};
				articles.Add(article);

				page.ArticleUniqueImportIDs = new[] { article.UniqueImportID };
				page.ResourceUniqueImportIDs = linkedResources.Concat(linkedOthers).Distinct().ToArray();
			}

			foreach (var pair in pages)
			{
				pageUrls[pair.Key].Add(pair.Value.AbsoluteUrl);
				pair.Value.AllVirtualUrlsSorted = sorted(pageUrls[pair.Key]);
			}

			foreach (var pair in resources)
			{
				pair.Value.AllVirtualUrlsSorted = sorted(resourceUrls[pair.Key]);
			}

			var rootFiles = files.Where(f => string.Equals(f.DirectoryName, baseFolder.FullName.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase)).ToArray();

			return new ImportedModel
			{
				SourceCmsType = string.Empty,
				AllPages = pages.Values.ToArray(),
				AllArticles = articles.ToArray(),
				AllMenuItems = Array.Empty<ImportedMenuModel>(),
				AllResources = resources.Values.ToArray(),
				RootPageUniqueImportIDs = (rootFiles.Length > 0 ? rootFiles : files).Select(f => idOf(f.FullName)).ToArray(),
				RootMenuItemUniqueImportIDs = Array.Empty<string>(),
			};
		}

		/// <summary>
		/// The existing local file that a reference names, relative to the page's folder; null for external,
		/// anchor-only, script and data references and for files that do not exist.
		/// </summary>
		private static string localPath(DirectoryInfo pageFolder, string url)
		{
			if (string.IsNullOrWhiteSpace(url) || url.StartsWith(@"#") || url.Contains(@":") || url.StartsWith(@"//")) return null;

			var path = Uri.UnescapeDataString(url.Split('#', '?')[0]);
			if (path.Length == 0) return null;

			var fullPath = Path.GetFullPath(Path.Combine(pageFolder.FullName, path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar)));
			return File.Exists(fullPath) ? fullPath : null;
		}

		private static string relativeUrl(DirectoryInfo baseFolder, string filePath) =>
			filePath.Substring(baseFolder.FullName.TrimEnd(Path.DirectorySeparatorChar).Length + 1).Replace(Path.DirectorySeparatorChar, '/');

		private static string idOf(string filePath) => filePath.ToLowerInvariant();

		private static string[] sorted(IEnumerable<string> urls) => urls.OrderByDescending(u => u.Length).ToArray();
	}
}
