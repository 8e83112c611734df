/*
 * A variant's tag text together with its numeric ordering position.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Variants
{
	[DebuggerDisplay("{Tag}")]
	public sealed class LayoutVariantTag
	{
		public string Tag { get; set; }

		public int OrderPosition { get; set; }
	}
}
