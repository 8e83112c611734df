using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Variants
{
	/// <summary>
	/// One stored value of a variant, keyed by the configuration item's UniqueID and kept as a
	/// string.
	/// </summary>
	[DebuggerDisplay("Item unique ID = {UniqueID}")]
	public sealed class LayoutVariantValue
	{
		public string UniqueID { get; set; }

		public string Value { get; set; }

		/// <summary>
		///     Wenn auf diesen Wert per SetItem zugegriffen wird, so wird das LayoutItem. <see cref="P:NorvoFen.RuntimeBusinessLogic.Layouts.Variants.LayoutVariantValue.ManuallyModified" />
		///     mit true berechnet. Dann dürfen die auf diesen Wert zugreifende Visibility nicht auf einen Wert außer Default
		///     berechnet werden.
		/// </summary>
		public bool ManuallyModified { get; set; }
	}
}
