/*
 * Holds one include or exclude rule of a folder asset: a value string, a match kind (substring
 * unless set otherwise, regex or wildcard), optional regex flags, and the owning folder asset.
 * Clone builds a new item with the same parent and type and then copies every field through
 * CopyFrom. Delete asks the parent to drop the rule by its value, and only does so while the
 * parent's project is writable. ToString returns the value, which may be null.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Folders
{
	public class FolderAssetIncludeExcludeItem : ICloneable
	{
		#region Enums

		public enum ItemType
		{
			Include,
			Exclude
		}

		public enum ValueMatchKind
		{
			Substring,
			Regex,
			Wildcard
		}

		#endregion

		#region Member variables

		private WebFolderAsset _parent;
		private string _regexFlags;
		private ValueMatchKind _matchKind = ValueMatchKind.Substring;
		private ItemType _type;
		private string _value;

		#endregion

		#region Constructors

		public FolderAssetIncludeExcludeItem(WebFolderAsset parent, ItemType type)
		{
			_parent = parent;
			_type = type;
		}

		#endregion

		#region Public properties

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		private WebFolderAsset Parent
		{
			get { return _parent; }
		}

		public ValueMatchKind MatchKind
		{
			get { return _matchKind; }
			set { _matchKind = value; }
		}

		public string RegexFlags
		{
			get { return _regexFlags; }
			set { _regexFlags = value; }
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			var clone = new FolderAssetIncludeExcludeItem(_parent, _type);
			// CopyFrom overwrites parent and type too, so the constructor arguments only matter
			// until this call.
			clone.CopyFrom(this);
			return clone;
		}

		#endregion

		#region Public methods

		public void Delete()
		{
			if (_parent.WebProject.ReadOnlyMode == Projects.ReadOnlyMode.Writable)
			{
				// we may have to set parent by editors
				if (_parent == null)
				{
					// The message shows the rule through ToString, which is its Value.
					throw new Common.ZpRuntimeBusinessLogicException(string.Format("Parent for „{0}“ must not be NULL.", this));
				}

				// delete in parent
				if (_type == ItemType.Include)
				{
					// Removal goes by Value in the parent's list, so with two rules of equal value
					// the parent removes the first match, which need not be this object.
					Parent.DeleteIncludeItemByName(Value);
				}
				else
				{
					Parent.DeleteExcludeItemByName(Value);
				}
			}
		}

		public void CopyFrom(object src)
		{
			// A source that is not an include/exclude item is ignored without error.
			var s = src as FolderAssetIncludeExcludeItem;
			if (s != null)
			{
				_matchKind = s._matchKind;
				// The parent reference is shared, not duplicated.
				_parent = s._parent;
				_regexFlags = s._regexFlags;
				_type = s._type;
				_value = s._value;
			}
		}

		public override string ToString()
		{
			return Value;
		}

		#endregion
	}
}
