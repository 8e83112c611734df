/*
 * Renders one top-level navigation menu entry for the global page at a configured position,
 * picking an inactive, active or open item template. FillFromParameters reads and checks the three
 * template names and the menu number, which Render later relies on. Render calls PrepareRendering,
 * which resolves the templates and adds at most one grid item, only when that page is active.
 * Render then checks the item's page against the engine's navigation path and the context's menu
 * page to choose a template, expands item macros, and passes the text through the plug-in and
 * pipeline extender when present.
 */
using System;
using System.Windows.Forms;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Tools;
using Zeta.EnterpriseLibrary.Logging;
using Zeta.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.PlugInConnector;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids
{
    public class RenderTopMenuItem : RenderMenuGridBase
    {
        private string _itemTemplateInactiveName;
        private string _itemTemplateActiveName;
        private string _itemTemplateOpenName;
        private int _pageNumber;

        private ItemTemplate _itemTemplateInactive;
        private ItemTemplate _itemTemplateActive;
        private ItemTemplate _itemTemplateOpen;

        //********************************************

        #region constructor

        public RenderTopMenuItem(RenderDispatcher dispatcher, RenderingContext context)
			: base(dispatcher, context)
        {

        }

        #endregion //constructor

        //********************************************

        #region methods

        public override void FillFromParameters(StringStringDictionary parameters)
        {
            this._itemTemplateInactiveName = parameters["item-template-inactive"];
            this._itemTemplateActiveName = parameters["item-template-active"];
            this._itemTemplateOpenName = parameters["item-template-open"];
            // The menu number is one-based; any value below 1 is rejected just below.
            this._pageNumber = ConvertHelper.ToInt32(parameters["menu-number"]);

            if (string.IsNullOrEmpty(this._itemTemplateInactiveName))
            {
                throw new RenderException(this.Page, Resources.Str_RenderTopMenuItem_ValueForMainmenuitemTemplateItemtemplateinactive);
            }
            if (string.IsNullOrEmpty(this._itemTemplateActiveName))
            {
                throw new RenderException(this.Page, Resources.Str_RenderTopMenuItem_ForMainmenuitemTemplateItemtemplateactive);
            }
            if (string.IsNullOrEmpty(this._itemTemplateOpenName))
            {
                throw new RenderException(this.Page, Resources.Str_RenderTopMenuItem_ValueForMainmenuitemTemplateItemtemplateopen);
            }
            if (this._pageNumber < 1)
            {
                throw new RenderException(this.Page, Resources.Str_RenderTopMenuItem_ForMainmenuitemTemplateMenunumber);
            }

            // Original parameters are stored only after every check has passed, so a rejected
            // configuration is never kept.
            this.StoreOriginalParams(parameters);
        }

        protected override void PrepareRendering()
        {
            // Clearing first keeps repeated Render calls, each of which runs this method, from
            // piling up items.
            this.Items.Clear();

			// A template that is not found only logs a warning here; Render deals with the missing
			// template later.
			this._itemTemplateInactive = this.TemplateProject.ItemTemplateManager.GetItemTemplate(this._itemTemplateInactiveName, ItemTemplateType.Navigation);
			this._itemTemplateActive = this.TemplateProject.ItemTemplateManager.GetItemTemplate(this._itemTemplateActiveName, ItemTemplateType.Navigation);
			this._itemTemplateOpen = this.TemplateProject.ItemTemplateManager.GetItemTemplate(this._itemTemplateOpenName, ItemTemplateType.Navigation);

			if (DBObjectBase.IsNullOrEmpty(this._itemTemplateInactive))
            {
                this.Log.LogWarning(string.Format(Resources.Str_RenderTopMenuItem_TheInactiveMenuEntryWasNotFound, this._itemTemplateInactiveName));
            }
            if (DBObjectBase.IsNullOrEmpty(this._itemTemplateActive))
            {
                this.Log.LogWarning(string.Format(Resources.Str_RenderTopMenuItem_ActiveMenuEntryWasNotFound, this._itemTemplateActiveName));
            }
            if (DBObjectBase.IsNullOrEmpty(this._itemTemplateOpen))
            {
                this.Log.LogWarning(string.Format(Resources.Str_RenderTopMenuItem_OpenMenuEntryWasNotFound, this._itemTemplateOpenName));
            }

            // Converts the one-based menu number to a zero-based position, e.g. menu-number 3
            // looks up position 2.
            WebPage topPage = this.WebProject.PageManager.GetGlobalPageByPosition(this.ProjectFolder, this._pageNumber - 1);
            if (this.WebProject.PageManager.IsPageActive(topPage))
            {
                RenderGridItemValues value = this.RenderGrid.GetPageMacros(topPage);
                // The item's context carries the menu page's ID and a menu level one deeper than
                // the current one, e.g. level 0 becomes 1.
                RenderingContext newContext = this.Context;
                newContext.MenuPageID = topPage.ID;
                newContext.MenuLevel = this.Context.MenuLevel + 1;
                value.NewContext = newContext;

                this.Items.Add(value);
            }
        }

        public override string Render()
        {
			this.PrepareRendering();

            // No item means the page was not active; the inactive template's empty-item code is
            // returned, or an empty string when that template is missing.
            if (this.Items.Count <= 0)
            {
				return DBObjectBase.IsNullOrEmpty(this._itemTemplateInactive) ? string.Empty : this._itemTemplateInactive.EmptyItemCode;
            }
            this.CurrentGridItem = this.Items[0];

			WebPageCollection navigationPath = this.Engine.NavigationPath;
            // A null navigation path leaves this false, so the entry can only be active or
            // inactive.
            bool isInNavigationPath = false;
            if (navigationPath != null)
            {
                foreach (WebPage testedPage in navigationPath)
                {
                    // Checked once per tested page so a requested stop can interrupt a long path
                    // scan.
                    this.Engine.Gui.CheckAsyncStopProcessing();
                    if (testedPage.ID == this.CurrentGridItem.MenuItemPageID)
                    {
                        isInNavigationPath = true;
                        break;
                    }
                }
            }

            ItemTemplate itemTemplate;

            // Order matters: a page on the path that is not the context's menu page is open; the
            // menu page itself is active whether or not it is on the path; anything else is
            // inactive.
            if (isInNavigationPath
                && (this.CurrentGridItem.MenuItemPageID != this.Context.MenuPageID))
            {
                itemTemplate = this._itemTemplateOpen;
            }
            else if (this.CurrentGridItem.MenuItemPageID == this.Context.MenuPageID)
            {
                itemTemplate = this._itemTemplateActive;
            }
            else
            {
                itemTemplate = this._itemTemplateInactive;
            }

			// Only the chosen template matters here, so a missing open template yields an empty
			// string even if the others were found.
			if (DBObjectBase.IsNullOrEmpty(itemTemplate))
			{
				return string.Empty;
			}

			string renderedText = itemTemplate.TextCode;
			renderedText = this.ProcessItemDataMacros(renderedText, this.CurrentGridItem.NewContext, itemTemplate.EmptyItemCode);

			// The plug-in runs before the pipeline extender, and each receives the text produced
			// by the step before it.
			if (this.PlugIn != null)
			{
				renderedText = this.PlugIn.OnRenderMenuEntry(renderedText, this);
			}

            IRenderingPipelineExtender pipelineExtender = this.PipelineExtender;
            if (pipelineExtender != null)
            {
                renderedText = pipelineExtender.OnRenderItem(renderedText, "OnRenderMenuEntry", this);
            }

            return renderedText;
        }

        /// <summary>
        /// Render builds its output itself, so the per-item formatting hook contributes nothing.
        /// </summary>
        protected override string FormatGridItem()
        {
            return string.Empty;
        }

        #endregion //methods

        #region properties

        /// <summary>
        /// Reports this renderer as a navigation grid.
        /// </summary>
        protected override GridTemplate.GridTemplateType GridType
        {
            get { return GridTemplate.GridTemplateType.Navigation; }
        }

        #endregion //properties
    }
}
