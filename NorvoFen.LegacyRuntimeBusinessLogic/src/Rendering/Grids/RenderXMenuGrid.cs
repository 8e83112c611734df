/*
 * Renders one level of a menu as a grid of pages: the global top-level pages when the context has
 * no menu page, otherwise the pages for the context's page and level. FillFromParameters reads a
 * required item template and an optional one for entries without subpages. PrepareRendering
 * resolves both templates and builds one item per active page, recording whether it has active,
 * visible children and giving it a context that points at that page one level deeper.
 * FormatGridItem then picks the template per item from that flag.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
	/// <summary>
	/// Renders a X-Menu grid.
	/// </summary>
	public class RenderXMenuGrid : RenderMenuGridBase
	{
		private ItemTemplate _itemTemplate;
		private string _itemTemplateName;
		private ItemTemplate _itemTemplateNoSubitems;
		private string _itemTemplateNoSubitemsName;

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderXMenuGrid"/> class.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="dispatcher">The dispatcher.</param>
		/// <param name="context">The rendering context.</param>
		/// <param name="inputOutputContexts"></param>
		public RenderXMenuGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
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
		public override void FillFromParameters(StringStringDictionary parameters)
		{
			base.FillFromParameters(parameters);

			// get parameters here
			_itemTemplateName = parameters["item-template"];
			// This parameter is optional and read through a helper; an empty or missing value
			// makes PrepareRendering reuse the main template for leaf entries.
			_itemTemplateNoSubitemsName = CollectionHelper.GetDictionaryString(parameters, "item-template-no-subitems");

			// check parameters
			if (string.IsNullOrEmpty(_itemTemplateName))
			{
				throw new RenderException(Resources.Str_RenderXMenuGrid_MissingValueForPageoverviewTemplateItemtemplate);
			}
		}

		/// <summary>
		/// Prepares data for rendering (fills <see cref="RenderGrid.Items"/>).
		/// </summary>
		protected override void PrepareRendering()
		{
			base.PrepareRendering();

			_itemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.Navigation);
			// With no separate name, both templates are the same object, so entries with and
			// without subpages render alike.
			if (string.IsNullOrEmpty(_itemTemplateNoSubitemsName))
				_itemTemplateNoSubitems = _itemTemplate;
			else
				_itemTemplateNoSubitems = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateNoSubitemsName, ItemTemplateType.Navigation);
			if (EmptyHelper.IsNullOrEmpty(_itemTemplate))
			{
				Log.LogWarning(string.Format(Resources.Str_RenderXMenuGrid_CannotFindSitemapitemTemplate, _itemTemplateName));
			}

			WebPageCollection pages;
			RenderingContext context = Context;
			// A MenuPageID of 0 means no menu page is set yet, so the top level is read from the
			// global pages.
			if (context.MenuPageID == 0)
				pages = WebProject.PageManager.GetGlobalPages(ProjectFolder, PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible);
			else
				pages = WebProject.PageManager.GetPagesForLevel(ProjectFolder, Context.MenuPageID, Context.MenuLevel);

			Items.Clear();

			if (pages != null)
				foreach (WebPage page in pages)
				{
					if (WebPageManager.IsPageActive(page))
					{
						RenderGridItemValues item = GetPageMacros(page);
						// The flag counts only active, visible children and drives the template
						// choice in FormatGridItem.
						item.MenuItemHasSubPages =
							WebProject.PageManager.HasPageChildren(page, PageRetrieveActiveMode.OnlyActive,
							                                       PageRetrieveVisibilityMode.OnlyVisible);
						// Each item gets a context whose MenuPageID is its own page and whose
						// MenuLevel is raised by one, so nested menu macros rendered for the item
						// work from that page.
						RenderingContext newContext = Context;
						newContext.MenuPageID = page.ID;
						newContext.MenuLevel += 1;
						item.NewContext = newContext;
						Items.Add(item);
					}
				}
		}

		/// <summary>
		/// Formats an item from <see cref="RenderGrid.CurrentGridItem"/>.
		/// </summary>
		/// <returns>
		/// Formatted item.
		/// </returns>
		protected override string FormatGridItem()
		{
			if (_itemTemplate == null)
				return string.Empty;

		    string tmpCode;
			if (CurrentGridItem == null)
				tmpCode = _itemTemplate.EmptyItemCode;
			else
			{
			    // Pages with subpages use the main template, leaf pages the no-subitems template;
			    // the empty-item code always comes from the main template.
			    tmpCode = CurrentGridItem.MenuItemHasSubPages ? _itemTemplate.TextCode : _itemTemplateNoSubitems.TextCode;
			    tmpCode = ProcessItemDataMacros(tmpCode, CurrentGridItem.NewContext,
			                                            _itemTemplate.EmptyItemCode);
			}

		    // Unlike the path grid, the plug-in hook also runs for the empty-item code.
		    if (PlugIn != null)
				tmpCode = PlugIn.OnRenderMenuEntry(tmpCode, this);
			return tmpCode;
		}
	}
}
