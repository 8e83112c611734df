/*
 * Holds one include or exclude rule of a folder asset. The rule's value is matched either as a
 * substring of the whole path or as a regular expression with optional flags. Clone and CopyFrom
 * copy all five fields. Delete asks the parent folder asset to remove the rule, by its value, from
 * the include or exclude list that matches its type.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Folders {
	public class FolderAssetIncludeExcludeItem: ICloneable {
		public enum ItemType {
			Include,
			Exclude,
		}

		public enum ValueMatchKind {
			/// <summary>
			/// Die <see cref="Value"/> ist Teil des gesamten pfades.
			/// </summary>
			Substring,
			/// <summary>
			/// Die <see cref="Value"/> ist ein regulärer Ausdruck.
			/// </summary>
			Regex,
		}

		private ValueMatchKind _matchKind;
		private WebFolderAsset _parent;
		private string _regexFlags;
		private ItemType _type;
		private string _value;

		public FolderAssetIncludeExcludeItem(WebFolderAsset parent, ItemType type) {
			_parent = parent;
			_type = type;
		}

		public string Value {
			get { return _value; }
			set { _value = value; }
		}

		private WebFolderAsset Parent {
			get { return _parent; }
		}

		public ValueMatchKind MatchKind {
			get { return _matchKind; }
			set { _matchKind = value; }
		}

		public string RegexFlags {
			get { return _regexFlags; }
			set { _regexFlags = value; }
		}

		public object Clone() {
			FolderAssetIncludeExcludeItem result = new FolderAssetIncludeExcludeItem(_parent, _type);
			result.CopyFrom(this);
			return result;
		}

		/// <summary>
		/// Throws when there is no parent, putting the value in the message through ToString. In a
		/// read-only project it returns without deleting anything.
		/// </summary>
		public void Delete() {
			if (_parent == null)
				throw new Exception(
					string.Format("Parent for '{0}' must not be NULL.",
						this));
			if (_parent.WebProject.IsReadOnly)
				return;

			if (_type == ItemType.Include) {
				Parent.DeleteIncludeItemByName(Value);
			} else {
				Parent.DeleteExcludeItemByName(Value);
			}
		}

		/// <summary>
		/// An argument of another type, or null, is ignored and this item stays unchanged.
		/// </summary>
		public void CopyFrom(object src) {
			FolderAssetIncludeExcludeItem other = src as FolderAssetIncludeExcludeItem;
			if (other != null) {
				_matchKind = other._matchKind;
				_parent = other._parent;
				_regexFlags = other._regexFlags;
				_type = other._type;
				_value = other._value;
			}
		}

		public override string ToString() {
			return Value;
		}
	}
}
