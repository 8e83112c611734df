/*
 * Holds a read-only summary of one page, filled from a data row, so pages can be listed and sorted
 * without loading the full page. Only Page and ChildPages go back to the project's PageManager,
 * and they query it on every read; all other values come from fields set by Load.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBase.Code.Model;
using System.Data;
using Zeta.EnterpriseLibrary.Data;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	public class VisualPageInfo: IWebPage, IEmpty, IComparable, IComparable<VisualPageInfo>, IEquatable<VisualPageInfo>
	{
		#region ctor
		public VisualPageInfo(WebProject webProject)
		{
			this._webProject = webProject;
		}
		#endregion ctor

		#region Methods
		/// <summary>
		/// The row must carry the ID, Active, Visible, Name, Type, TargetUrl, ChildCount and
		/// Position columns.
		/// </summary>
		public void Load(DataRow row)
		{
			DBHelper.ReadField(out this._id, row["ID"]);
			DBHelper.ReadField(out this._isActive, row["Active"]);
			DBHelper.ReadField(out this._isVisible, row["Visible"]);
			DBHelper.ReadField(out this._name, row["Name"]);
			int type;
			DBHelper.ReadField(out type, row["Type"]);
			// The stored integer is cast to PageType with no range check.
			this._type = (PageType)type;
			
			string targetUrl;
			DBHelper.ReadField(out targetUrl, row["TargetUrl"]);
			// Keeps only whether a target URL is present, not the URL itself.
			this._hasUrl = !string.IsNullOrEmpty(targetUrl);
			DBHelper.ReadField(out _childCount, row["ChildCount"]);
			DBHelper.ReadField(out _orderPosition, row["Position"]);
		}
		#endregion Methods

		#region Properties
		public WebProject WebProject { get { return this._webProject; } }
		public bool IsEmpty { get { return (this._id <= 0); } }
		public int ID { get { return this._id; } }
		public int OrderPosition { get { return this._orderPosition; } }

		public PageType Type { get { return this._type; } }
		public bool IsActive { get { return this._isActive; } }
		public bool IsVisible { get { return this._isVisible; } }
		public bool HasUrl { get { return this._hasUrl; } }
		public string Name { get { return this._name; } }
		public WebPage Page { get { return WebProject.PageManager.GetPageByID(this._id); } }
		public List<IWebPage> ChildPages { get { return WebProject.PageManager.GetVisualPageInfosByParentID(this._id); } }
		/// <summary>
		/// Uses the loaded ChildCount, so it needs no PageManager query.
		/// </summary>
		public bool HasChildPages { get { return this._childCount > 0; } }
		#endregion Properties

		#region IComparable Members

		public int CompareTo(object obj)
		{
			return this.CompareTo(obj as VisualPageInfo);
		}

		#endregion

		#region IComparable<VisualPageInfo> Members

		public int CompareTo(VisualPageInfo other)
		{
			if (other == null)
			{
				// A null, or a non-VisualPageInfo passed to CompareTo(object), sorts after this
				// item.
				return -1;
			}

			int result = this._id.CompareTo(other._id);
			if(result == 0)
			{
				return 0;
			}
			// Different IDs are ordered by position: ID 3 at position 2 against ID 5 at position 1
			// gives 1, placing it second; two different IDs at the same position compare as 0.
			result = this._orderPosition.CompareTo(other._orderPosition);
			return result;
		}

		#endregion

		#region IEquatable<VisualPageInfo> Members

		/// <summary>
		/// True only for a page with the same ID.
		/// </summary>
		public bool Equals(VisualPageInfo other)
		{
			return (other != null && this._id == other._id);
		}

		#endregion

		#region Fields
		readonly Projects.WebProject _webProject;
		int _id;
		PageType _type;
		bool _isActive;
		bool _isVisible;
		bool _hasUrl;
		string _name;
		int _childCount;
		int _orderPosition;
		#endregion Fields

	}
}
