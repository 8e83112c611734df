/*
 * Renders a database page item as a grid. PrepareRendering loads the database item templates and
 * turns the records into grid items, FormatGridItem renders one such item at a time, and Render
 * wraps the finished grid text in a style template. When the configured row template cannot be
 * found, the grid falls back to the StandardName templates and emits a header item plus one cell
 * per visible field of each record; otherwise each record becomes one item carrying all its
 * formatted values. The template names come from FillFromParameters, so that must run before
 * PrepareRendering.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids
{
    public class RenderDatabaseGrid : RenderGrid
    {
        #region ** fields

        private readonly WebDatabase _database;
        /// <summary>
        /// Name of the wrapper template; replaced by StandardName in PrepareRendering when that
        /// template cannot be loaded.
        /// </summary>
        private string _styleItemTemplateName;
        /// <summary>
        /// Sub-name passed to the template lookup to select the wrapper part; Render also stores
        /// the rendered grid text under this same key.
        /// </summary>
        private readonly string _styleItemName;
        private string _itemTemplateName;
        private string _itemTemplateNameRow2;
        private Template.Entities.ItemTemplate _styleItemTemplate;
        private Template.Entities.ItemTemplate _itemTemplate;
        private Template.Entities.ItemTemplate _itemTemplateRow2;
        /// <summary>
        /// The header, link and image templates are loaded only in the standard fallback and stay
        /// null otherwise.
        /// </summary>
        private Template.Entities.ItemTemplate _itemTemplateHeader;
        private Template.Entities.ItemTemplate _itemTemplateUrl;
        private Template.Entities.ItemTemplate _itemTemplateImage;

        /// <summary>
        /// Column titles keyed "title0", "title1" and so on, filled in PrepareRendering and looked
        /// up by formatGridHeader.
        /// </summary>
        private readonly RuntimeBase.Code.Collections.StringStringDictionary _gridHeaders =
            new RuntimeBase.Code.Collections.StringStringDictionary();

        #endregion

        public RenderDatabaseGrid(RenderDispatcher dispatcher, RenderingContext context, WebDatabase database) :
            base(dispatcher, context)
        {
            _database = database;
            _styleItemName = "_database";
        }

        /// <summary>
        /// A single grid-template parameter names both the wrapper and the row templates. The
        /// emptiness check comes after the row-2 name is built, so an empty or missing value still
        /// throws.
        /// </summary>
        public override void FillFromParameters(RuntimeBase.Code.Collections.StringStringDictionary parameters)
        {
            base.FillFromParameters(parameters);

            _itemTemplateName = parameters["grid-template"];
            _styleItemTemplateName = parameters["grid-template"];
            // Example: grid-template "list" gives the alternate row template name "list,row2".
            _itemTemplateNameRow2 = _itemTemplateName + ",row2"; // for row 2 alternative

            if (string.IsNullOrEmpty(_itemTemplateName))
            {
                throw new RenderException(Page, Resources.Str_RenderDatabaseGrid_MissingValueForDatabaseTemplateGridtemplate);
            }
        }

        /// <summary>
        /// Renders the grid through the base class, then renders the wrapper template with a single
        /// item whose values are the page item macros of the database plus the grid text under
        /// "_database". Items is emptied so this wrapper item is the only one, and CurrentGridItem
        /// is pointed at it so ProcessItemDataMacros reads its values.
        /// </summary>
        public override string Render()
        {
            // Interrupt possible when progress screen active
            // [Interrupt if bulding was cancelled]
            Engine.Gui.CheckAsyncStopProcessing();

            string textCode = base.Render();
            // _styleItemTemplate is assigned only in PrepareRendering and is null until then, so
            // that method must have run before this line.
            string startCode = _styleItemTemplate.TextCode;

            // remove all items in list
            Items.Clear();

            // get the grid selfs items
            RenderGridItemValues outValues = GetPageItemMacros(_database);

            outValues.Values["_database"] = textCode;

            Items.Add(outValues);
            CurrentGridItem = Items[0];

            return ProcessItemDataMacros(startCode, Context, string.Empty);
        }

        public override WebPageItem CurrentPageItem
        {
            get { return _database; }
        }

        /// <summary>
        /// Loads all templates and fills Items; what ends up in Items depends on whether the
        /// configured row template exists.
        /// </summary>
        protected override void PrepareRendering()
        {
            base.PrepareRendering();

            _styleItemTemplate =
                TemplateProject.ItemTemplateManager.GetItemTemplate(_styleItemTemplateName,
                                                                    ItemTemplateType.Database,
                                                                    _styleItemName);
            _itemTemplate =
                TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.Database);
            _itemTemplateRow2 =
                TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateNameRow2,
                                                                    ItemTemplateType.Database);

            // CREATE HEADERS

            Webbing.PageItems.WebDatabaseStyle dbStyle = _database.SelfLoadStyle();

            // k counts every field definition, GUI-only ones included, so header keys can skip
            // numbers: fields A, B (GUI-only), C give title0 = A and title2 = C, with no title1.
            int k = 0;
            foreach (
                Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase fieldDefinition in
                    dbStyle.FieldDefinitions)
            {
                if (!fieldDefinition.IsForGuiOnly)
                {
                    string nk = string.Format("title{0}", k);
                    _gridHeaders[nk] = fieldDefinition.Name;

                    // Without a custom row template the standard grid gets one header item per
                    // visible field, added before any record items.
                    if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_itemTemplate))
                    {
                        var outValues = new RenderGridItemValues();
                        outValues.Values["value"] = fieldDefinition.Name;
                        outValues.Values["title"] = fieldDefinition.Name;
                        outValues.IsDatabaseHeader = true;
                        Items.Add(outValues);
                    }
                }

                k++;
            }

            // Fallback: the grid and row templates are replaced by the StandardName ones, and the
            // header, link and image templates are found by appending "_header", "_url" and
            // "_image" to that name.
            if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_itemTemplate))
            {
                // load standard grid
                GridTemplateName = StandardName;
                GridTemplate =
                    TemplateProject.GridTemplateManager.GetGridTemplateByName(GridTemplateName,
                                                                              GridType);

                // load standard ItemTemplates
                _itemTemplateName = StandardName;

                _itemTemplate =
                    TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName,
                                                                        ItemTemplateType.Database);
                _itemTemplateHeader =
                    TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName + "_header",
                                                                        ItemTemplateType.Database);
                _itemTemplateUrl =
                    TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName + "_url",
                                                                        ItemTemplateType.Database);
                _itemTemplateImage =
                    TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName + "_image",
                                                                        ItemTemplateType.Database);

                // One column per visible field, so each record fills exactly one row of cells;
                // with two visible fields and three records, Items holds 2 header items followed
                // by 6 cell items.
                Cols = 0;

                foreach (
                    Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase fieldDefinition in
                        dbStyle.FieldDefinitions)
                {
                    if (!fieldDefinition.IsForGuiOnly)
                    {
                        Cols += 1;
                    }

                    k++;
                }

                // not all templates exist, logging warnings 
                if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_itemTemplate))
                {
                    // ReSharper disable PossibleNullReferenceException
                    Log.LogWarning(Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseelementsWasNotFound);
                    // ReSharper restore PossibleNullReferenceException
                }
                if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_itemTemplateHeader))
                {
                    // ReSharper disable PossibleNullReferenceException
                    Log.LogWarning(Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseColumnheadersWasNotFound);
                    // ReSharper restore PossibleNullReferenceException
                }
                if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_itemTemplateUrl))
                {
                    Log.LogWarning(Resources.Str_RenderDatabaseGrid_StandardTemplateForLinkDatabaseelementsWasNotFound);
                }
                if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_itemTemplateImage))
                {
                    Log.LogWarning(Resources.Str_RenderDatabaseGrid_StandardTemplateForImageDatabaseelementsWasNotFound);
                }
            }
            else
            {
                // A custom row template keeps the configured grid; only the #data(...) macros in
                // its start code are replaced, and any items already present are discarded so that
                // only the record items added below remain.
                GridTemplate.StartCode = formatGridHeader(GridTemplate.StartCode);
                Items.Clear();
            }

            // The wrapper template falls back to StandardName on its own, regardless of which
            // branch was taken for the row template.
            if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_styleItemTemplate))
            {
                _styleItemTemplateName = StandardName;
                _styleItemTemplate =
                    TemplateProject.ItemTemplateManager.GetItemTemplate(_styleItemTemplateName,
                                                                        ItemTemplateType.Database,
                                                                        _styleItemName);

                if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_styleItemTemplate))
                {
                    Log.LogWarning(Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseWasNotFound);
                }
            }

            // FILL ITEMS

            if (_database.Items != null)
            {
                // Each record's field values are formatted through the page styles before they are
                // stored in grid items.
                foreach (Webbing.PageItems.WebDatabaseItem databaseItem in _database.Items)
                {
                    RuntimeBase.Code.Collections.StringObjectDictionary hashtable =
                        Page.Styles.ApplyStyleFormat(databaseItem);
                    // This comparison detects the fallback set above, and it is also true when
                    // grid-template itself is StandardName. Standard mode emits one cell item per
                    // visible field, while custom mode emits one item per record holding every
                    // formatted value.
                    if (_itemTemplateName == StandardName)
                    {
                        foreach (
                            Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase fieldDefinition in
                                dbStyle.FieldDefinitions)
                        {
                            if (!fieldDefinition.IsForGuiOnly)
                            {
                                // Link and image cells are flagged by field type so FormatGridItem
                                // can choose the matching template for them.
                                var outValues =
                                    new RenderGridItemValues
                                        {
                                            IsDatabaseUrl =
                                                (fieldDefinition.FieldType ==
                                                 Webbing.Styles.FieldDefinitions.StyleFieldType.UrlSelect),
                                            IsDatabaseImage =
                                                (fieldDefinition.FieldType ==
                                                 Webbing.Styles.FieldDefinitions.StyleFieldType.ImageSelect),
                                            IsForGuiOnly = fieldDefinition.IsForGuiOnly,
                                            IsDatabaseHeader = false,
                                            DatabaseItem= databaseItem
                                        };
                                // Each cell exposes its formatted value under the single key
                                // "value", looked up by the field's name in the formatted record.
                                outValues.Values["value"] = hashtable[fieldDefinition.Name];
                                Items.Add(outValues);
                            }
                        }
                    }
                    else
                    {
                        var outValues = new RenderGridItemValues
                                            {
                                                DatabaseItem = databaseItem,
                                                IsDatabaseHeader = false,
                                                IsDatabaseUrl = false,
                                                IsDatabaseImage = false,
                                                IsForGuiOnly = false,
                                                Values = hashtable
                                            };
                        Items.Add(outValues);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a template for the current item in this order: header, link, image, then the row
        /// template, where the row-2 template is used when it exists and Row2State is set. If a
        /// header, link or image template is missing, a warning is logged and the template text
        /// stays null. Returns null when there is no current item.
        /// </summary>
        protected override string FormatGridItem()
        {
            string textCode = null;

            if (CurrentGridItem != null)
            {
                string emptyHtmlCode = null;
                if (CurrentGridItem.IsDatabaseHeader)
                {
                    if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_itemTemplateHeader))
                    {
                        Log.LogWarning(Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseColumnheadersWasNotFound);
                    }
                    else
                    {
                        emptyHtmlCode = _itemTemplateHeader.EmptyItemCode;
                        textCode = _itemTemplateHeader.TextCode;
                    }
                }
                else if (CurrentGridItem.IsDatabaseUrl)
                {
                    if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_itemTemplateUrl))
                    {
                        Log.LogWarning(Resources.Str_RenderDatabaseGrid_StandardTemplateForLinkDatabaseelementsWasNotFound);
                    }
                    else
                    {
                        emptyHtmlCode = _itemTemplateUrl.EmptyItemCode;
                        textCode = _itemTemplateUrl.TextCode;
                    }
                }
                else if (CurrentGridItem.IsDatabaseImage)
                {
                    if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_itemTemplateImage))
                    {
                        Log.LogWarning(Resources.Str_RenderDatabaseGrid_StandardTemplateForImageDatabaseelementsWasNotFound);
                    }
                    else
                    {
                        emptyHtmlCode = _itemTemplateImage.EmptyItemCode;
                        textCode = _itemTemplateImage.TextCode;
                    }
                }
                else if (RuntimeBase.Code.Model.DBObjectBase.IsNullOrEmpty(_itemTemplateRow2))
                {
                    emptyHtmlCode = _itemTemplate.EmptyItemCode;
                    textCode = _itemTemplate.TextCode;
                }
                else
                {
                    if (Row2State)
                    {
                        emptyHtmlCode = _itemTemplateRow2.EmptyItemCode;
                        textCode = _itemTemplateRow2.TextCode;
                    }
                    else
                    {
                        emptyHtmlCode = _itemTemplate.EmptyItemCode;
                        textCode = _itemTemplate.TextCode;
                    }
                }

                // The template text is expanded with the item's data and the empty-item code, then
                // passed by ref to a RenderDispatcher so it can be rewritten in place. After the
                // plug-in hook and the pipeline extender have run, it goes through the dispatcher
                // a second time so that macros produced by the plug-ins are expanded as well.
                textCode = ProcessItemDataMacros(textCode, Context, emptyHtmlCode);
                // rerun the dispatcher with the additional stuff
                var dispatcher1 = new RenderDispatcher(Dispatcher, Context, ref textCode);

                // Execute PlugIn Code
                if (PlugIn != null)
                {
                    textCode = PlugIn.OnRenderDatabaseItem(textCode, this);
                }

                // The extender is given the hook name "OnRenderDatabaseItem", the same name as the
                // plug-in method called just before.
                PlugInConnector.IRenderingPipelineExtender renderingPipelineExtender = PipelineExtender;
                if (renderingPipelineExtender != null)
                {
                    textCode = renderingPipelineExtender.OnRenderItem(textCode, "OnRenderDatabaseItem", this);
                }

                // rerun the dispatcher with the databaseitem plugins output
                var dispatcher2 = new RenderDispatcher(Dispatcher, Context, ref textCode);
            }

            return textCode;
        }

        /// <summary>
        /// Answers the "target" parameter of an item macro from the current item's value stored at
        /// name + "_target"; for example, name "link" reads "link_target". Convert.ToString turns a
        /// null value into an empty string. Returning true marks the macro as handled, and any
        /// other parameter is passed on to the base class.
        /// </summary>
        protected override bool OnNeedItemMacroInformation(ref string value, string name, string parameter)
        {
            if (parameter == "target")
            {
                value = Convert.ToString(CurrentGridItem.Values[name + "_target"]);
                return true;
            }

            return base.OnNeedItemMacroInformation(ref value, name, parameter);
        }

        /// <summary>
        /// Replaces each #data(...) macro in the grid start code. The captured argument is
        /// lowercased, so #data(Name) and #data(name) both give the database name. Any other
        /// argument, such as #data(title0), logs a warning and is replaced by the header title
        /// stored under that key in PrepareRendering. Replace swaps every occurrence of the matched
        /// text at once.
        /// </summary>
        private string formatGridHeader(string startCode)
        {
            var reg = new Regex(@"#data\(\s*'?([^\)]+)'?\s*\)");
            MatchCollection matches = reg.Matches(startCode);

            foreach (Match match in matches)
            {
                List<Group> groups = RuntimeBase.Code.Sys.ProducerStringHelper.GetEffectiveMatchGroups(match);
                string gv = groups[1].Value.ToLowerInvariant();

                string value;
                if (gv == "name")
                {
                    value = _database.Name;
                }
                else
                {
                    if (Log != null)
                    {
                        Log.LogWarning(
                            string.Format(
                                Resources.Str_RenderDatabaseGrid_UseTheDirectLiteralNameInsteadOfAMacro, gv,
                                _database.Name));
                    }

                    value = _gridHeaders[gv];
                }

                startCode = startCode.Replace(match.Value, value);
            }

            return startCode;
        }

        /// <summary>
        /// Passed to the grid template lookup, including the standard fallback in PrepareRendering,
        /// so only database grid templates are found.
        /// </summary>
        protected override Template.Entities.GridTemplate.GridTemplateType GridType
        {
            get { return Template.Entities.GridTemplate.GridTemplateType.Database; }
        }
    }
}
