/*
 * Describes a page area by its name, root file name, order position, RSS setting and the article
 * and database style names allowed in it. It compares areas by position, then name, then root file
 * name, and can shorten the name to the part after a " - " separator.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	using System;
	using System.Collections.Generic;
	using Zeta.EnterpriseLibrary.Common;
	using Zeta.EnterpriseLibrary.Tools;
	using Zeta.EnterpriseLibrary.Windows.ResourceTools;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.History;
	using NorvoFen.RuntimeBusinessLogic.Properties;
	using NorvoFen.RuntimeBase.Code.Model;
	using NorvoFen.RuntimeBase.Code.Sys;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing;


	public class WebPageAreaInfo : IComparable, IComparable<WebPageAreaInfo>
	{

		private string _rootFileName;
		/// <summary />
		public string RootFileName
		{
			get { return _rootFileName; }
			set { _rootFileName = value; }
		}


		private string _name;
		/// <summary />
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}


		private int _orderPosition;
		/// <summary />
		public int OrderPosition
		{
			get { return _orderPosition; }
			set { _orderPosition = value; }
		}


		private bool _allowRssFeedFromPageItems = true;
		/// <summary />
		public bool AllowRssFeedFromPageItems
		{
			get { return _allowRssFeedFromPageItems; }
			set { _allowRssFeedFromPageItems = value; }
		}


		/// <summary>
		/// These lists hold style names. Both start empty, and setting one replaces the whole list.
		/// </summary>
		private List<string> _validArticleStyles = new List<string>();
		/// <summary />
		public List<string> ValidArticleStyles
		{
			get { return _validArticleStyles; }
			set { _validArticleStyles = value; }
		}


		private List<string> _validDatabaseStyles = new List<string>();
		/// <summary />
		public List<string> ValidDatabaseStyles
		{
			get { return _validDatabaseStyles; }
			set { _validDatabaseStyles = value; }
		}


		/// <summary />
		public WebPageAreaInfo()
		{
		}


		/// <summary />
		public string UserReadableName
		{
			get
			{
				// A null or empty name is returned as it is.
				if (string.IsNullOrEmpty(_name))
				{
					return _name;
				}

				int dashIndex = _name.IndexOf(" - ");
				// Because the prefix is empty, it only adds a space that Trim removes. "Main -
				// Side bar" gives "Side bar", and a name with no separator comes back trimmed.
				const string SHORT_HYPEN = "";

				if (dashIndex < 0)
				{
					return (SHORT_HYPEN + " " + _name).Trim();
				}
				else
				{
					return (SHORT_HYPEN + " " + _name.Substring(dashIndex + " - ".Length)).Trim();
				}
			}
		}


		int IComparable<WebPageAreaInfo>.CompareTo(WebPageAreaInfo other)
		{
			// The string comparisons are culture-sensitive, and a null name or root file name on
			// this object throws when the comparison reaches it.
			int comparer = this._orderPosition.CompareTo(other._orderPosition);
			if (comparer == 0)
				comparer = this._name.CompareTo(other._name);
			if (comparer == 0)
				comparer = this._rootFileName.CompareTo(other._rootFileName);
			return comparer;
		}


		/// <summary />
		public int CompareTo(object obj)
		{
			// obj must be a WebPageAreaInfo; anything else arrives here as null and throws when
			// its position is read.
			return ((IComparable<WebPageAreaInfo>)this).CompareTo(obj as WebPageAreaInfo);
		}

	}

}
