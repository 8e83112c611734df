/*
 * Builds a table-of-contents grid from the page items in one area of the current web page, listing
 * only the items that come after the page's TOC article. FillFromParameters must run before
 * PrepareRendering, because it sets the item template name and may override the area.
 * PrepareRendering first finds the TOC article's position, then sorts the items and collects the
 * later ones as grid items. FormatGridItem turns each collected item into text with the item
 * template and then passes it to any page plug-in.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Grids
{
	public class RenderTocGrid : RenderMenuGridBase
	{
		/// <summary>
		/// Starts as the rendering context's area and can be replaced by the "area-name" parameter.
		/// </summary>
		private string _areaName;
		private ItemTemplate _itemTemplate;
		private string _itemTemplateName;

		public RenderTocGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context,
			IRenderingInputOutputContexts inputOutputContexts)
			: base(host, dispatcher, context, inputOutputContexts)
		{
			this._areaName = context.AreaName;
		}

		protected override GridTemplate.GridTemplateType GridType
		{
			get { return GridTemplate.GridTemplateType.Toc; }
		}

		public override void FillFromParameters(StringStringDictionary parameters)
		{
			base.FillFromParameters(parameters);

			// The "item-template" parameter is required; the check below throws once both
			// parameters have been read.
			this._itemTemplateName = parameters["item-template"];

			// An empty or missing "area-name" keeps the area taken from the context.
			if (!string.IsNullOrEmpty(parameters["area-name"]))
			{
				this._areaName = parameters["area-name"];
			}

			if (string.IsNullOrEmpty(this._itemTemplateName))
			{
				throw new RenderException(Resources.Str_RenderWebArticleOverviewGrid_ValueForArticleoverviewTemplateItemtemplate);
			}
		}

		protected override void PrepareRendering()
		{
			base.PrepareRendering();
			// Clearing first means a repeated PrepareRendering rebuilds the list instead of adding
			// to it.
			this.Items.Clear();
			this._itemTemplate = this.TemplateProject.ItemTemplateManager.GetItemTemplate(this._itemTemplateName, ItemTemplateType.Toc);

			var webPageItems = this.WebProject.PageManager.GetPageItems(this.WebPage, this._areaName,
				PageItemRetrieveActiveMode.OnlyActive);
			// This default position is the cut-off when the area has no active TOC article.
			PageItemPositionInfo tocWebPageItemPositionInfo = new PageItemPositionInfo();

			if (webPageItems != null)
			{
				// First pass, on the unsorted list: find the position of an active article marked
				// as the TOC.
				foreach (var webPageItem in webPageItems)
				{
					if (WebPageItemManager.IsItemActive(webPageItem))
					{
						var gridItemValues = new RenderGridItemValues { PageItem = webPageItem };
						if (gridItemValues.PageItem.Type == PageItemType.Article)
						{
							var article = gridItemValues.PageItem as WebArticle;
							if (article != null && article.MetaInfo == PageItemMetaInfo.Toc)
							{
								tocWebPageItemPositionInfo = article.GetPositionInfo();
								// Only the first matching TOC article sets the cut-off.
								break;
							}
						}
					}
				}
			}

			if (webPageItems != null)
			{
				// Sorting here makes the second pass add grid items in sorted order.
				webPageItems.FullSort(false);
				foreach (var webPageItem in webPageItems)
				{
					var overviewTemplateConstant = webPageItem.Name.Trim();
					// An item is kept only if its trimmed name is non-empty, its position is after
					// the TOC article's, and it is active.
					if (!string.IsNullOrEmpty(overviewTemplateConstant)
						&& (webPageItem.GetPositionInfo() > tocWebPageItemPositionInfo)
						&& WebPageItemManager.IsItemActive(webPageItem))
					{
						var gridItemValues = RenderGrid.GetPageItemMacros(webPageItem);
						if (gridItemValues.PageItem.Type == PageItemType.Article)
						{
							var article = gridItemValues.PageItem as WebArticle;
							if (article != null)
								if (article.Values != null)
								{
									foreach (string key in article.Values.Keys)
									{
										// Article values are copied over the macro values, so a
										// key present in both takes the article's value.
										gridItemValues.Values[key] = article.Values[key];
									}
								}
							this.Items.Add(gridItemValues);
						}
						else if (gridItemValues.PageItem.Type == PageItemType.Database)
						{
							// Database items are added without copying values; items of any other
							// type are not added.
							this.Items.Add(gridItemValues);
						}
					}
				}
			}
		}

		protected override string FormatGridItem()
		{
			string item = string.Empty;
			if (this.CurrentGridItem != null)
			{
				item = this._itemTemplate.TextCode;
				// Data macros in the template text are replaced, and the template's EmptyItemCode
				// is passed along with them.
				item = this.ProcessItemDataMacros(item, this.Context, this._itemTemplate.EmptyItemCode);
				
				// The plug-in sees the item's text only after macro processing, and gets a
				// separate hook for articles and for databases.
				if (this.CurrentGridItem.PageItem.Type == PageItemType.Article)
				{
					if (this.PlugIn != null)
					{
						item = this.PlugIn.OnRenderArticle(item, this);
					}
				}
				else if ((this.CurrentGridItem.PageItem.Type == PageItemType.Database) && (this.PlugIn != null))
				{
					item = this.PlugIn.OnRenderDatabase(item, this);
				}
			}
			return item;
		}
	}
}
