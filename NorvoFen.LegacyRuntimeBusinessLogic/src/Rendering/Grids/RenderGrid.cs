/*
 * Builds the text of a table-like grid from a list of item value sets and a named grid template. A
 * derived class first calls FillFromParameters, which validates the template name, column count
 * and row count and records the call. Render then looks up the template, works out the row and
 * column counts, and walks the cells row by row. Template fragments are streamed through the
 * engine's plug-in, and the derived class formats each cell. The finished text passes through the
 * dispatcher before and after a final plug-in pass. ProcessItemDataMacros resolves #data(...)
 * macros in item text from the current item's values and from project assets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids {
    /// <summary>
    /// Renders a grid
    /// </summary>
    public abstract class RenderGrid : IRenderEnvironment {
        #region _

        /// <summary>
        /// Dispatcher of the enclosing page; Page, Engine, Log, PlugIn and the project properties
        /// are all read through it.
        /// </summary>
        private readonly RenderDispatcher _dispatcher;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly IRenderingInputOutputContexts _inputOutputContexts;
        private RenderingContext _context;
        /// <summary>
        /// Item the next formatted cell reads from. Render moves it forward after each cell and
        /// sets it to null once the items run out.
        /// </summary>
        private RenderGridItemValues _currentGridItem;
        /// <summary>
        /// Entries filled by derived classes before Render. Their count, not the number of rendered
        /// cells, decides whether the empty-grid code is used.
        /// </summary>
        private readonly List<RenderGridItemValues> _items = new List<RenderGridItemValues>();
        private string _gridTemplateName;
        /// <summary>
        /// Replaced by StoreOriginalParams with the parameters passed to FillFromParameters, plus
        /// two context keys.
        /// </summary>
        private StringStringDictionary _originalParams = new StringStringDictionary();

        protected RenderGrid(IRuntimeBusinessLogicHost host, [NotNull]RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts) {
            _host = host;
            _dispatcher = dispatcher;
            _context = context;
            _inputOutputContexts = inputOutputContexts;
        }

        #endregion

        #region Deriving Members
    
        /// <summary>
        /// Selects, together with the template name, which grid template PrepareRendering loads.
        /// ProcessItemDataMacros also checks it to decide whether article page items get
        /// dispatched.
        /// </summary>
        protected abstract GridTemplate.GridTemplateType GridType { get; }
        /// <summary>
        /// Called once per cell, with CurrentGridItem set to the item for that cell. For padding
        /// cells after the last item it is null.
        /// </summary>
        [NotNull]
        protected abstract string FormatGridItem();
        [CanBeNull]
        public RenderGridItemValues CurrentGridItem { get { return _currentGridItem; } protected set { _currentGridItem = value; } }
        /// <summary>
        /// Rendering context handed to every dispatcher that Render and DispatchResults create.
        /// </summary>
        [NotNull]
        public virtual RenderingContext Context { get { return _context; } }
        #endregion

        #region Constants and Standard Valiables
    
        protected static string StandardName { get { return Resources.Str_RenderGrid_StandardName; } }
        /// <summary>
        /// Name from the "grid-template" parameter, looked up in the template project's grid
        /// template manager.
        /// </summary>
        protected string GridTemplateName { get { return _gridTemplateName; } set { _gridTemplateName = value; } }
        /// <summary>
        /// Requested column count from the "cols" parameter. It defaults to 1 and 0 means "no
        /// limit".
        /// </summary>
        protected int Cols { get; set; }
        /// <summary>
        /// Requested row count from the "rows" parameter. It defaults to 0, which means "no limit".
        /// </summary>
        protected int Rows { get; private set; }
        /// <summary>
        /// These four private aliases write straight into the public IRenderEnvironment counters,
        /// so anyone reading this grid as an environment sees the live position while Render runs.
        /// </summary>
        private int MaxCols { get { return ColumnCount; } set { ColumnCount = value; } }
        private int MaxRows { get { return RowCount; } set { RowCount = value; } }
        private int CurrentCol { get { return CurrentColumnIndex; } set { CurrentColumnIndex = value; } }
        private int CurrentRow { get { return CurrentRowIndex; } set { CurrentRowIndex = value; } }
        /// <summary>
        /// True while an even row is being rendered (row 2, 4, ...), so derived formatting can vary
        /// alternating rows.
        /// </summary>
        protected bool Row2State { get; private set; }

        protected GridTemplate GridTemplate { get; set; }
        protected List<RenderGridItemValues> Items { get { return _items; } }
        /// <summary>
        /// Set by FillFromParameters. Render refuses to run without it, because the template name
        /// and the limits would be unset.
        /// </summary>
        private bool FillFromParametersCalled { get; set; }

        #endregion

        #region Helpers

        /// <summary>
        /// Throws when the page has no project folder, so callers never get an empty folder back.
        /// </summary>
        public WebProjectFolder ProjectFolder {
            get {
                if (EmptyHelper.IsNullOrEmpty(Dispatcher.Page.ProjectFolder)) {
                    throw new Exception(@"Project folder must be present, but is not.");
                }
                return Dispatcher.Page.ProjectFolder;
            }
        }

        public WebSettingsTemplateLink TemplateLink {
            get {
                return Dispatcher.Page.TemplateLink;
            }
        }

        protected StoreInformation StoreInformation {
            get { return Engine.StoreInformation; }
        }

        #endregion

        #region IRenderEnvironment Members

        /// <summary>
        /// 1-based index of the current item
        /// </summary>
        public int CurrentIndex {
            // Example: with 4 columns, row 2 column 3 gives (2-1)*4+3 = 7. For an empty grid all
            // counters are 0, so it yields 0.
            get { return (CurrentRowIndex - 1) * ColumnCount + CurrentColumnIndex; }
        }

        /// <summary>
        /// 1-based index of the current row
        /// </summary>
        public int CurrentRowIndex { get; private set; }

        /// <summary>
        /// 1-based index of the current column
        /// </summary>
        public int CurrentColumnIndex { get; private set; }

        /// <summary>
        /// Count of the current items measured by the list items not by the actual rendered items (rows, columns)
        /// </summary>
        public int EntriesCount { get { return _items.Count; } }

        /// <summary>
        /// Number of columns Render actually lays out, derived from Cols and the item count.
        /// </summary>
        public int ColumnCount { get; private set; }

        /// <summary>
        /// Number of rows Render actually lays out. When both limits are above 1 it is recomputed
        /// from the item count.
        /// </summary>
        public int RowCount { get; private set; }

        /// <summary>
        /// Page item of the current grid item, or null when there is no current item.
        /// </summary>
        public virtual WebPageItem CurrentPageItem {
            get {
                return _currentGridItem == null ? null : _currentGridItem.PageItem;
            }
        }
        [CanBeNull]
        public IWebParagraph CurrentParagraph { get { return _currentGridItem == null ? null : _currentGridItem.Paragraph; } }
        [CanBeNull]
        public IWebParagraphColumn CurrentParagraphColumn { get { return _currentGridItem == null ? null : _currentGridItem.ParagraphColumn; } }
        [NotNull]
        public IRuntimeBusinessLogicHost Host { get { return _host; } }

        public IRenderingInputOutputContexts InputOutputContexts {
            get { return _inputOutputContexts; }
        }

        /// <summary>
        /// The plug-in is stored on the engine, so setting it here changes it for everything else
        /// rendered by that engine too.
        /// </summary>
        public IRenderPlugIn PlugIn {
            get { return Dispatcher.Page.Engine.PlugIn; }
            set { Dispatcher.Page.Engine.PlugIn = value; }
        }

        public RenderPage Page {
            [DebuggerStepThrough]
            get { return Dispatcher.Page; }
        }

        public RenderEngine Engine {
            [DebuggerStepThrough]
            get { return Dispatcher.Page.Engine; }
        }

        public RenderDispatcher Dispatcher {
            [DebuggerStepThrough]
            get { return _dispatcher; }
        }

        public ILogTarget Log {
            [DebuggerStepThrough]
            get { return Dispatcher.Page.Log; }
        }

        public WebPage WebPage {
            [DebuggerStepThrough]
            get { return Dispatcher.Page.WebPage; }
        }

        public WebProject WebProject {
            [DebuggerStepThrough]
            get { return Dispatcher.Page.WebProject; }
        }

        public TemplateProject TemplateProject {
            [DebuggerStepThrough]
            get { return Dispatcher.Page.TemplateProject; }
        }

        #endregion

        #region Public Members

        /// <summary>
        /// The flag is set before validation, so it is already true even when one of the checks
        /// below throws.
        /// </summary>
        public virtual void FillFromParameters(StringStringDictionary parameters) {
            FillFromParametersCalled = true;

            GridTemplateName = parameters["grid-template"];
            // A missing "cols" becomes 1, so only an explicit cols of 0 together with rows 0
            // produces the single-row layout in Render.
            Cols = ConvertHelper.ToInt32(parameters["cols"], 1);
            Rows = ConvertHelper.ToInt32(parameters["rows"], 0);

            // Each error message names the template project's title so the faulty template can be
            // found.
            if (string.IsNullOrEmpty(_gridTemplateName)) {
                throw new RenderException(string.Format(Resources.Str_RenderGrid_TableTemplateIsEmpty, TemplateProject.Settings.Title));
            }
            if (Cols < 0) {
                throw new RenderException(string.Format(Resources.Str_RenderGrid_ColumnValueIsInvalid, TemplateProject.Settings.Title));
            }
            if (Rows < 0) {
                throw new RenderException(string.Format(Resources.Str_RenderGrid_RowValueIsInvalid, TemplateProject.Settings.Title));
            }

            // Runs only after all three checks pass.
            StoreOriginalParams(parameters);
        }

        /// <summary>
        /// Hook for derived grids to wrap the final grid text. The base version returns the text
        /// unchanged.
        /// </summary>
        protected virtual string DecorateGridForInlineEditing(string text) { return text; }
   
        /// <summary>
        /// Produces the final grid text: empty-grid code when there are no entries, otherwise start
        /// code, rows of cells and end code. The result goes through decoration, dispatch, plug-in
        /// and dispatch again.
        /// </summary>
        [NotNull]
        public virtual string Render() {
            #region Prolog

            #region Make sure we tested for all abstract members
            // Guards against derived classes that skipped FillFromParameters, which would leave
            // the template name and limits unset.
            if(!FillFromParametersCalled) {
                // Derived class must call 'RenderGrid.FillFromParameters()'.
                throw new Exception("Forgotten to call 'FillFromParameters'.");
            }
            #endregion

            // Loads GridTemplate, which every fragment below is read from.
            PrepareRendering();

            #endregion

            // Audit empty grid
            if (Items.Count <= 0) {
                // Zeroes the environment counters so CurrentIndex and the row and column values
                // read as 0 while the empty-grid code is processed.
                MaxRows = 0;
                MaxCols = 0;
                CurrentRow = 0;
                CurrentCol = 0;
                // Dispatching both before and after the plug-in means text the plug-in adds also
                // passes through the dispatcher.
                return DispatchResults(StreamThroughPlugIn(DispatchResults(DecorateGridForInlineEditing(GridTemplate.EmptyGridCode))));
            }
            string startTempCode   = GridTemplate.StartCode;
            string processedInfos = string.Empty;

            // Determine maximum x and y
            if (Rows == 0 && Cols == 0) {
                // With no limits at all, every entry goes into one row. Example: 5 entries give 1
                // row of 5 columns.
                MaxRows = 1;
                MaxCols = Items.Count;
            }
            else {
                // A missing limit falls back to the entry count. Example: cols 0, rows 2 with 6
                // entries gives 6 columns, and then the rows are recomputed below as 6/6 = 1.
                MaxCols = Cols > 0 ? Cols : Items.Count;
                MaxRows = Rows > 0 ? Rows : Items.Count;
                if (MaxCols > 1 && MaxRows > 1) {
                    // RowCount and ColumnCount are the MaxRows and MaxCols just set. Only the
                    // first rows*cols entries count, so with cols 3, rows 2 and 10 entries, 6
                    // entries give 2 rows.
                    int originalRows = Math.Min(Items.Count, RowCount * ColumnCount);
                    int originalCols = ColumnCount;
                    // With both limits set, rows are recomputed as entries, at most rows times
                    // columns, divided by columns, rounded up. Example: 10 entries, cols 3, rows 5
                    // gives 10/3 = 3, plus 1 for the remainder, so 4 rows.
                    MaxRows = originalRows / originalCols;
                    if (originalRows % originalCols > 0) {
                        MaxRows += 1;
                    }
                }
            }

            #region Loop rows, then loop columns within each row

            int currentItemIndex = 0;
            // Items is known to be non-empty here, so this starts at the first entry.
            CurrentGridItem = Items.Count <= 0 ? null : Items[currentItemIndex];
            for (CurrentRow = 1; CurrentRow <= MaxRows; CurrentRow++) {
                // Odd rows use the Row1 fragments and even rows the Row2 fragments, and Row2State
                // reports which one is active.
                if (CurrentRow % 2 != 0) {
                    Row2State = false;
                    startTempCode += GridTemplate.Row1StartCode;
                }
                else {
                    Row2State = true;
                    startTempCode += GridTemplate.Row2StartCode;
                }

                for (CurrentCol = 1; CurrentCol <= MaxCols; CurrentCol++) {
                    // Checked once per cell, so a request to stop asynchronous processing is seen
                    // between cells.
                    Engine.Gui.CheckAsyncStopProcessing();

                    startTempCode += GridTemplate.ColumnStartCode;
                    // Pending template fragments are flushed through the plug-in before the cell,
                    // so the order of fragments and cells is kept. The cell text itself does not
                    // pass through the plug-in here.
                    if (!string.IsNullOrEmpty(startTempCode)) {
                        processedInfos += StreamThroughPlugIn(startTempCode); startTempCode = string.Empty;
                    }
                    // When there are more cells than entries (for example 7 entries in 3 columns
                    // gives 9 cells), the last two calls see a null CurrentGridItem.
                    processedInfos += FormatGridItem();
                    // The index stops at Items.Count, so padding cells never read past the list.
                    if (currentItemIndex < Items.Count) {
                        currentItemIndex++;
                        CurrentGridItem = currentItemIndex >= Items.Count ? null : Items[currentItemIndex];
                    }

                    // Closing column code plus a separator between columns but not after the last
                    // one. The text is kept pending until the next flush.
                    startTempCode += GridTemplate.ColumnEndCode;
                    if (CurrentCol < MaxCols) {
                        startTempCode += GridTemplate.ColumnSeparatorCode;
                    }
                }

                // Row end code matches the row's odd or even start code. A row separator is added
                // only between rows.
                if (CurrentRow % 2 != 0) {
                    startTempCode += GridTemplate.Row1EndCode;
                }
                else {
                    startTempCode += GridTemplate.Row2EndCode;
                }

                if (CurrentRow < MaxRows) {
                    startTempCode += GridTemplate.RowSeparatorCode;
                }
                if (!string.IsNullOrEmpty(startTempCode)) {
                    processedInfos += StreamThroughPlugIn(startTempCode); startTempCode = string.Empty;
                }
            }
            #endregion

            #region Epilog
            // End code joins any unflushed fragments and gets one last plug-in pass.
            startTempCode += GridTemplate.EndCode;
            if (!string.IsNullOrEmpty(startTempCode)) {
                processedInfos += StreamThroughPlugIn(startTempCode);
            }

            if (Items.Count <= 0) {
                return DispatchResults(StreamThroughPlugIn(DispatchResults(DecorateGridForInlineEditing(GridTemplate.EmptyGridCode))));
            }
            #endregion

            // When the template fragments and cells all came out empty, a warning names the
            // template and project, and the empty-grid code is rendered instead.
            if (string.IsNullOrEmpty(processedInfos)) {
                if (Log != null) {
                    Log.LogWarning(string.Format(Resources.Str_RenderGrid_CannotCreateGridTemplateTemplate, _gridTemplateName, TemplateProject.Settings.Title));
                }
                return DispatchResults(StreamThroughPlugIn(DispatchResults(DecorateGridForInlineEditing(GridTemplate.EmptyGridCode))));
            }
            // Same decorate, dispatch, plug-in, dispatch chain as the empty case, applied to the
            // collected grid text.
            return DispatchResults(StreamThroughPlugIn(DispatchResults(DecorateGridForInlineEditing(processedInfos))));
        }

        /// <summary>
        /// Loads the grid template for the current name and GridType. A missing template is an
        /// error, except for RenderDatabaseGrid, where GridTemplate is then left null.
        /// </summary>
        protected virtual void PrepareRendering() {
            #region Retrieve grid template and check it
            GridTemplate gt = TemplateProject.GridTemplateManager.GetGridTemplateByName(_gridTemplateName, GridType);
            if (gt == null && (!(this is RenderDatabaseGrid))) {
                throw new RenderException(string.Format(Resources.Str_RenderGrid_TemplateWithNameTypeNotFound, _gridTemplateName, GridType));
            }
            GridTemplate = gt;
            #endregion
        }

        #endregion

        #region Internal members

        /// <summary>
        /// Without a plug-in the text is returned unchanged. Otherwise the plug-in gets the text
        /// and this grid as its environment.
        /// </summary>
        private string StreamThroughPlugIn(string text) {
            string result = text;
            if (PlugIn != null) {
                result = PlugIn.OnRenderGrid(result, this);
            }
            return result;
        }
        /// <summary>
        /// The dispatcher constructor rewrites text through its ref argument. The created object is
        /// not kept, only the rewritten text is.
        /// </summary>
        private string DispatchResults(string text) {
            // dispatch results
            new RenderDispatcher(Host, Dispatcher, Context, InputOutputContexts, ref text);
            return text;
        }

        #endregion
    
        #region Supporting methods

        /// <summary>
        /// Adds the current context's menu level and menu page ID under "Context.MenuLevel" and
        /// "Context.MenuPageID" to the stored parameters.
        /// </summary>
        protected void StoreOriginalParams(StringStringDictionary parameters) {
            _originalParams = parameters;
            _originalParams["Context.MenuLevel"] = Convert.ToString(_context.MenuLevel);
            _originalParams["Context.MenuPageID"] = Convert.ToString(_context.MenuPageID);
        }

        /// <summary>
        /// Builds the macro values for a page entry. MenuItemPageID is set so the target and
        /// nofollow lookups in OnNeedItemMacroInformation can load the page again.
        /// </summary>
        protected static RenderGridItemValues GetPageMacros([NotNull]WebPage page) {
            var result = new RenderGridItemValues {MenuItemPageID = page.ID};
            result.Values["id"] = Convert.ToString(page.ID);
            result.Values["oid"] = page.ObjectID;
            result.Values["name"] = page.Name;
            // An empty title falls back to the page name.
            result.Values["title"] = string.IsNullOrEmpty(page.Title) ? page.Name : page.Title;
            result.Values["url"] = WebHelper.BuildObjectIDString(page);
            result.Values["description"] = page.Description;
            // Dates are formatted with the current UI culture, so the text depends on the user's
            // interface language.
            result.Values["_date_created"] = page.CreateDate.ToString(CultureInfo.CurrentUICulture);
            result.Values["_date_changed"] = page.ModifyDate.ToString(CultureInfo.CurrentUICulture);
            result.Values["_creator"] = page.CreatorName;
            result.Values["_last_editor"] = page.LastEditorName;
            return result;
        }

        /// <summary>
        /// Builds the macro values for a page item. PageItem is set, which later decides how
        /// ProcessItemDataMacros dispatches the text.
        /// </summary>
        protected static RenderGridItemValues GetPageItemMacros([NotNull]WebPageItem pageItem) {
            var result = new RenderGridItemValues {PageItem = pageItem};
            result.Values["id"] = pageItem.ID;
            result.Values["oid"] = pageItem.ObjectID;
            result.Values["name"] = pageItem.Name;
            result.Values["name_align"] = pageItem.NameAlign;
            result.Values["name_level"] = pageItem.NameLevel;
            result.Values["_date_created"] = pageItem.CreateDate.ToString(CultureInfo.CurrentUICulture);
            result.Values["_date_changed"] = pageItem.ModifyDate.ToString(CultureInfo.CurrentUICulture);
            result.Values["_creator"] = pageItem.CreatorName;
            result.Values["_last_editor"] = pageItem.LastEditorName;
            result.Values["url"] = WebHelper.BuildObjectIDString(pageItem);
            return result;
        }

        /// <summary>
        /// Replaces every #data(name) or #data(name, parameter) macro with a value from
        /// CurrentGridItem, which must not be null. If every macro found comes out empty, the whole
        /// text is replaced by emptyText. The result is then run through the dispatcher, depending
        /// on the item kind.
        /// </summary>
        [NotNull]
        protected string ProcessItemDataMacros(string text, RenderingContext context, string emptyText) {
            if (text.Contains("#data(")) {
                // Once any macro uses the "he" parameter, this match and all later matches in the
                // same text are HTML-encoded.
                bool he = false;
                // Stays true only if every matched macro resolved to an empty value.
                bool macroHadNoResult = true;

                // The name runs up to a comma or closing parenthesis. An optional word after a
                // comma is the parameter, and optional single quotes may surround the contents.
                var regEx = new Regex(@"#data\(\s*'?([^\),]+)(?:,\s*(\w+)\s*)?'?\s*\)");
                MatchCollection matches = regEx.Matches(text);
                // Image sizes are cached per macro name for this call, so width and height of the
                // same image need one asset lookup.
                var tmpSize = new StringStringDictionary();
                foreach (Match m in matches) {
                    List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(m);
                    string name = groups[1].Value;
                    // Base value is the current item's entry for the macro name. The parameter
                    // handling below may replace it.
                    string value = Convert.ToString(CollectionHelper.GetDictionaryString(CurrentGridItem.Values, name));
                    bool hasParameter = false;
                    // Additional macro detection
                    if (groups.Count > 2) {
                        hasParameter = true;
                        string parameter = groups[2].Value;
                        // image_width and image_height are aliases for width and height.
                        if (parameter == "image_width") {
                            parameter = "width";
                        }
                        if (parameter == "image_height") {
                            parameter = "height";
                        }

                        if (parameter == "height" || parameter == "width") {
                            // The asset is looked up only when neither dimension is cached yet for
                            // this name.
                            if (string.IsNullOrEmpty(CollectionHelper.GetDictionaryString(tmpSize, name + ",height"))
                                &&
                                string.IsNullOrEmpty(CollectionHelper.GetDictionaryString(tmpSize, name + ",width"))) {
                                string objectID;
                                ObjectType ot = WebHelper.DetectObjectType(value, out objectID);
                                // Size macros accept only image references or values whose type
                                // cannot be detected. Any other object type throws.
                                if (ot != ObjectType.Image && ot != ObjectType.Unknown) {
                                    throw new Exception(string.Format(@"Unexpected object type '{0}'.", ot));
                                }

                                if (!string.IsNullOrEmpty(objectID)) {
                                    WebImageAsset wia = WebProject.AssetManager.GetImageAssetByObjectID(objectID);
                                    // A missing image asset gives Size.Empty, so both dimensions
                                    // are stored as "0". Without an object ID nothing is cached.
                                    Size s = wia == null ? Size.Empty : wia.GetImageSizeInPixel(ImageFileVersion.ContentCopy);
                                    tmpSize[name + @",height"] = Convert.ToString(s.Height);
                                    tmpSize[name + @",width"] = Convert.ToString(s.Width);
                                }
                            }

                            // The value becomes the cached dimension, replacing the object
                            // reference that was looked up.
                            if (parameter == "height") {
                                value = CollectionHelper.GetDictionaryString(tmpSize, name + ",height");
                            }
                            else if (parameter == "width") {
                                value = CollectionHelper.GetDictionaryString(tmpSize, name + ",width");
                            }
                        }
                        else if (parameter == "name" || parameter == "description") {
                            ObjectType ot;
                            string objectID;
                            ot = WebHelper.DetectObjectType(value, out objectID);
                            if (!string.IsNullOrEmpty(objectID)) {
                                WebAsset a;
                                // Only form, file and image assets have a name or description
                                // here. Any other detected type with an object ID throws.
                                switch (ot) {
                                    case ObjectType.Form:
                                        a = WebProject.AssetManager.GetFormAssetByObjectID(objectID);
                                        break;
                                    case ObjectType.File:
                                        a = WebProject.AssetManager.GetFileAssetByObjectID(objectID);
                                        break;
                                    case ObjectType.Image:
                                        a = WebProject.AssetManager.GetImageAssetByObjectID(objectID);
                                        break;
                                    default:
                                        throw new Exception(string.Format(@"Unknown or unexpected asset object type '{0}' for value '{1}'.", ot, value));
                                }
                                if (a != null) {
                                    switch (parameter) {
                                        case "name":
                                            value = a.Name;
                                            break;
                                        case "description":
                                            WebPageItem wpi = context.CurrentPageItem;
                                            // The description is resolved against the project
                                            // folder of the context's current page item, or this
                                            // grid's project folder when the context has none.
                                            value = a.GetDynamicDescription(wpi == null ? ProjectFolder : wpi.Page.ProjectFolder);
                                            break;
                                    }
                                }
                            }
                        }
                        else if (parameter == "target" || parameter == "nofollow") {
                            // Was defined in 'OnNeedItemMacroInformation'
                        }
                        else if (parameter == "he") {
                            // No value change here. The flag only triggers HTML encoding further
                            // down.
                            he = true;
                        }
                        else if (ConvertHelper.IsInteger(parameter)) {
                            int i = ConvertHelper.ToInt32(parameter);
                            // A zero or negative length is logged as a warning and leaves the
                            // value untouched.
                            if (i <= 0) {
                                Log.LogWarning(string.Format(Resources.Str_RenderGrid_InvalidParameterForDataMacro, name, parameter));
                            }
                            // Truncates to the given number of characters. Example: #data(title,
                            // 20) on a 35-character title keeps the first 20.
                            if (i > 0 && value.Length > i) {
                                value = value.Substring(0, i);
                            }
                        }
                        else {
                            // Nothing found;
                            hasParameter = false;
                            // An unrecognised parameter makes the whole inner text the name.
                            // Example: "#data(foo, bar)" loses its trailing ")" and the "#data("
                            // prefix, giving "foo, bar", which goes to the hook with an empty
                            // parameter.
                            string tag = m.Value;
                            tag = tag.Trim();
                            tag = tag.Trim(new[] {'(', ')'});
                            tag = tag.Substring(@"#data(".Length);
                            tag = tag.Trim();
                            name = tag;
                            parameter = string.Empty;
                        }
                        // Allow derived classes to request specific information about macros
                        if (hasParameter) {
                            // For recognised parameters the hook starts from an empty value and
                            // replaces the computed one only if it returns true. This is how
                            // target and nofollow get their values.
                            string data = string.Empty;
                            if (OnNeedItemMacroInformation(ref data, name, parameter)) {
                                value = data;
                            }
                        }
                    }

                    // Without a parameter the hook receives the current value and may override it.
                    if (!hasParameter) {
                        string data = value;
                        if (OnNeedItemMacroInformation(ref data, name, string.Empty)) {
                            value = data;
                        }
                    }

                    // A single non-empty value is enough to keep the text instead of switching to
                    // emptyText.
                    if (!string.IsNullOrEmpty(value)) {
                        macroHadNoResult = false;
                    }
                    if (he) {
                        value = PathHelper.HtmlEncode(value);
                    }
                    // Replaces every occurrence of this exact macro text, so repeated identical
                    // macros are all filled in by their first match.
                    text = text.Replace(m.Value, value);
                }
                // A "#data(" that matches no complete macro never triggers the emptyText
                // replacement.
                if (matches.Count <= 0) {
                    macroHadNoResult = false;
                }

                if (macroHadNoResult) {
                    text = emptyText;
                }
            }
            #region Process macros in 'text'
            {
                // Page items are dispatched only when they are articles in an Area grid, with the
                // context's current page item set to this entry. Other page items come back
                // without dispatch.
                if (CurrentGridItem.PageItem != null) {
                    if (CurrentGridItem.PageItem.Type == PageItemType.Article
                        && GridType == GridTemplate.GridTemplateType.Area) {
                        RenderingContext ctx = context;
                        ctx.CurrentPageItem = _currentGridItem.PageItem;
                        new RenderDispatcher(Host, Dispatcher, ctx, InputOutputContexts, ref text);
                    }
                }
                else {
                    // Entries without a page item, such as pages, are always dispatched with the
                    // caller's context.
                    new RenderDispatcher(Host, Dispatcher, context, InputOutputContexts, ref text);
                }
                #endregion

                // Logs an information line for each formatted entry that has a non-empty "name"
                // value.
                if (Log != null && !string.IsNullOrEmpty(Convert.ToString(CurrentGridItem.Values["name"]))) {
                    Log.Log(LogLevel.Information, string.Format(Resources.Str_RenderGrid_PageElement, CurrentGridItem.Values["name"]));
                }
                return text;
            }
        }

#pragma warning disable 665
        /// <summary>
        /// Hook for macro values a derived grid can supply. Returning true replaces the macro value
        /// with value. The base version handles only "target" and "nofollow", which read the page
        /// stored in MenuItemPageID without using the cache.
        /// </summary>
        protected virtual bool OnNeedItemMacroInformation(ref string value, string name, string parameter) {
            if (parameter == "target") {
                WebPage page = WebProject.PageManager.GetPageByID(CurrentGridItem.MenuItemPageID, DataCacheUsage.No);
                // Target is given only when the page has a target URL. Otherwise it is empty.
                value = string.IsNullOrEmpty(page.TargetUrl) ? string.Empty : page.TargetTarget;
                return true;
            }
            if (parameter == "nofollow") {
                WebPage page = WebProject.PageManager.GetPageByID(CurrentGridItem.MenuItemPageID, DataCacheUsage.No);
                // Gives "nofollow" only when the page has a target URL and is marked no-follow.
                value = string.IsNullOrEmpty(page.TargetUrl) ? string.Empty : (page.TargetNoFollow ? "nofollow" : string.Empty);
                return true;
            }
            // Any other parameter leaves value unchanged and tells the caller to keep its own
            // value.
            return false;
        }
#pragma warning restore 665
        #endregion
    }
}
