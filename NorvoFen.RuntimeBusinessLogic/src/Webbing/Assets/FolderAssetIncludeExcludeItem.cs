/*
 * Represents one include or exclude rule of a web folder asset: a text value with a match kind
 * (substring or regex) and optional regex flags. Each item keeps a reference to its owning
 * WebFolderAsset. Delete sends removal back to that parent, using the item's Value and the include
 * or exclude type fixed at construction. Clone builds a new item with the same parent and type,
 * then copies every field through CopyFrom.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
	public class FolderAssetIncludeExcludeItem : ICloneable
	{
		private WebFolderAsset _parent;

		private FolderAssetIncludeExcludeItem.ItemType _type;

		private string _value;

		private FolderAssetIncludeExcludeItem.ValueMatchKind _matchKind;

		private string _regexFlags;

		public FolderAssetIncludeExcludeItem(WebFolderAsset parent, FolderAssetIncludeExcludeItem.ItemType type)
		{
			this._parent = parent;
			this._type = type;
		}

		/// <summary>
		/// Removal is by Value, so the parent decides what happens when several items share that
		/// value. On a read-only project nothing is removed and no error is raised.
		/// </summary>
		public void Delete()
		{
			// The null check comes before the read-only test, so a missing parent throws even on
			// read-only projects.
			if (this._parent == null)
			{
				throw new Exception(string.Format("Parent for '{0}' must not be NULL.", this));
			}
			if (!this._parent.WebProject.IsReadOnly)
			{
				if (this._type == FolderAssetIncludeExcludeItem.ItemType.Include)
				{
					this.Parent.DeleteIncludeItemByName(this.Value);
				}
				else
				{
					this.Parent.DeleteExcludeItemByName(this.Value);
				}
			}
		}

		/// <summary>
		/// Anything that is not a FolderAssetIncludeExcludeItem, null included, is ignored.
		/// Otherwise parent and type are overwritten too, so the target ends up under the source's
		/// parent.
		/// </summary>
		public void CopyFrom(object src)
		{
			FolderAssetIncludeExcludeItem folderAssetIncludeExcludeItem = src as FolderAssetIncludeExcludeItem;
			if (folderAssetIncludeExcludeItem != null)
			{
				this._matchKind = folderAssetIncludeExcludeItem._matchKind;
				this._parent = folderAssetIncludeExcludeItem._parent;
				this._regexFlags = folderAssetIncludeExcludeItem._regexFlags;
				this._type = folderAssetIncludeExcludeItem._type;
				this._value = folderAssetIncludeExcludeItem._value;
			}
		}

		public override string ToString()
		{
			return this.Value;
		}

		public string Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}

		private WebFolderAsset Parent
		{
			get
			{
				return this._parent;
			}
		}

		public FolderAssetIncludeExcludeItem.ValueMatchKind MatchKind
		{
			get
			{
				return this._matchKind;
			}
			set
			{
				this._matchKind = value;
			}
		}

		public string RegexFlags
		{
			get
			{
				return this._regexFlags;
			}
			set
			{
				this._regexFlags = value;
			}
		}

		public object Clone()
		{
			FolderAssetIncludeExcludeItem folderAssetIncludeExcludeItem = new FolderAssetIncludeExcludeItem(this._parent, this._type);
			folderAssetIncludeExcludeItem.CopyFrom(this);
			return folderAssetIncludeExcludeItem;
		}

		public enum ItemType
		{
			Include,
			Exclude
		}

		public enum ValueMatchKind
		{
			Substring,
			Regex
		}
	}
}
