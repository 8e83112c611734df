/*
 * Builds the grid items for one named area of a web page, either as page items or as paragraphs,
 * using the output flavor currently being rendered. The page-item grid formats each prepared item
 * directly. The paragraph grid defers work to formatting time. Each paragraph is expanded into its
 * columns and their page items, each wrapped in template start and end codes whose #data(key)
 * placeholders are filled in. Whether inactive items appear depends on the flavor and, in preview,
 * on a global project attribute.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Grids {
	using System;
	using System.Linq;
	using System.Globalization;

	using NorvoFen.CommonInterfaces;

	using NorvoFen.RuntimeBusinessLogic.AppHost;
	using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
	using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
	using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
	using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
	using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
	using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
	using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

	using HtmlAgilityPack;
	using Ralvenor.VoyagerLibrary.Common;

	public class RenderAreaPageItemsGrid : RenderAreaGrid {

		public RenderAreaPageItemsGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher,
			RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
			: base(host, dispatcher, context, inputOutputContexts) {
		}

		/// <summary>
		/// The base preparation runs first, then the area's page items are turned into grid items.
		/// A null collection adds nothing, and any entry for which PrepareOnePageItemRendering
		/// returns null is skipped.
		/// </summary>
		protected override void PrepareRendering() {
			base.PrepareRendering();

			WebPageItemCollection pageItems = InputOutputContexts.GetPageItemsForArea(
				Dispatcher.Page.Engine.CurrentlyRenderedOutputFlavor, WebPage, PageItemID, AreaName);
			if (pageItems != null) {
				foreach (WebPageItem pageItem in pageItems) {
					RenderGridItemValues renderingValues = PrepareOnePageItemRendering(pageItem);

					if (renderingValues != null) {
						// fuehre das Rendering des PageItems durch
						Items.Add(renderingValues);
					}
				} // foreach
			} // if
		}

		protected override string FormatGridItem() {
			return FormatCurrentPageItemGridItem();
		}
	}

	public class RenderAreaParagraphsGrid : RenderAreaGrid {

		public RenderAreaParagraphsGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher,
			RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
			: base(host, dispatcher, context, inputOutputContexts) {
		}

		protected override void PrepareRendering() {
			base.PrepareRendering();

			IWebParagraph[] paragraphs = InputOutputContexts.GetParagraphsForArea(
				Dispatcher.Page.Engine.CurrentlyRenderedOutputFlavor, WebPage, PageItemID, AreaName);
			// The query is lazy and only runs inside the foreach below. Because
			// prepareOneParagraphRendering always returns a new object, the null filter keeps
			// every paragraph.
			if (paragraphs != null) {
// ReSharper disable ArrangeRedundantParentheses
				var items = from paragraph in paragraphs
							select prepareOneParagraphRendering(paragraph) into renderingValues
							where (renderingValues != null)
							select renderingValues;
// ReSharper restore ArrangeRedundantParentheses
				foreach (RenderGridItemValues renderingValues in items) {
					// fuehre das Rendering des PageItems durch
					Items.Add(renderingValues);
				} // foreach
			} // if
		}

		/// <summary>
		/// Only the paragraph is stored here; its columns and page items are resolved later in
		/// FormatGridItem.
		/// </summary>
		private static RenderGridItemValues prepareOneParagraphRendering(IWebParagraph paragraph) {
			var result = new RenderGridItemValues { Paragraph = paragraph };
			return result;
		}

		/// <summary>
		/// Preview yields ActiveAndInactive when the project's global attribute
		/// "preview_show_inactive_articles" converts to true, and OnlyActive otherwise. Output
		/// always yields OnlyActive, and any other flavor throws ArgumentOutOfRangeException.
		/// </summary>
		internal static PageItemRetrieveActiveMode CalculateActiveMode(
			OutputFlavor currentlyRenderedOutputFlavor, WebProject webProject) {
			switch (currentlyRenderedOutputFlavor) {
				case OutputFlavor.Preview:
					bool result = isAttributeTrue("preview_show_inactive_articles", webProject);
					return result
							? PageItemRetrieveActiveMode.ActiveAndInactive
							: PageItemRetrieveActiveMode.OnlyActive;
				case OutputFlavor.Output:
					return PageItemRetrieveActiveMode.OnlyActive;
				default:
					throw new ArgumentOutOfRangeException("currentlyRenderedOutputFlavor");
			}
		}

		private static bool isAttributeTrue(string name, WebProject webProject) {
			return ConvertHelper.ToBoolean(webProject.AttributeManager.GetGlobalAttribute(name));
		}

		protected override string FormatGridItem() {
			string result = string.Empty;

			// Returns an empty string when there is no current item, no paragraph, or the
			// paragraph has no columns.
			if ((CurrentGridItem != null) && (CurrentGridItem.Paragraph != null)) {
				IWebParagraphColumn[] columns = CurrentGridItem.Paragraph.GetColumns(
					CalculateActiveMode(Dispatcher.Page.Engine.CurrentlyRenderedOutputFlavor, WebProject));
				if (columns != null && (columns.Length > 0)) {
					// One dictionary is shared by all template codes of this paragraph. The
					// column-* keys are overwritten for each column, so ParagraphEndCode sees the
					// values of the last column.
					StringStringDictionary placerHolders = new StringStringDictionary()
					{
						{ "paragraph-column-count", columns.Length.ToString(CultureInfo.InvariantCulture) },
						{ "paragraph-id", CurrentGridItem.Paragraph.DatabaseID.ToString(CultureInfo.InvariantCulture) },
						{ "paragraph-orderposition", 
							CurrentGridItem.Paragraph.OrderPosition.ToString(CultureInfo.InvariantCulture) }
					};
					result += replacePlaceholdersQuick(GridTemplate.ParagraphStartCode, placerHolders);

					// This is the zero-based position in the returned array, independent of the
					// column's OrderPosition.
					int columnIndex = 0;
					foreach (IWebParagraphColumn column in columns) {
						placerHolders["column-id"] = column.DatabaseID.ToString(CultureInfo.InvariantCulture);
						placerHolders["column-orderposition"] = column.OrderPosition.ToString(CultureInfo.InvariantCulture);
						placerHolders["column-index"] = columnIndex.ToString(CultureInfo.InvariantCulture);
						result += replacePlaceholdersQuick(GridTemplate.ParagraphColumnStartCode, placerHolders);

						var items = column.GetPageItems(
							CalculateActiveMode(Dispatcher.Page.Engine.CurrentlyRenderedOutputFlavor, WebProject));

						foreach (WebPageItem pageItem in items) {
							RenderGridItemValues renderingValues = PrepareOnePageItemRendering(pageItem);

							if (renderingValues != null) {
								// execute rendering of PageItem
								RenderGridItemValues previousValues = CurrentGridItem;
								CurrentGridItem = renderingValues;
								try {
									result += FormatCurrentPageItemGridItem();
								} finally {
									CurrentGridItem = previousValues;
								} // try
							} // if
						} // foreach
						
						result += replacePlaceholdersQuick(GridTemplate.ParagraphColumnEndCode, placerHolders);
						columnIndex++;
					}

					result += replacePlaceholdersQuick(GridTemplate.ParagraphEndCode, placerHolders);
				}
			} // if

			return result;
		}


		private static string replacePlaceholdersQuick(string text, StringStringDictionary replaceInfo) {
			// Text without the "#data(" marker is returned unchanged. Otherwise each key is
			// substituted in turn; for example, "#data(column-index)" becomes "0" for the first
			// column. Placeholders with no matching key stay in the text.
			if (!String.IsNullOrEmpty(text) && (text.Contains("#data("))) {
// ReSharper disable PossiblyMistakenUseOfParamsMethod
				text = replaceInfo.Keys.Cast<string>().Aggregate(
					text, (current, key) => current.Replace(string.Format("#data({0})", key), replaceInfo[key]));
// ReSharper restore PossiblyMistakenUseOfParamsMethod
			}
			return text;
		}
	}
}
