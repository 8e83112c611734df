/*
 * Exposes a render grid to scripts as "CurrentGrid", with its position, counts, current page item,
 * paragraph and paragraph column. Area values are read only from a RenderAreaGrid; any other grid
 * falls back to null or zero. Paragraph and column objects are not wrapped directly. Their
 * database IDs are looked up again through the grid project's paragraph manager, and each read
 * builds a fresh script wrapper.
 */
#region

using System.Globalization;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering
{
	/// <summary>
	/// Zusammenfassung für RenderGridScriptObject.
	/// </summary>
	[ComVisible(true)]
	public class RenderGridScriptObject : BaseScriptObject
	{
		readonly RenderGrid _associatedObject;

		public RenderGridScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, RenderGrid associatedObject) : base(host, scriptContext)
		{
			this._associatedObject = associatedObject;
		}

		public override string NameForScript
		{
			get { return "CurrentGrid"; }
		}

		public string AreaNameNoSpaces
		{
			get
			{
				// A missing area name becomes an empty string, so all non-area grids share one
				// key. The hash is made non-negative and given a letter prefix; for example, a
				// hash of -4711 gives "a4711".
				string nameRenderArea = this.AreaName ?? string.Empty;
				return "a" + System.Math.Abs(nameRenderArea.GetHashCode()).ToString(CultureInfo.InvariantCulture);
			}
		}

		public string AreaName
		{
			get
			{
				// Returns null unless the grid is a RenderAreaGrid; UIAreaName follows the same
				// rule, and OrderPosition and MaxColumns fall back to 0.
				var rga = this._associatedObject as RenderAreaGrid;
				if ((rga != null))
				{
					return rga.AreaName;
				}
				return null;
			}
		}

		public string UIAreaName
		{
			get
			{
				var rga = this._associatedObject as RenderAreaGrid;
				if ((rga != null))
				{
					return rga.UIAreaName;
				}
				return null;
			}
		}

		public int OrderPosition
		{
			get
			{
				var rga = this._associatedObject as RenderAreaGrid;
				if ((rga != null))
				{
					return rga.OrderPosition;
				}
				return 0;
			}
		}

		public int MaxColumns
		{
			get
			{
				var rga = this._associatedObject as RenderAreaGrid;
				if ((rga != null))
				{
					return rga.MaxColumns;
				}
				return 0;
			}
		}

		public int CurrentIndex
		{
			get { return this._associatedObject.CurrentIndex; }
		}

		public int CurrentRowIndex
		{
			get { return this._associatedObject.CurrentRowIndex; }
		}

		public int CurrentColumnIndex
		{
			get { return this._associatedObject.CurrentColumnIndex; }
		}

		public int EntriesCount
		{
			get { return this._associatedObject.EntriesCount; }
		}

		public int ColumnCount
		{
			get { return this._associatedObject.ColumnCount; }
		}

		public int RowCount
		{
			get { return this._associatedObject.RowCount; }
		}

		public WebPageItemScriptObject CurrentPageItem
		{
			get
			{
				var wpi = this._associatedObject.CurrentPageItem;
				if (wpi != null)
				{
					return WebPageItemScriptObject.Construct(Host, RealScriptContext, wpi);
				}
				return null;
			}
		}

		public int ParagraphColumnCount
		{
			get
			{
				// Counts the columns of CurrentParagraph and gives 0 when there is no stored
				// paragraph or no column list.
				WebParagraphScriptObject wp = this.CurrentParagraph;
				if (wp == null) return 0;
				var wpcsoc = wp.GetColumns();
				if (wpcsoc != null)
				{
					return wpcsoc.Count;
				}
				return 0;
			}
		}

		public WebParagraphScriptObject CurrentParagraph
		{
			get
			{
				var wpa = this._associatedObject.CurrentParagraph;
				// An ID of zero or below counts as not stored, so no lookup is tried and scripts
				// get null.
				if (wpa == null || wpa.DatabaseID <= 0)
				{
					return null;
				}
				// Wraps the instance the paragraph manager returns for that ID, not the grid's own
				// object; an unknown ID yields null.
				var wp = this._associatedObject.WebProject.ParagraphManager.GetParagraphByID(wpa.DatabaseID);
				if (wp != null)
				{
					return new WebParagraphScriptObject(Host, RealScriptContext, wp);
				}
				return null;
			}
		}

		public WebParagraphColumnScriptObject CurrentParagraphColumn
		{
			get
			{
				var wpc = this._associatedObject.CurrentParagraphColumn;
				// Uses the same ID check and re-lookup as CurrentParagraph, through
				// GetParagraphColumnByID.
				if (wpc == null || wpc.DatabaseID <= 0)
				{
					return null;
				}
				var wpc2 = this._associatedObject.WebProject.ParagraphManager.GetParagraphColumnByID(wpc.DatabaseID);
				if (wpc2 != null)
				{
					return new WebParagraphColumnScriptObject(Host, RealScriptContext, wpc2);
				}
				return null;

			}
		}
	}
}
