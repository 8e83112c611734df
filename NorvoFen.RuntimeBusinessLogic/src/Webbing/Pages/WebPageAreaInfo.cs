/*
 * Describes one page area: its internal name, an optional UI name, a root file, column and RSS
 * settings, and the article and database style names allowed in it. Display text comes from the UI
 * name when one is set and from the beautified internal name otherwise. Instances sort by order
 * position, then UI name, internal name and root file name, and that ordering is what sorting a
 * list of areas uses.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
	public class WebPageAreaInfo : IComparable, IComparable<WebPageAreaInfo>
	{
		#region Fields

		/// <summary>
		/// Defaults to true, so a new area allows RSS feeds until this is set otherwise.
		/// </summary>
		private bool _allowRssFeedFromPageItems = true;
		private readonly List<string> _validArticleStyles = new List<string>();
		private readonly List<string> _validDatabaseStyles = new List<string>();
		private string _name;
		private int _orderPosition;
		private string _rootFileName;
		private string _uiName;

		#endregion Fields

		#region Public Properties (9) 

		public string RootFileName
		{
			get { return _rootFileName; }
			set { _rootFileName = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string NameIntelligent
		{
			get { return WebPageItem.BeautifyAreaName(_name); }
		}

		public string UIName
		{
			get { return _uiName; }
			set { _uiName = value; }
		}

		/// <summary>
		/// Write-only; the value is read only by the comparison below.
		/// </summary>
		public int OrderPosition
		{
			set { _orderPosition = value; }
		}

		public int MaxColumns { get; set; }

		public bool AllowRssFeedFromPageItems
		{
			get { return _allowRssFeedFromPageItems; }
			set { _allowRssFeedFromPageItems = value; }
		}

		/// <summary>
		/// The lists are created once and handed out directly, so callers fill them in place.
		/// </summary>
		public List<string> ValidArticleStyles
		{
			get { return _validArticleStyles; }
		}

		public List<string> ValidDatabaseStyles
		{
			get { return _validDatabaseStyles; }
		}

		public string UserReadableName
		{
			get
			{
				if (!string.IsNullOrEmpty(_uiName))
				{
					return _uiName;
				}

				return WebPageItem.BeautifyAreaName(_name);
			}
		}

		#endregion Properties

		#region Public Methods (1) 

		public int CompareTo(object obj)
		{
			// The as-cast hands null to the typed comparison for any object that is not a
			// WebPageAreaInfo.
			return ((IComparable<WebPageAreaInfo>) this).CompareTo(obj as WebPageAreaInfo);
		}

		#endregion

		#region Explicit Interface Methods (1) 

		int IComparable<WebPageAreaInfo>.CompareTo(WebPageAreaInfo other)
		{
			// Example: positions 1 and 2 give -1 at once, while equal positions with names Left
			// and Main and no UI names fall through to the ordinal name comparison.
			int result = _orderPosition.CompareTo(other._orderPosition);
			// An area with a UI name sorts before one without; UI names decide only when both
			// sides have one. Otherwise the comparison falls through to the internal name.
			if (result == 0)
			{
				result = string.IsNullOrEmpty(_uiName).CompareTo(string.IsNullOrEmpty(other._uiName));
			}
			if (result == 0 && !string.IsNullOrEmpty(_uiName) && !string.IsNullOrEmpty(other._uiName))
			{
				result = string.CompareOrdinal(_uiName, other._uiName);
			}
			if (result == 0)
			{
				result = string.CompareOrdinal(_name, other._name);
			}
			if (result == 0)
			{
				result = string.CompareOrdinal(_rootFileName, other._rootFileName);
			}

			return result;
		}

		#endregion Interface Implementations
	}
}
