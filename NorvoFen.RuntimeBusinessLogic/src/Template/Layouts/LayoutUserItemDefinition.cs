/*
 * Pairs an item unique ID, fixed at construction, with a value that can be replaced later through
 * Value.
 */
using System.Diagnostics;


namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts {

[DebuggerDisplay("Item unique ID = {_itemUniqueID}")]
public class LayoutUserItemDefinition {

	public LayoutUserItemDefinition(string itemUniqueID, object value) {
		this._itemUniqueID = itemUniqueID;
		this.Value = value;
	}


	#region PROPERTIES
	public string ItemUniqueID {
		get {
			return this._itemUniqueID;
		}
	}


	public object Value {
		get;
		set;
	}
	#endregion PROPERTIES


	//--------------------------------------------------------------------------------------------


	#region FIELDS
	readonly string _itemUniqueID;
	#endregion FIELDS
}
}
