using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;

using Ralvenor.VoyagerLibrary.Tools.Text;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.AppVersion;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking;

public sealed class LinkCheckingController
{
	/// <summary>
	/// Every use goes through a null check or `?.`, so a null environment means no cancellation
	/// checks, no progress reports, and no HTTP request at all: checkSingleUrl then returns null
	/// and every external link passes.
	/// </summary>
	private ILinkCheckerEnvironment? _environment;
	private WebProject _project;
	/// <summary>
	/// Maps a URL's original text to its error message, or to an empty string when the link was
	/// fine; Process clears it at the start of every run, so results are only reused within a
	/// single run.
	/// </summary>
	private readonly Dictionary<string, string> _cacheForExternalHyperlinkResults;
	/// <summary>
	/// Set only when hyperlink extraction throws; a later failure overwrites an earlier one, and
	/// the last value is handed back in the result.
	/// </summary>
	private Exception? _exception;
	private const string ExcludeWildcardsKey = "linkChecking_excludeWildcards";

	public LinkCheckingController(ILinkCheckerEnvironment environment, WebProject project)
	{
		_environment = environment;
		_project = project;
		_cacheForExternalHyperlinkResults = new Dictionary<string, string>();
	}

	/// <summary>
	/// Reread from the persisted setting on every access, with true passed as the fallback value to
	/// the conversion.
	/// </summary>
	private static bool onlyCheckActiveVisibleArticles => ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("linkChecking.onlyCheckActiveVisibleArticles"), true);

	public string[] ExcludeWildcards
	{
		get
		{
			// The stored text is split on semicolons, CR, LF and spaces, so "*a.com*; *b.org*"
			// yields two entries; because it is reread from the project attribute on each access,
			// every IsUrlExcluded call reads it again.
			return (_project.AttributeManager.GetGlobalAttribute(ExcludeWildcardsKey, string.Empty) ?? string.Empty).Split([";", "\r", "\n", " "], StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
		}
		set
		{
			// Joining with ";" round-trips through the getter, but an entry that itself contains a
			// space comes back as two entries.
			var s = string.Join(";", value);
			_project.AttributeManager.SetGlobalAttribute(ExcludeWildcardsKey, s);
		}
	}
	public bool HasExcludeWildcardsDefined => this.ExcludeWildcards.Length != 0;
	public int ExcludeWildcardsCount => this.ExcludeWildcards.Length;

	/// <summary>
	/// Records compare by value, so the HashSet in checkStream keeps only one copy of an identical
	/// description and URL pair, even when the same broken link appears several times in one text.
	/// </summary>
	private record LinkCheckingIssue(string Description, string? ExternalUrl = null);

	/// <summary>
	/// FoundIssues reflects all issues, while Issues keeps only those with a non-blank description,
	/// so FoundIssues can be true while Issues is empty.
	/// </summary>
	private record ProcessItemResult(bool FoundIssues, string Description, List<LinkCheckingIssue> Issues);

	/// <summary>
	/// Each page is checked before its articles; cancellation and the paused-monitoring check run
	/// before every page and every article, and each issue is both collected in the result and
	/// reported live.
	/// </summary>
	public async Task<LinkCheckingProcessResult> Process(LinkCheckingProcessInformation info)
	{
		var result = new LinkCheckingProcessResult { ResultItems = [] };

		_cacheForExternalHyperlinkResults.Clear();
		_exception = null;

		// jetzt durch alle Seiten gehen

		var pages = _project.PageManager.GetAllPageIDs(PageActiveMode.Active, PageDirtyMode.All, StoreInformation.All);
		// The page IDs are copied to a list up front, so the loop runs over a fixed snapshot.
		foreach (var pageID in pages.ToList())
		{
			_environment?.Cancelable.CheckThrowCancel();
			_project.CheckThrowTbbProjectMonitoringPaused();

			var page = _project.PageManager.GetPageByID(pageID);
			_environment?.ReportProgressSimple($"Überprüfe Seite \"{page?.Name}\"");
			// The page lookup may return null; processItem then gets an empty stream and reports
			// no issues.
			var invalidDescriptionsPage = await processItem(page, info);
			if (invalidDescriptionsPage.FoundIssues)
			{
				foreach (var issue in invalidDescriptionsPage.Issues)
				{
					// One entry is created per issue; CumulatedDescription repeats the combined
					// text of all issues of the same page on each of them.
					var progressInfo = new ProgressInfo
					{
						LastScanDate = DateTime.Now,
						PageID = page?.ID ?? 0,
						ArticleID = 0,
						Description = makeSingleLineDescription(issue.Description),
						FullDescription = issue.Description,
						CumulatedDescription = invalidDescriptionsPage.Description,
						Name = $"Seite „{page?.Name}“",
						ExternalUrl = issue.ExternalUrl
					};
					result.ResultItems.Add(progressInfo);
					_environment?.ReportProgress(progressInfo);
				}
			}

			// und jetzt die Artikel dazu:
			var articles = page?.PageManager.GetArticles(page, PageActiveMode.Active);
			if (articles is not null)
			{
				foreach (var article in articles)
				{
					_environment?.Cancelable.CheckThrowCancel();
					_project.CheckThrowTbbProjectMonitoringPaused();

					// With the setting on, articles without RSS area info are skipped; isActive
					// treats an article as active exactly when that info is non-null.
					if (onlyCheckActiveVisibleArticles && !isActive(article))
					{
						continue;
					}

					var invalidDescriptionsArticle = await processItem(article, info);
					if (!invalidDescriptionsArticle.FoundIssues)
					{
						continue;
					}

					foreach (var issue in invalidDescriptionsArticle.Issues)
					{
						var progressInfo = new ProgressInfo
						{
							LastScanDate = DateTime.Now,
							ArticleID = article.ID,
							PageID = page?.ID ?? 0,
							Description = makeSingleLineDescription(issue.Description),
							FullDescription = issue.Description,
							CumulatedDescription = invalidDescriptionsArticle.Description,
							Name = $"Artikel „{getName(article)}“",
							ExternalUrl = issue.ExternalUrl
						};
						result.ResultItems.Add(progressInfo);
						_environment?.ReportProgress(progressInfo);
					}
				}
			}
		}

		result.Exception = _exception;
		return result;
	}

	private bool isActive(WebArticle article)
	{
		var areaInfo = RssGenerator.GetAreaInfo(article);
		return areaInfo != null;
	}


	/// <summary>
	/// Falls back to the first 80 characters of the excerpt when the article has no usable name;
	/// the result can still be null or empty.
	/// </summary>
	private static string getName(WebArticle article)
	{
		var name = article.Name?.Trim();
		if (string.IsNullOrEmpty(name))
		{
			name = article.Excerpt.SubstringIntelligent(80)?.Trim();
		}
		return name;
	}

	/// <summary>
	/// Line breaks become spaces, and the two double-space passes shrink runs of up to four spaces
	/// to one (four to two to one), while eight spaces end as two; the result is cut at 20000
	/// characters.
	/// </summary>
	private static string? makeSingleLineDescription(string? description)
	{
		if (string.IsNullOrEmpty(description))
		{
			return description;
		}
		description = description.Replace("\r\n", "\n");
		description = description.Replace('\r', '\n');
		description = description.Replace("\n", " ");
		description = description.Replace("  ", " ");
		description = description.Replace("  ", " ");
		return description.SubstringIntelligent(20000);
	}

	/// <summary>
	/// Pages are checked on their stored Excerpt, whereas the article overload below uses
	/// CalcExcerpt.
	/// </summary>
	private async Task<ProcessItemResult> processItem(WebPage? page, LinkCheckingProcessInformation info)
	{
		var stream = page?.Excerpt;

		var invalidDescriptions = await checkStream(stream, info);
		var description = createDescription(invalidDescriptions);

		var invalidDescriptions2 = invalidDescriptions.Where(d => !string.IsNullOrWhiteSpace(d.Description)).ToList();

		if (!string.IsNullOrWhiteSpace(description))
		{
			// Trailing spaces and dots are trimmed first, so appending ". Auf Seite…" does not
			// produce a double period.
			description = description.TrimEnd(' ', '.');
			description = $"{description}. Auf Seite mit ID {page?.ID ?? 0}.";
		}

		return new ProcessItemResult(invalidDescriptions.Count > 0, description, invalidDescriptions2);
	}

	private async Task<ProcessItemResult> processItem(WebArticle article, LinkCheckingProcessInformation info)
	{
		var stream = article.CalcExcerpt();

		var invalidDescriptions = await checkStream(stream, info);
		var description = createDescription(invalidDescriptions);

		var invalidDescriptions2 = invalidDescriptions.Where(d => !string.IsNullOrWhiteSpace(d.Description)).ToList();

		if (!string.IsNullOrWhiteSpace(description))
		{
			description = description.TrimEnd(' ', '.');
			description = $"{description}. In Artikel mit ID {article.ID} und Bereich „{article.AreaNameIntelligent}“.";
		}

		return new ProcessItemResult(invalidDescriptions.Count > 0, description, invalidDescriptions2);
	}


	/// <summary>
	/// A null or empty text yields an empty set; internal links are checked before external ones,
	/// each behind its own flag in info.
	/// </summary>
	private async Task<HashSet<LinkCheckingIssue>> checkStream(string? stream, LinkCheckingProcessInformation info)
	{
		var invalidDescriptions = new HashSet<LinkCheckingIssue>();

		if (!string.IsNullOrEmpty(stream))
		{
			// Hyperlinks zu Bildern und Seiten erfassen. Neu: auch Datenbankeinträge und Artikel.

			// oid://image/xyz= -> Bild mit der ObjID "xyz" suchen, ob noch vorhanden und aktiv.
			// oid://page/Seiten-ObjID -> Seite suchen, ob noch vorhanden und aktiv.
			// oid://file/xyz= -> Datei mit der ObjID "xyz" suchen, ob noch vorhanden und aktiv.
			// oid://article/..., ähnlich.
			// oid://menu/... = bleibt ignoriert.
			if (info.CheckInternalHyperLinks)
			{
				var matchesNew = Regex.Matches(stream, @"\boid://(?:([^\./]+?)\.)?(\w+?)/([\w/$ÖÄÜöäüß\.\{\}\-]+)(?:\?[^#\s\"">']+)?");
				foreach (Match match in matchesNew)
				{
					// alle Items holen:
					var items = match.GetEffectiveMatchGroups();

					// The branches below rely on three groups when no module matched and four when
					// one did.
					string? module;
					string reportingType;
					string objectID;

					if (items.Count == 3)
					{
						// 1:1-Verweis ohne Modul-Namen, z.B. „oid://page/123-4567-8901“:
						module = null;
						reportingType = items[1].Value;     // „page“
						objectID = items[2].Value;	// „123-4567-8901“
					}
					else if (items.Count == 4)
					{
						// 1:n-Verweis mit Modul-Namen, z.B. „oid://template.page/123-4567-8901“:
						module = items[1].Value;			// „template“
						reportingType = items[2].Value;		// „page“
						objectID = items[3].Value;			// „123-4567-8901“
					}
					else
					{
						// Any other group count throws, which is not caught here, so one odd match
						// ends the whole Process run.
						throw new ZpRuntimeBusinessLogicException($"Unerwartete Anzahl Regex-Gruppen ({items.Count}) für Treffer \"{match.Value}\".");
					}

					// Lowercasing lets "Page" and "PAGE" reach the same case label.
					reportingType = reportingType.ToLowerInvariant();

					var ti = _project;

					// Types without a case label, such as menu, fall through the switch and
					// produce no issue.
					if (string.IsNullOrEmpty(module))
					{
						// 1:1-Verweis. Einfacher:
						switch (reportingType)
						{
							case "image":
								{
									var i = ti.AssetManager.GetImageAssetByObjectID(objectID);
									if (i.IsNullOrEmpty())
									{
										var s = "Bilder-Verweis auf \"" + objectID + "\" wurde nicht gefunden.";
										invalidDescriptions.Add(new LinkCheckingIssue(s));
									}
									// Bilder dürfen zu inaktivem Zeug verweisen.
									break;
								}
							case "file":
								{
									var i = ti.AssetManager.GetFileAssetByObjectID(objectID);
									if (i.IsNullOrEmpty())
									{
										var s = "Verweis zu Datei \"" + objectID + "\" nicht gefunden.";
										invalidDescriptions.Add(new LinkCheckingIssue(s));
									}
									// Bilder dürfen zu inaktivem Zeug verweisen, bei den Dateien mache ich hier mal das Gleiche:
									break;
								}
							case "page":
								{
									var i = ti.PageManager.GetPageByObjectID(objectID);
									if (i.IsNullOrEmpty())
									{
										var s = "Seiten-Verweis auf \"" + objectID + "\" wurde nicht gefunden.";
										invalidDescriptions.Add(new LinkCheckingIssue(s));
										// `continue` leaves the switch and moves on to the next
										// match, skipping the active check on a page that does not
										// exist.
										continue;
									}

									if (!WebPageManager.IsPageActive(i))
									{
										// Seiten dürfen nicht zu inaktivem Zeug verweisen:
										var s = "Seiten-Verweis auf \"" + objectID + "\" verweist auf eine inaktive Seite.";
										invalidDescriptions.Add(new LinkCheckingIssue(s));
									}
									break;
								}
							case "article":
								{
									// das soll alles können:
									var article = ti.ArticleManager.GetArticleByObjectID(objectID);
									if (article.IsNullOrEmpty())
									{
										var s = "Artikel-Verweis auf \"" + objectID + "\" nicht gefunden.";
										invalidDescriptions.Add(new LinkCheckingIssue(s));
										continue;
									}

									if (!WebArticleManager.IsItemActive(article))
									{
										var s = "Artikel-/Datenbank-Verweis auf \"" + objectID + "\" verweist auf einen inaktiven Artikel/Datenbank.";
										invalidDescriptions.Add(new LinkCheckingIssue(s));
									}
									break;
								}
						}
					}
					else
					{
						// With a module prefix, only page links are checked; every other type is
						// ignored.
						switch (reportingType)
						{
							case "page":
								{
									var page = ti.PageManager.GetPageByObjectID(objectID);
									if (page.IsNullOrEmpty())
									{
										var s = $"Seiten-Verweis auf \"{objectID}\" in Vorlage \"{module}\" wurde nicht gefunden.";
										invalidDescriptions.Add(new LinkCheckingIssue(s));
									}
									else if (!WebPageManager.IsPageActive(page))
									{
										// Seiten dürfen nicht auf inaktive Seiten in Vorlagen bzw. Artikeln verweisen.
										var s = $"Seiten-Verweis auf \"{objectID}\" in Vorlage \"{module}\" verweist auf eine inaktive Seite.";
										invalidDescriptions.Add(new LinkCheckingIssue(s));
									}
									break;
								}
						}
					}
				}
			}


			// Hyperlinks zu externen Seiten erfassen und prüfen, ob sie noch verfügbar sind.
			if (info.CheckExternalHyperLinks)
			{
				var converter = new HyperlinkParser();
				IList<Uri>? hyperlinks;
				try
				{
					hyperlinks = converter.ExtractAllHyperlinks(stream);
				}
				catch (Exception ex)
				{
					// A failed extraction becomes an issue carrying the exception message and
					// records the parser's last error, and none of this text's external links are
					// checked.
					hyperlinks = null;
					invalidDescriptions.Add(new LinkCheckingIssue(ex.Message));
					_exception = converter.LastError;
				}

				if (hyperlinks != null)
				{
					foreach (var uri in hyperlinks)
					{
						// string von Uri geholt verschleiert potenzielle Sonderzeichen in der URL (%20 usw. werden zu umgekehrten Fragezeichen oder auch Leer- o.ä. Zeichen),
						// daher originale URL nehmen: 
						var externalUrl = uri.OriginalString;

						if (!uri.IsAbsoluteUri)
						{
							// Ist eine relative URL, ignorieren wir sie. Wollte man zusätzlich auch /Softwareauswahl.html?abcdefg=hijklmnop?123 und #Abschnitt34 prüfen, müsste das hier gesondert behandelt werden.
							continue;
						}

						// Reserved example domains are skipped before the exclusion list is
						// consulted and before any request is made.
						if (isExampleDomain(uri.Host))
						{
							continue;
						}

						if (IsUrlExcluded(externalUrl))
						{
							continue;
						}

						// Both the original text and the normalized Uri form are tested, so a
						// wildcard that matches either spelling excludes the link.
						if (IsUrlExcluded(uri.ToString()))
						{
							continue;
						}

						// Null or empty means the link is fine, which includes an empty string
						// coming from the cache.
						var s = await checkExternalHyperlink(uri);
						if (!string.IsNullOrEmpty(s))
						{
							invalidDescriptions.Add(new LinkCheckingIssue(s, externalUrl));
						}
					}
				}
			}
		}

		return invalidDescriptions;
	}

	private bool isExampleDomain(string host)
	{
		if (string.IsNullOrEmpty(host))
		{
			return false;
		}

		if (host.StartsWith("www."))
		{
			host = host.Substring("www.".Length);
		}
		host = host.Trim('/', '.');

		if (string.IsNullOrEmpty(host))
		{
			return false;
		}

		// Beispiel-Domains gemäß RFC nicht prüfen, daher hier aussieben:
		// vgl. https://de.wikipedia.org/wiki/Beispieldomain 
		var tests = new[] { "example.com", "example.net", "example.org", "example.edu", "beispiel.de" };
		if (tests.Any(e => e.EqualsNoCase(host)))
		{
			return true;
		}

		var tests2 = new[] { ".test", ".example", ".invalid", ".localhost" };
		if (tests2.Any(e => host.EndsWithNoCase(e)))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Every wildcard is converted to a regex again on each call and matched ignoring case; the
	/// first hit returns true, and a blank URL or an empty list returns false.
	/// </summary>
	public bool IsUrlExcluded(string url)
	{
		if (string.IsNullOrWhiteSpace(url))
		{
			return false;
		}

		var excludeWildcards = this.ExcludeWildcards;
		if (excludeWildcards.Length == 0)
		{
			return false;
		}

		foreach (var wildcard in excludeWildcards)
		{
			var regex = ProducerStringHelper.ConvertWildcardToRegex(wildcard);
			if (Regex.IsMatch(url, regex, RegexOptions.IgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Joins the descriptions with a comma and a line break, so issues "A" and "B" give "A,\nB"; a
	/// leading empty description adds no separator.
	/// </summary>
	private static string createDescription(System.Collections.Generic.ICollection<LinkCheckingIssue> invalidDescriptions)
	{
		var description = string.Empty;
		if (invalidDescriptions != null && invalidDescriptions.Count > 0)
		{
			foreach (var invalidDescription in invalidDescriptions)
			{
				if (!string.IsNullOrEmpty(description))
				{
					description += "," + Environment.NewLine;
				}
				description += invalidDescription.Description;
			}
		}
		return description;
	}


	/// <summary>
	/// Only http and https are checked; any other scheme, such as mailto, returns null and counts
	/// as fine.
	/// </summary>
	private async Task<string?> checkExternalHyperlink(Uri absoluteUri)
	{
		if (absoluteUri.Scheme == Uri.UriSchemeHttp || absoluteUri.Scheme == Uri.UriSchemeHttps)
		{
			if (_cacheForExternalHyperlinkResults.TryGetValue(absoluteUri.OriginalString, out var result))
			{
				return result;
			}

			result = await checkSingleUrl(absoluteUri);

			// A null (healthy) result is cached as an empty string; a later cache hit returns that
			// empty string, which callers also treat as no issue.
			_cacheForExternalHyperlinkResults[absoluteUri.OriginalString] = result ?? string.Empty;

			return result;
		}
		return null;
	}

	/// <summary>
	/// Tries HEAD first and falls back to GET on a 405 answer or an HttpRequestException; a status
	/// of 400 or above becomes the message. A ProtocolViolationException or an HttpRequestException
	/// thrown by the GET is turned into the returned message, while any other exception reaches the
	/// caller.
	/// </summary>
	private async Task<string?> checkSingleUrl(Uri absoluteUri)
	{
		LogAndTraceHelper.LogInfo($"Reading HEAD from URL „{absoluteUri}“.");

		try
		{
			// Referenz-Implementierung für "Pinging a server to see if it exists".
			// Nun mit mono und dann .NET Core kompatibel.
			string? result = null;
			bool tryGetAfterHead = false;

			// ReSharper disable once UseNullPropagation
			if (_environment != null)
			{
				// The callbacks set the captured result and tryGetAfterHead, which are read only
				// after the awaited call returns.
				await _environment.DoProxyProtect(async proxy =>
				{
					using HttpClient client = CreateClient(proxy);
					{
						using var req = new HttpRequestMessage(HttpMethod.Head, absoluteUri);
						decorateRequest(req);
						try
						{
							using HttpResponseMessage resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead);

							LogAndTraceHelper.LogInfo($"{resp.StatusCode}");

							if (resp.StatusCode == HttpStatusCode.MethodNotAllowed)
							{
								// manche Server unterstützen HEAD nicht, obwohl sie es tun
								tryGetAfterHead = true;
							}
							else if (resp.StatusCode >= HttpStatusCode.BadRequest)
							{
								// Linkparam enthielt etwas Ungültiges
								result = buildHttpStatusMessage(absoluteUri, resp.StatusCode, resp.ReasonPhrase);
							}
							else
							{
								result = null;
							}
						}
						catch (HttpRequestException)
						{
							// On net48 the exception carries no status code (a MethodNotAllowed answer to HEAD
							// comes back as a response above): try the fallback GET.
							tryGetAfterHead = true;
						}
					}
				});

				// The cancellation and pause checks run again here because the GET is a second
				// network round trip.
				if (tryGetAfterHead)
				{
					_environment.Cancelable.CheckThrowCancel();
					_project.CheckThrowTbbProjectMonitoringPaused();

					await _environment.DoProxyProtect(async proxy =>
					{
						using HttpClient client = CreateClient(proxy);
						{
							using var req = new HttpRequestMessage(HttpMethod.Get, absoluteUri);
							decorateRequest(req);
							using HttpResponseMessage resp = await client.SendAsync(
								req,
								HttpCompletionOption.ResponseHeadersRead);

							LogAndTraceHelper.LogInfo($"{resp.StatusCode}");

							if (resp.StatusCode >= HttpStatusCode.BadRequest)
							{
								// Linkparam enthielt etwas Ungültiges
								result = buildHttpStatusMessage(absoluteUri, resp.StatusCode, resp.ReasonPhrase);
							}
							else
							{
								result = null;
							}
						}
					});
				}
			}

			return result;
		}
		catch (ProtocolViolationException protocolEx)
		{
			LogAndTraceHelper.LogWarn(protocolEx);
			return protocolEx.Message;
		}
		catch (HttpRequestException httpEx)
		{
			LogAndTraceHelper.LogWarn(httpEx);
			// net48's HttpRequestException carries no status code: the message is reported.
			return $"URL \"{absoluteUri.OriginalString}\": {httpEx.Message}";
		}
	}

	/// <summary>
	/// A 404 with the reason "Not Found" gives: URL "…": 404 Not Found.
	/// </summary>
	private static string buildHttpStatusMessage(Uri url, HttpStatusCode statusCode, string? reasonPhrase)
	{
		var statusMessage = getReasonPhrase(statusCode, reasonPhrase);
		return $"URL \"{url.OriginalString}\": {(int)statusCode} {statusMessage}";
	}


	
	/// <summary>
	/// The server's reason phrase wins; otherwise a defined enum value is spelled out in words, and
	/// an undefined code such as 499 comes back as its number from ToString.
	/// </summary>
	private static string getReasonPhrase(HttpStatusCode statusCode, string? reasonPhrase)
	{
		if (!string.IsNullOrWhiteSpace(reasonPhrase))
		{
			return reasonPhrase.Trim();
		}

		// Fallback: aus StatusCode ableiten, wenn der Server keinen ReasonPhrase gesendet hat.
		if (Enum.IsDefined(typeof(HttpStatusCode), statusCode))
		{
			return convertStatusCodeToText(statusCode);
		}

		return statusCode.ToString();
	}

	/// <summary>
	/// Inserts a space before each capital letter that follows a non-capital, so "NotFound" becomes
	/// "Not Found" and "HttpVersionNotSupported" becomes "Http Version Not Supported", while
	/// consecutive capitals stay together.
	/// </summary>
	private static string convertStatusCodeToText(HttpStatusCode statusCode)
	{
		var name = statusCode.ToString();
		if (string.IsNullOrEmpty(name)) return name;

		var sb = new StringBuilder(name.Length + 5);
		sb.Append(name[0]);
		for (int i = 1; i < name.Length; i++)
		{
			char c = name[i];
			char prev = name[i - 1];

			// Einfügung von Leerzeichen vor Großbuchstaben, sofern vorher kein Leerzeichen/Anfang ist
			if (char.IsUpper(c) && !char.IsWhiteSpace(prev) && !char.IsUpper(prev))
			{
				sb.Append(' ');
			}

			sb.Append(c);
		}

		return sb.ToString();
	}




	/// <summary>
	/// A new handler with a fresh cookie container is built for every request and disposed along
	/// with the client, so cookies from the HEAD request do not reach the GET; up to 50 redirects
	/// are followed, and with a null proxy UseProxy is false.
	/// </summary>
	private static HttpClient CreateClient(IWebProxy? proxy)
	{
		var handler = new HttpClientHandler
		{
			AllowAutoRedirect = true,
			MaxAutomaticRedirections = 50,
			UseCookies = true,
			CookieContainer = new CookieContainer(),
			Proxy = proxy!,
			UseProxy = proxy != null
		};

		var client = new HttpClient(handler, disposeHandler: true);

		return client;
	}

	/// <summary>
	/// Sends a user agent carrying the application version, accepts any media type and prefers
	/// German, then English.
	/// </summary>
	private static void decorateRequest(HttpRequestMessage req)
	{
		req.Headers.UserAgent.ParseAdd("norvofen-linkchecker/" + AppVersionInfo.VersionIntelligent);
		req.Headers.Accept.ParseAdd("*/*");
		req.Headers.AcceptLanguage.ParseAdd("de, en");
	}
}
