using System;
using System.IO;
using Zeta.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Code.Globalizing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.SchemaRelated;
using Zeta.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing
{
	/// <summary>Helper functions for the web infrastructure.</summary>
	public class WebHelper
	{
		/// <summary>Gets the URI scheme for object IDs.</summary>
		public const string OID_URI_SCHEME = "oid://";

		#region object id

		/// <summary>Builds url stand-in for the page.</summary>
		public static string BuildObjectIDString(WebPage obj)
		{
			return BuildObjectIDString(obj.ObjectID, ObjectType.Page);
		}

		/// <summary>Builds url stand-in for a page of a linked template project.</summary>
		public static string BuildObjectIDString(WebPage obj, TemplateProject templateProject)
		{
			// The template title is put before ".page" so DetectObjectType can split it off at the
			// first dot; a title containing "/" or "." would not parse back to the same parts.
			return OID_URI_SCHEME + templateProject.Settings.Title + ".page" + "/" + obj.ObjectID;
		}

		/// <summary>Builds url stand-in for the page item.</summary>
		public static string BuildObjectIDString(WebPageItem obj)
		{
			return BuildObjectIDString(obj.ObjectID, ObjectType.Article);
		}

		/// <summary>Builds url stand-in for the asset.</summary>
		public static string BuildObjectIDString(WebAsset obj)
		{
			// Each case downcasts and calls the typed overload; an asset whose Type does not match
			// its class becomes null there and fails on obj.ObjectID.
			switch (obj.Type)
			{
				case AssetType.File:
					return BuildObjectIDString(obj as WebFileAsset);
				case AssetType.Folder:
					return BuildObjectIDString(obj as WebFolderAsset);
				case AssetType.Form:
					return BuildObjectIDString(obj as WebFormAsset);
				case AssetType.Text:
					return BuildObjectIDString(obj as WebTextAsset);
				case AssetType.Image:
					return BuildObjectIDString(obj as WebImageAsset);
				default:
					// Unhandled asset types yield an empty string rather than an oid link.
					return string.Empty;
			}
		}

		/// <summary>Builds url stand-in for the text asset.</summary>
		public static string BuildObjectIDString(WebTextAsset obj)
		{
			return BuildObjectIDString(obj.ObjectID, ObjectType.Text);
		}

		/// <summary>Builds url stand-in for the form asset.</summary>
		public static string BuildObjectIDString(WebFormAsset obj)
		{
			return BuildObjectIDString(obj.ObjectID, ObjectType.Form);
		}

		/// <summary>Builds url stand-in for the image asset.</summary>
		public static string BuildObjectIDString(WebImageAsset obj)
		{
			return BuildObjectIDString(obj.ObjectID, ObjectType.Image);
		}

		/// <summary>Builds url stand-in for the file asset.</summary>
		public static string BuildObjectIDString(WebFileAsset obj)
		{
			return BuildObjectIDString(obj.ObjectID, ObjectType.File);
		}

		/// <summary>Builds url stand-in for the folder asset.</summary>
		public static string BuildObjectIDString(WebFolderAsset obj)
		{
			return BuildObjectIDString(obj.ObjectID, ObjectType.Folder);
		}

		/// <summary>Builds url stand-in for the project folder.</summary>
		public static string BuildObjectIDString(WebProjectFolder obj)
		{
			return BuildObjectIDString(obj.ObjectID, ObjectType.ProjectFolder);
		}

		/// <summary>Builds the object ID string.</summary>
		/// <param name="objectID"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static string BuildObjectIDString(string objectID, ObjectType type)
		{
			// These prefixes must stay in step with the names DetectObjectType compares against,
			// or built links no longer parse back.
			switch (type)
			{
				case ObjectType.Page:
					return OID_URI_SCHEME + "page/" + objectID;
				case ObjectType.Article:
					return OID_URI_SCHEME + "article/" + objectID;
				case ObjectType.Text:
					return OID_URI_SCHEME + "text/" + objectID;
				case ObjectType.Form:
					return OID_URI_SCHEME + "form/" + objectID;
				case ObjectType.Image:
					return OID_URI_SCHEME + "image/" + objectID;
				case ObjectType.File:
					return OID_URI_SCHEME + "file/" + objectID;
				case ObjectType.Folder:
					return OID_URI_SCHEME + "folder/" + objectID;
				case ObjectType.ProjectFolder:
					return OID_URI_SCHEME + "projectFolder/" + objectID;
				default:
					// Callers that pass an unknown type get an empty string, and
					// ExtractObjectIDString then returns its input unchanged.
					return string.Empty;
			}
		}

		/// <summary>Extracts the object id out of an url stand-in.</summary>
		public static string ExtractObjectIDString(string s, ObjectType type)
		{
			// build the scheme
			string scheme = BuildObjectIDString(string.Empty, type);

			// not long enough
			if (string.IsNullOrEmpty(s) || s.Length < scheme.Length) return s;

			// not of correct scheme
			if (!s.StartsWith(scheme)) return s;

			// return cutted part
			return s.Substring(scheme.Length);
		}

		/// <summary>Detects the type of an object id.</summary>
		public static ObjectType DetectObjectType(string objectID)
		{
			// Overload for callers that only need the type.
			string t_dummy;

			return DetectObjectType(objectID, out t_dummy);
		}

		/// <summary>Detects the type of an object id.</summary>
		public static ObjectType DetectObjectType(string objectID, out string coreObjectID)
		{
			// The template must start non-null, since DetectObjectType fills it only when it is
			// not null; passing null means "do not read the template".
			string template = string.Empty;

			return DetectObjectType(objectID, out coreObjectID, ref template);
		}

		/// <summary>Detects the type of an object id.</summary>
		/// <param name="templateProject">Can be null.</param>
		public static ObjectType DetectObjectType(string objectID, out string coreObjectID, ref string templateProject)
		{
			// sanity checks
			if (string.IsNullOrEmpty(objectID) || objectID.IndexOf(OID_URI_SCHEME) != 0)
			{
				// Strings without the oid scheme at position zero are not internal links.
				coreObjectID = null;
				return ObjectType.Unknown;
			}

			// get main part
			string mainPart = objectID.Substring(OID_URI_SCHEME.Length);

			// get core object id
			int p = mainPart.IndexOf("/");

			// check bad sign
			if (p == -1)
			{
				coreObjectID = null;
				return ObjectType.Unknown;
			}

			// Everything after the first slash is the ID, so IDs may themselves contain slashes.
			coreObjectID = mainPart.Substring(p + 1);
			mainPart = mainPart.Substring(0, p);

			// is it a by template project linked object?
			int t = mainPart.IndexOf(".");

			if (t != -1)
			{
				// just read if wanted
				if (templateProject != null) templateProject = mainPart.Substring(0, t);

				// go on
				mainPart = mainPart.Substring(t + 1);
			}

			// switch type
			if (mainPart == "page")
				return ObjectType.Page;
			else if (mainPart == "article")
				return ObjectType.Article;
			else if (mainPart == "text")
				return ObjectType.Text;
			else if (mainPart == "form")
				return ObjectType.Form;
			else if (mainPart == "image")
				return ObjectType.Image;
			else if (mainPart == "file")
				return ObjectType.File;
			else if (mainPart == "folder")
				return ObjectType.Folder;
			else if (mainPart == "projectFolder")
				return ObjectType.ProjectFolder;

			// should not occur
			return ObjectType.Unknown;
		}

		/// <summary>Gets the user readable name for an object.</summary>
		public static string GetUserReadableObjectName(string objectID, WebProject webProject, VersioningVersion versioningVersion)
		{
			string coreObjectID;
			string template = string.Empty;
			// The template starts empty so that an empty value afterwards means the link points
			// into the own project.
			ObjectType type = DetectObjectType(objectID, out coreObjectID, ref template);

			// make guards
			if (type == ObjectType.Unknown) return objectID;

			string hint;

			switch (type)
			{
					// any page?
				case ObjectType.Page:
					// Pages are looked up without a version, unlike images and files.
					WebPage page = webProject.PageManager.GetPageByObjectID(coreObjectID);

					if (page != null)
					{
						// A template prefix switches to the resource text that names the template
						// as well.
						if (string.IsNullOrEmpty(template))
							hint = string.Format(Properties.Resources.Str_WebHelper_Page, page.Name);
						else
							hint = string.Format(Properties.Resources.Str_WebHelper_PageTemplate, page.Name, template);
					}
					else
						return objectID;

					break;

					// any article?
				case ObjectType.Article:
					// Articles are always resolved against the current version, not the version
					// passed in.
					WebPageItem pageItem = webProject.PageItemManager.GetPageItemByObjectID(coreObjectID, VersioningVersion.CurrentVersion);

					if (pageItem != null)
					{
						WebPage pageOfPageItem = pageItem.Page;

						// Every article type other than StaticArticle is shown with the database
						// page text.
						if (pageItem.Type == WebPageItemType.StaticArticle)
							hint = string.Format(Properties.Resources.Str_WebHelper_ArticlePage, pageItem.Name, pageOfPageItem.Name);
						else
							hint = string.Format(Properties.Resources.Str_WebHelper_DatabasePage, pageItem.Name, pageOfPageItem.Name);
					}
					else
						return objectID;

					break;

					// any text?
				case ObjectType.Text:
					WebTextAsset text = webProject.AssetManager.GetTextAssetByObjectID(coreObjectID);

					if (text != null)
						hint = string.Format(Properties.Resources.Str_WebHelper_Text, text.Name);
					else
						return objectID;

					break;

					// any form?
				case ObjectType.Form:
					WebFormAsset form = webProject.AssetManager.GetFormAssetByObjectID(coreObjectID);

					if (form != null)
						hint = string.Format(Properties.Resources.Str_WebHelper_Form, form.Name);
					else
						return objectID;

					break;

					// any image?
				case ObjectType.Image:
					WebImageAsset image = webProject.AssetManager.GetImageAssetByObjectID(coreObjectID, versioningVersion);

					if (image != null)
					{
						WebAssetCategory categoryOfImage = image.Category;

						// An image without a category falls back to the raw ID rather than a
						// partial name.
						if (categoryOfImage != null)
							hint = string.Format(Properties.Resources.Str_WebHelper_ImageCategory, image.Name, categoryOfImage.Name);
						else
							return objectID;
					}
					else
						return objectID;

					break;

					// any file?
				case ObjectType.File:
					WebFileAsset file = webProject.AssetManager.GetFileAssetByObjectID(coreObjectID, versioningVersion);

					if (file == null) return objectID;

					// An empty relative source folder is shown as the root folder text.
					string categorySourceFolder = string.IsNullOrEmpty(file.Category.SourceFolderRelative) ? Properties.Resources.Str_WebHelper_RootFolder : file.Category.SourceFolderRelative;

					hint = string.Format(Properties.Resources.Str_WebHelper_FileFolder, file.Name, categorySourceFolder);

					break;
				default:
					// Types like Folder and ProjectFolder have no readable form and show the raw
					// ID.
					hint = objectID;
					break;
			}

			return hint;
		}
		#endregion

		/// <summary>Checks an URL.</summary>
		public static bool IsUrlWellFormed(string url, WebProject webProject)
		{
			// Overload for callers that do not want the reason text.
			string t_dummy = string.Empty;

			return IsUrlWellFormed(url, webProject, ref t_dummy);
		}

		/// <summary>Checks an URL.</summary>
		public static bool IsUrlWellFormed(string url, WebProject webProject, ref string hint)
		{
			// empty?
			if (string.IsNullOrEmpty(url)) return true;

			// split portions
			int p_prot = url.IndexOf(":");
			string protocol = (p_prot >= 0) ? url.Substring(0, p_prot) : string.Empty;
			// The part after the colon is split further into path, parameters and text mark below.
			string s2 = (p_prot >= 0) ? url.Substring(p_prot + 1) : url;

			// cut possible leading slash
			s2 = s2.TrimStart('/');

			// make a lowercase copy of complete
			string url_lower = url.ToLowerInvariant();

			// split textmark
			int p_textmark = s2.IndexOf('#');
			string param;
			string textmark;

			// Only the first "#" separates the text mark; later ones stay in it and are checked as
			// file name characters.
			if (p_textmark == -1)
			{
				param = s2;
				textmark = string.Empty;
			}
			else
			{
				param = s2.Substring(0, p_textmark);
				textmark = s2.Substring(p_textmark + 1);
			}

			// split params
			int p_param = param.IndexOf('?');
			string file;
			string parm;

			// The query is cut at the first "?" inside the part before the text mark.
			if (p_param == -1)
			{
				file = param;
				parm = string.Empty;
			}
			else
			{
				file = param.Substring(0, p_param);
				parm = param.Substring(p_param + 1);
			}

			// check parameterization
			if (!ProducerStringHelper.IsValidFileName(file, new char[] { '/', '@' }))
			{
				// Slash and "@" are allowed in the path so paths and mail addresses pass.
				hint = Properties.Resources.Str_WebHelper_TheURLContainsInvalidCharacters;
				return false;
			}

			if (!ProducerStringHelper.IsValidFileName(textmark))
			{
				hint = Properties.Resources.Str_WebHelper_TheURLContainsInvalidCharactersInTheTextMark;
				return false;
			}

			if (!ProducerStringHelper.IsValidUrlParamString(parm))
			{
				hint = Properties.Resources.Str_WebHelper_TheURLContainsInvalidCharactersInTheParameters;
				return false;
			}

			// check these special ones
			if (url_lower.IndexOf("www.") == 0) return true;
			// Host-like prefixes without a scheme are accepted as they are, matching the prefixes
			// AdjustProtocol completes.
			if (url_lower.IndexOf("ftp.") == 0) return true;
			if (url_lower.IndexOf("news.") == 0) return true;

			// must be an email address
			if (url_lower.IndexOf("@") > 0) return true;

			// seems to be a standard url with scheme
			if (!string.IsNullOrEmpty(protocol))
			{
				// check scheme consists only of valid chars
				if (!ProducerStringHelper.IsValidIdentifier(protocol))
				{
					hint = Properties.Resources.Str_WebHelper_TheProtocolContainsInvalidCharacters;
					return false;
				}

				// internal links must reference a known object type
				if (url.IndexOf(OID_URI_SCHEME) == 0)
				{
					string coreObjectId;
					ObjectType type = DetectObjectType(url, out coreObjectId);

					if (type == ObjectType.Unknown)
					{
						hint = Properties.Resources.Str_WebHelper_TheURLForInternalLinksIsInvalid;
						return false;
					}
				}
			}

			// URLs without a scheme that pass the character checks, such as relative paths, count
			// as well-formed.
			return true;
		}

		/// <summary>Adjusts the URL (prepends protocol if missing).</summary>
		public static bool AdjustProtocol(ref string url)
		{
			// Overload for callers that do not want the reason text.
			string t_dummy = string.Empty;

			return AdjustProtocol(ref url, ref t_dummy);
		}

		/// <summary>Adjusts the URL (prepends protocol if missing).</summary>
		/// <param name="url">The url to adjust.</param>
		/// <returns>Returns true if url is well-formed else false.</returns>
		public static bool AdjustProtocol(ref string url, ref string hint)
		{
			return AdjustProtocol(ref url, ref hint, "http://");
		}

		/// <summary>Adjusts the URL (prepends protocol if missing).</summary>
		/// <param name="url">The url to adjust.</param>
		/// <returns>Returns true if url is well-formed else false.</returns>
		public static bool AdjustProtocol(ref string url, ref string hint, string defaultProtocol)
		{
			// split portions
			int p_prot = url.IndexOf(":");
			// Unlike IsUrlWellFormed there is no empty check here; a null url throws on IndexOf.
			string protocol = (p_prot >= 0) ? url.Substring(0, p_prot) : string.Empty;

			// make a lowercase copy of complete
			string url_lower = url.ToLowerInvariant();

			// check scheme given
			if (!string.IsNullOrEmpty(protocol))
			{
				// check scheme consists only of valid chars
				if (!ProducerStringHelper.IsValidIdentifier(protocol))
				{
					hint = Properties.Resources.Str_WebHelper_TheProtocolContainsInvalidCharacters;
					return false;
				}
				else
					return true;
			}

			// check scheme of following types
			if (url_lower.IndexOf("www.") == 0)
			{
				url = "http://" + url;
				return true;
			}
			if (url_lower.IndexOf("ftp.") == 0)
			{
				url = "ftp://" + url;
				return true;
			}
			if (url_lower.IndexOf("news.") == 0)
			{
				url = "news:" + url;
				return true;
			}
			// must be an email address
			if (url_lower.IndexOf("@") > 0)
			{
				url = "mailto:" + url;
				return true;
			}
			// Relative paths are left unchanged and count as well-formed.
			if (url.StartsWith("/") || url.StartsWith("."))
			{
				return true;
			}

			// default
			url = defaultProtocol + url;
			// The url is still completed, but false plus the hint tells the caller a default
			// scheme was guessed.
			hint = string.Format(Properties.Resources.Str_WebHelper_TheStandardProtocolWillBeUsed, defaultProtocol);

			// not well-formed
			return false;
		}

		/// <summary>Checks wheter an item having given active settings is active at this time.</summary>
		public static bool IsActive(bool active, DateTime dateBegin, DateTime dateEnd)
		{
			// An inactive item is never active whatever its dates are.
			if (active)
			{
				// this method checks the date parameters against the current time. we want to compare
				// the input dates with respect to days.
				dateBegin = dateBegin.Date;
				// Both bounds become whole days, so an item ending today stays active until
				// midnight.
				dateEnd = dateEnd.Date;

				// so we get the current date but without the seconds lower than days.
				DateTime now = DateTime.Now.Date;

				// let other method do the rest of the job for unit testing. this is not implemented in this
				// overload, because there is no standard way to get "now".
				return doIsActive(dateBegin, dateEnd, now);
			}
			else return false;
		}

		/// <summary>Checks wheter an item having given active settings is active at this time.</summary>
		/// <remarks>Split up to enable unit testing because this method depends on the clock and thus is not statically testable.</remarks>
		private static bool doIsActive(DateTime dateBegin, DateTime dateEnd, DateTime now)
		{
			// Both bounds are inclusive; a missing (invalid) bound leaves that side open, and with
			// no valid bound the item is always active.
			if (DBObjectBase.IsDateValid(dateBegin) && DBObjectBase.IsDateValid(dateEnd))
			{
				if (dateBegin <= now && dateEnd >= now) return true;
				else return false;
			}
			else if (DBObjectBase.IsDateValid(dateBegin))
			{
				if (dateBegin <= now) return true;
				else return false;
			}
			else if (DBObjectBase.IsDateValid(dateEnd))
			{
				if (dateEnd >= now) return true;
				else return false;
			}
			else return true;
		}
	}
}
