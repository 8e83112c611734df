/*
 * Renders a grid of web articles. FillFromParameters must run before PrepareRendering because it
 * supplies the item template name, filter and sort. PrepareRendering builds a SQL query over the
 * page item table for the engine's versioning version and loads the matching items. It keeps only
 * active article items and gives each one the shared item template plus its style values.
 * FormatGridItem then turns the current grid item into text through its template, data macros, an
 * optional plug-in and an optional pipeline extender.
 */
using System;

using NorvoFen.PlugInConnector;

using RuntimeBase = NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids {
    /// <summary>
    /// Rendert das angegebene Grid-Template.
    /// </summary>
    public class RenderWebArticleOverviewGrid : RenderGrid {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="dispatcher"></param>
        /// <param name="context"></param>
        public RenderWebArticleOverviewGrid(RenderDispatcher dispatcher, RenderingContext context)
            : base(dispatcher, context) {
        }

        /// <summary>
        /// The base class reads its parameters first. Of the three read here, only item-template is
        /// required: a null or empty value raises a RenderException, while filter and sort may stay
        /// empty.
        /// </summary>
        public override void FillFromParameters(RuntimeBase.Code.Collections.StringStringDictionary parameters) {
            base.FillFromParameters(parameters);
            _itemTemplateName = parameters["item-template"];
            _filter = parameters["filter"];
            _sort = parameters["sort"];

            #region Check parameters

            // Check parameters
            if (string.IsNullOrEmpty(_itemTemplateName)) {
                throw new RenderException(Page, Resources.Str_RenderWebArticleOverviewGrid_ValueForArticleoverviewTemplateItemtemplate);
            }
            #endregion
        }

        #region Members
        private string _filter;
        private string _sort;
        private string _itemTemplateName;
        private ItemTemplate _itemTemplate;
        #endregion

        protected override void PrepareRendering() {
            base.PrepareRendering();

            // The template is looked up once per rendering, and every article item added below
            // shares this one instance.
            _itemTemplate = this.TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.WebArticleOverview);

            // The grid size limits the query. For example, 3 rows and 4 columns give TOP 12, while
            // a zero in either gives a product of 0 and an unlimited query.
            string sql_query = this.getSqlString(_filter, _sort, Rows * Cols);

            // When rendering the current version, the last release of each item is fetched; any
            // other version fetches only published items. Both cases restrict to active pages.
            WebPageItemCollection bis = WebProject.PageItemManager.GetItemsBySql(
                                                sql_query,
                                                PageRetrieveActiveMode.OnlyActive,
                                                this.Engine.VersioningVersion == VersioningVersion.CurrentVersion ?
                                                PageItemRetrieveReleaseMode.OnlyLast : PageItemRetrieveReleaseMode.OnlyPublished
                                            );
            // The list is cleared first so that preparing again replaces the items rather than
            // appending to them.
            this.Items.Clear();
            if (bis != null) {
                foreach (WebPageItem bi in bis) {
                    // Each returned item is checked again against the engine's release kind before
                    // it is used.
                    if (WebProject.PageItemManager.IsItemActive(bi, this.Engine.PageItemsGetReleaseKind)) {
                        WebArticle a = bi as WebArticle;
                        RenderGridItemValues istack = GetPageItemMacros(bi);

                        // Only article items are added, so every entry in Items carries the item
                        // template.
                        if (istack.PageItem.Type == PageItemType.WebArticle) {
                            istack.ItemTemplate = _itemTemplate;

                            // Für diesen Artikel alle Stilmakros bearbeiten
                            RuntimeBase.Code.Collections.StringObjectDictionary styles = Page.Styles.ApplyStyleFormat(a);
                            if (styles != null) {
                                // A style value replaces any macro value with the same key.
                                foreach (string key in styles.Keys) {
                                    istack.Values[key] = styles[key];
                                }
                            }
                            this.Items.Add(istack);
                        }
                    }
                }
            }
            return;
        }

        protected override string FormatGridItem() {
            string txt = string.Empty;

            // An empty string results when there is no current item, when it is not an article, or
            // when it has no template.
            if (CurrentGridItem != null && CurrentGridItem.PageItem.Type == PageItemType.WebArticle && CurrentGridItem.ItemTemplate != null) {
                txt = CurrentGridItem.ItemTemplate.TextCode;
                txt = this.ProcessItemDataMacros(txt, this.Context, CurrentGridItem.ItemTemplate.EmptyItemCode);

                // The plug-in runs first and the pipeline extender second. Each one receives the
                // text produced by the step before it.
                if (this.PlugIn != null) {
                    txt = this.PlugIn.OnRenderArticle(txt, this);
                }

                IRenderingPipelineExtender ext = PipelineExtender;
                if (ext != null) {
                    txt = ext.OnRenderItem(txt, "OnRenderArticle", this);
                }
            }
            return txt;
        }

        /// <summary>
        /// The query targets the table that matches the engine's versioning version.
        /// </summary>
        private string getSqlString(string filter, string sort, int count) {
            // Konstruieren der SQL-Anweisung
            string sql = "";

            // A count of 12 yields SELECT TOP 12 * FROM that table, so no more rows are fetched
            // than the grid can show.
            if(count>0) {
                // Nur so viele Ergebnisse holen, wie im Grid zu rendern sind
                sql = string.Format("SELECT TOP {0} * \r\n" + 
                    "\t\t\t\t\tFROM [{1}] ",count,WebPageItem.GetTableNameFromVersioningVersion(this.Engine.VersioningVersion));
            } else {
                // Bei Rows/Cols=0 alle rendern (z.B. RSS)
                sql = string.Format("SELECT * \r\n" + 
                    "\t\t\t\t\tFROM [{0}] ", WebPageItem.GetTableNameFromVersioningVersion(this.Engine.VersioningVersion));
            }

            // WHERE Klausel
            if (!string.IsNullOrEmpty(filter)) {
                // The caller's filter is wrapped in parentheses, so any OR inside it cannot widen
                // the fixed Style and MetaInfo conditions.
                sql += " WHERE [Style] IS NOT NULL AND \r\n" +
                    "\t\t\t\t\t([MetaInfo] IS NULL OR \r\n" +
                    "\t\t\t\t\t[MetaInfo]='' OR \r\n" +
                    "\t\t\t\t\t[MetaInfo]='0') AND (" + filter + ")";
            } else {
                sql += " WHERE [Style] IS NOT NULL AND \r\n" +
                    "\t\t\t\t\t([MetaInfo] IS null OR \r\n" +
                    "\t\t\t\t\t[MetaInfo]='' OR [MetaInfo]='0')";
            }
            
            // Typeinschraenkung immer mit dazu. damit kein Root und so wird angezeigt
            sql += string.Format(" AND [Type]={0} ", (int)PageItemType.WebArticle  );

            // The sort text is appended unchanged after ORDER BY, so it must already be a valid
            // ordering expression.
            if (!string.IsNullOrEmpty(sort)) {
                sql += " ORDER BY " + sort;
            }

            return sql;
        }

        protected override NorvoFen.RuntimeBusinessLogic.Code.Template.Entities.GridTemplate.GridTemplateType GridType
        {
            get { return GridTemplate.GridTemplateType.WebArticleOverview; }
        }

    }
}
