/*
 * Renders one level of navigation entries as a grid and nests deeper levels through the "subitems"
 * macro. FillFromParameters reads the inactive, active and open item template names and the menu
 * level, checking each. PrepareRendering lists the active pages under the context's menu page at
 * that level, giving each item a NewContext. FormatGridItem chooses a template by the page's place
 * in the navigation path. OnNeedItemMacroInformation builds a child RenderMenuGrid one level
 * deeper for each "subitems" macro.
 */
using System;
using System.Linq;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
	/// <summary>
	/// Renders one grid of the navigation bar.
	/// </summary>
	public class RenderMenuGrid : RenderMenuGridBase
	{
		/// <summary>
		/// Initializes a new suite object.
		/// </summary>
		public RenderMenuGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
			: base(host, dispatcher, context, inputOutputContexts)
		{
			_menuLevel = 0; // Only a temporary value, the real value is set in this.FillFromParameters
		}

		/// <summary>
		/// Gets the type of the grid objects to render. 
		/// This type is used to retrive the correct grid template.
		/// </summary>
		protected override GridTemplate.GridTemplateType GridType
		{
			get { return GridTemplate.GridTemplateType.Navigation; }
		}

		/// <summary>
		/// Fills the RenderNavgrid from the parameters.
		/// </summary>
		public override void FillFromParameters(StringStringDictionary parameters)
		{
			base.FillFromParameters(parameters);
			_itemTemplateInactiveName = parameters["item-template-inactive"];
			_itemTemplateActiveName = parameters["item-template-active"];
			_itemTemplateOpenName = parameters["item-template-open"];
			// A copy of all parameters is kept, so nested grids for "subitems" reuse the same
			// template names and change only menu-level.
			_recurseParams = new StringStringDictionary(parameters);
			// "*" takes the context's current level. An explicit level below it fails: with a
			// context level of 2, "1" throws.
			if (parameters["menu-level"] == "*")
			{
				_menuLevel = Context.MenuLevel;
			}
			else
			{
				_menuLevel = System.Convert.ToInt32(parameters["menu-level"]);
				if (_menuLevel < Context.MenuLevel)
				{
					throw new RenderException(String.Format(Properties.Resources.Str_RenderMenuGrid_PleaseCorrectYourTemplate, GridTemplateName, _itemTemplateActiveName, _menuLevel, Context.MenuLevel));
				}
			}
			if (String.IsNullOrEmpty(_itemTemplateInactiveName))
				throw new RenderException(Properties.Resources.Str_RenderMenuGrid_MissingValueForMenutemplateItemtemplateinactive);
			if (String.IsNullOrEmpty(_itemTemplateActiveName))
				throw new RenderException(Properties.Resources.Str_RenderMenuGrid_MissingValueForMenutemplateItemtemplateactive);
			if (String.IsNullOrEmpty(_itemTemplateOpenName))
				throw new RenderException(Properties.Resources.Str_RenderMenuGrid_MissingValueForMenutemplateItemtemplateopen);
			// Level 0 or below is rejected, including a "*" that resolves to a context level under
			// 1.
			if (_menuLevel < 1)
				throw new RenderException(Properties.Resources.Str_RenderMenuGrid_InvalidValueOfTheMenulevelMenuLevel);
		}

		/// <summary>
		/// Prepares the rendering process for the menu items.
		/// </summary>
		protected override void PrepareRendering()
		{
			base.PrepareRendering();
			// Missing templates only log warnings here; FormatGridItem then returns empty text for
			// rows that need them.
			_itemTemplateInactive = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateInactiveName, ItemTemplateType.Navigation);
			_itemTemplateActive = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateActiveName, ItemTemplateType.Navigation);
			_itemTemplateOpen = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateOpenName, ItemTemplateType.Navigation);
			if (_itemTemplateInactive.IsNullOrEmpty())
			{
				Log.LogWarning(String.Format(Properties.Resources.Str_RenderTopMenuItem_TheInactiveMenuEntryWasNotFound, _itemTemplateInactiveName));
			}
			if (_itemTemplateActive.IsNullOrEmpty())
			{
				Log.LogWarning(String.Format(Properties.Resources.Str_RenderTopMenuItem_ActiveMenuEntryWasNotFound, _itemTemplateActiveName));
			}
			if (_itemTemplateOpen.IsNullOrEmpty())
			{
				Log.LogWarning(String.Format(Properties.Resources.Str_RenderTopMenuItem_OpenMenuEntryWasNotFound, _itemTemplateOpenName));
			}
			// A MenuPageID of 0 means no parent has been set, so the current web page serves as
			// the parent.
			int parentID = Context.MenuPageID == 0 ? WebPage.ID : Context.MenuPageID;
			var pages = WebProject.PageManager.GetPagesForLevel(ProjectFolder, parentID, _menuLevel);
			Items.Clear();
			if (pages != null && pages.Count > 0)
			{
				foreach (WebPage page in pages)
				{
					if (WebPageManager.IsPageActive(page))
					{
						RenderGridItemValues values = GetPageMacros(page);
						var context = Context;
						// The stored context points at this page with the next level, which is the
						// level a nested "subitems" grid requests. That grid's FillFromParameters
						// check therefore passes, since both values are equal.
						context.MenuPageID = page.ID;
						context.MenuLevel = _menuLevel + 1;
						values.NewContext = context;
						Items.Add(values);
					}
				}
			}
		}

		/// <summary>
		/// Renders the current grid item.
		/// </summary>
		protected override string FormatGridItem()
		{
			if (CurrentGridItem == null)
				return _itemTemplateInactive == null ? String.Empty : _itemTemplateInactive.EmptyItemCode;
			var navigationPath = Engine.NavigationPath;
			bool isCurrentPageInTree = navigationPath != null && navigationPath.Any(page => page.ID == CurrentGridItem.MenuItemPageID);
			ItemTemplate itemTemplate;
			// An ancestor of the current page on the navigation path gets the open template, the
			// current page itself gets the active template, and every other page gets the inactive
			// template.
			if (isCurrentPageInTree && CurrentGridItem.MenuItemPageID != WebPage.ID)
				itemTemplate = _itemTemplateOpen;
			else if (CurrentGridItem.MenuItemPageID == WebPage.ID)
				itemTemplate = _itemTemplateActive;
			else
				itemTemplate = _itemTemplateInactive;
			if (itemTemplate == null)
				return String.Empty;
			string result = itemTemplate.TextCode;
			result = ProcessItemDataMacros(result, CurrentGridItem.NewContext, itemTemplate.EmptyItemCode);
			#region // plugin events //
			if (PlugIn != null)
			{
				result = PlugIn.OnRenderMenuEntry(result, this);
			}
			#endregion
			return result;
		}

		protected override bool OnNeedItemMacroInformation(ref string value, string name, string parameter)
		{
			// Renders the child menu for the current row: level _menuLevel + 1 under the row's
			// NewContext. Returning true marks the macro as handled; any other name falls through
			// to the base class.
			if (name == "subitems")
			{
				var renderer = new RenderMenuGrid(Host, Dispatcher, CurrentGridItem.NewContext, InputOutputContexts);
				var parameters = new StringStringDictionary(_recurseParams);
				parameters["menu-level"] = Convert.ToString(_menuLevel+1);
				renderer.FillFromParameters(parameters);
				value = renderer.Render();
				return true;
			}
			return base.OnNeedItemMacroInformation(ref value, name, parameter);
		}

		#region member vars

		private StringStringDictionary _recurseParams = new StringStringDictionary();

		private ItemTemplate _itemTemplateActive;
		private string _itemTemplateActiveName;
		private ItemTemplate _itemTemplateInactive;
		private string _itemTemplateInactiveName;
		private ItemTemplate _itemTemplateOpen;
		private string _itemTemplateOpenName;
		private int _menuLevel;

		#endregion
	}
}
