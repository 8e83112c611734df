/*
 * Exposes a rendering grid to scripts as CurrentGrid. Position and size values pass straight
 * through from the wrapped RenderGrid. The area properties apply only when the grid is a
 * RenderAreaGrid and otherwise return null or 0. The current page item, paragraph and paragraph
 * column are wrapped in new script objects on each read, and paragraphs and columns are first
 * reloaded from the web project by database ID.
 */
using System;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering
{
    [ComVisible(true)]
    public class RenderGridScriptObject : BaseScriptObject
    {
        private readonly RenderGrid _associatedObject;

        public RenderGridScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, RenderGrid associatedObject) : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript { get { return "CurrentGrid"; } }

        /// <summary>
        /// Builds an identifier from the hash of the area name rather than from the name itself;
        /// for example a hash of -12345 gives a12345. The leading a keeps it from starting with a
        /// digit, and a missing area name is hashed as an empty string.
        /// </summary>
        public string AreaNameNoSpaces
        {
            get
            {
                string areaName = AreaName ?? string.Empty;
                string spacelessAreaName = "a" + Math.Abs(areaName.GetHashCode()).ToString(System.Globalization.CultureInfo.InvariantCulture);
                return spacelessAreaName;
            }
        }

        public string AreaName
        {
            get
            {
                // Grids that are not area grids have no area, so null is returned; the two integer
                // properties below return 0 in the same case.
                RenderAreaGrid renderAreaGrid = _associatedObject as RenderAreaGrid;
                if (renderAreaGrid != null)
                    return renderAreaGrid.AreaName;
                return null;
            }
        }

        public string UIAreaName
        {
            get
            {
                RenderAreaGrid renderAreaGrid = _associatedObject as RenderAreaGrid;
                if (renderAreaGrid != null)
                    return renderAreaGrid.UIAreaName;
                return null;
            }
        }

        public int OrderPosition
        {
            get
            {
                RenderAreaGrid renderAreaGrid = _associatedObject as RenderAreaGrid;
                if (renderAreaGrid != null)
                    return renderAreaGrid.OrderPosition;
                return 0;
            }
        }

        public int MaxColumns
        {
            get
            {
                RenderAreaGrid renderAreaGrid = _associatedObject as RenderAreaGrid;
                if (renderAreaGrid != null)
                    return renderAreaGrid.MaxColumns;
                return 0;
            }
        }

        public int CurrentIndex { get { return _associatedObject.CurrentIndex; } }

        public int CurrentRowIndex { get { return _associatedObject.CurrentRowIndex; } }

        public int CurrentColumnIndex { get { return _associatedObject.CurrentColumnIndex; } }

        public int EntriesCount { get { return _associatedObject.EntriesCount; } }

        public int ColumnCount { get { return _associatedObject.ColumnCount; } }

        public int RowCount { get { return _associatedObject.RowCount; } }

        public WebPageItemScriptObject CurrentPageItem
        {
            get
            {
                // A new wrapper is built through WebPageItemScriptObject.Construct on each read;
                // when there is no current item the result is null.
                WebPageItem wpi = _associatedObject.CurrentPageItem;
                if (wpi == null)
                    return null;
                return WebPageItemScriptObject.Construct(Host, RealScriptContext, wpi);
            }
        }

        public int ParagraphColumnCount
        {
            get
            {
                // Counts the columns of the reloaded current paragraph, giving 0 when there is no
                // paragraph or it returns no column collection.
                var paragraphScriptObject = CurrentParagraph;
                if (paragraphScriptObject == null)
                    return 0;
                WebParagraphColumnCollectionScriptObject columns = paragraphScriptObject.GetColumns();
                if (columns != null)
                    return columns.Count;
                return 0;
            }
        }

        public WebParagraphScriptObject CurrentParagraph
        {
            get
            {
                IWebParagraph paragraph = _associatedObject.CurrentParagraph;
                // A paragraph without a positive database ID is not looked up and gives null.
                if (paragraph == null || paragraph.DatabaseID <= 0)
                    return null;
                // The grid's paragraph is used only for its ID; the script gets a WebParagraph
                // fetched from the project's ParagraphManager, or null when none has that ID.
                WebParagraph realParagraph = _associatedObject.WebProject.ParagraphManager.GetParagraphByID(paragraph.DatabaseID);
                if (realParagraph != null)
                    return new WebParagraphScriptObject(Host, RealScriptContext, realParagraph);
                return null;
            }
        }

        public WebParagraphColumnScriptObject CurrentParagraphColumn
        {
            get
            {
                IWebParagraphColumn paragraphColumn = _associatedObject.CurrentParagraphColumn;
                // Same rule as CurrentParagraph: a missing column or one without a positive ID
                // gives null, otherwise the column is reloaded by ID.
                if (paragraphColumn == null || paragraphColumn.DatabaseID <= 0)
                    return null;
                WebParagraphColumn realParagraphColumn = _associatedObject.WebProject.ParagraphManager.GetParagraphColumnByID(paragraphColumn.DatabaseID);
                if (realParagraphColumn != null)
                    return new WebParagraphColumnScriptObject(Host, RealScriptContext, realParagraphColumn);
                return null;
            }
        }
    }
}
