/*
 * Works out where a project's RSS feed file is written and which URL pages use to link to it,
 * taking the file name, folder, URL alias and feed name from attributes. Every attribute read goes
 * through IntelligentGetAttributeValue, which uses the scope page's inherited value when a scope
 * page is set and the project's global value otherwise. The output path and the relative URL are
 * both built from a temporary in-memory WebPage that carries the derived folder, file name and
 * extension, and is then handed to the page manager. GetFeedInfo gathers all of these results for
 * one linking page.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.FileManagement;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.FileManagement.ReferredFileHandling;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Rss
{
	public class RssGeneratorBase
	{

		public RssGeneratorBase(WebProject webProject, WebPage scopePage, VersioningVersion versioningVersion, TemplateProject templateProject)
		{
			_webProject = webProject;
			_scopePage = scopePage;
			_versioningVersion = versioningVersion;
			_templateProject = templateProject;
		}

		public WebProject WebProject
		{
			get
			{
				return _webProject;			
			}
		}

		public WebPage ScopePage
		{
			get
			{
				return _scopePage;
			}
		}

		public VersioningVersion VersioningVersion
		{
			get
			{
				return _versioningVersion;
			}
		}

		public TemplateProject TemplateProject
		{
			get
			{
				return _templateProject;
			}
		}

		/// <summary>
		/// Nothing is cached, so each call reads the attributes again and reflects their current
		/// values.
		/// </summary>
		public RssFeedInformation GetFeedInfo(WebPage pageFrom)
		{
			return new RssFeedInformation()
			{
				ScopePage = this.ScopePage,
				PageFrom = pageFrom,
				RssFeedName = GetRssFeedName(),
				RssFeedUrl = GetRssFeedUrl(pageFrom),
				RssFilePath = this.RssFilePath,
				RssFileUrl = GetRssFileUrl(pageFrom)
			};
		}

		protected FileInfo RssFilePath
		{
			get
			{
				// This builds the same temporary page as GetRssFileUrl but asks for the absolute
				// output file. It does not check RssGenerationOption, so it returns a path even
				// when generation is set to NeverGenerate.
				WebPage websiteFeedWebPage = new WebPage(WebProject.PageManager);
				websiteFeedWebPage.IsTemporaryInMemoryOnly = true;
				websiteFeedWebPage.FolderName = this.rssFolderName;
				websiteFeedWebPage.FileName = this.rssFileNameWithoutExtension;
				websiteFeedWebPage.FileType = this.rssFileExtension;
				// Without a scope page the feed goes into the first active, visible project
				// folder.
				websiteFeedWebPage.ProjectFolder = (this._scopePage == null) ? WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible) : this._scopePage.ProjectFolder;
				return WebProject.PageManager.GetAbsolutePageOutputFilePath(websiteFeedWebPage, TemplateProject, VersioningVersion);
			}
		}

		public string GetRssFeedUrl(WebPage pageFrom)
		{
			// The fallback can itself be null when RSS generation is NeverGenerate.
			string attributeValue = this.IntelligentGetAttributeValue("rss_url_alias");
			if (string.IsNullOrEmpty(attributeValue))
			{
				// when not set in ZPXML, default to the generated RSS file name.
				return this.GetRssFileUrl(pageFrom);
			}
			else
			{
				// otherwise return what is defined in ZPXML.
				return attributeValue;
			}
		}

		public string GetRssFeedName()
		{
			// Example: if rss_name is empty and web_name is "Shop", the feed name is "Shop".
			return this.IntelligentGetAttributeValueOrAFallBackAttributeValue("rss_name", "web_name");
		}

		public string GetRssFileUrl(WebPage pageFrom)
		{
			// A null result means there is no feed URL, because no feed file is produced.
			if (WebProject.Settings.RssGenerationOption == RssGenerationOption.NeverGenerate)
			{
				return null;
			}

			WebPage websiteFeedWebPage = new WebPage(WebProject.PageManager);
			websiteFeedWebPage.IsTemporaryInMemoryOnly = true;
			websiteFeedWebPage.FolderName = this.rssFolderName;
			websiteFeedWebPage.FileName = this.rssFileNameWithoutExtension;
			websiteFeedWebPage.FileType = this.rssFileExtension;
			websiteFeedWebPage.ProjectFolder = (this._scopePage == null) ? WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible) : this._scopePage.ProjectFolder;

			// The URL is relative from pageFrom to the feed page, and the same template project is
			// passed for both ends.
			string url = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(pageFrom, websiteFeedWebPage, TemplateProject, TemplateProject, VersioningVersion);

			return url;
		}

		/// <summary>
		/// Only a null or empty first value falls through, and the second value may also be null or
		/// empty.
		/// </summary>
		protected string IntelligentGetAttributeValueOrAFallBackAttributeValue(string name1, string name2)
		{
			string value = this.IntelligentGetAttributeValue(name1);
			if (string.IsNullOrEmpty(value))
			{
				return this.IntelligentGetAttributeValue(name2);
			}
			else
			{
				return value;
			}
		}

		/// <summary>
		/// Only one source is consulted: the global attribute is used only when there is no scope
		/// page.
		/// </summary>
		protected string IntelligentGetAttributeValue(string name)
		{
			// page level attributes have priority...
			if (ScopePage == null)
			{
				return WebProject.AttributeManager.GetGlobalAttribute(name);
			}
			else
			{
				return ScopePage.GetInheritedAttributeValue(name);
			}
		}

		string rssFileNameWithoutExtension
		{
			get
			{
				// Example: "rss-feed.xml" gives "rss-feed", and rssFileExtension gives ".xml" with
				// its leading dot.
				return Path.GetFileNameWithoutExtension(this.RssFileName);
			}
		}

		protected string RssFileName
		{
			get
			{
				string value = this.IntelligentGetAttributeValue("rss_filename");
				if (string.IsNullOrEmpty(value))
				{
					value = "rss-feed.xml";
				}
				return value;
			}
		}

		string rssFolderName
		{
			get
			{
				string rssFolderName = this.IntelligentGetAttributeValue("rss_foldername");
				// An unset folder means the root of the project folder.
				if (string.IsNullOrEmpty(rssFolderName)) rssFolderName = "/";
				return rssFolderName;
			}
		}

		string rssFileExtension
		{
			get
			{
				return Path.GetExtension(this.RssFileName);
			}
		}

		readonly WebProject _webProject;
		readonly WebPage _scopePage;
		readonly VersioningVersion _versioningVersion;
		readonly TemplateProject _templateProject;
	}

	/// <summary>
	/// This is an untyped ArrayList exposed to COM, so it takes any object and nothing restricts
	/// its items to RssFeedInformation.
	/// </summary>
	[ComVisible(true)]
	public class RssFeedInformationCollection : ArrayList
	{
		public RssFeedInformationCollection()
			: base()
		{ 
		}
	}
}
