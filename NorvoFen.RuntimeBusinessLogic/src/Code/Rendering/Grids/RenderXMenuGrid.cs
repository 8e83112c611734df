/*
 * Builds a navigation menu grid from page data. FillFromParameters stores the item template names.
 * PrepareRendering then resolves those templates and fills Items with one entry per active page:
 * either the global pages or the children of the context's menu page at its menu level.
 * FormatGridItem, called per item, picks a template by whether the page has sub-pages, expands its
 * macros with that item's own context, and passes the text through the optional plug-in and
 * pipeline extender. The calls must run in that order, since each relies on fields set by the one
 * before.
 */
using Zeta.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids
{
    public class RenderXMenuGrid : RenderMenuGridBase
    {
        /// <summary>
        /// Names read from the render parameters; they are resolved into the template objects below
        /// during PrepareRendering.
        /// </summary>
        private string _itemTemplateName;
        private string _itemTemplateNoSubitemsName;

        private ItemTemplate _itemTemplate;
        private ItemTemplate _itemTemplateNoSubitems;

        #region Constructor
        public RenderXMenuGrid(RenderDispatcher dispatcher, RenderingContext context)
            : base(dispatcher, context)
        {
        }
        #endregion

        #region Fill from Parameters
        public override void FillFromParameters(StringStringDictionary parameters)
        {
            base.FillFromParameters(parameters);

            // The main template is mandatory: a null or empty value here makes the check below
            // throw, so the grid never renders without it.
            _itemTemplateName = parameters["item-template"];
            // Optional; when absent, PrepareRendering reuses the main template for pages without
            // children.
            _itemTemplateNoSubitemsName = DBObjectBase.GetDictionaryString(parameters, "item-template-no-subitems");

            if (string.IsNullOrEmpty(_itemTemplateName))
            {
                throw new RenderException(Page, Resources.Str_RenderXMenuGrid_MissingValueForPageoverviewTemplateItemtemplate);
            }
        }

        #endregion


        protected override void PrepareRendering()
        {
            base.PrepareRendering();

            _itemTemplate = this.TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.Navigation);
            if (string.IsNullOrEmpty(_itemTemplateNoSubitemsName))
            {
                // Without a separate name, items with and without sub-pages render through the
                // same template.
                _itemTemplateNoSubitems = _itemTemplate;
            }
            else
            {
                _itemTemplateNoSubitems = this.TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateNoSubitemsName, ItemTemplateType.Navigation);
            }

            // A missing template is only logged; FormatGridItem then returns an empty string if
            // the field is null.
            if (_itemTemplate.IsNullOrEmpty())
            {
                this.Log.LogWarning(string.Format(Resources.Str_RenderXMenuGrid_CannotFindSitemapitemTemplate, _itemTemplateName));
            }

            WebPageCollection pages;

            RenderingContext context = this.Context;
            // A menu page ID of 0 selects the project's global, active and visible pages;
            // otherwise the pages at MenuLevel under that menu page are used.
            if (context.MenuPageID == 0)
            {
                pages = this.WebProject.PageManager.GetGlobalPages(this.ProjectFolder, PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible);
            }
            else
            {
                pages = this.WebProject.PageManager.GetPagesForLevel(this.ProjectFolder, this.Context.MenuPageID, this.Context.MenuLevel);
            }

            this.Items.Clear();

            if (pages != null)
            {
                foreach (WebPage page in pages)
                {
                    // Activity is checked again per page, because the level query above takes no
                    // active-mode filter.
                    if (this.WebProject.PageManager.IsPageActive(page))
                    {
                        RenderGridItemValues newItem = RenderGrid.GetPageMacros(page);
                        // Uses the same active and visible filters as the global query; this flag
                        // later decides which template the item gets.
                        newItem.MenuItemHasSubPages = this.WebProject.PageManager.HasPageChildren(page, PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible);

                        RenderingContext newContext = this.Context;
                        newContext.MenuPageID = page.ID;
                        // Each child context points one level deeper; an item built while
                        // MenuLevel is 1 carries level 2, so nested menus can render that page's
                        // children.
                        newContext.MenuLevel = newContext.MenuLevel + 1;

                        newItem.NewContext = newContext;

                        this.Items.Add(newItem);
                    }
                }
            }
        }

        protected override string FormatGridItem()
        {
            if (_itemTemplate == null)
            {
                return string.Empty;
            }

            string result;

            // A null current item renders the empty-item code, and no macros are expanded.
            if (CurrentGridItem == null)
            {
                result = _itemTemplate.EmptyItemCode;
            }
            else
            {
                if (CurrentGridItem.MenuItemHasSubPages)
                {
                    result = _itemTemplate.TextCode;
                }
                else
                {
                    result = _itemTemplateNoSubitems.TextCode;
                }

                // Macros are expanded with the item's own context, and the main template's
                // empty-item code is passed even when the no-subitems template was chosen.
                result = ProcessItemDataMacros(result, CurrentGridItem.NewContext, _itemTemplate.EmptyItemCode);
            }

            // The plug-in runs first and the pipeline extender second, each receiving the output
            // of the step before it.
            if (PlugIn != null)
            {
                result = PlugIn.OnRenderMenuEntry(result, this);
            }
            if (this.PipelineExtender != null)
            {
                result = this.PipelineExtender.OnRenderItem(result, "OnRenderMenuEntry", this);
            }
            
            return result;
        }

        protected override GridTemplate.GridTemplateType GridType
        {
            get { return GridTemplate.GridTemplateType.Navigation; }
        }

    }
}
