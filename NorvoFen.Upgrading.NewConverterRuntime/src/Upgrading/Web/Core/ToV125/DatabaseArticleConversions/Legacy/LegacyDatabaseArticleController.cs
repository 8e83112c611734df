/*
 * Reads every legacy database article from the PageItem table (rows with Type 1) and turns each
 * into a LegacyDatabaseArticleModel. GetAllDatabaseArticles runs the query and calls getModel once
 * per DataRow. getModel reads the ID, parses the FieldValues XML and calls getOneRow for each
 * /table/row element. getOneRow collects the column elements as cells. Cell values are kept as the
 * text of each column element, and no type conversion happens here; the source DataRow is kept on
 * the model as RawRow.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

/*
Struktur DB Artikel

<?xml version="1.0" encoding="UTF-8"?> 
<table version="1.0"> 

	<row id="0" orderPosition="0">
		<column name="...">...</column> 
		<column name="...">...</column> 
	</row> 
</table> 

 */


namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.DatabaseArticleConversions.Legacy
{
    /// <summary>
    /// LegacyDatabaseArticleController
    /// </summary>
    internal sealed class LegacyDatabaseArticleController
    {
        /// <summary>
        /// Project whose DataQuerier runs the PageItem query.
        /// </summary>
        private readonly WebProject _webProject;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="webProject"></param>
        [DebuggerStepThrough]
        public LegacyDatabaseArticleController(WebProject webProject)
        {
            _webProject = webProject;
        }

        /// <summary>
        /// GetAllDatabaseArticles
        /// </summary>
        /// <returns></returns>
        public LegacyDatabaseArticleModel[] GetAllDatabaseArticles()
        {
            var data = new List<LegacyDatabaseArticleModel>();
            // When the query returns no table, the result is an empty array, not null.
            var table = coreGetAllDatabaseArticles();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    var model = getModel(row);
                    data.Add(model);
                }
            }
            return data.ToArray();
        }

        /// <summary>
        /// Builds the model for one PageItem row; the XML shape it expects is the one sketched in
        /// the comment block at the top of the file.
        /// </summary>
        private LegacyDatabaseArticleModel getModel(DataRow row)
        {
            // pageItem
            var i = new LegacyDatabaseArticleModel
            {
                RawRow = row,
                ID = row[@"ID"].ReadFieldInteger(),
            };

            // fieldValues
            string fieldValues;
            DBHelper.ReadField(out fieldValues, row[@"FieldValues"]);
            var doc = XmlHelper.CreateDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
            // stored XML.
            doc.XmlResolver = null;
            // The stored text is passed through CleanInvalidXmlCharacters before parsing; XML that
            // is still malformed makes LoadXml throw, and GetAllDatabaseArticles does not catch
            // it, so the whole listing fails.
            doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(fieldValues));
            // The path is absolute, so only row elements directly under a root table element
            // count; a document with none yields an empty Rows array.
            var rows = doc.SelectNodes(@"/table/row");
            if (rows != null)
            {
                var rowList = new List<LegacyDatabaseArticleRowModel>();
                foreach (XmlNode rowNode in rows)
                {
                    var subModel = getOneRow(rowNode);
                    rowList.Add(subModel);
                }
                i.Rows = rowList.ToArray();
            }
            return i;
        }

        /// <summary>
        /// getOneRow
        /// </summary>
        /// <param name="rowNode"></param>
        /// <returns></returns>
        private LegacyDatabaseArticleRowModel getOneRow(XmlNode rowNode)
        {
            var model = new LegacyDatabaseArticleRowModel();
            // Without attributes, ID and OrderPosition keep their default of 0.
            if (rowNode.Attributes != null)
            {
                int id;
                XmlHelper.ReadAttribute(out id, rowNode.Attributes[@"id"]);
                model.ID = id;
                int orderPosition;
                XmlHelper.ReadAttribute(out orderPosition, rowNode.Attributes[@"orderPosition"]);
                model.OrderPosition = orderPosition;
            }

            var cells = new List<LegacyDatabaseArticleCellModel>();
            var columns = rowNode.SelectNodes(@"column");
            if (columns != null)
            {
                foreach (XmlNode child in columns)
                {
                    if (child.Attributes != null)
                    {
                        string columnName;
                        XmlHelper.ReadAttribute(out columnName, child.Attributes[@"name"]);
                        // InnerText unescapes entities and drops child tags, so stored text such
                        // as &lt;b&gt; comes back as <b>.
                        var value = child.InnerText;
                        var cellModel = new LegacyDatabaseArticleCellModel
                        {
                            ColumnName = columnName,
                            Value = value,
                        };
                        cells.Add(cellModel);
                    }
                }
            }
            model.Cells = cells.ToArray();
            return model;
        }

        /// <summary>
        /// Only PageItem rows with Type 1 are read; OneDatabaseConverter sets a converted article's
        /// Type to 0, so that article is not listed again.
        /// </summary>
        private DataTable coreGetAllDatabaseArticles() => _webProject.DataQuerier.ExecuteTable(@"SELECT * FROM [PageItem] WHERE [Type]=1");
    }
}
