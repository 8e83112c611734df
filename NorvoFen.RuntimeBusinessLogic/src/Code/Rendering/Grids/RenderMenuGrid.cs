/*
 * Renders one level of a navigation menu as a grid, choosing an inactive, active or open item
 * template for each page. FillFromParameters must run first: it reads and checks the three
 * template names and the menu level. PrepareRendering then resolves the templates and collects the
 * active pages of that level, each carrying a context for the next level. FormatGridItem renders
 * each item, and a "subitems" macro inside an item template builds a nested RenderMenuGrid for the
 * next level. That nested grid reuses a copy of the parameters in which only the menu level is
 * changed.
 */
using System;
using System.Windows.Forms;
using Zeta.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids
{
	public class RenderMenuGrid : RenderMenuGridBase
	{
		/// <summary>
		/// Template names come from the parameters and are resolved to the templates in the fields
		/// below during PrepareRendering.
		/// </summary>
		private string _itemTemplateInactiveName = null;
		private string _itemTemplateActiveName = null;
		private string _itemTemplateOpenName = null;
		private ItemTemplate _itemTemplateInactive = null;
		private ItemTemplate _itemTemplateActive = null;
		private ItemTemplate _itemTemplateOpen = null;
		/// <summary>
		/// Menu level this grid renders; FillFromParameters rejects values below 1.
		/// </summary>
		private int _menuLevel;

		/// <summary>
		/// Copy of every parameter, kept so that a nested sub-grid gets the same settings with only
		/// menu-level changed.
		/// </summary>
		private StringStringDictionary _recurseParams = new StringStringDictionary();
		
		/// <summary>
		/// Constructor initializing members
		/// </summary>
		//============================================================
		//	Constructor
		//============================================================
		public RenderMenuGrid(RenderDispatcher dispatcher, RenderingContext context)
			: base(dispatcher, context)
		{
			this._menuLevel = 0;
		}
	
		/// <summary>
		/// Get important values from parameter collection
		/// </summary>
		//============================================================
		//	FillFromParameters
		//============================================================
		public override void FillFromParameters(StringStringDictionary parameters)
		{
			base.FillFromParameters (parameters);

			// these patterns are in final templates, so we have to 
			// look in parameters-collection for correct entries
			_itemTemplateInactiveName = parameters["item-template-inactive"];
			_itemTemplateActiveName = parameters["item-template-active"];
			_itemTemplateOpenName = parameters["item-template-open"];
			_recurseParams = new StringStringDictionary(parameters);

			// "*" takes the level from the context; an explicit level must not be lower than the
			// context's level, e.g. "1" while the context is at level 2 throws.
			if (parameters["menu-level"] == "*")
			{
				_menuLevel = this.Context.MenuLevel;
			}
			else
			{
				_menuLevel = Convert.ToInt32(parameters["menu-level"]);

				if (_menuLevel < this.Context.MenuLevel)
				{
					throw new RenderException(this.Page, string.Format(Properties.Resources.Str_RenderMenuGrid_PleaseCorrectYourTemplate,
						this.GridTemplateName, this._itemTemplateActiveName, _menuLevel, this.Context.MenuLevel));
				}
			}

			// All three template names are required; an empty one stops rendering with a
			// RenderException.
			if (string.IsNullOrEmpty(_itemTemplateInactiveName))
			{
				throw new RenderException(this.Page, Properties.Resources.Str_RenderMenuGrid_MissingValueForMenutemplateItemtemplateinactive);
			}

			if (string.IsNullOrEmpty(_itemTemplateActiveName))
			{
				throw new RenderException(this.Page, Properties.Resources.Str_RenderMenuGrid_MissingValueForMenutemplateItemtemplateactive);
			}

			if (string.IsNullOrEmpty(_itemTemplateOpenName))
			{
				throw new RenderException(this.Page, Properties.Resources.Str_RenderMenuGrid_MissingValueForMenutemplateItemtemplateopen);
			}

			// Also catches "*" when the context itself is at level 0 or below.
			if (_menuLevel < 1)
			{
				throw new RenderException(this.Page, Properties.Resources.Str_RenderMenuGrid_InvalidValueOfTheMenulevelMenuLevel);
			}
		}

		/// <summary>
		/// Gather items, which should be rendered
		/// </summary>
		//============================================================
		//	PrepareRendering
		//============================================================
		protected override void PrepareRendering()
		{
			base.PrepareRendering();

			_itemTemplateInactive = this.TemplateProject.ItemTemplateManager.GetItemTemplate(this._itemTemplateInactiveName, ItemTemplateType.Navigation);
			_itemTemplateActive = this.TemplateProject.ItemTemplateManager.GetItemTemplate(this._itemTemplateActiveName, ItemTemplateType.Navigation);
			_itemTemplateOpen = this.TemplateProject.ItemTemplateManager.GetItemTemplate(this._itemTemplateOpenName, ItemTemplateType.Navigation);

			// A template that is not found only logs a warning; when a template is null,
			// FormatGridItem returns an empty string for items that would use it.
			if (DBObjectBase.IsNullOrEmpty(_itemTemplateInactive))
			{
				this.Log.LogWarning(string.Format(Properties.Resources.Str_RenderTopMenuItem_TheInactiveMenuEntryWasNotFound
					, this._itemTemplateInactiveName));
			}

			if (DBObjectBase.IsNullOrEmpty(_itemTemplateActive))
			{
				this.Log.LogWarning(string.Format(Properties.Resources.Str_RenderTopMenuItem_ActiveMenuEntryWasNotFound
					, this._itemTemplateActiveName));
			}

			if (DBObjectBase.IsNullOrEmpty(_itemTemplateOpen))
			{
				this.Log.LogWarning(string.Format(Properties.Resources.Str_RenderTopMenuItem_OpenMenuEntryWasNotFound
					, this._itemTemplateOpenName));
			}

			// A MenuPageID of 0 is treated as unset, so the current web page becomes the starting
			// page for the level lookup.
			int pageId = this.Context.MenuPageID == 0 ? this.WebPage.ID : this.Context.MenuPageID;

            WebPageCollection col = this.WebProject.PageManager.GetPagesForLevel(this.ProjectFolder, pageId, _menuLevel);

			// Cleared first so that preparing again does not add the same pages twice.
			this.Items.Clear();

			if (col != null && col.Count > 0)
			{
				foreach (WebPage mainMenuPage in col)
				{
					// Inactive pages get no menu entry.
					if (this.WebProject.PageManager.IsPageActive(mainMenuPage))
					{
						RenderGridItemValues values = RenderGrid.GetPageMacros(mainMenuPage);

                        // Each entry gets a context pointing at its own page and one level deeper;
                        // the "subitems" macro builds its sub-grid from this context.
                        RenderingContext newContext = this.Context;
                        newContext.MenuPageID = mainMenuPage.ID;
                        newContext.MenuLevel = _menuLevel + 1;
                        values.NewContext = newContext;

						this.Items.Add(values);
					}
				}
			}
		}

		/// <summary>
		/// Brute page specific item values in to template
		/// </summary>
		//============================================================
		//	FormatGridItem
		//============================================================
		protected override string FormatGridItem()
		{
			if (CurrentGridItem == null)
			{
				// With no current item the inactive template's empty-item code is emitted, or an
				// empty string if that template is null.
				return _itemTemplateInactive == null ? string.Empty : _itemTemplateInactive.EmptyItemCode;
			}

			ItemTemplate curTemplate = null;

			WebPageCollection currentPath = this.Engine.NavigationPath;

			bool isInCurrentPath = false;

			// Checks whether the item's page appears anywhere on the navigation path to the
			// current page.
			if (currentPath != null)
			{
				foreach (WebPage currentPathPage in currentPath)
				{
					if (currentPathPage.ID == CurrentGridItem.MenuItemPageID)
					{
						isInCurrentPath = true;
						break;
					}
				}
			}

			// Order matters: on the path but not the current page gives "open", the current page
			// gives "active", and anything else gives "inactive". E.g. for the path Home,
			// Products, Shoes while viewing Shoes: Products is open, Shoes is active and the other
			// entries are inactive.
			if (isInCurrentPath && CurrentGridItem.MenuItemPageID != this.WebPage.ID)
			{
				curTemplate = _itemTemplateOpen;
			}
			else if (CurrentGridItem.MenuItemPageID == this.WebPage.ID)
			{
				curTemplate = _itemTemplateActive;
			}
			else
			{
				curTemplate = _itemTemplateInactive;
			}

			if (curTemplate == null)
			{
				return string.Empty;
			}

			string ret = curTemplate.TextCode;
	
			// Macros are resolved with the item's own context, which is what a "subitems" macro in
			// the template passes to its nested grid.
			ret = this.ProcessItemDataMacros(ret, CurrentGridItem.NewContext, curTemplate.EmptyItemCode);

			// The plug-in runs before the pipeline extender, and each works on the output of the
			// step before it.
			if (this.PlugIn != null)
			{
				ret = this.PlugIn.OnRenderMenuEntry(ret, this);
			}

			if (this.PipelineExtender != null)
			{
				ret = this.PipelineExtender.OnRenderItem(ret, "OnRenderMenuEntry", this);
			}

			return ret;
		}

		/// <summary>
		/// In this grid we have only sub-items to render
		/// </summary>
		//============================================================
		//	OnNeedItemMacroInformation
		//============================================================
		protected override bool OnNeedItemMacroInformation(ref string value, string name, string parameter)
		{
			// Renders the nested level in place. For a level-2 grid the sub-grid receives "3",
			// which equals its context's MenuLevel and so passes the level check in
			// FillFromParameters. Nesting ends where a level has no active pages or no template
			// uses the macro.
			if (name == "subitems")
			{
				RenderGrid subGrid = new RenderMenuGrid(this.Dispatcher, CurrentGridItem.NewContext);
                StringStringDictionary newParameters = new StringStringDictionary(_recurseParams);
				newParameters["menu-level"] = Convert.ToString(_menuLevel + 1);
				subGrid.FillFromParameters(newParameters);
				value = subGrid.Render();
				return true;
			}

			// All other macro names go to the base grid.
			return base.OnNeedItemMacroInformation(ref value, name, parameter);
		}

		//============================================================
		//	GridType
		//============================================================
		protected override GridTemplate.GridTemplateType GridType
		{
			get
			{
				return NorvoFen.RuntimeBusinessLogic.Code.Template.Entities.GridTemplate.GridTemplateType.Navigation;
			}
		}
	}
}
