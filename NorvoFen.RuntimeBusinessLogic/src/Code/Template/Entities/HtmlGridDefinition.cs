/*
 * Holds the settings of one HTML grid definition as a plain mutable object with no behaviour of
 * its own. It records which kind of grid it is, the templates used for the grid and for its items
 * in different states, its size, and the menu, area, filter and sort settings. Code that uses it
 * decides which settings apply to which kind.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Ralvenor.EnterpriseLibrary.Data.Base;
using NorvoFen.RuntimeBase.Code.Localization;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Entities {
	public class HtmlGridDefinition {
		private string _fileName;
		/// <summary>
		/// Defaults to GridType.Unknown, the first member, until a value is assigned.
		/// </summary>
		private GridType _type;
		private string _name;
		private string _gridTemplate;
		/// <summary>
		/// Rows and columns start at 0 and accept any int, since the setters do no checking.
		/// </summary>
		private int _rows;
		private int _cols;
		private string _itemTemplateOpen;
		private string _itemTemplateActive;
		private string _itemTemplateInactive;
		private int _level;
		private int _menuNumber;
		private string _areaName;
		private string _validArticleStyles;
		private string _itemTemplate;
		private string _filter;
		private string _sort;

		public string FileName { get { return this._fileName; } set { this._fileName = value; } }
		public GridType Type { get { return this._type; } set { this._type = value; } }
		public string Name { get { return this._name; } set { this._name = value; } }
		public string GridTemplate { get { return this._gridTemplate; } set { this._gridTemplate = value; } }
		public int Rows { get { return this._rows; } set { this._rows = value; } }
		public int Cols { get { return this._cols; } set { this._cols = value; } }
		public string ItemTemplateOpen { get { return this._itemTemplateOpen; } set { this._itemTemplateOpen = value; } }
		public string ItemTemplateActive { get { return this._itemTemplateActive; } set { this._itemTemplateActive = value; } }
		public string ItemTemplateInactive { get { return this._itemTemplateInactive; } set { this._itemTemplateInactive = value; } }
		public int Level { get { return this._level; } set { this._level = value; } }
		public int MenuNumber { get { return this._menuNumber; } set { this._menuNumber = value; } }
		public string AreaName { get { return this._areaName; } set { this._areaName = value; } }
		public string ValidArticleStyles { get { return this._validArticleStyles; } set { this._validArticleStyles = value; } }
		public string ItemTemplate { get { return this._itemTemplate; } set { this._itemTemplate = value; } }
		public string Filter { get { return this._filter; } set { this._filter = value; } }
		public string Sort { get { return this._sort; } set { this._sort = value; } }

		/// <summary>
		/// Unknown comes first, so it has the underlying value 0 and is the default of an unset
		/// field.
		/// </summary>
		public enum GridType {
			Unknown,
			Area,
			Toc,
			Menu,
			TopMenuItem,
			XMenu,
			Path,
			WebArticleOverview,
			Database
		}
	}
}
