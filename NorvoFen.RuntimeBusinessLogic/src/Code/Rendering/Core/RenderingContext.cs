using System;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core
{
	/// <summary>
	/// generic context of the rendering
	/// </summary>
	public struct RenderingContext : ICloneable
	{
		#region Variables

		private string _areaName;
		private int _menuPageID;
		private WebArticle _currentArticle;
		private int _menuLevel;
		private bool _menuLevelEverSet;

		#endregion

		#region Properties

		/// <summary>
		/// if not null, this indicates the name of a special area to be rendered,
		/// like printing, or so...
		/// </summary>
		public string AreaName
		{
			get { return _areaName; }
			set { _areaName = value; }
		}

		/// <summary>
		/// menu level
		/// </summary>
		public int MenuLevel
		{
			get
			{
				// An unset level reads as 1, and Clone copies the flag along with the value.
				// IsEmpty checks the raw field, so a context with an unset level reads 1 yet can
				// still count as empty.
				if (!_menuLevelEverSet)
					return 1; // begin with 1
				return _menuLevel;
			}
			set
			{
				_menuLevelEverSet = true;
				_menuLevel = value;
			}
		}

		/// <summary>
		/// pageid of the menu for this article
		/// </summary>
		public int MenuPageID
		{
			get { return _menuPageID; }
			set { _menuPageID = value; }
		}

		/// <summary>
		/// the article being rendered
		/// </summary>
		public WebArticle CurrentArticle
		{
			get { return _currentArticle; }
			set { _currentArticle = value; }
		}

		public bool IsEmpty
		{
			get
			{
				return _areaName == null
					&& _menuLevel == 0
					&& _menuPageID == 0
					&& _currentArticle == null;
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// Shallow copy: the article reference is shared with the original.
		/// </summary>
		public object Clone()
		{
			RenderingContext renderingContextToReturn = new RenderingContext();
			renderingContextToReturn._areaName = _areaName;
			renderingContextToReturn._menuLevel = _menuLevel;
			renderingContextToReturn._menuLevelEverSet = _menuLevelEverSet;
			renderingContextToReturn._menuPageID = _menuPageID;
			renderingContextToReturn._currentArticle = _currentArticle;
			return renderingContextToReturn;
		}

		#endregion
	}
}
