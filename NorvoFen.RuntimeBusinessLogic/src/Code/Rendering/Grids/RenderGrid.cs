/*
 * Renders a list of entries as a grid of rows and columns from a named grid template;
 * RenderTocGrid fills it with the items of a page area that follow a TOC marker article.
 * FillFromParameters reads and checks the template name and dimensions. Render then calls
 * PrepareRendering, which loads the template and, in subclasses, fills Items. It works out the
 * effective row and column counts and walks every cell, asking the subclass's FormatGridItem for
 * each cell's text while CurrentGridItem, CurrentRow and CurrentCol track the position. Template
 * markup goes through the plug-in and pipeline extender in chunks, and the assembled text is
 * finally run through a RenderDispatcher. ProcessItemDataMacros expands #data(field[, parameter])
 * macros from the current entry's values, asset lookups and the OnNeedItemMacroInformation hook.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.Template;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Template.EntitySets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.PlugInConnector;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids
{
	//// -------------------------------------------------------------------------------
	/// <summary>
	///  Rendering a grid (general).
	/// </summary>
	[ComVisible(true)]	// must be, because COM objects with interface IScriptObject get this as a derived class
	#region [ RenderGrid ]
	public abstract class RenderGrid : IRenderEnvironment, IScriptObject
	{
		/// <summary>
		/// Name that PrepareRendering looks the grid template up by; set from the "grid-template"
		/// parameter and required to be non-empty.
		/// </summary>
		private string _gridTemplateName;
		/// <summary>
		/// Entries to lay out, in order; subclasses fill it during PrepareRendering, and each cell
		/// consumes the next one.
		/// </summary>
		private readonly List<RenderGridItemValues> _items = new List<RenderGridItemValues>();
		/// <summary>
		/// Replaced in StoreOriginalParams by the dictionary passed to FillFromParameters, with two
		/// context entries added.
		/// </summary>
		private StringStringDictionary _originalParams = new StringStringDictionary();
		/// <summary>
		/// Effective column and row counts computed by Render; both are 0 after rendering an empty
		/// grid.
		/// </summary>
		private int _maxCols;
		private int _maxRows;
		/// <summary>
		/// 1-based position of the cell being rendered; once the loops finish they stand one past
		/// the end (MaxCols + 1, MaxRows + 1).
		/// </summary>
		private int _currentCol;
		private int _currentRow;
		/// <summary>
		/// Entry for the current cell, or null once every entry has been used, so trailing cells of
		/// the last row see null.
		/// </summary>
		private RenderGridItemValues _currentGridItem;
		/// <summary>
		/// Source of the page, engine, log and projects; most public properties below read through
		/// its Page.
		/// </summary>
		private readonly RenderDispatcher _dispatcher;
        private RenderingContext _context;

        //// -------------------------------------------------------------------------------
        /// <param name="dispatcher">The dispatcher.</param>
        /// <param name="context">The context.</param>
        //// Sicherheitsdatum: 12.03.2009
        #region
        protected RenderGrid(RenderDispatcher dispatcher, RenderingContext context)
        {
            _dispatcher = dispatcher;
            _context = context;
        }
        #endregion

        //// -------------------------------------------------------------------------------
		/// <param name="parameters">The parameters.</param>
		//// Sicherheitsdatum: 12.03.2009
		#region
		public virtual void FillFromParameters(StringStringDictionary parameters)
		{
			// Set before any validation, so it stays true even when a check below throws.
			FillFromParametersCalled = true;

			// Get Parameters
			GridTemplateName = parameters["grid-template"];
			// Convert.ToInt32 turns a null value into 0 and throws FormatException on non-numeric
			// text; Render treats 0 as "take the entry count".
			Cols = Convert.ToInt32(parameters["cols"]);
			Rows = Convert.ToInt32(parameters["rows"]);

			// check template name
			if (string.IsNullOrEmpty(_gridTemplateName))
			{
				// The counts were parsed before this check, so a malformed count fails with a
				// FormatException before the template name is checked.
				throw new RenderException( Page, string.Format( Resources.Str_RenderGrid_TableTemplateIsEmpty, TemplateProject.Settings.Title ) );
			}

			// check column count
			if (Cols < 0)
			{
				throw new RenderException( Page, string.Format( Resources.Str_RenderGrid_ColumnValueIsInvalid, TemplateProject.Settings.Title ) );
			}

			// check row count
			if (Rows < 0)
			{
				throw new RenderException( Page, string.Format( Resources.Str_RenderGrid_RowValueIsInvalid, TemplateProject.Settings.Title ) );
			}

			// Reached only when every check passed.
			StoreOriginalParams(parameters);
		}
		#endregion

		//// -------------------------------------------------------------------------------
		/// <returns>The processed text snippet.</returns>
		//// Sicherheitsdatum: 12.03.2009
		#region
		public virtual string Render()
		{
             // Must run first: it loads GridTemplate, and subclasses refill Items here, so the
             // checks below see this render's data.
             PrepareRendering();

            // Is there anything to show at all?
			if (Items.Count <= 0)
			{
				// Reset so scripts reading RowCount, ColumnCount or CurrentIndex during the
				// empty-grid code see zeros rather than values left by an earlier render.
				MaxRows = 0;
				MaxCols = 0;
				CurrentRow = 0;
				CurrentCol = 0;
                // Empty-grid code passes through the plug-in, the extender and the dispatcher just
                // like normal output.
                return DispatchResults(StreamThroughPlugIn(GridTemplate.EmptyGridCode));
			}

			// Determine the effective amount of rows and cols
			string result = GridTemplate.StartCode;
			var textResult = string.Empty;

			// Example: with no limits and 5 entries the grid is a single row of 5 cells.
			if (Rows == 0 && Cols == 0)		// One row, many cols
			{
				MaxRows = 1;
				MaxCols = Items.Count;
			}
			else
			{
				// A zero limit is replaced by the entry count. Example: cols=1, rows=0 and 5
				// entries give 1 column and 5 rows with no recalculation, since MaxCols is 1;
				// cols=0, rows=2 and 5 entries give MaxCols 5, then min(5, 10) / 5 = 1 row.
				MaxCols = Cols > 0 ? Cols : Items.Count;
				MaxRows = Rows > 0 ? Rows : Items.Count;
				// When both dimensions exceed 1, the row count becomes the entry count, at most
				// MaxRows times MaxCols, divided by MaxCols, rounded up. Example: 7 entries,
				// cols=3, rows=0 gives MaxCols 3 and 7/3 = 2 remainder 1, so 3 rows. With cols=3,
				// rows=2 and 20 entries, 6/3 gives 2 rows.
				if (MaxCols > 1 && MaxRows > 1)
				{
					// Capping at MaxRows times MaxCols means entries beyond that many are never
					// rendered.
					int temp = Math.Min(Items.Count, _maxRows * _maxCols);
					int temp2 = _maxCols;
					MaxRows = temp / temp2;
					if ((temp % temp2) > 0)
						MaxRows += 1;
				}
			}

			// i is the index of CurrentGridItem in Items and moves one step per cell.
			int i = 0;
			if (Items.Count <= 0)
			{
				CurrentGridItem = null;
			}
			else
			{
				CurrentGridItem = Items[i];
			}
			// Every row gets MaxCols cells even after the entries run out; for those cells
			// FormatGridItem is called with CurrentGridItem null.
			for (CurrentRow = 1; CurrentRow <= MaxRows; CurrentRow++)
			{
				// Odd rows (1, 3, ...) use the Row1 codes and even rows the Row2 codes; Row2State
				// tells item code and scripts which kind of row is active.
				if ((CurrentRow % 2) != 0)
				{
					Row2State = false;
					result += GridTemplate.Row1StartCode;
				}
				else
				{
					Row2State = true;
					result += GridTemplate.Row2StartCode;
				}
				for (CurrentCol = 1; CurrentCol <= MaxCols; CurrentCol++)
				{
                    // Called once per cell, before any of that cell's markup is added.
                    Engine.Gui.CheckAsyncStopProcessing();

                    result += GridTemplate.ColumnStartCode;

					// Pending template markup is streamed through the plug-in before the item text
					// is appended, so the plug-in sees template chunks apart from item output,
					// which FormatGridItem handles with its own hooks.
					if (!string.IsNullOrEmpty(result))
					{
                        textResult += StreamThroughPlugIn(result);
						result = string.Empty;
					}

					// FormatGridItem reads CurrentGridItem, CurrentRow and CurrentCol, so the
					// pointer may only advance after this call.
					textResult += FormatGridItem();

                    // i stops at Items.Count; from then on CurrentGridItem stays null for the
                    // remaining cells.
                    if (i < Items.Count)
                    {
                        i++;
                        if (i >= Items.Count)
                            CurrentGridItem = null;
                        else
                            CurrentGridItem = Items[i];
                    }

					result += GridTemplate.ColumnEndCode;
					// Separators go only between cells and between rows, never after the last one.
					if (CurrentCol < MaxCols)
						result += GridTemplate.ColumnSeparatorCode;
				}
				if ((CurrentRow % 2) != 0)
					result += GridTemplate.Row1EndCode;
				else
					result += GridTemplate.Row2EndCode;

				if (CurrentRow < MaxRows)
					result += GridTemplate.RowSeparatorCode;

				// Each row's end markup and separator are streamed at the end of that row.
				if (!string.IsNullOrEmpty(result))
				{
					textResult += StreamThroughPlugIn(result);
					result = string.Empty;
				}
			}
			// The end code is streamed as the last chunk on its own.
			result += GridTemplate.EndCode;
			if (!string.IsNullOrEmpty(result))
			{
                textResult += StreamThroughPlugIn(result);
			}

            if (Items.Count <= 0)
			{
                return DispatchResults(StreamThroughPlugIn(GridTemplate.EmptyGridCode));
			}
			
			// textResult is empty only when template, plug-in and extender together produced
			// nothing; then a warning is logged if a log exists and the empty-grid code is used
			// instead.
			if( string.IsNullOrEmpty( textResult ) )
			{
                if (Log != null)
                    Log.LogWarning(string.Format(Resources.Str_RenderGrid_CannotCreateGridTemplateTemplate, _gridTemplateName, TemplateProject.Settings.Title));
                return DispatchResults(StreamThroughPlugIn(GridTemplate.EmptyGridCode ) );
			}

            // Macros left anywhere in the assembled text, including item text that was not
            // dispatched per item, are resolved here in one pass.
            return DispatchResults(textResult);
		}
		#endregion

		//// -------------------------------------------------------------------------------
		/// <summary>
		/// The original parameters.
		/// </summary>
		//// Sicherheitsdatum: 12.03.2009
		#region
		public StringStringDictionary OriginalParams
		{
			get { return _originalParams; }
		}
		#endregion

		/// <summary>
		/// Set by Render for each cell and read by FormatGridItem, ProcessItemDataMacros and the
		/// hook.
		/// </summary>
		public RenderGridItemValues CurrentGridItem
		{
			get { return _currentGridItem; }
			protected set { _currentGridItem = value; }
		}

        //// -------------------------------------------------------------------------------
        /// <summary>
        /// <para>The rendering context.</para>
        /// </summary>
        //// Sicherheitsdatum: 12.03.2009
        #region
        public virtual RenderingContext Context
        {
            get { return _context; }
            protected set { _context = value; }
        }
        #endregion

        protected virtual void PrepareRendering()
        {
            // Looked up by both name and this grid's GridType, so a template with the same name
            // but another type is not found.
            var template = TemplateProject.GridTemplateManager.GetGridTemplateByName(_gridTemplateName, GridType);
            // A missing template is an error for every grid except RenderDatabaseGrid, which then
            // continues with GridTemplate null.
            if (template == null && !(this is RenderDatabaseGrid))
            {
                throw new RenderException(Page, string.Format( Resources.Str_RenderGrid_TemplateWithNameTypeNotFound, _gridTemplateName, GridType));
            }

            GridTemplate = template;
        }


        //// -------------------------------------------------------------------------------
        //// Sicherheitsdatum: 12.03.2009
        #region
        protected virtual string StreamThroughPlugIn(string text)
        {
            // call plug-in functionality, if available
            string result = text;
            // Plug-in first, then pipeline extender, each receiving the previous output; swapping
            // them changes what each one sees.
            if (PlugIn != null)
            {
                result = PlugIn.OnRenderGrid(result, this);
            }

            IRenderingPipelineExtender pipelineExtender = PipelineExtender;
            if (pipelineExtender != null)
            {
                result = pipelineExtender.OnRenderItem(result, "OnRenderGrid", this);
            }

            return result;
        }
        #endregion


        //// -------------------------------------------------------------------------------
        //// Sicherheitsdatum: 12.03.2009
        #region
        protected virtual string DispatchResults(string text)
        {
            // The RenderDispatcher constructor rewrites text through its ref parameter; the
            // instance itself is discarded and only the rewritten text is returned.
            new RenderDispatcher(Dispatcher, Context, ref text);
            return text;
        }
        #endregion

        //// -------------------------------------------------------------------------------
		/// <param name="parameters">The parameters.</param>
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected void StoreOriginalParams(StringStringDictionary parameters)
		{
			// The passed dictionary is stored as is and the two entries below are written into it,
			// so the caller's dictionary carries them too.
			_originalParams = parameters;
			_originalParams["Context.MenuLevel"] = Convert.ToString(_context.MenuLevel);
			_originalParams["Context.MenuPageID"] = Convert.ToString(_context.MenuPageID);
		}
		#endregion

        //// -------------------------------------------------------------------------------
        /// <param name="page">The page.</param>
        //// Sicherheitsdatum: 12.03.2009
        #region
        protected static RenderGridItemValues GetPageMacros(WebPage page)
        {
            // MenuItemPageID is what OnNeedItemMacroInformation uses to load the page for
            // #data(..., target).
            var result = new RenderGridItemValues { MenuItemPageID = page.ID };

            // Keys are the field names #data macros look up; underscore-prefixed keys carry
            // creation and editing metadata.
            result.Values["id"] = Convert.ToString(page.ID);
            result.Values["oid"] = page.ObjectID;
            result.Values["name"] = page.Name;
            // An empty title falls back to the page name.
            result.Values["title"] = string.IsNullOrEmpty(page.Title) ? page.Name : page.Title;
            result.Values["image_normal"] = page.ImageFileName;
            result.Values["image_open"] = page.ImageFileNameOpen;
            result.Values["image_active"] = page.ImageFileNameActive;
            result.Values["image_hover"] = page.ImageFileNameHover;
            result.Values["url"] = WebHelper.BuildObjectIDString(page);
            result.Values["description"] = page.Description;

            result.Values["_date_created"] = page.CreateDate.ToString();
            result.Values["_date_changed"] = page.ModifyDate.ToString();
            result.Values["_creator"] = page.CreatorName;
            result.Values["_last_editor"] = page.LastEditorName;

            return result;
        }
        #endregion

        //// -------------------------------------------------------------------------------
        //// Sicherheitsdatum: 12.03.2009
        #region
        protected static RenderGridItemValues GetPageItemMacros(WebPageItem pageItem)
        {
            // Page item entries set PageItem but not MenuItemPageID; ProcessItemDataMacros uses a
            // non-null PageItem to decide how to dispatch.
            var result = new RenderGridItemValues {PageItem = pageItem};

            result.Values["id"] = pageItem.ID;
            result.Values["oid"] = pageItem.ObjectID;
            result.Values["name"] = pageItem.Name;

            result.Values["_date_created"] = pageItem.CreateDate.ToString();
            result.Values["_date_changed"] = pageItem.ModifyDate.ToString();
            result.Values["_creator"] = pageItem.CreatorName;
            result.Values["_last_editor"] = pageItem.LastEditorName;

            result.Values["url"] = WebHelper.BuildObjectIDString(pageItem);

            return result;
        }
        #endregion


		//// -------------------------------------------------------------------------------
		/// <summary>
        /// Processes data macros in text.
		/// </summary>
		/// <param name="text">The text to format.</param>
		/// <param name="context">An optional context.</param>
		/// <param name="emptyText">A text to return when the original text is empty.</param>
		//// Sicherheitsdatum: 12.03.2009
		#region [ ProcessItemDataMacros ]
		protected string ProcessItemDataMacros(string text, RenderingContext context, string emptyText)
		{
			// Text without "#data(" is returned unchanged, with no dispatcher run and no
			// empty-text substitution.
			if (text.Contains("#data("))
			{
				// Stays true only if every matched macro resolved to an empty value; in that case
				// the whole text becomes emptyText.
				bool emptyItem = true;

				// determine data variables
				var regex = new Regex(@"#data\(\s*'?([^\),]+)(?:,\s*(\w+)\s*)?'?\s*\)");
				MatchCollection dataMatches = regex.Matches(text);
				// Image sizes for this call, keyed "field,height" and "field,width", so width and
				// height macros for the same field look the asset up once.
				var sizes = new StringStringDictionary();
				foreach (Match dataMatch in dataMatches)
				{
					List<Group> groups = dataMatch.GetEffectiveMatchGroups();
					string fieldName = groups[1].Value;
					// Raw value from the current entry; every branch below starts from it.
					object v = DBObjectBase.GetDictionaryString(CurrentGridItem.Values, fieldName);
					string fieldValue = Convert.ToString(v);

					bool hasParameter = false;
					// More than two effective groups is taken to mean a parameter was given.
					if (groups.Count > 2)
					{
						hasParameter = true;
						string parameter = groups[2].Value;

						// image_width and image_height are aliases for width and height.
						if (parameter == "image_width")
							parameter = "width";
						if (parameter == "image_height")
							parameter = "height";

						if (parameter == "height" || parameter == "width")
						{
							// get width and heights of all image fields
							if (string.IsNullOrEmpty(DBObjectBase.GetDictionaryString(sizes, fieldName + ",height")) &&
								string.IsNullOrEmpty(DBObjectBase.GetDictionaryString(sizes, fieldName + ",width")))
							{
								string objectID;
								WebHelper.DetectObjectType(fieldValue, out objectID);
								// When the value holds no object ID, nothing is cached and the
								// size reads below find no entry.
								if (!string.IsNullOrEmpty(objectID))
								{
									WebImageAsset asset = WebProject.AssetManager.GetImageAssetByObjectID(objectID,
																										  VersioningVersion);
									// A missing asset yields Size.Empty, so both sizes become "0".
									var size = asset == null ? Size.Empty : asset.Size;
									sizes[fieldName + ",height"] = Convert.ToString(size.Height);
									sizes[fieldName + ",width"] = Convert.ToString(size.Width);
								}
							}
							if (parameter == "height")
							{
								fieldValue = DBObjectBase.GetDictionaryString(sizes, fieldName + ",height");
							}
							else if (parameter == "width")
							{
								fieldValue = DBObjectBase.GetDictionaryString(sizes, fieldName + ",width");
							}
						}
						else if (parameter == "name" || parameter == "description")
						{
							string oid;
							// Only forms, files, images and texts are resolved; for other types,
							// or when the asset is not found, the raw field value is kept.
							var type = WebHelper.DetectObjectType(fieldValue, out oid);
							if (!string.IsNullOrEmpty(oid))
							{
								WebAsset asset = null;
								switch (type)
								{
									case ObjectType.Form:
										asset = WebProject.AssetManager.GetFormAssetByObjectID(oid);
										break;
									case ObjectType.File:
										asset = WebProject.AssetManager.GetFileAssetByObjectID(oid, VersioningVersion);
										break;
									case ObjectType.Image:
										asset = WebProject.AssetManager.GetImageAssetByObjectID(oid, VersioningVersion);
										break;
									case ObjectType.Text:
										asset = WebProject.AssetManager.GetTextAssetByObjectID(oid);
										break;
								}
								if (asset != null)
								{
									if (parameter == "name")
									{
										fieldValue = asset.Name;
									}
									else if (parameter == "description")
									{
										fieldValue = asset.Description;
									}
								}
							}
						}
						else if (parameter == "target")
						{
							// don't cut this
						}
						else if (ConvertHelper.IsInteger(parameter))
						{
							// cut this
							int length = Convert.ToInt32(parameter);
							// A numeric parameter truncates: "#data(description, 10)" on a
							// 25-character description keeps its first 10 characters. 0 is logged
							// and leaves the value whole; negative numbers change nothing.
							if (length == 0)
							{
								Log.Log(string.Format(Resources.Str_RenderGrid_InvalidParameterForDataMacro, fieldName, parameter));
							}
							if (length > 0)
							{
								if (fieldValue.Length > length)
									fieldValue = fieldValue.Substring(0, length);
							}
						}
						else
						{
							// Any other parameter word is treated as an unresolved sub-macro:
							// fieldName becomes the whole inner text and the hook is called
							// without a parameter. Example: "#data(title, foo)" trims to
							// "#data(title, foo", then drops "#data(" to give "title, foo", while
							// fieldValue still holds the value of "title".
							hasParameter = false;

							// this macro contains a sub macro which wasn't already replaced

							// dissect macro
							// cut leading macro #data( and trailing )
							string subMacro = dataMatch.Value;
							subMacro = subMacro.Trim();
							subMacro = subMacro.Trim(new[] { '(', ')' });
							subMacro = subMacro.Substring("#data(".Length);

							// cut spaces
							subMacro = subMacro.Trim();

							// decompose and replace
							fieldName = subMacro;
							parameter = string.Empty;
						}
						if (hasParameter)
						{
							// give others the chance to modify the item-data-macro
							string value = string.Empty;
							// The hook starts from an empty value here, so a handler that returns
							// true replaces the computed value entirely; on false the computed
							// value stays. For "target" the base hook supplies the page's link
							// target.
							if (OnNeedItemMacroInformation(ref value, fieldName, parameter))
							{
								fieldValue = value;
							}
						}
					}
					if (!hasParameter)
					{
						// give others the chance to modify the item-data-macro
						string value = fieldValue;
						if (OnNeedItemMacroInformation(ref value, fieldName, string.Empty))
						{
							fieldValue = value;
						}
					}
					if (!string.IsNullOrEmpty(fieldValue))
					{
						emptyItem = false;
					}
					// Replace substitutes every occurrence of this exact macro text, so later
					// identical matches find nothing left to replace.
					text = text.Replace(dataMatch.Value, fieldValue);
				}

				// When "#data(" occurs but the pattern matched nothing, for example "#data()", the
				// text is kept instead of being replaced by emptyText.
				if (dataMatches.Count <= 0)
				{
					emptyItem = false;
				}

				if (emptyItem)
				{
					text = emptyText;
				}

                // Entries with a page item are dispatched here only when they are articles in an
                // Area grid, with CurrentArticle set on the context. Other page items are left for
                // the whole-grid dispatch in Render. Entries without a page item are dispatched
                // with the given context.
                if (CurrentGridItem.PageItem != null)
                {
                    if (CurrentGridItem.PageItem.Type == PageItemType.Article && GridType == GridTemplate.GridTemplateType.Area)
                    {
                        var ctx = context;
                        ctx.CurrentArticle = _currentGridItem.PageItem as WebArticle;
                        new RenderDispatcher(Dispatcher, ctx, ref text);
                    }
                }
                else
                {
                    new RenderDispatcher(Dispatcher, context, ref text);
                }

				// LogTrace
				if (Log != null && !string.IsNullOrEmpty(Convert.ToString(CurrentGridItem.Values["name"])))
				{
					Log.Log(LogLevel.BelowNormal, string.Format(Resources.Str_RenderGrid_PageElement, CurrentGridItem.Values["name"]));
				}

				return text;
			}
			else
			{
				return text;
			}
		}
		#endregion


        //// -------------------------------------------------------------------------------
        //// Sicherheitsdatum: 12.03.2009
        #region
        protected virtual bool OnNeedItemMacroInformation(ref string value, string name, string parameter)
        {
            // The base hook answers only "target". It loads the page by MenuItemPageID and returns
            // its TargetTarget when a TargetUrl is set, otherwise an empty string. Overrides can
            // handle further names or parameters and return false to keep the computed value.
            if (parameter == "target")
            {
                // #data(url, target)
                var page = WebProject.PageManager.GetPageByID(CurrentGridItem.MenuItemPageID);
                value = string.IsNullOrEmpty(page.TargetUrl) ? string.Empty : page.TargetTarget;
                return true;
            }
            return false;
        }
        #endregion

        //// -------------------------------------------------------------------------------
        //// Sicherheitsdatum: 12.03.2009
        #region
        protected static string StandardName
        {
            get { return Resources.Str_RenderGrid_StandardName; }
        }
        #endregion


		//// -------------------------------------------------------------------------------
		/// <summary>
		/// The name of the layout template.
		/// </summary>
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected string GridTemplateName
		{
			get { return _gridTemplateName; }
			set { _gridTemplateName = value; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected int Cols { get; set; }
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected int Rows { get; set; }
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected int MaxCols
		{
			get { return _maxCols; }
			set { _maxCols = value; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected int MaxRows
		{
			get { return _maxRows; }
			set { _maxRows = value; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected int CurrentCol
		{
			get { return _currentCol; }
			set { _currentCol = value; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected int CurrentRow
		{
			get { return _currentRow; }
			set { _currentRow = value; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected bool Row2State { get; set; }
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected GridTemplate GridTemplate { get; set; }
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected List<RenderGridItemValues> Items { get { return _items; } }
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		protected bool FillFromParametersCalled { get; set; }
		#endregion


        /// <summary>
        /// Produces the text for the cell at CurrentRow and CurrentCol from CurrentGridItem, which
        /// is null for cells past the last entry; its output is appended without going through
        /// StreamThroughPlugIn.
        /// </summary>
        protected abstract string FormatGridItem();
        /// <summary>
        /// Selects which kind of grid template PrepareRendering looks up, and ProcessItemDataMacros
        /// checks it for Area grids.
        /// </summary>
        protected abstract GridTemplate.GridTemplateType GridType { get; }


		//// -------------------------------------------------------------------------------
		/// <summary>
		/// The plug-in
		/// </summary>
		//// Sicherheitsdatum: 12.03.2009
		#region
		public IRenderPlugIn PlugIn
		{
			// Reads and writes the engine's plug-in, so setting it here changes it for everything
			// that renders with that engine.
			get { return Dispatcher.Page.Engine.PlugIn; }
			set { Dispatcher.Page.Engine.PlugIn = value; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		/// <summary>
		/// The rendering pipeline extender.
		/// </summary>
		//// Sicherheitsdatum: 12.03.2009
		#region
		public IRenderingPipelineExtender PipelineExtender
		{
			get { return Dispatcher.Page.Engine.PipelineExtender; }
		}
		#endregion


		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		public RenderPage Page
		{
			get { return Dispatcher.Page; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		public RenderEngine Engine
		{
			get { return Dispatcher.Page.Engine; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		public RenderDispatcher Dispatcher
		{
			get { return _dispatcher; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		public ILogTarget Log
		{
			get { return Dispatcher.Page.Log; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		public WebPage WebPage
		{
			get { return Dispatcher.Page.WebPage; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		public WebProject WebProject
		{
			get { return Dispatcher.Page.WebProject; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		public WebProjectFolder ProjectFolder
		{
			get { return Dispatcher.Page.ProjectFolder; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		public TemplateProject TemplateProject
		{
			get { return Dispatcher.Page.TemplateProject; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		public WebSettingsTemplateLink TemplateLink
		{
			get { return Dispatcher.Page.TemplateLink; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		public VersioningVersion VersioningVersion
		{
			get { return Engine.VersioningVersion; }
		}
		#endregion

		//// -------------------------------------------------------------------------------
		//// Sicherheitsdatum: 12.03.2009
		#region
		public bool MakeAllRenderedUrlsAbsolute
		{
			get { return Engine.MakeAllRenderedUrlsAbsolute; }
		}
		#endregion



        //// -------------------------------------------------------------------------------
        /// <value>Returns the object name used by the scripting engines.</value>
        /// <remarks>
        ///   <para>This is NOT the object name, only used internally.</para>
        /// </remarks>
        //// Sicherheitsdatum: 12.03.2009
        #region
        public string NameForScript
        {
            // Fixed script name; AlternativeNameForScript returns the same value.
            get { return "CurrentGrid"; }
        }
        #endregion

        //// -------------------------------------------------------------------------------
        //// Sicherheitsdatum: 12.03.2009
        #region
        public string AlternativeNameForScript
        {
            get { return NameForScript; }
        }
        #endregion

		/// <summary>
		/// The current index of the pointer within the list. (1-based)
		/// </summary>
		[ProducerScripting]
		public int CurrentIndex
		{
			// Position counted row by row. Example: MaxCols 4, row 2, column 3 gives (2 - 1) * 4 +
			// 3 = 7.
			get { return (_currentRow - 1) * _maxCols + _currentCol; }
		}

		/// <summary>
		/// The current row. (1-based)
		/// </summary>
		[ProducerScripting]
		public int CurrentRowIndex
		{
			get { return _currentRow; }
		}

		/// <summary>
		/// The current column. (1-based)
		/// </summary>
		[ProducerScripting]
		public int CurrentColumnIndex
		{
			get { return _currentCol; }
		}

		/// <summary>
		/// The number of entries.
		/// </summary>
		[ProducerScripting]
		public int EntriesCount
		{
			// Counts all loaded entries, including any beyond rows times cols that are not
			// rendered.
			get { return _items.Count; }
		}

		/// <summary>
		/// The number of columns
		/// </summary>
		[ProducerScripting]
		public int ColumnCount
		{
			// Effective value computed by Render, not the "cols" parameter; 0 before rendering and
			// for empty grids.
			get { return _maxCols; }
		}

		/// <summary>
		/// The number of rows
		/// </summary>
		[ProducerScripting]
		public int RowCount
		{
			get { return _maxRows; }
		}

		/// <summary>
		/// Gets the current web page item.
		/// </summary>
		[ProducerScripting]
		public virtual WebPageItem CurrentPageItem
        {
            // Page item of the entry being rendered, taken from CurrentGridItem.
            get { return _currentGridItem.PageItem; }
        }
	}
	#endregion



	//// -------------------------------------------------------------------------------
	#region
	public class RenderTocGrid : RenderMenuGridBase
	{
		/// <summary>
		/// Item template loaded in PrepareRendering and used by FormatGridItem for every entry.
		/// </summary>
		private ItemTemplate _itemTemplate;
		private string _areaName;
		private string _itemTemplateName;

		public RenderTocGrid(RenderDispatcher dispatcher, RenderingContext context)
			: base(dispatcher, context)
		{
			// The context's area is the default; a non-empty "area-name" parameter overrides it.
			_areaName = context.AreaName;
		}

		//// -------------------------------------------------------------------------------
		/// <param name="parameters">The parameters.</param>
		//// Sicherheitsdatum: 12.03.2009
		#region
		public override void FillFromParameters(StringStringDictionary parameters)
		{
			// The base runs first, so grid template and dimension errors are reported before a
			// missing item template.
			base.FillFromParameters(parameters);

			// Get Parameters
			_itemTemplateName = parameters["item-template"];
			if( !string.IsNullOrEmpty( parameters[ "area-name" ] ) )
			{
				_areaName = parameters[ "area-name" ];
			}

            if (string.IsNullOrEmpty(_itemTemplateName))
            {
                throw new RenderException( Page, Resources.Str_RenderWebArticleOverviewGrid_ValueForArticleoverviewTemplateItemtemplate);
            }
        }
		#endregion

		protected override void PrepareRendering()
		{
			base.PrepareRendering();

			// load datasource
			Items.Clear();

			// Loaded on every render, after the base has loaded the grid template.
			_itemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.Toc);

			// Only active items in the area; the current version reads preview content, any other
			// version reads published content.
			var webPageItems = WebPage.GetPageItems(_areaName, PageRetrieveActiveMode.OnlyActive,
				Engine.VersioningVersion == VersioningVersion.CurrentVersion ? PageItemRetrieveReleaseMode.PreviewOnly : PageItemRetrieveReleaseMode.PublishedOnly,
				Engine.VersioningVersion);

			// The first pass records the order position of the first active article marked as the
			// TOC; -1 means none was found, which admits every item whose position is above -1.
			int orderPositionArticle = -1;
			if (webPageItems != null)
			{
				foreach (WebPageItem item in webPageItems)
				{
					if (WebProject.PageItemManager.IsItemActive(item, Engine.PageItemsGetReleaseKind))
					{
						RenderGridItemValues gridItem = new RenderGridItemValues { PageItem = item };
						if (gridItem.PageItem.Type == PageItemType.Article)
						{
							WebArticle article = gridItem.PageItem as WebArticle;
							if (article != null && article.MetaInfo == PageItemMetaInfo.Toc)
							{
								// this is the position of the toc entry
								orderPositionArticle = article.OrderPosition;
								break;
							}
						}
					}
				}
			}

			if (webPageItems != null)
			{
				foreach (WebPageItem pageItem in webPageItems)
				{
					// Items with blank names are skipped.
					string name = pageItem.Name.Trim();

					if (!string.IsNullOrEmpty(name))
					{
						// only take elements *after* the generator
						if (pageItem.OrderPosition > orderPositionArticle)
						{
							if (WebProject.PageItemManager.IsItemActive(pageItem, Engine.PageItemsGetReleaseKind))
							{
								RenderGridItemValues gridItem = GetPageItemMacros(pageItem);

								// add article or database
								if (gridItem.PageItem.Type == PageItemType.Article)
								{
									var article = gridItem.PageItem as WebArticle;
									// handling custom values
									if (article != null && (article.Values != null))
									{
										// Custom values are copied over the standard macros, so a
										// custom key such as "name" replaces the page item's own
										// value.
										foreach (string key in article.Values.Keys)
										{
											gridItem.Values[key] = article.Values[key];
										}
									}
									// Only articles and databases are listed; other item types are
									// dropped.
									Items.Add(gridItem);
								}
								else if (gridItem.PageItem.Type == PageItemType.Database)
								{
									Items.Add(gridItem);
								}
							}
						}
					}
				}
			}
		}

		protected override string FormatGridItem()
        {
			string result = string.Empty;

			// Null for cells after the last entry, which render as an empty string.
			if (CurrentGridItem != null)
			{
				// format
				result = _itemTemplate.TextCode;
				// EmptyItemCode replaces the item text when all its #data macros are empty. These
				// entries always carry a page item and GridType is Toc, so no per-item dispatch
				// happens here; Render's final DispatchResults covers them.
				result = ProcessItemDataMacros(result, Context, _itemTemplate.EmptyItemCode);

				// Article and database output get their own plug-in and extender hooks, called in
				// the same order as in StreamThroughPlugIn.
				if (CurrentGridItem.PageItem.Type == PageItemType.Article)
				{
					if (PlugIn != null)
					{
						result = PlugIn.OnRenderArticle( result, this );
					}

	                IRenderingPipelineExtender pipelineExtender = PipelineExtender;
	                if (pipelineExtender != null)
	                {
	                    result = pipelineExtender.OnRenderItem(result, "OnRenderArticle", this);
	                }
				}
				else if (CurrentGridItem.PageItem.Type == PageItemType.Database)
				{
					if (PlugIn != null)
					{
						result = PlugIn.OnRenderDatabase( result, this );
					}

	                IRenderingPipelineExtender pipelineExtender = PipelineExtender;
	                if (pipelineExtender != null)
	                {
	                    result = pipelineExtender.OnRenderItem(result, "OnRenderDatabase", this);
	                }
				}
			}

			return result;
		}

        protected override GridTemplate.GridTemplateType GridType
        {
            get { return GridTemplate.GridTemplateType.Toc; }
        }
    }
	#endregion
}
