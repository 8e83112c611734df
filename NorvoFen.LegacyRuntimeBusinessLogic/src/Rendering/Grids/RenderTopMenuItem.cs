/*
 * Renders one top-level menu entry, picked by a 1-based menu number, with one of three item
 * templates chosen by where that page sits relative to the current navigation path.
 * FillFromParameters must run first to store and check the three template names and the number.
 * Render then calls PrepareRendering itself, which looks up the templates and puts at most one
 * item into Items, with a context that points at the page one menu level deeper. Render formats
 * that single item directly instead of using the grid's per-item FormatGridItem.
 */
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
	/// <summary>
	/// Renders the main menu for the topmost sub level.
	/// </summary>
	public class RenderTopMenuItem : RenderMenuGridBase
	{
		private ItemTemplate _itemTemplateActive;
		private string _itemTemplateActiveName;
		private ItemTemplate _itemTemplateInactive;
		private string _itemTemplateInactiveName;
		private ItemTemplate _itemTemplateOpen;
		private string _itemTemplateOpenName;
		private int _pageNumber;

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderTopMenuItem"/> class.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="dispatcher">The dispatcher.</param>
		/// <param name="context">The rendering context.</param>
		/// <param name="inputOutputContexts"></param>
		public RenderTopMenuItem(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
			: base(host, dispatcher, context, inputOutputContexts)
		{
		}

		protected override GridTemplate.GridTemplateType GridType
		{
			get { return GridTemplate.GridTemplateType.Navigation; }
		}

		/// <summary>
		/// Fills all values to be rendered from <paramref name="parameters"/>.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		/// <exception cref="RenderException">
		/// mainmenuitemTemplate itemtemplateinactive
		/// or
		/// for mainmenuitemTemplate itemtemplateactive
		/// or
		/// mainmenuitemTemplate itemtemplateopen
		/// or
		/// for mainmenuitemTemplate menunumber
		/// </exception>
		public override void FillFromParameters(StringStringDictionary parameters)
		{
			// get parameters here
			_itemTemplateInactiveName = parameters["item-template-inactive"];
			_itemTemplateActiveName = parameters["item-template-active"];
			_itemTemplateOpenName = parameters["item-template-open"];
			// The menu number is 1-based; a value below 1 is rejected further down, so position 0
			// is the lowest page that can be read.
			_pageNumber = ConvertHelper.ToInt32(parameters["menu-number"]);

			// check parameters
			if (string.IsNullOrEmpty(_itemTemplateInactiveName))
			{
				throw new RenderException(Resources.Str_RenderTopMenuItem_ValueForMainmenuitemTemplateItemtemplateinactive);
			}

			if (string.IsNullOrEmpty(_itemTemplateActiveName))
			{
				throw new RenderException(Resources.Str_RenderTopMenuItem_ForMainmenuitemTemplateItemtemplateactive);
			}

			if (string.IsNullOrEmpty(_itemTemplateOpenName))
			{
				throw new RenderException(Resources.Str_RenderTopMenuItem_ValueForMainmenuitemTemplateItemtemplateopen);
			}

			if (_pageNumber < 1)
			{
				throw new RenderException(Resources.Str_RenderTopMenuItem_ForMainmenuitemTemplateMenunumber);
			}

			// Unlike the other grids in this folder, the base FillFromParameters is not called
			// here; the parameters are passed to StoreOriginalParams instead.
			StoreOriginalParams(parameters);
		}

		/// <summary>
		/// Prepares data for rendering (fills <see cref="RenderGrid.Items"/>).
		/// </summary>
		protected override void PrepareRendering()
		{
			Items.Clear();

			// get item templates
			_itemTemplateInactive = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateInactiveName, ItemTemplateType.Navigation);
			_itemTemplateActive = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateActiveName, ItemTemplateType.Navigation);
			_itemTemplateOpen = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateOpenName, ItemTemplateType.Navigation);
			// Missing templates only produce warnings here; Render returns an empty string when
			// the template it picks is null.
			if (EmptyHelper.IsNullOrEmpty(_itemTemplateInactive))
			{
				Log.LogWarning(string.Format(Resources.Str_RenderTopMenuItem_TheInactiveMenuEntryWasNotFound, _itemTemplateInactiveName));
			}

			if (EmptyHelper.IsNullOrEmpty(_itemTemplateActive))
			{
				Log.LogWarning(string.Format(Resources.Str_RenderTopMenuItem_ActiveMenuEntryWasNotFound, _itemTemplateActiveName));
			}

			if (EmptyHelper.IsNullOrEmpty(_itemTemplateOpen))
			{
				Log.LogWarning(string.Format(Resources.Str_RenderTopMenuItem_OpenMenuEntryWasNotFound, _itemTemplateOpenName));
			}

			// fill table
			WebPage page = WebProject.PageManager.GetGlobalPageByPosition(ProjectFolder, _pageNumber - 1);
			// The page was read at position menu-number minus one, so menu-number 1 gives the
			// first global page; an inactive page leaves Items empty.
			if (WebPageManager.IsPageActive(page))
			{
				RenderGridItemValues item = GetPageMacros(page);
				RenderingContext context = Context;
				// The item's context names this page as the menu page one level below the current
				// one, so macros in the entry render for the page's own level.
				context.MenuPageID = page.ID;
				context.MenuLevel = Context.MenuLevel + 1;
				item.NewContext = context;
				Items.Add(item);
			}
		}

		/// <summary>
		/// Renders this instance.
		/// </summary>
		/// <returns>
		/// Formatted main menu.
		/// </returns>
		public override string Render()
		{
			PrepareRendering();
			string retVal;
			// With no item, the inactive template's empty-item code stands in for the entry, or an
			// empty string if that template is missing.
			if (Items.Count <= 0)
				retVal = _itemTemplateInactive == null ? string.Empty : _itemTemplateInactive.EmptyItemCode;
			else
			{
				// PrepareRendering adds at most one item, so only the first is ever formatted.
				CurrentGridItem = Items[0];

				// collapse if opened
				IEnumerable<WebPage> pages = Engine.NavigationPath;
				// The entry counts as opened when its page appears anywhere in the current
				// navigation path; the loop stops at the first match.
				bool isMenuItemCollapsed = false;
				if (pages != null)
					foreach (WebPage tmpPage in pages)
					{
                        Engine.Gui.CheckAsyncStopProcessing();
						if (tmpPage.ID == CurrentGridItem.MenuItemPageID)
						{
							isMenuItemCollapsed = true;
							break;
						}
					}

				ItemTemplate itemTemplateToProcess;
				// In the path and also the current menu page gives active; in the path but a
				// different page gives open; outside the path it is active only when it is the
				// current menu page and otherwise inactive. For example, page 7 in the path with
				// Context.MenuPageID 3 uses the open template.
				if (isMenuItemCollapsed)
					itemTemplateToProcess = CurrentGridItem.MenuItemPageID != Context.MenuPageID ? _itemTemplateOpen : _itemTemplateActive;
				else
					itemTemplateToProcess = CurrentGridItem.MenuItemPageID == Context.MenuPageID ? _itemTemplateActive : _itemTemplateInactive;

				if (itemTemplateToProcess == null)
					return string.Empty;

				string tmpCode = itemTemplateToProcess.TextCode;
				// Macros are expanded with the item's deeper context from PrepareRendering, not
				// with this grid's own Context.
				tmpCode = ProcessItemDataMacros(tmpCode, CurrentGridItem.NewContext, itemTemplateToProcess.EmptyItemCode);

				if (PlugIn != null)
					tmpCode = PlugIn.OnRenderMenuEntry(tmpCode, this);

				retVal = tmpCode;
			}

			return retVal;
		}

		/// <summary>
		/// Formats an item from <see cref="RenderGrid.CurrentGridItem"/>.
		/// </summary>
		/// <returns>
		/// Formatted item.
		/// </returns>
		protected override string FormatGridItem()
		{
		    // Render does all formatting itself, so this override only satisfies the base class
		    // and yields nothing.
		    return string.Empty;
		}
	}
}
