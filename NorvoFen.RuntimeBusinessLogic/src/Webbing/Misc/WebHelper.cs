using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

public static class WebHelper
{
    /// <summary>
    /// Every built ID starts with this scheme. The builders also use it as a marker: a string that
    /// already starts with it is never prefixed again.
    /// </summary>
    public const string OidUriScheme = "oid://";


    public static string BuildObjectIDString(this WebPage obj)
    {
        return BuildObjectIDString(obj?.ObjectID, ObjectType.Page);
    }


    public static string BuildObjectIDString(this WebArticle obj)
    {
        return BuildObjectIDString(obj?.ObjectID, ObjectType.Article);
    }


    /// <summary>
    /// Dispatches on the asset's Type to the file or image overload. Unlike the page and article
    /// overloads, a null asset returns an empty string rather than a bare prefix.
    /// </summary>
    public static string BuildObjectIDString(this WebAsset obj)
    {
        if (obj == null)
        {
            return string.Empty;
        }

        switch (obj.Type)
        {
            case AssetType.File:
                return BuildObjectIDString(obj as WebFileAsset);

            case AssetType.Image:
                return BuildObjectIDString(obj as WebImageAsset);

            default:
                // Asset types other than File and Image throw instead of producing an ID.
                throw new ZpRuntimeBusinessLogicException($"Unknown object type „{obj.Type}“.");
        }
    }


    public static string BuildObjectIDString(WebImageAsset obj)
    {
        return BuildObjectIDString(obj?.ObjectID, ObjectType.Image);
    }


    public static string BuildObjectIDString(WebFileAsset obj)
    {
        return BuildObjectIDString(obj?.ObjectID, ObjectType.File);
    }


    public static string IntelligentBuildObjectIDString(string objectID, ObjectType type)
    {
        if (string.IsNullOrEmpty(objectID) || objectID.StartsWith(OidUriScheme))
        {
            return objectID;
        }

        return BuildObjectIDString(objectID, type);
    }


    public static string BuildObjectIDString(string objectID, ObjectType type)
    {
        if (objectID?.StartsWith(OidUriScheme) == true)
        {
            return objectID;
        }

        string result;
        switch (type)
        {
            case ObjectType.Page:
                result = OidUriScheme + "page/" + objectID;
                break;
            case ObjectType.Article:
                result = OidUriScheme + "article/" + objectID;
                break;
            case ObjectType.Image:
                result = OidUriScheme + "image/" + objectID;
                break;
            case ObjectType.File:
                result = OidUriScheme + "file/" + objectID;
                break;
            case ObjectType.Folder:
                result = OidUriScheme + "folder/" + objectID;
                break;
            case ObjectType.ProjectFolder:
                result = OidUriScheme + "projectFolder/" + objectID;
                break;
            default:
                // Types with no segment here, such as Unknown, throw ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException(nameof(type), type, null);                
        }

        return result;
    }


    public static string ExtractObjectIDString(string s, ObjectType type)
    {
        string idPrefix = BuildObjectIDString(string.Empty, type);
        if (string.IsNullOrEmpty(s) || s.Length < idPrefix.Length)
        {
            return s;
        }

        if (string.IsNullOrEmpty(idPrefix) || !s.StartsWith(idPrefix))
        {
            return s;
        }

        return s.Substring(idPrefix.Length);
    }


    /// <summary>
    /// Extension form that discards the core ID. A null or empty string gives Unknown without
    /// parsing.
    /// </summary>
    public static ObjectType DetectObjectType(this string objectID)
    {
        if (string.IsNullOrEmpty(objectID))
        {
            return ObjectType.Unknown;
        }

        return DetectObjectType(objectID, out _);
    }


    public static ObjectType DetectObjectType(string objectID, out string coreObjectID)
    {
        // The template project name is parsed but discarded here.
        var templateProject = string.Empty;

        return DetectObjectType(objectID, out coreObjectID, ref templateProject);
    }


    private static ObjectType DetectObjectType(string objectID, out string coreObjectID, ref string templateProject)
    {
        if (string.IsNullOrEmpty(objectID) || objectID.IndexOf(OidUriScheme, StringComparison.Ordinal) != 0)
        {
            // So kommt man immer out (sonst muss der Compiler meckern)
            coreObjectID = null;
            return ObjectType.Unknown;
        }

        var t = objectID.Substring(OidUriScheme.Length);
        var p = t.IndexOf("/", StringComparison.Ordinal);
        if (p == -1)
        {
            coreObjectID = null;
            return ObjectType.Unknown;
        }

        coreObjectID = t.Substring(p + 1);
        t            = t.Substring(0, p);

        // Existiert ein Template-Bereich
        var p2 = t.IndexOf(".", StringComparison.Ordinal);
        if (p2 != -1)
        {
            templateProject = t.Substring(0, p2);
            t               = t.Substring(p2 + 1);
        }

        ObjectType result;
        // Type names are matched case-sensitively, so "Page" falls to the default branch and
        // throws.
        switch (t)
        {
            case "page":
                result = ObjectType.Page;
                break;

            case "article":
                result = ObjectType.Article;
                break;

            case "image":
                result = ObjectType.Image;
                break;

            case "file":
                result = ObjectType.File;
                break;

            case "folder":
                result = ObjectType.Folder;
                break;

            case "projectFolder":
                result = ObjectType.ProjectFolder;
                break;

            default:
                throw new ZpRuntimeBusinessLogicException("Unknown object type „" + t + "“.");
        }

        return result;
    }


    /// <summary>
    /// Returns a display text for a page, article, image or file ID. Whenever the ID does not
    /// parse, the type is unknown, Folder or ProjectFolder, the project is null, or the object
    /// cannot be found, the original ID is returned unchanged. Callers can therefore always show
    /// the result.
    /// </summary>
    public static string GetUserReadableObjectName(string objectID, WebProject project)
    {
        var templateProject = string.Empty;
        ObjectType type;
        string coreObjectID;
        try
        {
            type = DetectObjectType(objectID, out coreObjectID, ref templateProject);
        }
        catch (ZpRuntimeBusinessLogicException)
        {
            return objectID;
        }

        if (type == ObjectType.Unknown)
        {
            return objectID;
        }

        string result;
        switch (type)
        {
            case ObjectType.Page:
                // A page core ID may carry a query part, and only the text before '?' is used for
                // the lookup. For example, "12?lang=de&x" looks up "12" and appends " (lang = de,
                // x = x)".
                extractCoreObjectID(coreObjectID, out var theCoreObjectID, out var coreParameters);
                var thePage  = project?.PageManager.GetPageByObjectIDLazy(theCoreObjectID);
                if (thePage == null)
                {
                    return objectID;
                }

                // If the ID names a template project, the template format is used, and it also
                // receives the template name.
                result = string.IsNullOrEmpty(templateProject) ? string.Format(Properties.Resources.Page      , thePage.Name)
                                                               : string.Format(Properties.Resources.PageTemplate, thePage.Name, templateProject);

                // Falls gibt es noch Parameter
                if (coreParameters != null && coreParameters.Count > 0)
                {
                    var parameterText = string.Join(", ", coreParameters.Select(p => p.Item1 + " = " + p.Item2));
                    result               += " (" + parameterText + ")";
                }

                break;

            case ObjectType.Article:
            {
                var article = project?.ArticleManager.GetArticleByObjectID(coreObjectID);
                if (article == null)
                {
                    return objectID;
                }

                var articlePage = article.Page;
                var articleName = article.Name?.Trim();
                // An article whose name is null, empty or only whitespace is shown as "#" followed
                // by its ID.
                if (string.IsNullOrEmpty(articleName))
                {
                    articleName = $"#{article.ID}";
                }

                // An article with no page passes a null page name, which string.Format renders as
                // empty text.
                result = string.Format(Properties.Resources.ArticlePage, articleName, articlePage?.Name);
                break;
            }

            case ObjectType.Image:
            {
                var image = project?.AssetManager.GetImageAssetByObjectID(coreObjectID);
                if (image == null)
                {
                    return objectID;
                }

                // An image without a category gives the raw ID, not a name.
                if (image.Category == null)
                {
                    return objectID;
                }

                result = string.Format(Properties.Resources.ImageCategory, image.Name);
                break;
            }

            case ObjectType.File:
            {
                var file = project?.AssetManager.GetFileAssetByObjectID(coreObjectID);
                if (file == null)
                {
                    return objectID;
                }

                result = string.Format(Properties.Resources.Str_WebHelper_FileFolder, file.Name);
                break;
            }

            default:
                result = objectID;
                break;
        }

        return result;
    }


    /// <summary>
    /// Splits a core ID at its first '?' into the plain ID and name/value pairs separated by
    /// '&amp;'. Empty segments between '&amp;' are dropped. Without a '?', the list is empty and
    /// never null.
    /// </summary>
    private static void extractCoreObjectID(string coreObjectId, out string coreCoreObjectId, out List<Tuple<string, string>> coreCoreParameters)
    {
        var p = coreObjectId?.IndexOf('?') ?? -1;
        if (p < 0)
        {
            coreCoreObjectId  = coreObjectId;
            coreCoreParameters = new List<Tuple<string, string>>();
        }
        else
        {
            // Leading '?' and '&' and trailing '&' are trimmed before splitting, so "?a=1&" yields
            // just the pair (a, 1).
            var t = coreObjectId?.Substring(p)?.Trim('?', '&');
            coreCoreObjectId    = coreObjectId?.Substring(0, p);
            var parameters    = t?.Split(['&'], StringSplitOptions.RemoveEmptyEntries);
            coreCoreParameters = parameters?.Select(pair =>
                                                    {
                                                        // Only the first two parts of a pair are kept, so
                                                        // "a=b=c" gives (a, b). A pair without '=' uses its
                                                        // text as both name and value. "=" alone has no
                                                        // parts and gives (null, null).
                                                        var parts = pair.Split(['='], StringSplitOptions.RemoveEmptyEntries);
                                                        switch (parts.Length)
                                                        {
                                                            case >= 2:
                                                                return new Tuple<string, string>(parts[0], parts[1]);
                                                            case 1:
                                                                return new Tuple<string, string>(parts[0], parts[0]);
                                                            default:
                                                                return new Tuple<string, string>(null, null);
                                                        }
                                                    }).ToList() ?? new List<Tuple<string, string>>();
        }
    }


    /// <summary>
    /// Adds a guessed protocol to a URL that has none, and discards the hint text. url must not be
    /// null, since it is searched directly.
    /// </summary>
    public static void AdjustProtocol(ref string url)
    {
        var dummyHint = string.Empty;

        AdjustProtocol(ref url, ref dummyHint);
    }


    private static void AdjustProtocol(ref string url, ref string hint)
    {
        AdjustProtocol(ref url, ref hint, "http://");
    }


    private static void AdjustProtocol(ref string url, ref string hint, string defaultProtocol)
    {
        // Text before the first colon counts as the protocol. When there is such text, the URL is
        // never changed; only an error hint is set if that text is not a valid identifier.
        var i = url.IndexOf(":", StringComparison.Ordinal);
        var p = i >= 0 ? url.Substring(0, i) : string.Empty;

        var lowCaseUrl = url.ToLowerInvariant();
        if (!string.IsNullOrEmpty(p))
        {
            if (!ProducerStringHelper.IsValidIdentifier(p))
            {
                hint = Properties.Resources.Str_WebHelper_TheProtocolContainsInvalidCharacters;
                return;
            }
        }
        else
        {
            if (lowCaseUrl.IndexOf("www.", StringComparison.Ordinal) == 0)
            {
                url = "http://" + url;
            }
            else if (lowCaseUrl.IndexOf("ftp.", StringComparison.Ordinal) == 0)
            {
                url = "ftp://" + url;
            }
            else if (lowCaseUrl.IndexOf("news.", StringComparison.Ordinal) == 0)
            {
                url = "news:" + url;
            }
            else if (lowCaseUrl.IndexOf("@", StringComparison.Ordinal) > 0)
            {
                url = "mailto:" + url;
            }
            else if (!url.StartsWith("/") && !url.StartsWith(".") && !url.StartsWith("#"))
            {
                url  = defaultProtocol + url;
                hint = string.Format(Properties.Resources.Str_WebHelper_TheStandardProtocolWillBeUsed, defaultProtocol);
            }
        }
    }


    /// <summary>
    /// A false flag always gives false. Otherwise both dates are cut to their day and compared with
    /// today's local date. An item ending today is therefore still active for the whole day.
    /// </summary>
    public static bool IsActive(bool active, DateTime dateBegin, DateTime dateEnd)
    {
        if (active)
        {
            dateBegin = dateBegin.Date;
            dateEnd   = dateEnd.Date;

            var now = DateTime.Now.Date;
            return doIsActive(dateBegin, dateEnd, now);
        }

        return false;
    }


    /// <summary>
    /// Dates that DateTimeHelper does not consider valid count as open ends. Both valid means a
    /// closed range; only the begin valid means from the begin on; only the end valid means up to
    /// the end; neither valid means always active. For example, with begin two days ago and an
    /// invalid end, begin &lt;= today, so the result is true.
    /// </summary>
    private static bool doIsActive(DateTime dateBegin, DateTime dateEnd, DateTime now)
    {
        if (DateTimeHelper.IsDateValid(dateBegin) && DateTimeHelper.IsDateValid(dateEnd))
        {
            // A valid range whose begin lies after its end throws instead of returning false.
            if (dateBegin > dateEnd)
            {
                throw new ZpRuntimeBusinessLogicException($"Begin date „{dateBegin}“ must be smaller or equal than end date „{dateEnd}“.");
            }

            // Both ends are inclusive. A begin of today and an end of today give true.
            var result = dateBegin <= now && dateEnd >= now;
            return result;
        }

        if (DateTimeHelper.IsDateValid(dateBegin))
        {
            if (DateTimeHelper.IsDateValid(dateEnd))
            {
                throw new ZpRuntimeBusinessLogicException($"End date „{dateEnd}“ must NOT be valid.");
            }

            var result = dateBegin <= now;
            return result;
        }

        if (DateTimeHelper.IsDateValid(dateEnd))
        {
            if (DateTimeHelper.IsDateValid(dateBegin))
            {
                throw new ZpRuntimeBusinessLogicException($"Begin date „{dateBegin}“ must NOT be valid.");
            }

            var result = dateEnd >= now;
            return result;
        }
        else
        {
            if (DateTimeHelper.IsDateValid(dateBegin))
            {
                throw new ZpRuntimeBusinessLogicException($"Begin date „{dateBegin}“ must NOT be valid.");
            }

            if (DateTimeHelper.IsDateValid(dateEnd))
            {
                throw new ZpRuntimeBusinessLogicException($"End date „{dateEnd}“ must NOT be valid.");
            }

            return true;
        }
    }
}
