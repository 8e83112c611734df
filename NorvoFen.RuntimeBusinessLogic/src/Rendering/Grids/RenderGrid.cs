/*
 * Lays out a list of item values as a grid of rows and columns, wrapping each item's text in
 * snippets from a named grid template. These snippets are the start and end code, alternating odd
 * and even row code, column code and separators. A subclass supplies the grid type and how one
 * item is formatted. FillFromParameters must run before Render, which loads the template through
 * PrepareRendering and then walks the cells. Template fragments pass through the render plug-in,
 * and the finished text passes through a new dispatcher. The current item and the row and column
 * indices are shared state that FormatGridItem, the plug-in and the #data macro handling read
 * while a cell is produced.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Grids {
	public abstract class RenderGrid : IRenderEnvironment {
		private readonly RenderDispatcher _dispatcher;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly IRenderingInputOutputContexts _inputOutputContexts;
		private readonly List<RenderGridItemValues> _items = new List<RenderGridItemValues>();

		/// <summary>
		/// Replaced by the caller's parameter dictionary in StoreOriginalParams, with two context
		/// entries added.
		/// </summary>
		private StringStringDictionary _originalParams = new StringStringDictionary();
		private RenderingContext _context;
		private RenderGridItemValues _currentGridItem;
		private string _gridTemplateName;

		protected RenderGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher,
			RenderingContext context, IRenderingInputOutputContexts inputOutputContexts) {
			_host = host;
			_dispatcher = dispatcher;
			_context = context;
			_inputOutputContexts = inputOutputContexts;
		}

		//  implement IRenderEnvironment
		public RenderGridItemValues CurrentGridItem {
			get { return _currentGridItem; }
			protected set { _currentGridItem = value; }
		}

		public virtual RenderingContext Context {
			get { return _context; }
		}

		protected static string StandardName {
			get { return Resources.Str_RenderGrid_StandardName; }
		}

		protected string GridTemplateName {
			get { return _gridTemplateName; }
			set { _gridTemplateName = value; }
		}

		protected int Cols { get; set; }

		protected int Rows { get; private set; }

		private int MaxCols {
			get { return ColumnCount; }
			set { ColumnCount = value; }
		}

		private int MaxRows {
			get { return RowCount; }
			set { RowCount = value; }
		}

		/// <summary>
		/// These private wrappers write the public position and size properties, so the plug-in and
		/// other readers of this environment see the same values the layout loop uses.
		/// </summary>
		private int CurrentCol {
			get { return CurrentColumnIndex; }
			set { CurrentColumnIndex = value; }
		}

		private int CurrentRow {
			get { return CurrentRowIndex; }
			set { CurrentRowIndex = value; }
		}

		protected bool Row2State { get; private set; }

		protected GridTemplate GridTemplate { get; set; }

		protected List<RenderGridItemValues> Items {
			get { return _items; }
		}

		/// <summary>
		/// Guard checked by Render, so rendering without parameters fails at once instead of with
		/// an unset template name.
		/// </summary>
		private bool FillFromParametersCalled { get; set; }

		/// <summary>
		/// Throws rather than returning an empty folder, so callers such as asset description
		/// lookups can rely on a folder being present.
		/// </summary>
		public WebProjectFolder ProjectFolder {
			get {
				if (EmptyHelper.IsNullOrEmpty(Dispatcher.Page.ProjectFolder)) {
					throw new Exception("Project folder must be present, but is not.");
				}

				return Dispatcher.Page.ProjectFolder;
			}
		}

		public WebSettingsTemplateLink TemplateLink {
			get { return Dispatcher.Page.TemplateLink; }
		}

		protected StoreInformation StoreInformation {
			get { return Engine.StoreInformation; }
		}

		/// <summary>
		/// One-based position of the current cell in reading order. For example, row 2, column 1 in
		/// a 3-column grid gives (2-1)*3+1 = 4.
		/// </summary>
		public int CurrentIndex {
			get { return (CurrentRowIndex - 1)*ColumnCount + CurrentColumnIndex; }
		}

		public int CurrentRowIndex { get; private set; }

		public int CurrentColumnIndex { get; private set; }

		public int EntriesCount {
			get { return _items.Count; }
		}

		public int ColumnCount { get; private set; }

		public int RowCount { get; private set; }

		/// <summary>
		/// Null when no item is current, which includes trailing cells beyond the last item.
		/// </summary>
		public virtual WebPageItem CurrentPageItem {
			get {
				if (_currentGridItem != null) {
					return _currentGridItem.PageItem;
				}

				return null;
			}
		}

		public IWebParagraph CurrentParagraph {
			get {
				if (_currentGridItem != null) {
					return _currentGridItem.Paragraph;
				}

				return null;
			}
		}

		public IWebParagraphColumn CurrentParagraphColumn {
			get {
				if (_currentGridItem != null) {
					return _currentGridItem.ParagraphColumn;
				}

				return null;
			}
		}

		public IRuntimeBusinessLogicHost Host {
			get { return _host; }
		}

		public IRenderingInputOutputContexts InputOutputContexts {
			get { return _inputOutputContexts; }
		}

		public IRenderPlugIn PlugIn {
			get { return Dispatcher.Page.Engine.PlugIn; }
			set { Dispatcher.Page.Engine.PlugIn = value; }
		}

		public RenderPage Page {
			get { return Dispatcher.Page; }
		}

		public RenderEngine Engine {
			get { return Dispatcher.Page.Engine; }
		}

		public RenderDispatcher Dispatcher {
			get { return _dispatcher; }
		}

		public ILogTarget Log {
			get { return Dispatcher.Page.Log; }
		}

		public WebPage WebPage {
			get { return Dispatcher.Page.WebPage; }
		}

		public WebProject WebProject {
			get { return Dispatcher.Page.WebProject; }
		}

		public TemplateProject TemplateProject {
			get { return Dispatcher.Page.TemplateProject; }
		}
		//  end implementation IRenderEnvironment

		public virtual void FillFromParameters(StringStringDictionary parameters) {
			// Set first, so even a call that throws below counts as made.
			FillFromParametersCalled = true;

			GridTemplateName = parameters["grid-template"];
			// Columns default to 1 and rows to 0, so a grid with no size parameters becomes one
			// column with one row per item.
			Cols = ConvertHelper.ToInt32(parameters["cols"], 1);
			Rows = ConvertHelper.ToInt32(parameters["rows"], 0);

			// A missing template name or a negative size is rejected with a message that names the
			// template project.
			if (string.IsNullOrEmpty(_gridTemplateName)) {
				throw new RenderException(
					string.Format(Resources.Str_RenderGrid_TableTemplateIsEmpty, TemplateProject.Settings.Title));
			}

			if (Cols < 0) {
				throw new RenderException(
					string.Format(Resources.Str_RenderGrid_ColumnValueIsInvalid, TemplateProject.Settings.Title));
			}

			if (Rows < 0) {
				throw new RenderException(
					string.Format(Resources.Str_RenderGrid_RowValueIsInvalid, TemplateProject.Settings.Title));
			}

			StoreOriginalParams(parameters);
		}

		protected virtual string DecorateGridForInlineEditing(string text) {
			return text;
		}

		public virtual string Render() {
			if (!FillFromParametersCalled) {
				throw new Exception("Forgotten to call 'FillFromParameters'.");
			}

			// Loads GridTemplate before any of its code is read below.
			PrepareRendering();

			// With no items, the size and position are zeroed so the plug-in and dispatcher see an
			// empty grid, and only the template's empty-grid code is rendered.
			if (Items.Count <= 0) {
				MaxRows = 0;
				MaxCols = 0;
				CurrentRow = 0;
				CurrentCol = 0;
				return DispatchResults(StreamThroughPlugIn(DispatchResults(DecorateGridForInlineEditing(GridTemplate.EmptyGridCode))));
			}

			string code = GridTemplate.StartCode;
			var s = string.Empty;

			// Both sizes are 0 only when cols is given as 0 explicitly, and then every item goes
			// into a single row.
			if (Rows == 0 && Cols == 0) {
				MaxRows = 1;
				MaxCols = Items.Count;
			}
			else {
				// A size of 0 means "as many as there are items". If one dimension ends up as 1,
				// the sizes stay as given; for example, cols=1, rows=0 with 5 items gives 1 column
				// and 5 rows.
				MaxCols = Cols > 0 ? Cols : Items.Count;
				MaxRows = Rows > 0 ? Rows : Items.Count;

				if (MaxCols > 1 && MaxRows > 1) {
					int t = Math.Min(Items.Count, RowCount * ColumnCount);
					int u = ColumnCount;
					// Both dimensions exceed one, so the row count is derived from the column
					// count: MaxRows = ceiling(entries, at most old MaxRows * MaxCols, / MaxCols).
					// Example: rows=7, cols=3 and 20 entries gives 20/3 = 6, remainder 2, so 7
					// rows. When rows was 0, old MaxRows is Items.Count, so 10 items in 3 columns
					// gives 4 rows.
					MaxRows = t/u;
					if ((t%u) > 0) {
						MaxRows += 1;
					}
				}
			}

			int itemIndex = 0;
			// The cursor starts on the first item and advances once per cell, so FormatGridItem
			// always formats CurrentGridItem.
			CurrentGridItem = Items.Count <= 0 ? null : Items[itemIndex];

			CurrentRow = 1;
			// Every cell of MaxRows by MaxCols is emitted even when items run out. For example, 10
			// items in 3 columns gives 4 rows and 12 cells, and the last two are formatted with no
			// current item. With rows=2 and cols=3, only the first 6 of 10 items are rendered.
			while (CurrentRow <= MaxRows) {
				// Odd rows use the Row1 code and even rows use the Row2 code, and Row2State
				// exposes which one is in use to the item formatter.
				if ((CurrentRow%2) != 0) {
					Row2State = false;
					code += GridTemplate.Row1StartCode;
				}
				else {
					Row2State = true;
					code += GridTemplate.Row2StartCode;
				}

				CurrentCol = 1;
				while (CurrentCol <= MaxCols) {
					((IProgressLogTarget) Engine.Gui).CheckAsyncStopProcessing();

					code += GridTemplate.ColumnStartCode;

					// Template code gathered so far is flushed through the plug-in before the item
					// text is added. This keeps the output in order, and the plug-in sees the
					// current row and column for each fragment.
					if (!string.IsNullOrEmpty(code)) {
						s += StreamThroughPlugIn(code);
						code = string.Empty;
					}

					s += FormatGridItem();

					// Once the last item is consumed, the cursor stays null for any remaining
					// cells.
					if (itemIndex < Items.Count) {
						itemIndex++;
						CurrentGridItem = itemIndex >= Items.Count ? null : Items[itemIndex];
					}

					code += GridTemplate.ColumnEndCode;
					// Separators go only between columns and, below, only between rows, never
					// after the last one.
					if (CurrentCol < MaxCols) {
						code += GridTemplate.ColumnSeparatorCode;
					}

					CurrentCol += 1;
				}

				if ((CurrentRow%2) != 0) {
					code += GridTemplate.Row1EndCode;
				}
				else {
					code += GridTemplate.Row2EndCode;
				}

				if (CurrentRow < MaxRows) {
					code += GridTemplate.RowSeparatorCode;
				}

				if (!string.IsNullOrEmpty(code)) {
					s += StreamThroughPlugIn(code);
					code = string.Empty;
				}

				CurrentRow += 1;
			}

			// Done
			code += GridTemplate.EndCode;

			if (!string.IsNullOrEmpty(code)) {
				s += StreamThroughPlugIn(code);
			}

			if (Items.Count <= 0) {
				// Grid is empty
				return DispatchResults(StreamThroughPlugIn(DispatchResults(DecorateGridForInlineEditing(GridTemplate.EmptyGridCode))));
			}

			// If the template and items together produce no text, a warning is logged and the
			// empty-grid code is used instead.
			if (string.IsNullOrEmpty(s)) {
				if (Log != null) {
					Log.LogWarning(
						string.Format(Resources.Str_RenderGrid_CannotCreateGridTemplateTemplate, _gridTemplateName,
							TemplateProject.Settings.Title));
				}

				return DispatchResults(StreamThroughPlugIn(DispatchResults(DecorateGridForInlineEditing(GridTemplate.EmptyGridCode))));
			}

			// The finished text is decorated for inline editing and dispatched, then passed
			// through the plug-in, then dispatched again.
			return DispatchResults(StreamThroughPlugIn(DispatchResults(DecorateGridForInlineEditing(s))));
		}

		/// <summary>
		/// This method is called once at the beginning of the rendering process.
		/// </summary>
		protected virtual void PrepareRendering() {
			GridTemplate gridTemplate = TemplateProject.GridTemplateManager.GetGridTemplateByName(_gridTemplateName, GridType);
			// A missing template is accepted only for RenderDatabaseGrid; every other grid type
			// fails here.
			if ((gridTemplate == null) && !(this is RenderDatabaseGrid)) {
				throw new RenderException(string.Format(Resources.Str_RenderGrid_TemplateWithNameTypeNotFound, _gridTemplateName, GridType));
			}

			GridTemplate = gridTemplate;
		}

		// Abstract methods and properties
		protected abstract GridTemplate.GridTemplateType GridType { get; }
		protected abstract string FormatGridItem();

		// Helper methods
		private string StreamThroughPlugIn(string text) {
			string s = text;

			if (PlugIn != null) {
				s = PlugIn.OnRenderGrid(s, this);
			}

			return s;
		}

		/// <summary>
		/// The dispatcher constructor rewrites text through its ref parameter; the dispatcher
		/// object itself is not kept.
		/// </summary>
		private string DispatchResults(string text) {
			new RenderDispatcher(Host, Dispatcher, Context, InputOutputContexts, ref text);
			return text;
		}

		/// <summary>
		/// Copies params to original params, missing values are added and
		/// also fixed values are added (for example render context state
		/// such as current menu level, which is not part of
		/// the parameter dictionary).
		/// </summary>
		protected void StoreOriginalParams(StringStringDictionary parameters) {
			// Adds the menu level and menu page ID from the rendering context as strings, under
			// keys that cannot collide with plain parameter names.
			_originalParams = parameters;
			_originalParams["Context.MenuLevel"] = Convert.ToString(_context.MenuLevel);
			_originalParams["Context.MenuPageID"] = Convert.ToString(_context.MenuPageID);
		}

		/// <summary>
		/// Builds an item's macro values from a page. The title falls back to the name when empty,
		/// and dates use the current UI culture. MenuItemPageID is what OnNeedItemMacroInformation
		/// later uses to look up target and nofollow.
		/// </summary>
		protected static RenderGridItemValues GetPageMacros(WebPage page) {
			var newItem = new RenderGridItemValues { MenuItemPageID = page.ID };
			newItem.Values["id"] = Convert.ToString(page.ID);
			newItem.Values["oid"] = page.ObjectID;
			newItem.Values["name"] = page.Name;
			newItem.Values["title"] = string.IsNullOrEmpty(page.Title) ? page.Name : page.Title;
			newItem.Values["url"] = WebHelper.BuildObjectIDString(page);
			newItem.Values["description"] = (page.Description);
			newItem.Values["_date_created"] = page.CreateDate.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			newItem.Values["_date_changed"] = page.ModifyDate.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			newItem.Values["_creator"] = page.CreatorName;
			newItem.Values["_last_editor"] = page.LastEditorName;

			// Done
			return newItem;
		}

		/// <summary>
		/// Builds an item's macro values from a page item. Setting PageItem exposes it through
		/// CurrentPageItem and decides how ProcessItemDataMacros dispatches the text.
		/// </summary>
		protected static RenderGridItemValues GetPageItemMacros(WebPageItem pageItem) {
			var newItem = new RenderGridItemValues { PageItem = pageItem };
			newItem.Values["id"] = pageItem.ID;
			newItem.Values["oid"] = pageItem.ObjectID;
			newItem.Values["name"] = (pageItem.Name);
			newItem.Values["name_align"] = (pageItem.NameAlign);
			newItem.Values["name_level"] = (pageItem.NameLevel);
			newItem.Values["_date_created"] = pageItem.CreateDate.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			newItem.Values["_date_changed"] = pageItem.ModifyDate.ToString(System.Globalization.CultureInfo.CurrentUICulture);
			newItem.Values["_creator"] = pageItem.CreatorName;
			newItem.Values["_last_editor"] = pageItem.LastEditorName;
			newItem.Values["url"] = WebHelper.BuildObjectIDString(pageItem);

			// Done
			return newItem;
		}

		/// <summary>
		/// Replaces each #data(name) or #data(name, format) macro with the current item's value,
		/// optionally transformed by the format. If every macro resolves to empty, the whole text
		/// becomes emptyText, so a cell such as a link around an empty value collapses to the given
		/// fallback.
		/// </summary>
		protected string ProcessItemDataMacros(string text, RenderingContext context, string emptyText) {
			if (text.Contains("#data(")) {
				bool xmlEncode = false;
				bool emptyCheck = true;

				// 'Parse' '#data' Macro
				var regex = new Regex(@"#data\(\s*'?([^\),]+)(?:,\s*(\w+)\s*)?'?\s*\)");
				MatchCollection collection = regex.Matches(text);
				var formatData = new StringStringDictionary();
				foreach (Match match in collection) {
					List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(match);

					string name = groups[1].Value;
					var s = Convert.ToString(CollectionHelper.GetDictionaryString(CurrentGridItem.Values, name));

					bool formatParameters = false;
					// More than two effective groups is taken to mean a format word was given.
					if (groups.Count > 2) {
						formatParameters = true;
						var format = groups[2].Value;

						// Alternate name forms
						if (format == "image_width") {
							format = "width";
						}

						if (format == "image_height") {
							format = "height";
						}

						// Width and height are looked up once per name and cached in formatData as
						// "name,height" and "name,width". This way #data(pic, width) and
						// #data(pic, height) in one text share a single asset lookup. A missing
						// image asset yields a size of 0 by 0.
						if ((format == "height") || (format == "width")) {
							if (string.IsNullOrEmpty(CollectionHelper.GetDictionaryString(formatData, name + ",height")) &&
								string.IsNullOrEmpty(CollectionHelper.GetDictionaryString(formatData, name + ",width"))) {
								string identifier;
								ObjectType objectType = WebHelper.DetectObjectType(s, out identifier);
								switch (objectType) {
									case ObjectType.Unknown:
									case ObjectType.Image:
										if (!string.IsNullOrEmpty(identifier)) {
											WebImageAsset imageAsset = WebProject.AssetManager.GetImageAssetByObjectID(identifier);
											Size size = (imageAsset == null) ? Size.Empty : imageAsset.GetImageSizeInPixel(ImageFileVersion.ContentCopy);
											formatData[name + ",height"] = Convert.ToString(size.Height);
											formatData[name + ",width"] = Convert.ToString(size.Width);
										}
										break;

									default:
										throw new Exception(string.Format("Unexpected object type '{0}'.", objectType));
								}
							}

							if ((format == "height")) {
								s = CollectionHelper.GetDictionaryString(formatData, name + ",height");
							}
							else if ((format == "width")) {
								s = CollectionHelper.GetDictionaryString(formatData, name + ",width");
							}
						}
						else if ((format == "name") || (format == "description")) {
							string identifier;
							ObjectType objectType = WebHelper.DetectObjectType(s, out identifier);
							if (!string.IsNullOrEmpty(identifier)) {
								WebAsset assetObject;
								switch (objectType) {
									case ObjectType.Form:
										assetObject = WebProject.AssetManager.GetFormAssetByObjectID(identifier);
										break;

									case ObjectType.File:
										assetObject = WebProject.AssetManager.GetFileAssetByObjectID(identifier);
										break;

									case ObjectType.Image:
										assetObject = WebProject.AssetManager.GetImageAssetByObjectID(identifier);
										break;

									default:
										throw new Exception(string.Format("Unknown or unexpected asset object type '{0}' for value '{1}'.", objectType, s));
								}

								if (assetObject != null) {
									switch (format) {
										case "name":
											s = assetObject.Name;
											break;

										case "description":
											// The description is resolved against the page item's
											// project folder when the context has one, and
											// otherwise against this grid's project folder.
											s = assetObject.GetDynamicDescription(context.CurrentPageItem != null ? context.CurrentPageItem.Page.ProjectFolder : ProjectFolder);
											break;
									}
								}
							}
						}
						else if ((format == "target") || (format == "nofollow")) {
							// This format value is handled in OnNeedItemMacroInformation(...) below
						}
						else if (format == "he") {
							// Html encode string
							xmlEncode = true;
						}
						else if (ConvertHelper.IsInteger(format)) {
							// Cut string to max. length
							int length = ConvertHelper.ToInt32(format);
							if (length <= 0) {
								Log.LogWarning(string.Format(Resources.Str_RenderGrid_InvalidParameterForDataMacro, name, format));
							}

							if ((length > 0) && (s.Length > length)) {
								s = s.Substring(0, length);
							}
						}
						else {
							// Does not seem to be a valid macro
							formatParameters = false;

							string all = match.Value;
							all = all.Trim();
							all = all.Trim('(', ')');
							all = all.Substring("#data(".Length);
							all = all.Trim();

							name = all;
							format = string.Empty;
						}

						if (formatParameters) {
							var customValue = string.Empty;
							// A true result from the hook replaces the value; false keeps what was
							// computed above.
							if (OnNeedItemMacroInformation(ref customValue, name, format)) {
								s = customValue;
							}
						}
					}

					if (!formatParameters) {
						// Provided parameter is not valid, use name only
						var customValue = s;
						if (OnNeedItemMacroInformation(ref customValue, name, string.Empty)) {
							s = customValue;
						}
					}

					if (!string.IsNullOrEmpty(s)) {
						emptyCheck = false;
					}

					if (xmlEncode) {
						s = PathHelper.HtmlEncode(s);
					}

					// Replace swaps every occurrence of this exact macro text, so repeated
					// identical macros are handled by the first match.
					text = text.Replace(match.Value, s);
				}

				// Text containing "#data(" but with no well-formed macro is never replaced by
				// emptyText.
				if (collection.Count <= 0) {
					emptyCheck = false;
				}

				if (emptyCheck) {
					text = emptyText;
				}
			}

			// Additional process "#data(...)" macros from page items
			if (CurrentGridItem.PageItem != null) {
				// Area page items in an Area grid are dispatched with the page item set as the
				// context's current item. Other page items get no further dispatch here, while
				// items without a page item are dispatched with the given context.
				if ((CurrentGridItem.PageItem.Type == WebPageItemType.Area) &&
					(GridType == GridTemplate.GridTemplateType.Area)) {
					RenderingContext newContext = context;
					newContext.CurrentPageItem = _currentGridItem.PageItem;
					new RenderDispatcher(Host, Dispatcher, newContext, InputOutputContexts, ref text);

					// Do not use DoParagraphDispatching(...) here, because rendering paragraph
					// contents is not needed in this case (would take long and just throw away
					// result.
				}
			}
			else {
				// Do parse "#data(...)" macros at end of main grid process
				new RenderDispatcher(Host, Dispatcher, context, InputOutputContexts, ref text);
			}

			if ((Log != null) && !string.IsNullOrEmpty(Convert.ToString(CurrentGridItem.Values["name"]))) {
				Log.Log(LogLevel.Debug, string.Format(Resources.Str_RenderGrid_PageElement, CurrentGridItem.Values["name"]));
			}

			return text;
		}

		/// <summary>
		/// Hook for macro formats that need data beyond the item's stored values; subclasses can
		/// override it to handle further parameters. Both cases below look up the page by
		/// MenuItemPageID and return empty when the page has no target URL. Otherwise "target"
		/// yields the page's target and "nofollow" yields "nofollow" only when that flag is set on
		/// the page.
		/// </summary>
		protected virtual bool OnNeedItemMacroInformation(ref string value, string name, string parameter) {
			if (parameter == "target") {
				WebPage page = WebProject.PageManager.GetPageByID(CurrentGridItem.MenuItemPageID);
				value = string.IsNullOrEmpty(page.TargetUrl) ? string.Empty : page.TargetTarget;
				return true;
			}

			if (parameter == "nofollow") {
				WebPage page = WebProject.PageManager.GetPageByID(CurrentGridItem.MenuItemPageID);
				value = string.IsNullOrEmpty(page.TargetUrl) ? string.Empty : page.TargetNoFollow ? "nofollow" : string.Empty;
				return true;
			}

			return false;
		}
	}
}
