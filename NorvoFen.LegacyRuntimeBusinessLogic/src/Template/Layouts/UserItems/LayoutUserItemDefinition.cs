using System.Diagnostics;

using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.UserItems
{
	/// <summary>
	/// Defines a user item that shall be used on a layout instead of a placeholder object.
	/// </summary>
    [DebuggerDisplay("Item unique ID = {_itemUniqueID}")]
    public class LayoutUserItemDefinition
    {
        /// <summary>
        /// Both fields are set only in the constructor; only Value may change afterwards.
        /// </summary>
        private readonly Layout _layout;
        private readonly string _itemUniqueID;

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutUserItemDefinition"/> class.
        /// </summary>
        /// <param name="layout">The <see cref="Layout"/> that the item is defined for.</param>
        /// <param name="itemUniqueID">The user item's unique id.</param>
        /// <param name="value">The item's user defined value.</param>
        public LayoutUserItemDefinition(Layout layout, string itemUniqueID, object value)
        {
            _layout = layout;
            _itemUniqueID = itemUniqueID;

            Value = value;
        }

        /// <summary>
        /// Gets the Layout the object is defined for.
        /// </summary>
        public Layout Layout
        {
            get { return _layout; }
        }

        /// <summary>
        /// Gets the the user item's unique id.
        /// </summary>
        public string ItemUniqueID
        {
            get { return _itemUniqueID; }
        }

        /// <summary>
        /// Gets or sets the item's user defined value that shall be used within the layout
        /// instead of a place holder object.
        /// </summary>
        public object Value
        {
            get;
            set;
        }

        /// <summary>
        /// Set when the user gave the value by hand; a formula then no longer overwrites it.
        /// </summary>
        public bool ManuallyModified { get; set; }
    }
}
