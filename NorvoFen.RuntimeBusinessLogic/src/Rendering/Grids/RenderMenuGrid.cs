/*
 * Renders one level of a navigation menu as a grid, with one row per active page at that level.
 * FillFromParameters reads the inactive, active and open item template names and the menu level,
 * and rejects missing names or an invalid level. PrepareRendering loads the templates and collects
 * the rows, each carrying a context one level deeper. FormatGridItem picks a template per row from
 * the current page and the navigation path. A "subitems" macro renders a new RenderMenuGrid for
 * the next level with the same parameters, so menus nest by recursion.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Grids
{
    public class RenderMenuGrid : RenderMenuGridBase
    {
        ItemTemplate _itemTemplateActive;
        string _itemTemplateActiveName;
        ItemTemplate _itemTemplateInactive;
        string _itemTemplateInactiveName;
        ItemTemplate _itemTemplateOpen;
        string _itemTemplateOpenName;
        /// <summary>
        /// Level this grid renders. It is 0 until FillFromParameters sets it, and must end up at
        /// least 1.
        /// </summary>
        int _menuLevel;
        /// <summary>
        /// Copy of the original parameters, reused as the base for every nested sub-menu grid.
        /// </summary>
        StringStringDictionary _recurseParams = new StringStringDictionary();

        public RenderMenuGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(host, dispatcher, context, inputOutputContexts)
        {
            _menuLevel = 0;
        }

        protected override GridTemplate.GridTemplateType GridType 
        { 
            get
            { 
                return GridTemplate.GridTemplateType.Navigation;
            }
        }

        public override void FillFromParameters(StringStringDictionary parameters)
        {
            base.FillFromParameters(parameters);

            _itemTemplateInactiveName = parameters["item-template-inactive"];
            _itemTemplateActiveName = parameters["item-template-active"];
            _itemTemplateOpenName = parameters["item-template-open"];
            _recurseParams = new StringStringDictionary(parameters);

            // "*" takes the level from the context, which for a nested grid is the level its
            // parent row assigned. An explicit level must not be shallower than the context's:
            // with a context level of 2, a menu-level of 1 throws.
            if (parameters["menu-level"] == "*")
            {
                _menuLevel = Context.MenuLevel;
            }
            else
            {
                // Convert.ToInt32 returns 0 for null, which then fails the level checks, and
                // throws a FormatException for non-numeric text.
                _menuLevel = Convert.ToInt32((parameters["menu-level"]));
                if (_menuLevel < Context.MenuLevel)
                {
                    string message = String.Format(Resources.Str_RenderMenuGrid_PleaseCorrectYourTemplate, GridTemplateName, _itemTemplateActiveName, _menuLevel, Context.MenuLevel);
                    throw new RenderException(message);
                }
            }

            // These name checks run after the level check, so a bad level is reported before a
            // missing name.
            if (String.IsNullOrEmpty(_itemTemplateInactiveName))
            {
                throw new RenderException(Resources.Str_RenderMenuGrid_MissingValueForMenutemplateItemtemplateinactive);
            }

            if (String.IsNullOrEmpty(_itemTemplateActiveName))
            {
                throw new RenderException(Resources.Str_RenderMenuGrid_MissingValueForMenutemplateItemtemplateactive);
            }

            if (String.IsNullOrEmpty(_itemTemplateOpenName))
            {
                throw new RenderException(Resources.Str_RenderMenuGrid_MissingValueForMenutemplateItemtemplateopen);
            }

            // Catches a level below 1 from either path, for example "*" with a context level of 0.
            if (_menuLevel < 1)
            {
                throw new RenderException(Resources.Str_RenderMenuGrid_InvalidValueOfTheMenulevelMenuLevel);
            }
        }

        protected override void PrepareRendering()
        {
            base.PrepareRendering();

            _itemTemplateInactive = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateInactiveName, ItemTemplateType.Navigation);
            _itemTemplateActive = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateActiveName, ItemTemplateType.Navigation);
            _itemTemplateOpen = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateOpenName, ItemTemplateType.Navigation);

            // Missing item templates only log a warning; FormatGridItem renders their entries as
            // empty text.
            if (EmptyHelper.IsNullOrEmpty(_itemTemplateInactive))
            {
                Log.LogWarning(String.Format(Resources.Str_RenderTopMenuItem_TheInactiveMenuEntryWasNotFound, _itemTemplateInactiveName));
            }

            if (EmptyHelper.IsNullOrEmpty(_itemTemplateActive))
            {
                Log.LogWarning(String.Format(Resources.Str_RenderTopMenuItem_ActiveMenuEntryWasNotFound, _itemTemplateActiveName));
            }

            if (EmptyHelper.IsNullOrEmpty(_itemTemplateOpen))
            {
                Log.LogWarning(String.Format(Resources.Str_RenderTopMenuItem_OpenMenuEntryWasNotFound, _itemTemplateOpenName));
            }

            // A MenuPageID of 0 means no parent menu row set one, so the pages are taken relative
            // to the current page.
            int menuPageID = Context.MenuPageID == 0 ? WebPage.ID : Context.MenuPageID;
            WebPageCollection pages = WebProject.PageManager.GetPagesForLevel(ProjectFolder, menuPageID, _menuLevel);
            Items.Clear();
            // Inactive pages are skipped, and a null or empty result leaves the grid with no rows.
            if (pages != null && pages.Count > 0)
            {
                foreach (WebPage page in  pages)
                {
                    if (WebPageManager.IsPageActive(page))
                    {
                        RenderGridItemValues values = GetPageMacros(page);
                        RenderingContext newContext = Context;
                        // Points this row's context at its own page and the next level down. The
                        // subitems macro hands this context to the nested grid.
                        newContext.MenuPageID = page.ID;
                        newContext.MenuLevel = _menuLevel + 1;
                        values.NewContext = newContext;
                        Items.Add(values);
                    }
                }
            }
        }

        /// <summary>
        /// With no current row, returns the inactive template's EmptyItemCode. A page on the
        /// navigation path other than the current page uses the open template, the current page
        /// uses the active one, and every other page uses the inactive one. For a path Home,
        /// Products, Widget with Widget current, Home and Products render open, Widget active and
        /// its siblings inactive. A template that failed to load yields empty text; otherwise
        /// macros are filled from the row's context and the plug-in, when set, may rewrite the
        /// result.
        /// </summary>
        protected override string FormatGridItem() 
        {
            if (CurrentGridItem == null)
            {
                return _itemTemplateInactive != null ? _itemTemplateInactive.EmptyItemCode : String.Empty;
            }

            bool hide = Engine.NavigationPath != null && Engine.NavigationPath.Any(page => page.ID == CurrentGridItem.MenuItemPageID);

            ItemTemplate itemTemplateUsed;
            if (hide && CurrentGridItem.MenuItemPageID != WebPage.ID)
            {
                itemTemplateUsed = _itemTemplateOpen;
            }
            else if (CurrentGridItem.MenuItemPageID == WebPage.ID)
            {
                itemTemplateUsed = _itemTemplateActive;
            }
            else
            {
                itemTemplateUsed = _itemTemplateInactive;
            }

            if (itemTemplateUsed == null)
            {
                return String.Empty;
            }

            string text = itemTemplateUsed.TextCode;

            text = ProcessItemDataMacros(text, CurrentGridItem.NewContext, itemTemplateUsed.EmptyItemCode);

            if (PlugIn != null)
            {
                text = PlugIn.OnRenderMenuEntry(text, this);
            }

            return text;
        }

        /// <summary>
        /// Handles "subitems" by rendering a new menu grid with the row's context and a copy of the
        /// stored parameters whose menu-level is one deeper than this grid's. That level equals the
        /// context level set in PrepareRendering, so the level check in the nested
        /// FillFromParameters passes. Other macro names go to the base class.
        /// </summary>
        protected override bool OnNeedItemMacroInformation(ref string value, string name, string parameter)
        {
            if (name == "subitems")
            {
                RenderGrid gridRecurse = new RenderMenuGrid(Host, Dispatcher, CurrentGridItem.NewContext, InputOutputContexts);
                // A fresh copy leaves the stored parameters unchanged for the next row's sub-menu.
                StringStringDictionary recurseParams = new StringStringDictionary(_recurseParams);
                recurseParams["menu-level"] = Convert.ToString(_menuLevel + 1);
                gridRecurse.FillFromParameters(recurseParams);
                value = gridRecurse.Render();
                
                return true;
            }
            else
            {
                return base.OnNeedItemMacroInformation(ref value, name, parameter);
            }
        }

    }
}
