/*
 * Shared base for sitemap work, tied to one project, one scope page and one template project. It
 * derives the sitemap's file name and folder from page attributes, with "sitemap.xml" in "/" as
 * defaults. A temporary in-memory page standing in for the sitemap file is used to compute both
 * its output file path and its relative URL from another page. Attribute lookups walk the given
 * page's inheritance and fall back to the scope page, or to global attributes when there is no
 * scope page.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBase.Logging;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Sitemaps {
public class SitemapGeneratorBase {

	readonly WebPage _scopePage;
	readonly StoreInformation _storeInformation;
	readonly TemplateProject _templateProject;
	readonly WebProject _webProject;

	public SitemapGeneratorBase(WebProject webProject, WebPage scopePage, StoreInformation storeInformation, TemplateProject templateProject) {
		_webProject = webProject;
		_scopePage = scopePage;
		// Keeps the result of Clone() rather than the caller's instance.
		_storeInformation = storeInformation.Clone();
		_templateProject = templateProject;
	}
	protected WebProject WebProject {
		get { return _webProject; }
	}
	protected WebPage ScopePage {
		get { return _scopePage; }
	}
	protected StoreInformation StoreInformation {
		get { return _storeInformation; }
	}
	protected TemplateProject TemplateProject {
		get { return _templateProject; }
	}

	protected ZlpFileInfo SitemapFilePath {
		get {
			// A separate copy of the instance's store information, so replacing AllFlavors here
			// does not change StoreInformation for later URL building.
			StoreInformation clone = StoreInformation.Clone();
			// An output path needs one concrete flavor, so AllFlavors is replaced by
			// OutputFlavor.OutputFlavor.
			if(clone.OutputFlavor == OutputFlavor.AllFlavors)
				clone.OutputFlavor = OutputFlavor.OutputFlavor;

			// The sitemap file is modelled as a temporary page so the page manager's normal path
			// rules apply; without a scope page, the first active, visible project folder is used.
			WebPage fakePage = new WebPage(WebProject.PageManager) {
				IsTemporaryInMemoryOnly = true,
				FolderName = sitemapFolderName,
				FileName = sitemapFileNameWithoutExtension,
				FileType = sitemapFileExtension,
				ProjectFolder = ScopePage == null ? WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible) : ScopePage.ProjectFolder
			};
			return WebProject.PageManager.GetAbsolutePageOutputFilePath(fakePage, TemplateProject, clone);
		}
	}
	/// <summary>
	/// With sitemap_filename set to "news.xml", this gives "news" as the file name and the
	/// extension of "news.xml" as the file type.
	/// </summary>
	string sitemapFileNameWithoutExtension {
		get { return ZlpPathHelper.GetFileNameWithoutExtension(SitemapFileName); }
	}
	string SitemapFileName {
		get {
			// An empty attribute value counts as missing, and the default file name is used
			// instead.
			string val = IntelligentGetAttributeValue("sitemap_filename");
			if (!String.IsNullOrEmpty(val))
				return val;

			return "sitemap.xml";
		}
	}
	string sitemapFolderName {
		get {
			string val = IntelligentGetAttributeValue("sitemap_foldername");
			if (!String.IsNullOrEmpty(val))
				return val;

			return "/";
		}
	}
	string sitemapFileExtension {
		get { return ZlpPathHelper.GetExtension(SitemapFileName); }
	}
	/// <summary>
	/// Bundles the scope page, the origin page, the public URL, the output file path and the file
	/// URL.
	/// </summary>
	public SitemapInformation GetSitemapInfo(WebPage pageFrom) {
		return new SitemapInformation() {
			ScopePage = ScopePage,
			PageFrom = pageFrom,
			SitemapUrl = GetSitemapUrl(pageFrom),
			SitemapFilePath = SitemapFilePath,
			SitemapFileUrl = getSitemapFileUrl(pageFrom)
		};
	}
	string GetSitemapUrl(WebPage pageFrom) {
		// A non-empty sitemap_url_alias replaces the computed URL, for example to publish the
		// sitemap under another address.
		string aliasVal = IntelligentGetAttributeValue("sitemap_url_alias");
		if (!String.IsNullOrEmpty(aliasVal))
			return aliasVal;
		return getSitemapFileUrl(pageFrom);
	}
	string getSitemapFileUrl(WebPage pageFrom) {
		// Returns null when sitemap generation is off in the project's general settings.
		if (WebProject.SettingsGeneral.SitemapGenerationOption == ProjectSitemapGenerationOption.DoNotGenerateSitemap)
			return null;
		WebPage fakePage = new WebPage(WebProject.PageManager) {
			IsTemporaryInMemoryOnly = true,
			FolderName = sitemapFolderName,
			FileName = sitemapFileNameWithoutExtension,
			FileType = sitemapFileExtension,
			ProjectFolder = ScopePage == null ? WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible) : ScopePage.ProjectFolder
		};

		// Computed relative to pageFrom, so the same sitemap yields different URLs for different
		// origin pages.
		string result = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(pageFrom, fakePage, TemplateProject, TemplateProject, StoreInformation, false);
		return result;
	}
	protected string IntelligentGetAttributeValue(string name) {
		return IntelligentGetAttributeValue(name, ScopePage);
	}
	/// <summary>
	/// With a null page, the scope page's inherited value is used, or the global value when there
	/// is no scope page.
	/// </summary>
	protected string IntelligentGetAttributeValue(string name, WebPage scopePage) {
		if (scopePage == null) {
			if (ScopePage == null) {
				return WebProject.AttributeManager.LookupGlobalAttributeValue(name);
			}
			return ScopePage.GetInheritedAttributeValue(name);
		}

		string res = scopePage.GetInheritedAttributeValue(name);
		// An empty result from a page other than the scope page falls back to the scope page's
		// inherited value.
		if (String.IsNullOrEmpty(res) && ScopePage != null && ScopePage != scopePage) {
			return ScopePage.GetInheritedAttributeValue(name);
		}
		return res;
	}
}
}
