/*
 * Renders the grid for one template area and picks the page-items or paragraphs subclass from the
 * "subtype" parameter. FillFromParameters reads the area settings, checks them and writes the area
 * name into the rendering context, which Context then returns through NewContext.
 * PrepareOnePageItemRendering decides whether a page item is rendered at all. For articles it also
 * attaches a cloned item template chosen by the article's meta info and copies in the article's
 * style values. FormatCurrentPageItemGridItem turns the current grid item into code: articles go
 * through item macros and the plugin hook, and databases go through a nested one-column database
 * grid. Render appends the freeware version notice code after the base grid output.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Grids
{
    /// <summary>
    /// Area grids report GridType Area, and their Context is whatever NewContext currently holds.
    /// </summary>
    public abstract class RenderAreaGrid : RenderGrid
    {
        // ------------------------------------------------------------
        // constructor
        // ------------------------------------------------------------
        protected RenderAreaGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context,
            IRenderingInputOutputContexts inputOutputContexts)
            : base(host, dispatcher, context, inputOutputContexts)
        {
            // AreaName starts as the context's area name and is replaced by the "area-name"
            // parameter in FillFromParameters; NewContext starts as the constructor's context.
            AreaName = context.AreaName;
            NewContext = context;
        }

        // ------------------------------------------------------------
        // public properties
        // ------------------------------------------------------------
        public string AreaName { get; private set; }

        /// <summary>
        /// Set only in FillFromParameters from "area-name-ui", so it stays null until that runs.
        /// </summary>
        public string UIAreaName { get; private set; }

        /// <summary>
        /// Set only in FillFromParameters from the "orderposition" parameter.
        /// </summary>
        public int OrderPosition { get; private set; }

        /// <summary>
        /// Set only in FillFromParameters from the "max-columns" parameter.
        /// </summary>
        public int MaxColumns { get; private set; }

        // ------------------------------------------------------------
        // protected properties
        // ------------------------------------------------------------
        #region protected override GridType GridType
        protected override GridTemplate.GridTemplateType GridType
        {
            get { return GridTemplate.GridTemplateType.Area; }
        } 
        #endregion

        #region public override RenderingContext Context
        public override RenderingContext Context
        {
            // Callers see NewContext, which starts as the constructor's context and is updated
            // when FillFromParameters runs.
            get { return NewContext; }
        } 
        #endregion

        /// <summary>
        /// Holds 0 when "page-item-id" is missing. Any positive value makes
        /// PrepareOnePageItemRendering render items whatever their active state.
        /// </summary>
        protected int PageItemID { get; set; }
        protected RenderingContext NewContext { get; set; }
        /// <summary>
        /// Holds "*" when "valid-articlestyle" is missing. An empty value makes FillFromParameters
        /// throw a RenderException.
        /// </summary>
        protected string ValidArticleStyleNames { get; set; }

        // ------------------------------------------------------------
        // public methods
        // ------------------------------------------------------------
        #region public static RenderGrid Construct(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts, StringStringDictionary parameters)
        /// <summary>
        /// Constructs the grid for a given type specified in the <paramref name="parameters"/>.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="dispatcher"></param>
        /// <param name="context"></param>
        /// <param name="inputOutputContexts"></param>
        /// <param name="parameters">Contains the parameter for the type of grid to create.</param>
        /// <returns></returns>
        public static RenderGrid Construct(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts, StringStringDictionary parameters)
        {
            // A missing "subtype" key gives an empty string. Any value other than exactly
            // "pageitems" (an ordinal, case-sensitive comparison) therefore produces the
            // paragraphs grid.
            var subType = parameters.ContainsKey("subtype") ? parameters["subtype"] : String.Empty;
            if (subType == "pageitems") return new RenderAreaPageItemsGrid(host, dispatcher, context, inputOutputContexts);
            return new RenderAreaParagraphsGrid(host, dispatcher, context, inputOutputContexts);
        }
        #endregion

        #region public override string Render()
        public override string Render()
        {
            // The base grid output comes first, and the notice code is appended after it.
            string code = base.Render();
            code += new FreewareVersionNoticeController(Host, AreaName, Page).GetFreewareVersionAddCode();
            return code;
        }
        #endregion

        #region public override void FillFromParameters(StringStringDictionary parameters)
        public override void FillFromParameters(StringStringDictionary parameters)
        {
            // The base parameters are filled before the area-specific ones below.
            base.FillFromParameters(parameters);
            #region fields from template
            ValidArticleStyleNames = parameters.GetValueOrDefault("valid-articlestyle", "*");
            #endregion

            #region general fields
            // Unlike the keys read with GetValueOrDefault, these four are read through the indexer
            // and get no default here.
            AreaName = parameters["area-name"];
            UIAreaName = parameters["area-name-ui"];
            OrderPosition = ConvertHelper.ToInt32(parameters["orderposition"]);
            MaxColumns = ConvertHelper.ToInt32(parameters["max-columns"]);
            // A missing "page-item-id" becomes 0, which keeps the active-state check in
            // PrepareOnePageItemRendering in force.
            PageItemID = ConvertHelper.ToInt32(parameters.GetValueOrDefault("page-item-id", "0"));
            #endregion

            #region checks
            // The checks run after the assignments, so an empty "area-name" has already
            // overwritten AreaName when the exception is thrown.
            if (String.IsNullOrEmpty(AreaName))
            {
                throw new RenderException(Resources.Str_RenderAreaGrid_MissingValueForGridtemplateAreaname);
            }
            if (String.IsNullOrEmpty(ValidArticleStyleNames))
            {
                throw new RenderException(Resources.Str_RenderAreaGrid_MissingValueForAreaTemplateValidarticlestyle);
            }
            #endregion

            // Takes the current context from NewContext, sets its area name and stores it back in
            // NewContext. Later macro processing and nested database grids then use this area
            // name.
            RenderingContext context = Context;
            context.AreaName = AreaName;
            NewContext = context;
        }
        #endregion

        /// <summary>
        /// Reads a global attribute of the web project and converts it to a bool.
        /// </summary>
        private bool IsAttributeTrue(string name)
        {
            return ConvertHelper.ToBoolean(WebProject.AttributeManager.GetGlobalAttribute(name));
        }

        // ------------------------------------------------------------
        // protected methods
        // ------------------------------------------------------------
        #region protected RenderGridItemValues PrepareOnePageItemRendering(WebPageItem pageItem)
        protected RenderGridItemValues PrepareOnePageItemRendering(WebPageItem pageItem)
        {
            // An item is prepared when a page item ID was given, when the item is active, or
            // during preview output when the global "preview_show_inactive_articles" attribute is
            // true. Short-circuiting means the attribute is read only in preview, and in every
            // other case null is returned.
            if (PageItemID > 0
                || WebPageItemManager.IsItemActive(pageItem)
                || (Dispatcher.Page.Engine.CurrentlyRenderedOutputFlavor == OutputFlavor.Preview
                    && IsAttributeTrue("preview_show_inactive_articles")))
            {
                RenderGridItemValues info = GetPageItemMacros(pageItem);
                // Only article items get an item template here; database items get theirs in
                // FormatCurrentPageItemGridItem.
                if (info.PageItem.Type == PageItemType.Article)
                {
                    #region get templates for gird and grid item
                    // If the item has the Article type but is not a WebArticle, it is returned
                    // with the macros only and no template.
                    WebArticle article = pageItem as WebArticle;
                    if (article != null)
                    {
                        string itemTemplateName = article.ItemTemplateName;
                        string styleName = article.StyleName;
                        PageItemMetaInfo articleType = article.MetaInfo;
                        // Toc, SiteMap and Overview articles use their own item template types,
                        // and every other meta info uses the Article type.
                        switch (articleType)
                        {
                            case PageItemMetaInfo.Toc:
                                info.ItemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(itemTemplateName, ItemTemplateType.Toc, styleName).Clone();
                                break;
                            case PageItemMetaInfo.SiteMap:
                                info.ItemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(itemTemplateName, ItemTemplateType.Navigation, styleName).Clone();
                                break;
                            case PageItemMetaInfo.Overview:
                                info.ItemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(itemTemplateName, ItemTemplateType.WebArticleOverview, styleName).Clone();
                                break;
                            default:
                                ItemTemplate template = TemplateProject.ItemTemplateManager.GetItemTemplate(itemTemplateName, ItemTemplateType.Article, styleName);
                                // Only the default Article case checks for a missing template. The
                                // message gets the page name, page ID, template name and style
                                // name; with no WebPage it gets a null name and an ID of -1.
                                if (template == null)
                                    throw new Exception(String.Format(Resources.RenderAreaGridNoArticleItemTemplateFound,
                                        WebPage == null ? null : WebPage.NameOrTitle,
                                        WebPage == null ? -1 : WebPage.ID,
                                        itemTemplateName,
                                        styleName));
                                info.ItemTemplate = template.Clone();
                                break;
                        }

                        // Style values overwrite same-named keys in the item's values, and a null
                        // result adds nothing.
                        var styles = Page.Styles.ApplyStyleFormat(article);
                        if (styles != null)
                        {
                            foreach (string key in styles.Keys)
                            {
                                info.Values[key] = styles[key];
                            }
                        }
                    }
                    #endregion
                }
                return info;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Returns the code for CurrentGridItem. Page item types other than article and database
        /// produce an empty string. With no current item, it returns the last item's empty-item
        /// code, or logs a warning and returns an empty string when there are no items.
        /// </summary>
        protected string FormatCurrentPageItemGridItem()
        {
            string code = String.Empty;
            if (CurrentGridItem != null)
            {
                if (CurrentGridItem.PageItem.Type == PageItemType.Article)
                {
                    if (CurrentGridItem.ItemTemplate == null)
                    {
                        throw new Exception("The item template for the grid for page item '" + CurrentGridItem.PageItem.Name + "' is NULL.");
                    }
                    code = CurrentGridItem.ItemTemplate.TextCode;
                    code = ProcessItemDataMacros(code, NewContext, CurrentGridItem.ItemTemplate.EmptyItemCode);
                    // The plugin, when present, can rewrite the finished article code.
                    if (PlugIn != null)
                        code = PlugIn.OnRenderArticle(code, this);
                }
                else if (CurrentGridItem.PageItem.Type == PageItemType.Database)
                {
                    // A database item is rendered by a nested RenderDatabaseGrid that shares this
                    // grid's host, dispatcher, NewContext and input/output contexts. That grid
                    // uses the database's grid template, with "cols" set to "1" and "rows" set to
                    // "0". Before rendering, the current item gets a new ItemTemplate that carries
                    // only that grid template name.
                    WebDatabase database = CurrentGridItem.PageItem as WebDatabase;
                    if (database != null)
                    {
                        // use template from database
                        CurrentGridItem.ItemTemplate = new ItemTemplate(TemplateProject);
                        CurrentGridItem.ItemTemplate.Name = database.GridTemplateName;

                        // setup grid
                        StringStringDictionary parameters = new StringStringDictionary();
                        parameters["grid-template"] = database.GridTemplateName;
                        parameters["cols"] = "1";
                        parameters["rows"] = "0";
                        RenderGrid gridForDatabase = new RenderDatabaseGrid(Host, Dispatcher, NewContext, InputOutputContexts, database);
                        gridForDatabase.FillFromParameters(parameters);
                        code = gridForDatabase.Render();

                        if (PlugIn != null)
                            code = PlugIn.OnRenderDatabase(code, this);
                    }
                }
            }
            else if (Items != null && Items.Count > 0)
            {
                // Uses the empty-item code of the last item's template.
                code = Items[Items.Count - 1].ItemTemplate.EmptyItemCode;
            }
            else
            {
                Log.LogWarning(Resources.RenderAreaGrid_FormatGridItem_The_items_for_the_area_grid_are_empty_);
                code = String.Empty;
            }
            return code;
        }

        /// <summary>
        /// The "target" and "nofollow" parameters read the "&lt;name&gt;_target" or
        /// "&lt;name&gt;_nofollow" entry from the current item's values. For example, name "link1"
        /// with parameter "target" reads "link1_target" and returns true. Any other parameter goes
        /// to the base handler.
        /// </summary>
        protected override bool OnNeedItemMacroInformation(ref string value, string name, string parameter)
        {
            switch (parameter)
            {
                case "target":
                    value = Convert.ToString(CurrentGridItem.Values[name + "_target"]);
                    return true;
                case "nofollow":
                    value = Convert.ToString(CurrentGridItem.Values[name + "_nofollow"]);
                    return true;
            }
            return base.OnNeedItemMacroInformation(ref value, name, parameter);
        }
    }
}
