/*
 * Bundles the arguments for looking up a variant value: the item's unique ID, its layout, and an
 * optional scripting controller.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Variants
{
	public sealed class LayoutVariantGetValueInfo
	{
		public string ItemUniqueID { get; set; }

		public Layout Layout { get; set; }

		public LayoutScriptingController ScriptingController { get; set; }
	}
}
