namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	using System;
	using System.Data;
	using System.Linq;
	using System.Runtime.InteropServices;
	using ZetaLongPaths;
	using NorvoFen.LegacyRuntimeBase.Model;
	using NorvoFen.LegacyRuntimeBase.Sys;
	using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
	using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
	using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros;
	using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
	using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
	using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
	using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;


	/// <summary>
	/// The web page script object.
	/// </summary>
	[ComVisible(true)]
	public class WebPageScriptObject : BaseScriptObject
	{
		/// <summary>
		/// Wrapped page; every member of this object reads from it and never replaces it, so one
		/// instance always describes the same page.
		/// </summary>
		private readonly WebPage _associatedObject;

		#region Construction


		internal WebPageScriptObject(
			IRuntimeBusinessLogicHost host,
			ScriptContext scriptContext,
			WebPage associatedObject
			)
			: base(host, scriptContext)
		{
			this._associatedObject = associatedObject;
		}


		#endregion

		#region overridden members and properties


		/// <summary>
		/// Scripts reach this object under this name; the folder subclass overrides it but keeps
		/// the alternative name below.
		/// </summary>
		public override string NameForScript
		{
			get { return "CurrentPage"; }
		}

		public override string AlternativeNameForScript
		{
			get
			{
				return "CurrentItem";
			}
		}

		#endregion
		
		/// <summary>
		/// Url of the page excluding server name, to access this page with a web browser.
		/// Purpose: The absolute url that should be used to access this page with a web browser.
		/// </summary>
		public string Url
		{
			get
			{
				// The URL is computed from the page being rendered to this page, so the same page
				// yields different strings in different script contexts.
				string relativeUrl = this._associatedObject.PageManager.GetRelativeVirtualPageUrlFromTo(
					this.RealScriptContext.ContextPage,
					this._associatedObject,
					this.RealScriptContext.ContextTemplateLink.GetTemplateProject(),
					this.RealScriptContext.ContextTemplateLink.GetTemplateProject(),
					this.RealScriptContext.ContextStoreInformation,
					false
					);

				// When the context asks for absolute URLs, the site address is put in front of the
				// relative result; otherwise the relative form is returned unchanged.
				if (this.RealScriptContext.ContextMakeAllRenderedUrlsAbsolute)
				{
					relativeUrl = ZlpPathHelper.CombineVirtual(this._associatedObject.WebProject.SettingsGeneral.WwwAddressWithProtocol, relativeUrl);
				}
				return relativeUrl;
			}
		}

		/// <summary>
		/// The absolute url of this page.
		/// This url is meant to be independent from the current context of the script. 
		/// This url does not change in different contexts. 
		/// Different base url don't have any influence.
		/// Purpose: The absolute url, unlike URL, that should be used to access this page with a web browser.
		/// </summary>
		public string AbsoluteUrl
		{
			get
			{
				// A temporary in-memory page with folder name "/" stands in as the starting point,
				// so the result is relative to the site root and does not depend on the page being
				// rendered.
				string relativeUrl = this._associatedObject.WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
					new WebPage(this._associatedObject.ProjectFolder)
					{
						IsTemporaryInMemoryOnly = true,
						FolderName = "/",
						ProjectFolder = this._associatedObject.ProjectFolder
					},
					this._associatedObject,
					this.RealScriptContext.ContextTemplateLink.GetTemplateProject(),
					this.RealScriptContext.ContextTemplateLink.GetTemplateProject(),
					this.RealScriptContext.ContextStoreInformation,
					false);

				// The page manager may already return a full URL, for example for a page that
				// points elsewhere; prefixing the site address again would produce a broken
				// address.
				if (UrlAbsoluter.IsAbsoluteUrl(relativeUrl))
				{
					return relativeUrl;
				}
				// The site address is always prepended here, whatever the context's absolute-URL
				// setting, so this value is the same in every context.
				string absoluteUrl = ZlpPathHelper.CombineVirtual(this._associatedObject.WebProject.SettingsGeneral.WwwAddressWithProtocol, relativeUrl);
				return absoluteUrl;
			}
		}

		/// <summary>
		/// Gets the path to the current root of the site relative to the current page.
		/// </summary>
		public string PathToRoot
		{
			get
			{
				string mediaPath;
				string generatedHtmlHeader;
				// Only the media path is used; the generated HTML header from the same call is
				// discarded.
				RenderPage.GetRelativeMediaPath(this._associatedObject, out mediaPath, out generatedHtmlHeader);
				return mediaPath;
			}
		}

		public string AbsoluteUrlWithoutServer
		{
			get
			{
				// Same root-relative computation as AbsoluteUrl, but the server part is never
				// added, so the result stays a path.
				string relativeUrl = this._associatedObject.WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
					new WebPage(this._associatedObject.ProjectFolder)
					{
						IsTemporaryInMemoryOnly = true,
						FolderName = "/",
						ProjectFolder = this._associatedObject.ProjectFolder
					},
					this._associatedObject,
					this.RealScriptContext.ContextTemplateLink.GetTemplateProject(),
					this.RealScriptContext.ContextTemplateLink.GetTemplateProject(),
					this.RealScriptContext.ContextStoreInformation,
					false);

				// Guarantees exactly one leading slash: "a/b.html" becomes "/a/b.html", while
				// "/a/b.html" is left as is.
				if (relativeUrl.StartsWith("/"))
				{
					return relativeUrl;
				}
				return "/" + relativeUrl;
			}
		}

		public string Keywords
		{
			get
			{
				// A new keyword storage is created on every read, so nothing is cached between
				// calls.
				RenderedPageKeywordsStorage keywordsStore = new RenderedPageKeywordsStorage(this._associatedObject.WebProject);
				return keywordsStore.Read(this._associatedObject);
			}
		}
		
		/// <summary>
		/// Url of the page as relative virtual path excluding server name, to access this page with a web browser.
		/// Purpose: The absolute url that should be used to access this page with a web browser.
		/// </summary>
		public string VirtualPathRelative
		{
			get
			{
				WebPage listPage = this._associatedObject;
				string relativeVirtualPagePath = this._associatedObject.WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
					this.RealScriptContext.ContextPage,
					listPage,
					this.RealScriptContext.ContextTemplateLink.GetTemplateProject(),
					this.RealScriptContext.ContextTemplateLink.GetTemplateProject(),
					this.RealScriptContext.ContextStoreInformation,
					false);

				// Null is turned into an empty string before the dispatcher runs, so scripts never
				// see null from this property.
				if (string.IsNullOrEmpty(relativeVirtualPagePath))
				{
					relativeVirtualPagePath = string.Empty;
				}
				else
				{
					// The dispatcher may rewrite the path through its ref argument, which is why
					// the emptiness check is repeated afterwards.
					new RenderDispatcher(this.Host, this.RealScriptContext.ContextRenderDispatcher, this.RealScriptContext.ContextRenderContext, this.RealScriptContext.InputOutputContexts, ref relativeVirtualPagePath);
				}

				// Checked again because the dispatcher can leave the path empty; the site address
				// is never combined with an empty path.
				if (string.IsNullOrEmpty(relativeVirtualPagePath))
				{
					relativeVirtualPagePath = string.Empty;
				}
				else if (this.RealScriptContext.ContextMakeAllRenderedUrlsAbsolute)
				{
					relativeVirtualPagePath = ZlpPathHelper.CombineVirtual(this._associatedObject.WebProject.SettingsGeneral.WwwAddressWithProtocol, relativeVirtualPagePath);
				}

				return relativeVirtualPagePath;
			}
		}

		/// <summary>
		/// Url of the page as relative virtual path excluding server name, to access this page with a web browser.
		/// Purpose: The absolute url that should be used to access this page with a web browser.
		/// </summary>
		public string VirtualPath
		{
			get
			{
				return this.VirtualPathRelative;
			}
		}

		/// <summary>
		/// The path to the directory that will contain the output file of the page.
		/// </summary>
		public string OutputFolderPath
		{
			get
			{
				// Derived from OutputFilePath, so it resolves the output file path again on each
				// read.
				return ZlpPathHelper.GetDriveOrShareAndDirectory(this.OutputFilePath);
			}
		}

		/// <summary>
		/// The complete path to the output file of this page.
		/// </summary>
		public string OutputFilePath
		{
			get
			{
				ZlpFileInfo pageOutputFileUrlPath = this._associatedObject.PageManager.GetAbsolutePageOutputFilePath(
					this._associatedObject,
					this.RealScriptContext.ContextTemplateLink.GetTemplateProject(),
					this.RealScriptContext.ContextStoreInformation);

				return pageOutputFileUrlPath.FullName;
			}
		}
		/// <summary>
		/// Returns if this page has at least one renderable child page.
		/// </summary>
		public bool HasRenderableChildPages
		{
			get
			{
				// Only pages that are both active and visible count; inactive or hidden children
				// leave this false.
				return this._associatedObject.WebProject.PageManager.HasPageChildren(
					this._associatedObject,
					PageRetrieveActiveMode.OnlyActive,
					PageRetrieveVisibilityMode.OnlyVisible
					);
			}
		}

		/// <summary>
		/// Gets the name or the title of the page.
		/// First the title is used. If the title is empty, the name is used instead.
		/// Purpose: Get the best name for this page.
		/// </summary>
		public string NameOrTitle
		{
			get
			{
				return this._associatedObject.NameOrTitle;
			}
		}

		/// <summary>
		/// Gets the position index of the node in the rendered output relative to its siblings.
		/// </summary>
		/// <value>The output index.</value>
		public int AbsoluteOutputSiblingIndex
		{
			get
			{
				return this._associatedObject.AbsoluteOutputSiblingIndex;
			}
		}

		/// <summary>
		/// Gets if the current page is empty because there are no page items on the page.
		/// Returns false if the current page should not be displayed because it is empty, true otherwise.
		/// The meaning is that if page items should be displayed, but no active page items are to be displayed, the page is empty.
		/// Also if a page item is currently editied and was not saved but would be displayed, the page is not empty.
		/// </summary>
		public bool IsEmpty
		{
			get { return this._associatedObject.IsEmpty; }
		}

		/// <summary>
		/// Settings inheritance.
		/// </summary>
		public bool IsParentEmpty
		{
			get { return this._associatedObject.IsParentEmpty; }
		}

		/// <summary>
		/// Gets if this current page item is page item is a project folder.
		/// Returns false if it is a content page, true otherwise.
		/// </summary>
		public bool IsProjectFolder
		{
			get { return this._associatedObject.IsProjectFolder; }
		}

		/// <summary>
		/// Gets if this current page item is page item is a content page.
		/// Returns true if it is a content page, false otherwise.
		/// </summary>
		public bool IsPage
		{
			get { return this._associatedObject.IsPage; }
		}
		
		/// <summary>
		/// Returns true if a parent page is a project folder. false otherwise.
		/// </summary>
		public bool IsParentPageAProjectFolder
		{
			get
			{
				return this._associatedObject.IsParentPageAProjectFolder;
			}
		}

		/// <summary>
		/// Parent project folder. 
		/// If no project folder is assigned to page, null is returned.
		/// </summary>
		public virtual WebProjectFolderScriptObject ProjectFolder
		{
			get
			{
				WebProjectFolder projectFolder = this._associatedObject.ProjectFolder;

				// Null is passed through to scripts when the page has no project folder, so
				// scripts must check for it.
				if (projectFolder != null)
				{
					// The simplified wrapper is created anew on each read, so two reads never
					// return the same instance.
					return new SimplifiedWebProjectFolderScriptObject(this.Host, this.RealScriptContext, projectFolder);
				}
				return null;
			}
		}

		
		/// <summary>
		/// Get the name of this page's project folder. 
		/// </summary>
		public string ProjectFolderName
		{
			get
			{
				return this._associatedObject.ProjectFolderName;
			}
		}

		/// <summary>
		/// Parent page. 
		/// If no parent page is assigned to page, null is returned.
		/// </summary>
		public WebPageScriptObject ParentPage
		{
			get
			{
				WebPage parentPage = this._associatedObject.ParentPage;

				if (parentPage != null)
				{
					// The parent is exposed through the simplified wrapper, not a full page
					// object.
					return new SimplifiedWebPageScriptObject(this.Host, this.RealScriptContext, parentPage);
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the parent page or the parent folder, whatever is the closest parent.
		/// </summary>
		public WebPageScriptObject ParentPageOrProjectFolder
		{
			get
			{
				WebPage parentPage = this._associatedObject.ParentPageOrProjectFolder;

				if (parentPage != null)
				{
					return new SimplifiedWebPageScriptObject(this.Host, this.RealScriptContext, parentPage);
				}
				return null;
			}
		}

		/// <summary>
		/// The level of the page in the tree, the count starts with 1.
		/// </summary>
		public int Level
		{
			get { return this._associatedObject.Level; }
		}

		/// <summary>
		/// This is for debug reasons only.
		/// </summary>
		public string TreePath
		{
			get { return this._associatedObject.TreePath; }
		}

		/// <summary>
		/// The ObjectID as a URI expression.
		/// </summary>
		public string ObjectIDUri
		{
			get { return this._associatedObject.ObjectIDUri; }
		}

		/// <summary>
		/// Gets if this page is referenced anywhere on the page.
		/// This usually means, that there is a hyperlink to this page, pointing to the output of this page.
		/// </summary>
		public bool IsReferenced
		{
			get { return this._associatedObject.IsReferenced; }
		}

		/// <summary>
		/// Gets the child pages of the page
		/// </summary>
		/// <value>The child pages.</value>
		public WebPageCollectionScriptObject ChildPages
		{
			get { return new WebPageCollectionScriptObject(this.Host, this.RealScriptContext, this._associatedObject.ChildPages); }
		}

		/// <summary>
		/// Gets the page attribute values of this page.
		/// </summary>
		/// <value>The page attributes collection with values for this page.</value>
		public WebAttributeCollectionScriptObject Attributes
		{
			get { return new WebAttributeCollectionScriptObject(this.Host, this.RealScriptContext, this._associatedObject.Attributes); }
		}

		/// <summary>
		/// Gets the excerpt.
		/// </summary>
		/// <value>The excerpt.</value>
		public string Excerpt
		{
			get { return this._associatedObject.Excerpt; }
		}

		/// <summary>
		/// Gets the ID of the page.
		/// </summary>
		/// <value>The ID.</value>
		public Int32 ID
		{
			get { return this._associatedObject.ID; }
		}

		/// <summary>
		/// Gets the unique store id.
		/// </summary>
		/// <value>The unique store id.</value>
		public string UniqueStoreID
		{
			get { return this._associatedObject.UniqueStoreID; }
		}

		/// <summary>
		/// Gets the ID of the project folder the page belongs to.
		/// </summary>
		public Int32 ProjectFolderID
		{
			get { return this._associatedObject.ProjectFolderID; }
		}

		/// <summary>
		/// Gets the ID of the parent page.
		/// </summary>
		/// <value>The parent page ID.</value>
		public Int32 ParentPageID
		{
			get { return this._associatedObject.ParentPageID; }
		}

		/// <summary>
		/// Gets the rendering build state.
		/// </summary>
		/// <value>The build state.</value>
		public PageBuildState BuildState
		{
			get { return this._associatedObject.OutputBuildState; }
		}

		/// <summary>
		/// Gets the type of the page.
		/// </summary>
		/// <value>The type of the page.</value>
		public PageType Type
		{
			get { return this._associatedObject.Type; }
		}

		/// <summary>
		/// Gets the object ID that identifies this page.
		/// </summary>
		/// <value>The object ID.</value>
		public string ObjectID
		{
			get { return this._associatedObject.ObjectID; }
		}

		/// <summary>
		/// Gets the create date of the page.
		/// </summary>
		/// <value>The create date.</value>
		public DateTime CreateDate
		{
			get { return this._associatedObject.CreateDate; }
		}

		/// <summary>
		/// Gets the date at which the page was modified the last time
		/// </summary>
		public DateTime ModifyDate
		{
			get { return this._associatedObject.ModifyDate; }
		}

		/// <summary>
		/// Gets the creator name.
		/// </summary>
		public string CreatorName
		{
			get { return this._associatedObject.CreatorName; }
		}

		/// <summary>
		/// Gets the name of the last editor of this page.
		/// </summary>
		public string LastEditorName
		{
			get { return this._associatedObject.LastEditorName; }
		}

		/// <summary>
		/// Gets the name of the current editor of this page.
		/// </summary>
		public string CurrentEditorName
		{
			get { return this._associatedObject.CurrentEditorName; }
		}

		/// <summary>
		/// Gets if a page is active.
		/// The page might be inactive due to expiration. When the page should be automatically activated,
		/// the ActiveBegin date is in the past. If the ActiveEnd date is in the past, the page is not activated.
		/// </summary>
		/// <value><c>true</c> if this page is active; otherwise, <c>false</c>.</value>
		public bool IsActive
		{
			// Activity is decided by the page manager, not read from a stored flag, so it can
			// change over time without the page changing.
			get { return WebPageManager.IsPageActive(this._associatedObject); }
		}

		/// <summary>
		/// Gets the date when the page will be activated
		/// </summary>
		public DateTime ActiveBegin
		{
			get { return this._associatedObject.ActiveBegin; }
		}

		/// <summary>
		/// Gets the date when the page will be not activated anymore
		/// </summary>
		public DateTime ActiveEnd
		{
			get { return this._associatedObject.ActiveEnd; }
		}

		/// <summary>
		/// Gets the visibility of the page.
		/// </summary>
		public bool IsVisible
		{
			get { return this._associatedObject.IsVisible; }
		}

		/// <summary>
		/// Gets the name of the page.
		/// </summary>
		public string Name
		{
			get { return this._associatedObject.Name; }
		}

		/// <summary>
		/// Gets the title of the page.
		/// </summary>
		public string Title
		{
			get { return this._associatedObject.Title; }
		}

		/// <summary>
		/// Gets the description of the page.
		/// </summary>
		public string Description
		{
			get { return this._associatedObject.Description; }
		}

		/// <summary>
		/// Gets the seo keywords of the page.
		/// </summary>
		public string SeoKeywords
		{
			get { return this._associatedObject.SeoKeywords; }
		}

		/// <summary>
		/// Gets the metakeywords of the page.
		/// </summary>
		public string MetaKeywords
		{
			get
			{
				string[] metaKeywordArray = this._associatedObject.MetaKeywords;
				// Null and empty arrays both give an empty string. Joined with ", ", so {"a","b"}
				// gives "a, b"; only the ends are trimmed, not each keyword.
				if (metaKeywordArray != null && metaKeywordArray.Length > 0)
				{
					return string.Join(", ", metaKeywordArray).Trim();
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the file name.
		/// </summary>
		/// <value>Name of the file.</value>
		public string FileName
		{
			get { return this._associatedObject.FileName; }
		}

		/// <summary>
		/// Gets the file type.
		/// </summary>
		/// <value>Type of the file.</value>
		public string FileType
		{
			get { return this._associatedObject.FileType; }
		}

		/// <summary>
		/// Gets the virtual folder name.
		/// </summary>
		public string FolderName
		{
			get { return this._associatedObject.FolderName; }
		}

		/// <summary>
		/// Gets the language.
		/// </summary>
		/// <value>The language.</value>
		public string Language2
		{
			get { return this._associatedObject.Language2; }
		}

		/// <summary>
		/// If content is marked as a content page, the parent folder will be the rootfolder.
		/// </summary>
		/// <value>The name of the root folder.</value>
		public string RootFolderName
		{
			get { return this._associatedObject.RootFolderName; }
		}

		/// <summary>
		/// Gets the target URL. Target URL contains the URL from a page attribute with the 
		/// system name TargetUrl.
		/// </summary>
		/// <value>The target URL.</value>
		public string TargetUrl
		{
			get { return this._associatedObject.TargetUrl; }
		}

		/// <summary>
		/// Gets the target target. Target target contains the URL from a page attribute with the 
		/// system name TargetTarget.
		/// </summary>
		/// <value>The target target.</value>
		public string TargetTarget
		{
			get { return this._associatedObject.TargetTarget; }
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="WebPageScriptObject"/> target nofollow.
		/// Target nofollow contains the URL from a page attribute with the system name TargetNoFollow.
		/// </summary>
		/// <value><c>true</c> if target nofollow; otherwise, <c>false</c>.</value>
		public bool TargetNoFollow
		{
			get { return this._associatedObject.TargetNoFollow; }
		}

		/// <summary>
		/// Gets the template file.
		/// </summary>
		/// <value>The template file.</value>
		public string TemplateFile
		{
			get { return this._associatedObject.TemplateFile; }
		}

		/// <summary>
		/// Gets if the page should be always rendered.
		/// Rendering might always be forced on certain pages 
		/// that should show weather the server is still alive.
		/// Together with an expiration date this might 
		/// also used to show that some information on the current page is not up to date.
		/// </summary>
		/// <value><c>true</c> if always build; otherwise, <c>false</c>.</value>
		public bool AlwaysBuild
		{
			get { return this._associatedObject.AlwaysBuild; }
		}

		/// <summary>
		/// Gets the expiration date.
		/// </summary>
		/// <value>The expiration date.</value>
		public DateTime ExpirationDate
		{
			get { return this._associatedObject.ExpirationDate; }
		}

		/// <summary>
		/// Gets the user name of the Windows User name of the responsible person for this page.
		/// </summary>
		/// <seealso cref="NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.WebPage.ResponsibleUserSamName"/>
		public string ResponsibleUserSamName
		{
			get { return this._associatedObject.ResponsibleUserSamName; }
		}

		/// <summary>
		/// Gets the name of the second responsible person and supervisor of this page.
		/// </summary>
		public string ResponsibleUserSamName2
		{
			get { return this._associatedObject.ResponsibleUserSamName2; }
		}

		/// <summary>
		/// Gets the remarks.
		/// </summary>
		/// <value>The remarks.</value>
		public string Remarks
		{
			get { return this._associatedObject.Remarks; }
		}

		/// <summary>
		/// Gets the position of the item with the highest position attribute on this page.
		/// An empty page will return 0 for this property. A page with just one item on it will always return 1.
		/// </summary>
		/// <value>The position of the item with the highest position attribute on this page.</value>
		public int HighestPageItemPosition
		{
			get
			{
				return this._associatedObject.HighestPageItemPosition;
			}
		}

		/// <summary>
		/// Gets the position with the highest position attribute of all child pages.
		/// </summary>
		public int HighestChildPagePosition
		{
			get
			{
				return this._associatedObject.HighestChildPagePosition;
			}
		}

		internal WebPage AssociatedObject
		{
			get { return this._associatedObject; }
		}

		/// <summary>
		/// Gets the page items that belong to an area.
		/// </summary>
		/// <param name="areaName">Name of the area.</param>
		/// <returns>The page items belonging to the specified area.</returns>
		public WebPageItemCollectionScriptObject GetPageItemsForScripting(string areaName)
		{
			// Only active page items are returned; GetPageItemsForScriptingExtended lets scripts
			// choose another mode.
			return new WebPageItemCollectionScriptObject(this.Host, this.RealScriptContext, this._associatedObject.WebProject.PageManager.GetPageItems(this._associatedObject, areaName, PageItemRetrieveActiveMode.OnlyActive));
		}

		/// <summary>
		/// Get page items that belong to an area with different retrieve active mode.
		/// </summary>
		/// <param name="areaName">Name of the area.</param>
		/// <param name="retrieveMode">The retrieve mode.</param>
		/// <returns>The page items belonging to the specified area.</returns>
		public WebPageItemCollectionScriptObject GetPageItemsForScriptingExtended(string areaName, string retrieveMode)
		{
			PageItemRetrieveActiveMode pageItemRetrieveModeAsEnum;
			// Parsing ignores case. Any name that does not parse, including null, quietly falls
			// back to only active items instead of raising a script error.
			if (!Enum.TryParse<PageItemRetrieveActiveMode>(retrieveMode, true, out pageItemRetrieveModeAsEnum))
			{
				pageItemRetrieveModeAsEnum = PageItemRetrieveActiveMode.OnlyActive;
			}
			return new WebPageItemCollectionScriptObject(this.Host, this.RealScriptContext, this._associatedObject.WebProject.PageManager.GetPageItems(this._associatedObject, areaName, pageItemRetrieveModeAsEnum));
		}

		/// <summary>
		/// Get paragraphs that belong to a specific area.
		/// </summary>
		/// <param name="areaName">Name of the area.</param>
		/// <returns>The paragraphs belonging to the specified area.</returns>
		public WebParagraphCollectionScriptObject GetParagraphs(string areaName)
		{
			return new WebParagraphCollectionScriptObject(this.Host, this.RealScriptContext, this._associatedObject.GetParagraphs(areaName));
		}

		/// <summary>
		/// Get the page items associated with this page sorted by position.
		/// The author must call this method like this: CurrentPage.ScriptingGetPageItems(false);
		/// In the argument the author can instruct the function to search for versioned items or not.
		/// This versioned tool was abandoned, so the value is no longer usable.
		/// </summary>
		/// <param name="versioningVersionDummy">
		/// The argument to the function.
		/// In the argument the author can instruct the function to search for versioned items or not.
		/// </param>
		/// <returns>The page items.</returns>
		public WebPageItemCollectionScriptObject ScriptingGetPageItems(object versioningVersionDummy)
		{
			// The argument is never read; any value, including null, gives the same result.
			var ret = new WebPageItemCollection();

			#region Just load page items every time.

			// The page ID is an integer, so formatting it straight into the query cannot bring
			// quoted text into the SQL.
			string sql = string.Format(
								@"SELECT *
						FROM [PageItem]
						WHERE [PageID]={0} 
						ORDER BY [Position], [ID]",
								this._associatedObject.ID);

			// The cache entry is tied to the PageItem table, so results can come from the cache
			// until that table's cached data is invalidated.
			DataTable dataTable = this._associatedObject.WebProject.DataQuerier.ExecuteTable(
								sql,
								new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new[] { "PageItem" })
								);
			// A null table gives an empty collection, not null.
			if (dataTable != null)
			{
				// Items that load as null or empty are dropped, so the count can be less than the
				// number of rows.
				ret.AddRange(from DataRow row in dataTable.Rows
							 select this._associatedObject.WebProject.PageItemManager.CreateAndLoad(row) into
					 o
							 where !EmptyHelper.IsNullOrEmpty(o)
							 select o);
			}
			#endregion

			return new WebPageItemCollectionScriptObject(this.Host, this.RealScriptContext, ret);
		}

		/// <summary>
		/// Gets an attribute of the page which is known to downstream attribute (sharepoint approach)
		/// This attribute is "passed" to downstream pages down the tree.
		/// </summary>
		public WebAttributeScriptObject GetInheritedAttribute(string index)
		{
			// Returns null when no page up the tree provides the attribute, so scripts must check
			// before using the result.
			WebAttribute attr = RenderAttributeMacros.GetInheritedAttribute(this._associatedObject, index);
			if (attr != null)
			{
				return new WebAttributeScriptObject(this.Host, this.RealScriptContext, attr);
			}
			return null;
		}

		/// <summary>
		/// Gets the value of the inherited attribute
		/// </summary>
		public string GetInheritedAttributeValue(string index)
		{
			// Unlike GetInheritedAttribute, there is no null check here; a missing attribute
			// raises an exception when its value is read.
			return RenderAttributeMacros.GetInheritedAttribute(this._associatedObject, index).Value;
		}

		/// <summary>
		/// Gets if this page has an inherited page attribute with the specified name.
		/// </summary>
		public bool HasInheritedAttribute(string name)
		{
			// Asks the page directly instead of using the lookup that the two methods above use.
			return this._associatedObject.HasInheritedAttribute(name);
		}
	}
}
