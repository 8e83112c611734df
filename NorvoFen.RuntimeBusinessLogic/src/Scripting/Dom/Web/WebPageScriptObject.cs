/*
 * Exposes one web page to page scripts as a read-only object that script code sees as CurrentPage
 * or CurrentItem. Most members return a page field directly; the URL and path members ask the
 * project's page manager to resolve them against the ScriptContext, which supplies the context
 * page, template project, store information and the absolute-URL switch. The navigation members
 * (parent, project folder, children, attributes, page items) build a fresh script wrapper on each
 * read, so scripts never get the WebPage itself. The page-item methods differ in filtering: the
 * two GetPageItems variants go through the page manager with an active mode, while
 * ScriptingGetPageItems queries the PageItem table directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Macros;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebPageScriptObject : BaseScriptObject
    {
        #region Private members

        /// <summary>
        /// The wrapped page; every property and method reads from it, and
        /// WebProjectFolderScriptObject passes its folder here as well.
        /// </summary>
        private readonly WebPage _associatedObject;

        #endregion

        #region Constructors

        /// <summary>
        /// Internal, so only code in this assembly can wrap a page; the script context passed here
        /// is what the URL members later resolve against.
        /// </summary>
        internal WebPageScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebPage associatedObject)
            : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        #endregion

        #region Script accessible properties

        /// <summary>
        /// Fixed name under which script code reaches this object; WebProjectFolderScriptObject
        /// overrides it.
        /// </summary>
        public override string NameForScript
        {
            get { return "CurrentPage"; }
        }

        /// <summary>
        /// Second script name for the same object; it is not overridden for project folders, so
        /// they answer to it as well.
        /// </summary>
        public override string AlternativeNameForScript
        {
            get { return "CurrentItem"; }
        }






        public string Url
        {
            get
            {
                // Builds the link from the context page, the page now being rendered, to this
                // page, passing the context template project as both template project arguments
                // together with the context store information.
                string relativeVirtualPageUrlFromTo = this._associatedObject.PageManager.GetRelativeVirtualPageUrlFromTo(this.RealScriptContext.ContextPage, this._associatedObject, this.RealScriptContext.ContextTemplateLink.GetTemplateProject(), this.RealScriptContext.ContextTemplateLink.GetTemplateProject(), this.RealScriptContext.ContextStoreInformation, false);
                // When the context asks for absolute rendered URLs, the relative link is prefixed
                // with the project's web address including the protocol.
                if (this.RealScriptContext.ContextMakeAllRenderedUrlsAbsolute)
                {
                    relativeVirtualPageUrlFromTo = ZlpPathHelper.CombineVirtual(this._associatedObject.WebProject.SettingsGeneral.WwwAddressWithProtocol, relativeVirtualPageUrlFromTo);
                }
                return relativeVirtualPageUrlFromTo;
            }
        }

        public string AbsoluteUrl
        {
            get
            {
                string relativeUrl;
                // A temporary in-memory page with folder name "/" in the same project folder
                // serves as the "from" page, so the page manager returns a path relative to the
                // site root rather than to the context page.
                WebPage rootPage = new WebPage(this._associatedObject.ProjectFolder) { IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = this._associatedObject.ProjectFolder };
                relativeUrl = this._associatedObject.WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(rootPage, this._associatedObject, this.RealScriptContext.ContextTemplateLink.GetTemplateProject(), this.RealScriptContext.ContextTemplateLink.GetTemplateProject(), this.RealScriptContext.ContextStoreInformation, false);
                // If the page manager already returned an absolute URL, prefixing the web address
                // would double it, so the URL is returned as it is.
                if (NorvoFen.RuntimeBase.Sys.UrlAbsoluter.IsAbsoluteUrl(relativeUrl))
                {
                    return relativeUrl;
                }
                // For example, a root-relative "news/index.html" is combined with the project's
                // WwwAddressWithProtocol to give the full address.
                string absoluteUrl = ZlpPathHelper.CombineVirtual(this._associatedObject.WebProject.SettingsGeneral.WwwAddressWithProtocol, relativeUrl);
                return absoluteUrl;
            }
        }


        public string PathToRoot
        {
            get
            {
                string value;
                string otherPath;
                // GetRelativeMediaPath yields two paths; only the first is returned and the second
                // is discarded.
                RenderPage.GetRelativeMediaPath(this._associatedObject, out value, out otherPath);
                return value;
            }
        }


        public string AbsoluteUrlWithoutServer
        {
            get
            {
                string relativeUrl;
                // Uses the same temporary "/" root page as AbsoluteUrl, but never adds the web
                // address.
                WebPage rootPage = new WebPage(this._associatedObject.ProjectFolder) { IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = this._associatedObject.ProjectFolder };
                relativeUrl = this._associatedObject.WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(rootPage, this._associatedObject, this.RealScriptContext.ContextTemplateLink.GetTemplateProject(), this.RealScriptContext.ContextTemplateLink.GetTemplateProject(), this.RealScriptContext.ContextStoreInformation, false);
                // Makes sure the result is rooted: "news/index.html" becomes "/news/index.html",
                // while "/news/index.html" is left unchanged.
                if (relativeUrl.StartsWith("/"))
                {
                    return relativeUrl;
                }
                return ("/" + relativeUrl);
            }
        }

        public string Keywords
        {
            get
            {
                // A new storage object is created on each read, and it returns the keywords stored
                // for this page's rendered output.
                RenderedPageKeywordsStorage storage = new RenderedPageKeywordsStorage(this._associatedObject.WebProject);
                return storage.Read(this._associatedObject);
            }
        }

        public string VirtualPathRelative
        {
            get
            {
                WebPage targetPage = this._associatedObject;
                // Unlike Url, the link is taken from WebProject.PageManager and is then passed
                // through a render step before the absolute-URL switch is applied.
                string virtualPath = this._associatedObject.WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(this.RealScriptContext.ContextPage, targetPage, this.RealScriptContext.ContextTemplateLink.GetTemplateProject(), this.RealScriptContext.ContextTemplateLink.GetTemplateProject(), this.RealScriptContext.ContextStoreInformation, false);
                if (string.IsNullOrEmpty(virtualPath))
                {
                    // A null result from the page manager is turned into an empty string, and the
                    // render step is skipped.
                    virtualPath = string.Empty;
                }
                else
                {
                    // The constructor takes the path by ref and may rewrite it; the dispatcher
                    // instance is not kept, so only its effect on virtualPath matters.
                    new RenderDispatcher(this.Host, this.RealScriptContext.ContextRenderDispatcher, this.RealScriptContext.ContextRenderContext, this.RealScriptContext.InputOutputContexts, ref virtualPath);
                }
                // Checked again because the render step can leave the path null or empty, and an
                // empty path must not be prefixed with the web address.
                if (string.IsNullOrEmpty(virtualPath))
                {
                    virtualPath = string.Empty;
                }
                else if (this.RealScriptContext.ContextMakeAllRenderedUrlsAbsolute)
                {
                    virtualPath = ZlpPathHelper.CombineVirtual(this._associatedObject.WebProject.SettingsGeneral.WwwAddressWithProtocol, virtualPath);
                }
                return virtualPath;
            }
        }

        public string VirtualPath
        {
            get
            {
                // Alias that returns exactly what VirtualPathRelative computes, including its
                // render step.
                return this.VirtualPathRelative;
            }
        }

        public string OutputFolderPath
        {
            get
            {
                // The directory part of OutputFilePath, so it depends on the same template project
                // and store information.
                return ZlpPathHelper.GetDriveOrShareAndDirectory(this.OutputFilePath);
            }
        }

        public string OutputFilePath
        {
            get
            {
                // Full file-system path of the file this page is rendered to, for the context's
                // template project and store.
                return this._associatedObject.PageManager.GetAbsolutePageOutputFilePath(this._associatedObject, this.RealScriptContext.ContextTemplateLink.GetTemplateProject(), this.RealScriptContext.ContextStoreInformation).FullName;
            }
        }

        public bool HasRenderableChildPages
        {
            get
            {
                // Counts only children that are both active and visible, so a page whose children
                // are all hidden or inactive reports false.
                return this._associatedObject.WebProject.PageManager.HasPageChildren(this._associatedObject, PageActiveMode.Active, PageVisibleMode.Visible);
            }
        }

        public string NameOrTitle
        {
            get
            {
                return this._associatedObject.NameOrTitle;
            }
        }

        public int AbsoluteOutputSiblingIndex
        {
            get
            {
                return this._associatedObject.AbsoluteOutputSiblingIndex;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this._associatedObject.IsEmpty;
            }
        }

        public bool IsParentEmpty
        {
            get
            {
                return this._associatedObject.IsParentEmpty;
            }
        }

        public bool IsProjectFolder
        {
            get
            {
                return this._associatedObject.IsProjectFolder;
            }
        }

        public bool IsPage
        {
            get
            {
                return this._associatedObject.IsPage;
            }
        }

        public bool IsParentPageAProjectFolder
        {
            get
            {
                return this._associatedObject.IsParentPageAProjectFolder;
            }
        }

        public virtual WebProjectFolderScriptObject ProjectFolder
        {
            get
            {
                WebProjectFolder objFolder = this._associatedObject.ProjectFolder;
                // A page with no project folder gives scripts null instead of a wrapper around
                // nothing.
                if (objFolder == null)
                {
                    return null;
                }
                // Each read builds a new simplified wrapper, so two reads return different objects
                // for the same folder.
                return new SimplifiedWebProjectFolderScriptObject(this.Host, this.RealScriptContext, objFolder);
            }
        }

        public string ProjectFolderName
        {
            get
            {
                return this._associatedObject.ProjectFolderName;
            }
        }

        public WebPageScriptObject ParentPage
        {
            get
            {
                WebPage parentPage = this._associatedObject.ParentPage;
                // The top page has no parent and yields null.
                if (parentPage == null)
                {
                    return null;
                }
                // The parent is exposed through the simplified wrapper type, not through another
                // full WebPageScriptObject.
                return new SimplifiedWebPageScriptObject(this.Host, this.RealScriptContext, parentPage);
            }
        }

        public WebPageScriptObject ParentPageOrProjectFolder
        {
            get
            {
                // Falls back to the project folder when there is no parent page, and is null only
                // when neither exists.
                WebPage parentPageOrProjectFolder = this._associatedObject.ParentPageOrProjectFolder;
                if (parentPageOrProjectFolder == null)
                {
                    return null;
                }
                return new SimplifiedWebPageScriptObject(this.Host, this.RealScriptContext, parentPageOrProjectFolder);
            }
        }

        public int Level
        {
            get
            {
                return this._associatedObject.Level;
            }
        }

        public string TreePath
        {
            get
            {
                return this._associatedObject.TreePath;
            }
        }


        public string ObjectIDUri
        {
            get
            {
                return this._associatedObject.ObjectIDUri;
            }
        }

        public bool IsReferenced
        {
            get
            {
                return this._associatedObject.IsReferenced;
            }
        }

        public WebPageCollectionScriptObject ChildPages
        {
            get
            {
                // A new collection wrapper over the page's child pages on each read; no active or
                // visible filter is applied here.
                return new WebPageCollectionScriptObject(this.Host, this.RealScriptContext, this._associatedObject.ChildPages);
            }
        }

        public WebAttributeCollectionScriptObject Attributes
        {
            get
            {
                return new WebAttributeCollectionScriptObject(this.Host, this.RealScriptContext, this._associatedObject.Attributes);
            }
        }

        public string Excerpt
        {
            get
            {
                return this._associatedObject.Excerpt;
            }
        }

        public int ID
        {
            get { return this._associatedObject.ID; }
        }

        public string UniqueStoreID
        {
            get { return this._associatedObject.UniqueStoreID; }
        }

        public int ProjectFolderID
        {
            get { return this._associatedObject.ProjectFolderID; }
        }

        public int ParentPageID
        {
            get { return this._associatedObject.ParentPageID; }
        }

        public PageBuildState BuildState
        {
            // Exposed to scripts as BuildState, but it reads the page's OutputBuildState.
            get { return this._associatedObject.OutputBuildState; }
        }

        public PageType Type
        {
            get
            {
                return this._associatedObject.Type;
            }
        }

        public string ObjectID
        {
            get { return this._associatedObject.ObjectID; }
        }

        public DateTime CreateDate
        {
            get { return this._associatedObject.CreateDate; }
        }

        public DateTime ModifyDate
        {
            get { return this._associatedObject.ModifyDate; }
        }

        public string CreatorName
        {
            get { return this._associatedObject.CreatorName; }
        }

        public string LastEditorName
        {
            get { return this._associatedObject.LastEditorName; }
        }

        public string CurrentEditorName
        {
            get { return this._associatedObject.CurrentEditorName; }
        }

        public bool IsActive
        {
            // Decided by WebPageManager.IsPageActive, not read from a stored flag on the page.
            get { return WebPageManager.IsPageActive(this._associatedObject); }
        }

        public DateTime ActiveBegin
        {
            get { return this._associatedObject.ActiveBegin; }
        }

        public DateTime ActiveEnd
        {
            get { return this._associatedObject.ActiveEnd; }
        }

        public bool IsVisible
        {
            get { return this._associatedObject.IsVisible; }
        }

        public string Name
        {
            get { return this._associatedObject.Name; }
        }

        public string Title
        {
            get { return this._associatedObject.Title; }
        }

        public string Description
        {
            get { return this._associatedObject.Description; }
        }

        public string SeoKeywords
        {
            get { return this._associatedObject.SeoKeywords; }
        }

        public string MetaKeywords
        {
            get { 
                string[] metaKeywords = _associatedObject.MetaKeywords;
                // A null or empty keyword array gives an empty string, never null.
                if (metaKeywords != null && metaKeywords.Length > 0)
                {
                    // For example, {"news", "sport"} becomes "news, sport"; Trim removes only
                    // outer whitespace, not spaces inside the items.
                    return string.Join(", ", metaKeywords).Trim();
                }

                return string.Empty;
            }
        }

        public string FileName
        {
            get { return this._associatedObject.FileName; }
        }

        public string FileType
        {
            get { return this._associatedObject.FileType; }
        }

        public string FolderName
        {
            get { return this._associatedObject.FolderName; }
        }

        public string Language2
        {
            get { return this._associatedObject.Language2; }
        }

        public string RootFolderName
        {
            get { return this._associatedObject.RootFolderName; }
        }

        public string TargetUrl
        {
            get { return this._associatedObject.TargetUrl; }
        }

        public string TargetTarget
        {
            get { return this._associatedObject.TargetTarget; }
        }

        public bool TargetNoFollow
        {
            get { return this._associatedObject.TargetNoFollow; }
        }

        public string TemplateFile
        {
            get { return this._associatedObject.TemplateFile; }
        }

        public bool AlwaysBuild
        {
            get { return this._associatedObject.AlwaysBuild; }
        }

        public DateTime ExpirationDate
        {
            get { return this._associatedObject.ExpirationDate; }
        }

        public string ResponsibleUserSamName
        {
            get { return this._associatedObject.ResponsibleUserSamName; }
        }

        public string ResponsibleUserSamName2
        {
            get { return this._associatedObject.ResponsibleUserSamName2; }
        }

        public string Remarks
        {
            get { return this._associatedObject.Remarks; }
        }




        public int HighestPageItemPosition
        {
            get { return this._associatedObject.HighestPageItemPosition; }
        }

        public int HighestChildPagePosition
        {
            get { return this._associatedObject.HighestChildPagePosition; }
        }





        /// <summary>
        /// Lets code in this assembly get the wrapped page back from a script object.
        /// </summary>
        internal WebPage AssociatedObject
        {
            get { return this._associatedObject; }
        }


        #endregion

        #region Script accessible methods

        public WebPageItemCollectionScriptObject GetPageItemsForScripting(string areaName)
        {
            // Always asks the page manager for active items only; use the extended variant for
            // other modes.
            return new WebPageItemCollectionScriptObject(this.Host, this.RealScriptContext, this._associatedObject.WebProject.PageManager.GetPageItems(this._associatedObject, areaName, PageItemRetrieveActiveMode.OnlyActive));
        }


        /// <summary>
        /// Gets the pageitems with more arguments...
        /// </summary>
        public WebPageItemCollectionScriptObject GetPageItemsForScriptingExtended(string areaName, string retrieveMode)
        {
            PageItemRetrieveActiveMode activeMode;
            // Parses the mode name case-insensitively, so "onlyactive" also works; Enum.TryParse
            // also accepts numeric strings.
            if (!Enum.TryParse(retrieveMode, true, out activeMode))
            {
                // An unknown, null or empty mode name falls back to active items only instead of
                // failing.
                activeMode = PageItemRetrieveActiveMode.OnlyActive;
            }
            return new WebPageItemCollectionScriptObject(this.Host, this.RealScriptContext, this._associatedObject.WebProject.PageManager.GetPageItems(this._associatedObject, areaName, activeMode));
        }


        public WebParagraphCollectionScriptObject GetParagraphs(string areaName)
        {
            // The page's paragraphs for the named area, wrapped in a collection script object.
            return new WebParagraphCollectionScriptObject(this.Host, this.RealScriptContext, this._associatedObject.GetParagraphs(areaName));
        }

        /// <summary>
        /// Uses caching.
        /// </summary>
        public WebPageItemCollectionScriptObject ScriptingGetPageItems(object versioningVersionDummy)
        {
            var result = new WebPageItemCollection();

            // Reads every PageItem row whose PageID matches this page, sorted by Position and then
            // by ID so items with equal positions keep a fixed order; the DataCacheInformation
            // tagged "PageItem" travels with the query to the data querier.
            var table = _associatedObject.WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT *
						FROM [PageItem]
						WHERE [PageID]={0} 
						ORDER BY [Position], [ID]", _associatedObject.ID),
                new DataCacheInformation("PageItem"));

            // A null table gives an empty collection rather than null.
            if (table != null)
            {
                // Each row is loaded into an item by the project's PageItemManager, and items for
                // which IsNullOrEmpty is true are left out, so the result can hold fewer items
                // than there are rows.
                result.AddRange(from row in table.Rows.Cast<DataRow>()
                                select _associatedObject.WebProject.PageItemManager.CreateAndLoad(row)
                                    into o
                                    where !o.IsNullOrEmpty()
                                    select o);
            }

            return new WebPageItemCollectionScriptObject(this.Host, this.RealScriptContext, result);
        }

        public WebAttributeScriptObject GetInheritedAttribute(string index)
        {
            // The attribute is looked up through RenderAttributeMacros, so it may come from an
            // ancestor of the page; no match gives null instead of an empty wrapper.
            var attribute = RenderAttributeMacros.GetInheritedAttribute(_associatedObject, index);
            if (attribute != null)
            {
                return new WebAttributeScriptObject(Host, RealScriptContext, attribute);
            }
            return null;
        }

        public string GetInheritedAttributeValue(string index)
        {
            var attribute = RenderAttributeMacros.GetInheritedAttribute(_associatedObject, index);
            // Returns null, not an empty string, when no attribute is found, so scripts can tell a
            // missing attribute from an empty value.
            return attribute != null ? attribute.Value : null;
        }

        public bool HasInheritedAttribute(string name)
        {
            // Answers through the page's own HasInheritedAttribute rather than the
            // RenderAttributeMacros lookup used by the two methods above.
            return _associatedObject.HasInheritedAttribute(name);
        }

        #endregion
    }
}
