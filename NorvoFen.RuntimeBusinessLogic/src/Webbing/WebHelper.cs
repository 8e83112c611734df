#region Using directives

using System;
using Ralvenor.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
    public static class WebHelper
    {
        #region Constants

        /// <summary>
        /// Every link built here begins with this prefix, and DetectObjectType returns Unknown for
        /// any string that does not.
        /// </summary>
        public const string OidUriScheme = "oid://";

        #endregion

        #region Public Methods

        public static string BuildObjectIDString(WebPage obj)
        {
            return BuildObjectIDString(obj.ObjectID, ObjectType.Page);
        }

        public static string BuildObjectIDString(WebPageItem obj)
        {
            return BuildObjectIDString(obj.ObjectID, ObjectType.Article);
        }

        /// <summary>
        /// Dispatches on the asset's Type to the typed overload. Any type other than File, Folder,
        /// Form or Image throws.
        /// </summary>
        public static string BuildObjectIDString(WebAsset obj)
        {
            switch (obj.Type)
            {
                case AssetType.File:
                    return BuildObjectIDString(obj as WebFileAsset);

                case AssetType.Folder:
                    return BuildObjectIDString(obj as WebFolderAsset);

                case AssetType.Form:
                    return BuildObjectIDString(obj as WebFormAsset);

                case AssetType.Image:
                    return BuildObjectIDString(obj as WebImageAsset);
            }
            throw new Exception(string.Format("Unknown object type '{0}'.", obj.Type));
        }

        public static string BuildObjectIDString(WebFormAsset obj)
        {
            return BuildObjectIDString(obj.ObjectID, ObjectType.Form);
        }

        public static string BuildObjectIDString(WebImageAsset obj)
        {
            return BuildObjectIDString(obj.ObjectID, ObjectType.Image);
        }

        public static string BuildObjectIDString(WebFileAsset obj)
        {
            return BuildObjectIDString(obj.ObjectID, ObjectType.File);
        }

        private static string BuildObjectIDString(WebFolderAsset obj)
        {
            return BuildObjectIDString(obj.ObjectID, ObjectType.Folder);
        }

        public static string BuildObjectIDString(string objectID, ObjectType type)
        {
            switch (type)
            {
                case ObjectType.Page:
                    return OidUriScheme + "page/" + objectID;

                case ObjectType.Article:
                    return OidUriScheme + "article/" + objectID;

                case ObjectType.Form:
                    return OidUriScheme + "form/" + objectID;

                case ObjectType.Image:
                    return OidUriScheme + "image/" + objectID;

                case ObjectType.File:
                    return OidUriScheme + "file/" + objectID;

                case ObjectType.Folder:
                    return OidUriScheme + "folder/" + objectID;

                case ObjectType.ProjectFolder:
                    return OidUriScheme + "projectFolder/" + objectID;
            }
            throw new Exception(string.Format("Unknown object type '{0}'.", type));
        }

        public static string ExtractObjectIDString(string s, ObjectType type)
        {
            string prefix = BuildObjectIDString(string.Empty, type);

            if (string.IsNullOrEmpty(s) || (s.Length < prefix.Length))
            {
                return s;
            }

            if (s.StartsWith(prefix) == false)
            {
                return s;
            }

            return s.Substring(prefix.Length);
        }

        /// <summary>
        /// Starts from a non-null templateProject so that the inner parser captures any project
        /// prefix, but that prefix is thrown away here.
        /// </summary>
        public static ObjectType DetectObjectType(string objectID, out string coreObjectID)
        {
            string templateProject = string.Empty;

            return DetectObjectType(objectID, out coreObjectID, ref templateProject);
        }

        private static ObjectType DetectObjectType(string objectID, out string coreObjectID, ref string templateProject)
        {
            if (string.IsNullOrEmpty(objectID) || (objectID.IndexOf(OidUriScheme, StringComparison.Ordinal) != 0))
            {
                coreObjectID = null;
                return ObjectType.Unknown;
            }
            string toDetectObjectID = objectID.Substring(OidUriScheme.Length);

            int posSlash = toDetectObjectID.IndexOf("/", StringComparison.Ordinal);
            if (posSlash == -1)
            {
                coreObjectID = null;
                return ObjectType.Unknown;
            }
            coreObjectID = toDetectObjectID.Substring(posSlash + 1);

            toDetectObjectID = toDetectObjectID.Substring(0, posSlash);
            int posPoint = toDetectObjectID.IndexOf(".", StringComparison.Ordinal);
            if (posPoint != -1)
            {
                if (templateProject != null)
                {
                    templateProject = toDetectObjectID.Substring(0, posPoint);
                }
                toDetectObjectID = toDetectObjectID.Substring(posPoint + 1);
            }


            if (toDetectObjectID == "page")
            {
                return ObjectType.Page;
            }

            if (toDetectObjectID == "article")
            {
                return ObjectType.Article;
            }

            if (toDetectObjectID == "form")
            {
                return ObjectType.Form;
            }

            if (toDetectObjectID == "image")
            {
                return ObjectType.Image;
            }

            if (toDetectObjectID == "file")
            {
                return ObjectType.File;
            }

            if (toDetectObjectID == "folder")
            {
                return ObjectType.Folder;
            }

            if (toDetectObjectID == "projectFolder")
            {
                return ObjectType.ProjectFolder;
            }

            throw new Exception(string.Format("Unknown object type '{0}'.", toDetectObjectID));
        }

        /// <summary>
        /// The objectID is returned unchanged when it is not an oid link or the object cannot be
        /// found. An unrecognised kind still throws from DetectObjectType. Folder and projectFolder
        /// links reach the default case and also return the input.
        /// </summary>
        public static string GetUserReadableObjectName(string objectID, WebProject webProject)
        {
            string coreObjectID;
            string templateProject = string.Empty;
            ObjectType type = DetectObjectType(objectID, out coreObjectID, ref templateProject);

            if (type == ObjectType.Unknown)
            {
                return objectID;
            }

            string result;
            switch (type)
            {
                case ObjectType.Page:
                    WebPage page = webProject.PageManager.GetPageByObjectID(coreObjectID);
                    if (page != null)
                    {
                        // The template text is used only when the link carried a project prefix
                        // before a dot.
                        if (string.IsNullOrEmpty(templateProject))
                        {
                            result = string.Format(Properties.Resources.Str_WebHelper_Page, page.Name);
                        }
                        else
                        {
                            result = string.Format(Properties.Resources.Str_WebHelper_PageTemplate, page.Name, templateProject);
                        }
                    }
                    else
                    {
                        return objectID;
                    }
                    break;

                case ObjectType.Article:
                    WebPageItem pageItem = webProject.PageItemManager.GetPageItemByObjectID(coreObjectID);
                    if (pageItem != null)
                    {
                        WebPage pageOfItem = pageItem.Page;
                        // Chooses the article wording only for Article items; every other item
                        // type gets the database-page wording.
                        result = string.Format((pageItem.Type == WebPageItemType.Article) ? Properties.Resources.Str_WebHelper_ArticlePage : Properties.Resources.Str_WebHelper_DatabasePage, pageItem.Name, pageOfItem.Name);
                    }
                    else
                    {
                        return objectID;
                    }
                    break;

                case ObjectType.Form:
                    WebFormAsset formAsset = webProject.AssetManager.GetFormAssetByObjectID(coreObjectID);
                    if (formAsset != null)
                    {
                        result = string.Format(Properties.Resources.Str_WebHelper_Form, formAsset.Name);
                    }
                    else
                    {
                        return objectID;
                    }
                    break;

                case ObjectType.Image:
                    WebImageAsset imageAsset = webProject.AssetManager.GetImageAssetByObjectID(coreObjectID);
                    if (imageAsset != null)
                    {
                        WebAssetCategory folder = imageAsset.Category;
                        // An image without a category is shown as its raw link string, not by
                        // name.
                        if (folder != null)
                        {
                            result = string.Format(Properties.Resources.Str_WebHelper_ImageCategory, imageAsset.Name);
                        }
                        else
                        {
                            return objectID;
                        }
                    }
                    else
                    {
                        return objectID;
                    }
                    break;

                case ObjectType.File:
                    WebFileAsset fileAsset = webProject.AssetManager.GetFileAssetByObjectID(coreObjectID);
                    if (fileAsset != null)
                    {
                        result = string.Format(Properties.Resources.Str_WebHelper_FileFolder, fileAsset.Name);
                    }
                    else
                    {
                        return objectID;
                    }
                    break;

                default:
                    result = objectID;
                    break;
            }

            return result;
        }

        #endregion

        #region Checks

        /// <summary>
        /// A null or empty URL counts as well-formed, and hint is written only when the method
        /// returns false. Worked case: "page.html?x=1#top" has no colon, so the protocol is empty.
        /// The fragment is split off first, giving "top", then the query, giving "x=1", which
        /// leaves the path "page.html". Because the fragment is cut first, a '?' after '#' belongs
        /// to the fragment.
        /// </summary>
        public static bool IsUrlWellFormed(string url, ref string hint)
        {
            if (string.IsNullOrEmpty(url))
            {
                return true;
            }

            int posColon = url.IndexOf(":", StringComparison.Ordinal);
            string protocol = (posColon >= 0) ? url.Substring(0, posColon) : string.Empty;
            string urlWithoutProtocol = (posColon >= 0) ? url.Substring(posColon + 1) : url;
            urlWithoutProtocol = urlWithoutProtocol.TrimStart(new[] { '/' });

            // The lowercased full URL is used only for the shortcut prefix tests below.
            string tempURL = url.ToLowerInvariant();

            int posHashSign = urlWithoutProtocol.IndexOf('#');
            string urlWithoutMark;
            string textMark;
            if (posHashSign == -1)
            {
                urlWithoutMark = urlWithoutProtocol;
                textMark = string.Empty;
            }
            else
            {
                urlWithoutMark = urlWithoutProtocol.Substring(0, posHashSign);
                textMark = urlWithoutProtocol.Substring(posHashSign + 1);
            }

            int posQuestMark = urlWithoutMark.IndexOf('?');
            string urlWithoutSearch;
            string urlSearch;
            if (posQuestMark == -1)
            {
                urlWithoutSearch = urlWithoutMark;
                urlSearch = string.Empty;
            }
            else
            {
                urlWithoutSearch = urlWithoutMark.Substring(0, posQuestMark);
                urlSearch = urlWithoutMark.Substring(posQuestMark + 1);
            }

            // Test URL without Search: '/'
            if (ProducerStringHelper.IsValidFileName(urlWithoutSearch, new[] { '/', '@' }) == false)
            {
                hint = Properties.Resources.Str_WebHelper_TheURLContainsInvalidCharacters;
                return false;
            }

            // Test URL Text Mark: '#'
            if (ProducerStringHelper.IsValidFileName(textMark, null) == false)
            {
                hint = Properties.Resources.Str_WebHelper_TheURLContainsInvalidCharactersInTheTextMark;
                return false;
            }

            // Test URL parameters: '?'
            if (ProducerStringHelper.IsValidUrlParamString(urlSearch) == false)
            {
                hint = Properties.Resources.Str_WebHelper_TheURLContainsInvalidCharactersInTheParameters;
                return false;
            }

            if ((tempURL.IndexOf("www.", StringComparison.Ordinal) == 0) ||
                (tempURL.IndexOf("ftp.", StringComparison.Ordinal) == 0) ||
                (tempURL.IndexOf("news.", StringComparison.Ordinal) == 0) ||
                (tempURL.IndexOf("@", StringComparison.Ordinal) > 0))
            {
                return true;
            }

            // Test URL protocol.
            if (string.IsNullOrEmpty(protocol) == false)
            {
                if (ProducerStringHelper.IsValidIdentifier(protocol) == false)
                {
                    hint = Properties.Resources.Str_WebHelper_TheProtocolContainsInvalidCharacters;
                    return false;
                }

                // Test internal URL
                if (url.IndexOf(OidUriScheme, StringComparison.Ordinal) == 0)
                {
                    string coreObjectID;
                    ObjectType type;
                    try
                    {
                        type = DetectObjectType(url, out coreObjectID);
                    }
                    catch (Exception)
                    {
                        type = ObjectType.Unknown;
                    }
                    if (type == ObjectType.Unknown)
                    {
                        hint = Properties.Resources.Str_WebHelper_TheURLForInternalLinksIsInvalid;
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        #region Adjust

        public static void AdjustProtocol(ref string url)
        {
            string hint = string.Empty;

            AdjustProtocol(ref url, ref hint);
        }

        private static void AdjustProtocol(ref string url, ref string hint)
        {
            AdjustProtocol(ref url, ref hint, "http://");
        }
        
        private static void AdjustProtocol(ref string url, ref string hint, string defaultProtocol)
        {
            int posColon = url.IndexOf(":", StringComparison.Ordinal);
            string protocol = (posColon >= 0) ? url.Substring(0, posColon) : string.Empty;

            string tempURL = url.ToLowerInvariant();

            if (!string.IsNullOrEmpty(protocol))
            {
                if (ProducerStringHelper.IsValidIdentifier(protocol) == false)
                {
                    hint = Properties.Resources.Str_WebHelper_TheProtocolContainsInvalidCharacters;
                    return;
                }
            }
            else
            {
                if (tempURL.IndexOf("www.", StringComparison.Ordinal) == 0)
                {
                    url = "http://" + url;
                }
                else
                {
                    if (tempURL.IndexOf("ftp.", StringComparison.Ordinal) == 0)
                    {
                        url = "ftp://" + url;
                    }
                    else
                    {
                        if (tempURL.IndexOf("news.", StringComparison.Ordinal) == 0)
                        {
                            url = "news:" + url;
                        }
                        else
                        {
                            if (tempURL.IndexOf("@", StringComparison.Ordinal) > 0)
                            {
                                url = "mailto:" + url;
                            }
                            else
                            {
                                if ((url.StartsWith("/") == false) &&
                                    (url.StartsWith(".") == false) &&
                                    (url.StartsWith("#") == false))
                                {
                                    url = defaultProtocol + url;
                                    hint = String.Format(Properties.Resources.Str_WebHelper_TheStandardProtocolWillBeUsed, defaultProtocol);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Dates

        /// <summary>
        /// An inactive flag gives false without looking at the dates. The time of day is dropped
        /// from both bounds and from the local DateTime.Now, so the comparisons run by whole
        /// calendar days and both bounds are inclusive.
        /// </summary>
        public static bool IsActive(bool active, DateTime dateBegin, DateTime dateEnd)
        {
            if (active)
            {
                dateBegin = dateBegin.Date;
                dateEnd = dateEnd.Date;

                DateTime now = DateTime.Now.Date;
                return doIsActive(dateBegin, dateEnd, now);
            }
            return false;
        }

        /// <summary>
        /// What counts as a valid date is decided by DateTimeHelper.IsDateValid. With both dates
        /// valid, a begin date after the end date throws, and otherwise the item is active when
        /// begin ≤ now ≤ end. For example, a begin three days ago and an end tomorrow gives true.
        /// With only the begin date valid, the item is active from that day on. With only the end
        /// date valid, it is active up to and including that day. With neither valid, it is always
        /// active.
        /// </summary>
        private static bool doIsActive(DateTime dateBegin, DateTime dateEnd, DateTime now)
        {
            if (DateTimeHelper.IsDateValid(dateBegin) && DateTimeHelper.IsDateValid(dateEnd))
            {
                if (dateBegin > dateEnd)
                {
                    throw new Exception(string.Format("Begin date '{0}' must be smaller or equal than end date '{1}'.",
                                                      dateBegin, dateEnd));
                }

                // Both valid
                if ((dateBegin <= now) && (dateEnd >= now))
                {
                    return true;
                }
                return false;
            }
            if (DateTimeHelper.IsDateValid(dateBegin))
            {
                if (DateTimeHelper.IsDateValid(dateEnd))
                {
                    throw new Exception(string.Format("End date '{0}' must NOT be valid.", dateEnd));
                }

                // Only begin date valid
                if (dateBegin <= now)
                {
                    return true;
                }
                return false;
            }
            if (DateTimeHelper.IsDateValid(dateEnd))
            {
                if (DateTimeHelper.IsDateValid(dateBegin))
                {
                    throw new Exception(string.Format("Begin date '{0}' must NOT be valid.", dateBegin));
                }

                // Only end date valid
                if (dateEnd >= now)
                {
                    return true;
                }
                return false;
            }

            // No valid date
            if (DateTimeHelper.IsDateValid(dateBegin))
            {
                throw new Exception(string.Format("Begin date '{0}' must NOT be valid.", dateBegin));
            }
            if (DateTimeHelper.IsDateValid(dateEnd))
            {
                throw new Exception(string.Format("End date '{0}' must NOT be valid.", dateEnd));
            }

            return true;
        }

        #endregion
    }
}
