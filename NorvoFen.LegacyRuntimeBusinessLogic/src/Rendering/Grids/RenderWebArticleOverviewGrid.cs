/*
 * Renders an overview of article page items selected by a generated SQL query. FillFromParameters
 * reads the required item template name plus an optional filter and sort, and PrepareRendering
 * turns them into a query whose row limit is the grid's Rows times Cols. Each active article
 * becomes an item carrying the template and its style-derived values, and FormatGridItem expands
 * that template per item and passes it to the plug-in hook.
 */
using System;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
	/// <summary>
	/// Renders the web page overview.
	/// </summary>
	public class RenderWebArticleOverviewGrid : RenderGrid
	{
		private string _filter;
		private ItemTemplate _itemTemplate;
		private string _itemTemplateName;
		private string _sort;

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderWebArticleOverviewGrid"/> class.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="dispatcher">The dispatcher.</param>
		/// <param name="context">The rendering context.</param>
		/// <param name="inputOutputContexts"></param>
		public RenderWebArticleOverviewGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
			: base(host, dispatcher, context, inputOutputContexts)
		{
		}

		protected override GridTemplate.GridTemplateType GridType
		{
			get { return GridTemplate.GridTemplateType.WebArticleOverview; }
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
			_filter = parameters["filter"];
			_sort = parameters["sort"];

			// check parameters
			if (string.IsNullOrEmpty(_itemTemplateName))
			{
				throw new RenderException(Resources.Str_RenderWebArticleOverviewGrid_ValueForArticleoverviewTemplateItemtemplate);
			}
		}

		/// <summary>
		/// Prepares data for rendering (fills <see cref="RenderGrid.Items"/>).
		/// </summary>
		protected override void PrepareRendering()
		{
			base.PrepareRendering();

			_itemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.WebArticleOverview);

			// The grid size caps the result: 3 rows by 4 columns asks for at most 12 rows.
			string sqlString = getSqlString(_filter, _sort, Rows * Cols);
			WebPageItemCollection pageItems = WebProject.PageItemManager.GetItemsBySql(sqlString, PageRetrieveActiveMode.OnlyActive);

			Items.Clear();

			if (pageItems != null)
				foreach (WebPageItem pageItem in pageItems)
				{
					// The query already asks for active items only; each item is checked again
					// here before it is added.
					if (WebPageItemManager.IsItemActive(pageItem))
					{
						var article = pageItem as WebArticle;
						RenderGridItemValues item = GetPageItemMacros(pageItem);
						// Only article items are kept, each given the shared template so
						// FormatGridItem can read it from the item.
						if (item.PageItem.Type == PageItemType.Article)
						{
							item.ItemTemplate = _itemTemplate;
							// Values from the article's style format are copied into the item and
							// replace macro values of the same key.
							StringObjectDictionary additionalParameters = Page.Styles.ApplyStyleFormat(article);
							if (additionalParameters != null)
								foreach (string key in additionalParameters.Keys)
									item.Values[key] = additionalParameters[key];
							Items.Add(item);
						}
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
			string tmpCode = string.Empty;
			if (CurrentGridItem != null && CurrentGridItem.PageItem.Type == PageItemType.Article)
			{
				// The template lookup result is stored without a null check, so a missing template
				// surfaces here as an exception for each article rather than as a warning.
				if (CurrentGridItem.ItemTemplate == null)
					throw new Exception("CurrentGridItem.ItemTemplate must not be NULL.");

				tmpCode = CurrentGridItem.ItemTemplate.TextCode;
				tmpCode = ProcessItemDataMacros(tmpCode, Context,
					CurrentGridItem.ItemTemplate.EmptyItemCode);

				if (PlugIn != null)
					tmpCode = PlugIn.OnRenderArticle(tmpCode, this);
			}
			return tmpCode;
		}

		private static string getSqlString(string filter, string sort, int count)
		{
			// A count of zero or less drops the TOP clause and returns every matching row.
			string tmpTopCount = count > 0 ? string.Format("SELECT TOP {0} * FROM [PageItem]", count) : "SELECT *  FROM [PageItem]";
			string tmpSql;
			if (!string.IsNullOrEmpty(filter))
			{
				// The filter text is wrapped in parentheses and ANDed with the fixed conditions,
				// which require a non-null Style and an empty, null or '0' MetaInfo.
				tmpSql = tmpTopCount + @" WHERE [Style] IS NOT NULL AND 
					([MetaInfo] IS NULL OR 
					[MetaInfo]='' OR 
					[MetaInfo]='0') AND (" + filter + ")";
			}
			else
			{
				tmpSql = tmpTopCount + @" WHERE [Style] IS NOT NULL AND 
					([MetaInfo] IS null OR 
					[MetaInfo]='' OR [MetaInfo]='0')";
			}
			// Both branches end without a trailing AND, so the article type condition can always
			// be appended as one more AND.
			tmpSql = tmpSql + string.Format(" AND [Type]={0} ", (int)PageItemType.Article);
			// The sort text is appended unchanged after ORDER BY; an empty sort leaves the row
			// order to the database.
			if (!string.IsNullOrEmpty(sort))
				tmpSql = tmpSql + " ORDER BY " + sort;
			return tmpSql;
		}
	}
}
