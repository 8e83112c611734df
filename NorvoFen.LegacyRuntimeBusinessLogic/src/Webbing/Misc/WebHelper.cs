/*
 * Builds, parses and describes internal object identifiers made of the scheme, a type segment, a
 * slash and an ID. It also checks and completes URLs entered for links. The BuildObjectIDString
 * overloads map each web object to its type segment, while ExtractObjectIDString and the
 * DetectObjectType overloads go the other way. GetUserReadableObjectName resolves an identifier
 * against a web project into a display name. IsUrlWellFormed validates a URL and reports the
 * reason through a ref hint, using DetectObjectType for internal links, and AdjustProtocol
 * prepends a protocol when one is missing. IsActive decides whether a flagged item is active
 * today. All members are static and keep no state.
 */
#region using

using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Folders;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc
{
    public static class WebHelper
    {
        /// <summary>
        /// Every identifier built here starts with this prefix; DetectObjectType and
        /// IsUrlWellFormed test for it at position 0 with an ordinal, case-sensitive comparison.
        /// </summary>
        public const string OidUriScheme = "oid://";

        public static string BuildObjectIDString(WebPage obj)
        {
            return (BuildObjectIDString(obj.ObjectID, ObjectType.Page));
        }

        /// <summary>
        /// Page items always map to the "article" segment, whatever their own item type is, so
        /// database items share it.
        /// </summary>
        public static string BuildObjectIDString(WebPageItem obj)
        {
            return (BuildObjectIDString(obj.ObjectID, ObjectType.Article));
        }

        /// <summary>
        /// Dispatches on obj.Type and casts with as, so the typed overload for that asset kind
        /// picks the segment; a Type outside the four asset kinds throws.
        /// </summary>
        public static string BuildObjectIDString(WebAsset obj)
        {
            switch (obj.Type)
            {
                case AssetType.File:
                    return (BuildObjectIDString(obj as WebFileAsset));
                case AssetType.Folder:
                    return (BuildObjectIDString(obj as WebFolderAsset));
                case AssetType.Form:
                    return (BuildObjectIDString(obj as WebFormAsset));
                case AssetType.Image:
                    return (BuildObjectIDString(obj as WebImageAsset));
                default:
                    throw new Exception(String.Format("Unknown object type '{0}'.", obj.Type));
            }            
        }

        public static string BuildObjectIDString(WebFormAsset obj)
        {
            return (BuildObjectIDString(obj.ObjectID, ObjectType.Form));
        }

        public static string BuildObjectIDString(WebImageAsset obj)
        {
            return (BuildObjectIDString(obj.ObjectID, ObjectType.Image));
        }

        public static string BuildObjectIDString(WebFileAsset obj)
        {
            return (BuildObjectIDString(obj.ObjectID, ObjectType.File));
        }

        /// <summary>
        /// Private, but reached through the WebAsset overload for folder assets.
        /// </summary>
        private static string BuildObjectIDString(WebFolderAsset obj)
        {
            return (BuildObjectIDString(obj.ObjectID, ObjectType.Folder));
        }

        public static string IntelligentBuildObjectIDString (string objectID, ObjectType type)
        {
            if(!string.IsNullOrEmpty(objectID) && !objectID.StartsWith(OidUriScheme))
            {
                return BuildObjectIDString(objectID, type);
            }
            else
            {
                return objectID;
            }
        }

        public static string BuildObjectIDString (string objectID, ObjectType type)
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
                default:
                    throw new Exception(String.Format("Unknown object type '{0}'.", type));
            }
        }

        public static string ExtractObjectIDString (string s, ObjectType type)
        {
            string prefix = BuildObjectIDString(string.Empty, type);

            if (!string.IsNullOrEmpty(s) && s.Length >= prefix.Length)
            {
                if (s.StartsWith(prefix))
                {
                    return s.Substring(prefix.Length);
                }
                else
                {
                    return s;
                }
            }
            else
            {
                return s;
            }
        }

        public static ObjectType DetectObjectType (string objectID)
        {
            string coreObjectID;
            return DetectObjectType(objectID, out coreObjectID);
        }

        /// <summary>
        /// Passes a non-null empty string so the private overload fills in the template project,
        /// which is then dropped.
        /// </summary>
        public static ObjectType DetectObjectType (string objectID, out string coreObjectID)
        {
            string templateProject = string.Empty;

            return DetectObjectType(objectID, out coreObjectID, ref templateProject);
        }

        /// <summary>
        /// informs also about the template project
        /// </summary>
        private static ObjectType DetectObjectType (string objectID, out  string coreObjectID, ref string templateProject)
        {
            // Anything not starting with the scheme at position 0, including null and empty,
            // yields Unknown with a null coreObjectID rather than an exception.
            if (string.IsNullOrEmpty(objectID) || objectID.IndexOf(OidUriScheme, StringComparison.Ordinal) != 0)
            {
                coreObjectID = null;
                return ObjectType.Unknown;
            }            
            
            string s = objectID.Substring(OidUriScheme.Length);
            
            int k = s.IndexOf("/", StringComparison.Ordinal);
            if (k == -1)
            {
                coreObjectID = null;
                return ObjectType.Unknown;
            }

            coreObjectID = s.Substring(k + 1);
            s = s.Substring(0, k);            

            int index = s.IndexOf(".", StringComparison.Ordinal);
            if (index != -1)
            {
                if (templateProject != null)
                {
                    templateProject = s.Substring(0, index);
                }
                s = s.Substring(index + 1);

            }

            if (s == "page")
            {
                return ObjectType.Page;
            }
            if (s == "article")
            {
                return ObjectType.Article;
            }
            if (s == "form")
            {
                return ObjectType.Form;
            }
            if (s == "image")
            {
                return ObjectType.Image;
            }
            if (s == "file")
            {
                return ObjectType.File;
            }
            if (s == "folder")
            {
                return ObjectType.Folder;
            }
            if (s == "projectFolder")
            {
                return ObjectType.ProjectFolder;
            }

            // A well-prefixed identifier with an unrecognized type name throws rather than
            // returning Unknown; IsUrlWellFormed turns this into its hint.
            throw new Exception(string.Format("Unknown object type '{0}'.", s));
        }

        /// <summary>
        /// Returns objectID itself whenever no name can be resolved. This covers a parse failure,
        /// the Unknown type, an object missing from webProject, an image without a category, and
        /// the folder and projectFolder types, which fall to the default branch. webProject is
        /// dereferenced only for the page, article, form, image and file types.
        /// </summary>
        public static string GetUserReadableObjectName (string objectID, WebProject webProject)
        {
            string coreObjectID;
            string templateProject = string.Empty;

            ObjectType type;
            try
            {
                type = DetectObjectType(objectID, out coreObjectID, ref templateProject);
            }
            catch (Exception)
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
                    {
                        WebPage webPage = webProject.PageManager.GetPageByObjectID(coreObjectID);
                        if (webPage != null)
                        {
                            // A template-project prefix in the identifier selects the format that
                            // also shows the template project name.
                            if (string.IsNullOrEmpty(templateProject))
                            {
                                result = string.Format(Properties.Resources.Str_WebHelper_Page, webPage.Name);                                                               
                            }
                            else
                            {
                                result = string.Format(Properties.Resources.Str_WebHelper_PageTemplate, webPage.Name, templateProject);
                            }
                        }
                        else
                        {
                            return objectID;
                        }
                    }
                    break;
                case ObjectType.Article:
                    {
                        WebPageItem webPageItem = webProject.PageItemManager.GetPageItemByObjectID(coreObjectID);
                        if (webPageItem != null)
                        {
                            WebPage webPage = webPageItem.Page;
                            // Article items use the article format, and every other item type uses
                            // the database format; both are filled with the item name and the
                            // owning page's name.
                            result = string.Format(webPageItem.Type == PageItemType.Article ? Properties.Resources.Str_WebHelper_ArticlePage : Properties.Resources.Str_WebHelper_DatabasePage, webPageItem.Name, webPage.Name);                            
                        }
                        else
                        {
                            return objectID;
                        }
                    }
                    break;
                case ObjectType.Form:
                    {
                        WebFormAsset webFormAsset = webProject.AssetManager.GetFormAssetByObjectID(coreObjectID);
                        if (webFormAsset != null)
                        {
                            result = string.Format(Properties.Resources.Str_WebHelper_Form, webFormAsset.Name);
                        }
                        else
                        {
                            return objectID;
                        }
                    }
                    break;
                case ObjectType.Image:
                    {
                        WebImageAsset webImageAsset = webProject.AssetManager.GetImageAssetByObjectID(coreObjectID);
                        if (webImageAsset != null)
                        {
                            // An image is named only when it has a category, and the format
                            // receives only the image name, not the category.
                            WebAssetCategory cat = webImageAsset.Category;
                            if(cat != null)
                            {
                                result = string.Format(Properties.Resources.Str_WebHelper_ImageCategory, webImageAsset.Name);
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
                    }
                    break;
                case ObjectType.File:
                    {
                        WebFileAsset webFileAsset = webProject.AssetManager.GetFileAssetByObjectID(coreObjectID);
                        if (webFileAsset != null)
                        {
                            result = string.Format(Properties.Resources.Str_WebHelper_FileFolder, webFileAsset.Name);                                                       
                        }
                        else
                        {
                            return objectID;
                        }
                    }
                    break;

                default:
                    result = objectID;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Detects whether it is a well-formed url or not. Also detects, whether it is a valid protocol and whether project-internal links use the oid://-protocol.
        /// </summary>
        /// <param name="url">The url to check.</param>
        /// <param name="hint">An optional hint containing information about why it is not well-formed.</param>
        /// <returns>True, if it is well-formed. False if not.</returns>
        public static bool IsUrlWellFormed (string url, ref string hint)
        {
            // Null or empty counts as well formed; hint is assigned only on a false return and
            // otherwise keeps the caller's value.
            if (string.IsNullOrEmpty(url))
            {
                return true;
            }
            
            // get protocol and core
            int i = url.IndexOf(":", StringComparison.Ordinal);

            string protocol = i >= 0 ? url.Substring(0, i) : string.Empty;
            string core = i >= 0 ? url.Substring(i + 1) : url;

            // strip "//"
            core = core.TrimStart('/');

            string urlLower = url.ToLowerInvariant();

            // anchor
            string urlWithout_ = core;
            string anchor;

            // The anchor is split off first at the first '#', so a '?' after it belongs to the
            // anchor; for the example this gives anchor "d" and remainder "a/b?c=1".
            int ianchor = core.IndexOf('#');
            if (ianchor == -1)
            {
                urlWithout_ = core;
                anchor = string.Empty;
            }
            else
            {
                urlWithout_ = core.Substring(0, ianchor);
                anchor = core.Substring(ianchor + 1);
            }

            // query string
            string urlWithoutQs;
            string qs;

            // The query string is split at the first '?' in the remainder, giving "c=1" and path
            // "a/b" for the example.
            int iqs = urlWithout_.IndexOf('?');
            if (iqs == -1)
            {
                urlWithoutQs = urlWithout_;
                qs = string.Empty;
            }
            else
            {
                urlWithoutQs = urlWithout_.Substring(0, iqs);
                qs = urlWithout_.Substring(iqs + 1);
            }

            // core (first stage)
            if (!ProducerStringHelper.IsValidFileName(urlWithoutQs, new char[] { '/', '@' }))
            {
                // The parts are checked in the order path, anchor, query, and the first failing
                // part sets its own hint; the path check passes '/' and '@' as an extra character
                // set.
                hint = Properties.Resources.Str_WebHelper_TheURLContainsInvalidCharacters;
                return false;
            }

            // anchor
            if (!ProducerStringHelper.IsValidFileName(anchor, null))
            {
                hint = Properties.Resources.Str_WebHelper_TheURLContainsInvalidCharactersInTheTextMark;
                return false;
            }

            // query string
            if (!ProducerStringHelper.IsValidUrlParamString(qs))
            {
                hint = Properties.Resources.Str_WebHelper_TheURLContainsInvalidCharactersInTheParameters;
                return false;
            }

            if (urlLower.IndexOf("www.", StringComparison.Ordinal) == 0)
            {
                return true;
            }
            else if (urlLower.IndexOf("ftp.", StringComparison.Ordinal) == 0)
            {
                return true;
            }
            else if (urlLower.IndexOf("news.", StringComparison.Ordinal) == 0)
            {
                return true;
            }
            else if (urlLower.IndexOf("@", StringComparison.Ordinal) > 0)
            {
                return true;
            }
            else
            {
                // Only a non-empty protocol is checked, so relative paths such as "a/b.html" pass.
                if (!string.IsNullOrEmpty(protocol))
                {
                    if (!(ProducerStringHelper.IsValidIdentifier(protocol)))
                    {
                        hint = Properties.Resources.Str_WebHelper_TheProtocolContainsInvalidCharacters;
                        return false;
                    }
                    else
                    {
                        // Internal links must also parse to a known type; an unknown type name
                        // counts as Unknown and gives the hint.
                        if (url.IndexOf(OidUriScheme, StringComparison.Ordinal) == 0)
                        {
                            string _;
                            ObjectType type;
                            try
                            {
                                type = WebHelper.DetectObjectType(url, out _);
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
                }
            }

            return true;
        } // isUrlWellFormed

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
            int i = url.IndexOf(":", StringComparison.Ordinal);

            string protocol = (i >= 0) ? url.Substring(0, i) : string.Empty;

            string urlLower = url.ToLowerInvariant();

            if (!string.IsNullOrEmpty(protocol))
            {
                if (!(ProducerStringHelper.IsValidIdentifier(protocol)))
                {
                    hint = Properties.Resources.Str_WebHelper_TheProtocolContainsInvalidCharacters;
                    return;
                }
            }
            else
            {
                if (urlLower.IndexOf("www.", StringComparison.Ordinal) == 0)
                {
                    url = "http://" + url;
                }
                else if (urlLower.IndexOf("ftp.", StringComparison.Ordinal) == 0)
                {
                    url = "ftp://" + url;
                }
                else if (urlLower.IndexOf("news.", StringComparison.Ordinal) == 0)
                {
                    url = "news:" + url;
                }
                else if (urlLower.IndexOf("@", StringComparison.Ordinal) > 0)
                {
                    url = "mailto:" + url;
                }
                else
                {
                    if (!url.StartsWith("/") && !url.StartsWith("."))
                    {
                        if (!url.StartsWith("#"))
                        {
                            url = defaultProtocol + url;
                            hint = string.Format(Properties.Resources.Str_WebHelper_TheStandardProtocolWillBeUsed, defaultProtocol);
                        }
                    }
                }
            }
        } // adjustProtocol

        /// <summary>
        /// An inactive flag wins over any dates. Otherwise the time is dropped from both bounds and
        /// they are compared with today's local date, so both bounds are inclusive whole days; with
        /// begin and end on the same day, the item is active for exactly that day.
        /// </summary>
        public static bool IsActive (bool active, DateTime dateBegin, DateTime dateEnd)
        {
            if (active)
            {
                // clear time
                dateBegin = dateBegin.Date;
                dateEnd = dateEnd.Date;

                DateTime now = DateTime.Now.Date;

                return doIsActive(dateBegin, dateEnd, now);
            }

            return false;
        } // IsActive

        /// <summary>
        /// A bound that fails DateTimeHelper.IsDateValid is treated as open. With only begin valid
        /// the item is active from begin on, with only end valid it is active until end, and with
        /// neither it is always active. When both are valid, a begin after end throws instead of
        /// returning false.
        /// </summary>
        private static bool doIsActive (DateTime dateBegin, DateTime dateEnd, DateTime now)
        {
            if (DateTimeHelper.IsDateValid(dateBegin) && DateTimeHelper.IsDateValid(dateEnd))
            {
                if (dateBegin > dateEnd)
                {
                    throw new Exception(string.Format("Begin date '{0}' must be smaller or equal than end date '{1}'.", dateBegin, dateEnd));
                }

                return dateBegin <= now && dateEnd >= now;                
            }
            else if (DateTimeHelper.IsDateValid(dateBegin))
            {
                if (DateTimeHelper.IsDateValid(dateEnd))
                {
                    throw new Exception(string.Format("End date '{0}' must NOT be valid.", dateEnd));
                }

                return dateBegin <= now;                
            }
            else if (DateTimeHelper.IsDateValid(dateEnd))
            {
                if (DateTimeHelper.IsDateValid(dateBegin))
                {
                    throw new Exception(string.Format("Begin date '{0}' must NOT be valid.", dateBegin));
                }

                return dateEnd >= now;                
            }
            else
            {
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
        } // DoIsActive
    }
}
