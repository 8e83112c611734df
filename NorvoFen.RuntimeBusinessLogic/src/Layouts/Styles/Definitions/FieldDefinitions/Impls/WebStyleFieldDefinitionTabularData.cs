/*
 * Describes a multi-line field holding tabular data. It has three editor-visibility switches
 * stored in DynamicSettings, all showing by default. For search indexing, it flattens the table's
 * cell values into a single space-separated string through TabularDataController, looking them up
 * by the field's Name.
 */
using System;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionTabularData : WebStyleFieldDefinitionBaseMultiLine
    {
        public WebStyleFieldDefinitionTabularData(IArticleStyleLike style)
            : base(StyleFieldType.TabularData, style)
        {
        }
        
        /// <summary>
        /// This and the two following editor switches fall back to true, so each editor is visible
        /// unless explicitly turned off.
        /// </summary>
        public bool ColumnStructureEditorVisible
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["ColumnStructureEditorVisible"], true);
            }
            set { DynamicSettings["ColumnStructureEditorVisible"] = value.ToString(); }
        }
        
        public bool TableStylesEditorVisible
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["TableStylesEditorVisible"], true);
            }
            set { DynamicSettings["TableStylesEditorVisible"] = value.ToString(); }
        }
        
        public bool TableHtmlAttributesEditorVisible
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["TableHtmlAttributesEditorVisible"], true);
            }
            set { DynamicSettings["TableHtmlAttributesEditorVisible"] = value.ToString(); }
        }

        public override bool IsHtmlFieldType
        {
            get { return false; }
        }


        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get { return new StyleFieldDefinitionPropertyGridProviderTabularData(this); }
        }
        
        /// <summary>
        /// Adds nothing to the base formatting and simply forwards to it.
        /// </summary>
        public override string FormatString(object fieldValue, WebProject webProject)
        {
            return base.FormatString(fieldValue, webProject);
        }

        /// <summary>
        /// Gets the rows stored for this field's Name and returns an empty string when there are
        /// none. Otherwise it appends every cell of every row, in order, each followed by a space.
        /// For example, rows ["a","b"] and ["c","d"] give "a b c d ", with a trailing space.
        /// </summary>
        public override string ExtractIndexData(StringObjectDictionary values, WebProject project)
        {
            var rows = TabularDataController.GetTabularDataRows(values, Name);
            if (rows == null || rows.Length <= 0)
                return string.Empty;
            var result = new StringBuilder();

            foreach (var row in rows)
            {
                // Cells are fetched per row by the row's Index, not by its position in the array.
                var cells = TabularDataController.GetTabularDataCells(values, Name, row.Index);
                foreach (var cell in cells)
                {
                    result.Append(ConvertHelper.ToString(cell.Value) + " ");
                }
            }

            return result.ToString();
        }
    }
}
