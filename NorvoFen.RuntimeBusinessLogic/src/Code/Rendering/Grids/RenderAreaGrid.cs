using System.Collections;
using NorvoFen.PlugInConnector;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Licensing;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Properties;
using System;
using System.Collections.Generic;
using Zeta.EnterpriseLibrary;
using Zeta.EnterpriseLibrary.Logging;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids
{
    /// <summary>
    /// Rendering Grid for Area.
    /// </summary>
    public class RenderAreaGrid : RenderGrid
    {
        /// <summary>
        /// Creates a grid rendering object.
        /// </summary>
        /// <param name="dispatcher">Dispatcher that created this instance.</param>
        /// <param name="context">Rendering context with informations for rendering.</param>
        public RenderAreaGrid(RenderDispatcher dispatcher, RenderingContext context)
            : base(dispatcher, context)
        {
            // The constructor copies the area name from the context; FillFromParameters replaces
            // it with the "area-name" parameter.
            _areaName = context.AreaName;
        }

        /// <summary>
        /// Triggers rendering process.
        /// </summary>
        /// <returns>Rendered output.</returns>
        public override string Render()
        {
            string text = base.Render();
            // freewareVersionAddCode is null outside the free edition or the matching area and
            // page, and concatenating null with a string adds nothing, so the output is unchanged
            // there.
            return (text + freewareVersionAddCode);
        }

        /// <summary>
        /// Fills a grid instance with parameter values.
        /// </summary>
        /// <param name="parameters">Grid- or renderical parameters.</param>
        public override void FillFromParameters(StringStringDictionary parameters)
        {
            base.FillFromParameters(parameters);

            // The indexer is read before the checks below, so a missing or empty
            // "valid-articlestyle" or "area-name" ends in a RenderException.
            _validArticleStyleNames = parameters["valid-articlestyle"];
            _areaName = parameters["area-name"];
            // An absent "page-item-id" becomes "0", which selects all page items of the area in
            // PrepareRendering.
            _pageItemID = ConvertHelper.ToInt32(parameters.ContainsKey("page-item-id") ? parameters["page-item-id"] : "0");
                   
            // Check required values.
            if (string.IsNullOrEmpty(_areaName))
            {
                throw new RenderException(Page, Resources.Str_RenderAreaGrid_MissingValueForGridtemplateAreaname);
            }
            if (string.IsNullOrEmpty(_validArticleStyleNames))
            {
                throw new RenderException(Page, Resources.Str_RenderAreaGrid_MissingValueForAreaTemplateValidarticlestyle);
            }
            
            // Create specific rendering context for page area with old context.
            _newContext = base.Context;
            // _newContext holds the same object that base.Context returned, so setting AreaName here
            // also changes the context handed in by the dispatcher.
            _newContext.AreaName = _areaName;
        }

        /// <summary>
        /// Name of the area whose page items are rendered.
        /// </summary>
        public string AreaName
        {
            get { return _areaName; }
        }

        /// <summary>
        /// Sets template from which to get overview prefix and ending.
        /// </summary>
        public ItemTemplate ItemTemplate
        {
            set { _itemTemplate = value; }
        }

        /// <summary>
        /// Special rendering context for area elements.
        /// </summary>
        internal RenderingContext NewContext
        {
            get { return _newContext; }
        }

        /// <summary>
        /// Prepares the rendering by passing all page items to it.
        /// </summary>
        protected override void PrepareRendering()
        {
            base.PrepareRendering();

            // Get page items
            WebPageItemCollection webPageItems;
            // Zero or less renders every active item of the named area; a positive ID renders only
            // that one item, whatever its area.
            if (_pageItemID <= 0)
            {
                webPageItems = base.WebPage.GetPageItems(this.AreaName, Code.Webbing.Pages.PageRetrieveActiveMode.OnlyActive, Engine.PageItemsGetReleaseKind, base.Engine.VersioningVersion);
            }
            else
            {
                webPageItems = new WebPageItemCollection();
                // The single item is added as returned, so if it is not found, null is added to
                // the collection.
                webPageItems.Add(WebProject.PageItemManager.GetPageItemByID(_pageItemID, Engine.VersioningVersion));
            }

            if (webPageItems != null)
            {
                foreach (WebPageItem webPageItem in webPageItems)
                {
                    // The active check is skipped for a single requested item, so an inactive item
                    // still renders when asked for by ID.
                    if (_pageItemID <= 0 && !WebProject.PageItemManager.IsItemActive(webPageItem, Engine.PageItemsGetReleaseKind))
                        continue;

                    RenderGridItemValues renderValues = GetPageItemMacros(webPageItem);
                    
                    // Fill area grid's specific values.
                    if (renderValues.PageItem.Type == PageItemType.Article)
                    {
                        WebArticle webArticle = webPageItem as WebArticle;
                        if (webArticle != null)
                        {
                            string templateName = webArticle.ItemTemplateName;
                            string styleName = webArticle.StyleName;
                            PageItemMetaInfo metaInfo = webArticle.MetaInfo;
                           
                            // Toc, SiteMap and Overview articles each take their own template
                            // type; every other meta info value takes the plain Article template.
                            if (metaInfo == PageItemMetaInfo.Toc)
                            {
                                renderValues.ItemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(templateName, ItemTemplateType.Toc, styleName);
                            }
                            else if (metaInfo == PageItemMetaInfo.SiteMap)
                            {
                                renderValues.ItemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(templateName, ItemTemplateType.Navigation, styleName);
                            }
                            else if (metaInfo == PageItemMetaInfo.Overview)
                            {
                                renderValues.ItemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(templateName, ItemTemplateType.WebArticleOverview, styleName);
                            }
                            else
                            {
                                renderValues.ItemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(templateName, ItemTemplateType.Article, styleName);
                            }

                            // Apply style comparison format.
                            StringObjectDictionary changedMacros = Page.Styles.ApplyStyleFormat(webArticle);
                            if (changedMacros != null)
                            {
                                foreach (string macro in changedMacros.Keys)
                                {
                                    // Macros returned by the style format overwrite values with
                                    // the same name that GetPageItemMacros already set.
                                    renderValues.Values[macro] = changedMacros[macro];
                                }
                            }
                        }
                    }
                    
                    // Every item is added, including database items and articles without a
                    // template, so FormatGridItem sees each of them.
                    Items.Add(renderValues);
                }
            }
        }

        /// <summary>
        /// Formats a grid item to render. If the item has no values: format empty item.
        /// </summary>
        /// <returns>Formatted html output of one grid item.</returns>
        protected override string FormatGridItem()
        {
            string htmlItem = string.Empty;
            
            if (CurrentGridItem != null)
            {
                // Was an article
                if (CurrentGridItem.PageItem.Type == PageItemType.Article)
                {
                    WebArticle webArticle = CurrentGridItem.PageItem as WebArticle;
                    
                    // check cache if we must render
                    string cachedItemCode = Engine.CodeCacheManager.LoadPageItemCode(this, webArticle);
                    // Null means nothing is cached; an empty cached string counts as a hit and is
                    // returned unchanged.
                    if (cachedItemCode == null)
                    {
                        htmlItem = string.Empty;
                        // Without a template the article renders as an empty string, and that
                        // empty string is still stored in the cache.
                        if (CurrentGridItem.ItemTemplate != null)
                        {
                            htmlItem = CurrentGridItem.ItemTemplate.TextCode;
                            htmlItem = ProcessItemDataMacros(htmlItem, _newContext, CurrentGridItem.ItemTemplate.EmptyItemCode);

                            // Additional Plug-In processing.
                            if (PlugIn != null)
                            {
                                // The plug-in runs before the pipeline extender, so the extender
                                // receives the plug-in's output.
                                htmlItem = PlugIn.OnRenderArticle(htmlItem, this);
                            }

                            // Pipeline Processing
                            IRenderingPipelineExtender currentPipelineExtender = PipelineExtender;
                            if (currentPipelineExtender != null)
                            {
                                htmlItem = currentPipelineExtender.OnRenderItem(htmlItem, "OnRenderArticle", this);
                            }
                        }

                        Engine.CodeCacheManager.StorePageItemCode(this, webArticle, htmlItem);
                    }
                    else
                    {
                        htmlItem = cachedItemCode;
                    }
                }
                else if (CurrentGridItem.PageItem.Type == PageItemType.Database)
                {
                    WebDatabase webDatabase = CurrentGridItem.PageItem as WebDatabase;
                    if (webDatabase != null)
                    {
                        // A fresh template carrying only the grid template name is assigned, so an
                        // empty-item lookup on the last item later finds a template object.
                        CurrentGridItem.ItemTemplate = new ItemTemplate(TemplateProject);
                        CurrentGridItem.ItemTemplate.Name = webDatabase.GridTemplateName;
                        
                        // check cache if we must render
                        string cachedItemCode = Engine.CodeCacheManager.LoadPageItemCode(this, webDatabase);
                        if (cachedItemCode == null)
                        {
                            // Render database grid.
                            StringStringDictionary gridParameters = new StringStringDictionary();
                            gridParameters["grid-template"] = webDatabase.GridTemplateName;
                            // One column with "rows" set to "0" is passed to the database grid,
                            // which lays out that database's records.
                            gridParameters["cols"] = "1";
                            gridParameters["rows"] = "0";
                            RenderGrid renderDatabaseGrid = new RenderDatabaseGrid(Dispatcher, this._newContext, webDatabase);
                            renderDatabaseGrid.FillFromParameters(gridParameters);
                            htmlItem = renderDatabaseGrid.Render();

                            // Additional Plug-In processing.
                            if (PlugIn != null)
                            {
                                htmlItem = PlugIn.OnRenderDatabase(htmlItem, this);
                            }

                            // Pipeline Processing
                            IRenderingPipelineExtender currentPipelineExtender = PipelineExtender;
                            if (currentPipelineExtender != null)
                            {
                                htmlItem = currentPipelineExtender.OnRenderItem(htmlItem, "OnRenderDatabase", this);
                            }

                            Engine.CodeCacheManager.StorePageItemCode(this, webDatabase, htmlItem);
                        }
                        else
                        {
                            htmlItem = cachedItemCode;
                        }
                    }
                }
            }
            // No values to process
            else
            {
                // If there are already items
                if (Items != null && Items.Count > 0)
                {
                    // When the grid asks for filler cells, the empty-item code of the last item's
                    // template is used; that template can be null for an article without one.
                    htmlItem = Items[Items.Count - 1].ItemTemplate != null ? Items[Items.Count - 1].ItemTemplate.EmptyItemCode : string.Empty;
                }
                // If there is no item at all: read at least one time...
                else
                {
                    // With no items at all this relies on the ItemTemplate setter having been
                    // called; otherwise _itemTemplate is null here.
                    htmlItem = _itemTemplate.EmptyItemCode;
                }
            }

            return htmlItem;
        }

        /// <summary>
        /// Gets value of macros related to each single grid item (row) or null if name is unknown.
        /// </summary>
        /// <param name="value">Replacement value for macro.</param>
        /// <param name="name">Name of macro.</param>
        /// <param name="parameter">How to return the value for the macro.</param>
        /// <returns>TRUE if the value was overwritten, otherwise FALSE (so that subclasses can try processing).</returns>
        protected override bool OnNeedItemMacroInformation(ref string value, string name, string parameter)
        {
            // The "target" parameter is answered from the item's "<name>_target" value, e.g. name
            // "link" reads "link_target"; a missing value gives an empty string.
            if (parameter == "target")
            {
                // Get the target of an article
                value = Convert.ToString(CurrentGridItem.Values[name + "_target"]);
                return true;
            }
            return base.OnNeedItemMacroInformation(ref value, name, parameter);
        }

        /// <summary>
        /// Add code for freeware version.
        /// </summary>
        private string freewareVersionAddCode
        {
            get
            {
                if (LicensingManager.Current.HasLicenseCode(LicenseCodes.Freeware))
                {
                    string linkName = Properties.Resources.Str_RenderAreaGrid_AreaMatchName;
                    // The link is added only when the area's name equals the resource area name
                    // exactly, ordinal and case-sensitive.
                    if (linkName == this.AreaName)
                    {
                        if (isPageSuitableForAdvertisingCode())
                        {
                            return string.Format("<p class=\"zpadvertising\"><a href=\"{0}\">{1}</a></p>", "http://www.website-builder.example", Properties.Resources.Str_RenderAreaGrid_FreewareVersionAddCode);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Advertising code is added only to one specific page: from file, or standard: imprint page. We try to find the imprint page right now.
        /// </summary>
        /// <returns>FALSE if the current page is definitly not the page which is eligible for advertising code.</returns>
        private bool isPageSuitableForAdvertisingCode()
        {
            RenderPage currentPage = Page;
            if (currentPage != null)
            {
                Code.Webbing.Pages.WebPage webPage = currentPage.WebPage;
                if (webPage != null)
                {
                    // If a special page is set: here we go.
                    Code.Webbing.Pages.WebPage advertisingPage = getImprintPage();
                    // A page found by imprint matching wins, and the stored "ad-page-id" is then
                    // neither read nor changed.
                    if (advertisingPage != null)
                    {
                        if (advertisingPage.ID == webPage.ID)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        int advertisingPageId = ConvertHelper.ToInt32(currentPage.WebProject.Settings.DynamicSettings["ad-page-id"]);
                        int originalAdvertisingPageId = advertisingPageId;
                        // No stored page (0) or a stored page that is missing or inactive makes
                        // the current page the advertising page.
                        if (advertisingPageId == 0)
                        {
                            advertisingPageId = webPage.ID;
                        }
                        Code.Webbing.Pages.WebPage testAdPage = currentPage.WebPage.PageManager.GetPageByID(advertisingPageId);
                        if (testAdPage == null || !testAdPage.IsActive)
                        {
                            advertisingPageId = webPage.ID;
                        }
                        // The setting is written and flushed only when the chosen ID differs from
                        // the stored one, so the first page rendered this way becomes the fixed
                        // advertising page.
                        if (advertisingPageId != originalAdvertisingPageId)
                        {
                            currentPage.WebProject.Settings.DynamicSettings["ad-page-id"] = advertisingPageId;
                            currentPage.WebProject.Settings.DynamicSettings.Flush();
                        }

                        if (advertisingPageId == webPage.ID)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the first active page, in the order GetAllPages gives, whose object ID, name,
        /// file name or folder name contains an imprint match; null if none.
        /// </summary>
        private Code.Webbing.Pages.WebPage getImprintPage()
        {
            // Is there a special imprint page?
            Code.Webbing.Pages.WebPageCollection pages = WebProject.PageManager.GetAllPages(Code.Webbing.Pages.PageRetrieveFilterMode.All);
            if (pages != null && pages.Count > 0)
            {
                // Split allowed matches up into entries.
                string[] matches = Properties.Resources.SR_RenderAreaGrid_ImprintStrings.ToLowerInvariant().Split(new char[] { ',', ';' });

                // Check wether any property of page matches.
                foreach (Code.Webbing.Pages.WebPage page in pages)
                {
                    if (page.IsActive)
                    {
                        // Possibility 1: Check object id.
                        if (hasMatch(page.ObjectID, matches))
                        {
                            return page;
                        }
                        // Possibility 2: Check name.
                        if (hasMatch(page.NameOrTitle, matches))
                        {
                            return page;
                        }
                        // Possibility 3: Check filename.
                        if (hasMatch(page.FileName, matches))
                        {
                            return page;
                        }
                        // Possibility 4: Check folder name.
                        if (hasMatch(page.FolderName, matches))
                        {
                            return page;
                        }
                    }
                }
            }
            return null;

        }
        /// <summary>
        /// This is a case-insensitive substring test, so "imprint" also matches "imprint-old"; a
        /// null or empty text never matches.
        /// </summary>
        private static bool hasMatch(string text, ICollection<string> matches)
        {
            if (!string.IsNullOrEmpty(text) && matches != null && matches.Count > 0)
            {
                text = text.ToLowerInvariant().Trim();
                foreach (string match in matches)
                {
                    string lowerCaseMatch = match.ToLowerInvariant().Trim();
                    // An empty entry, as from a trailing separator, is contained in every string
                    // and matches any non-empty text.
                    if (text.Contains(lowerCaseMatch))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets grid type id.
        /// </summary>
        protected override GridTemplate.GridTemplateType GridType
        {
            get { return GridTemplate.GridTemplateType.Area; }
        }

        /// <summary>
        /// Gets or sets rendering context to use.
        /// </summary>
        public override RenderingContext Context
        {
            get
            {
                // Context always returns _newContext, which is null until FillFromParameters runs,
                // even though the base class has a context from the constructor.
                return this._newContext;
            }
            protected set
            {
                base.Context = value;
            }
        }

        private string _areaName;
        private int _pageItemID;
        private RenderingContext _newContext;
        private string _validArticleStyleNames;
        private ItemTemplate _itemTemplate;
    }
}
