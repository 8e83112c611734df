/*
 * Image compression choices with German display descriptions, numbered 0 to 2.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
	public enum ImageCompressionType
	{
		[Description("Keine")]
		None = 0,

		[Description("Verlustfrei")]
		Lossless = 1,

		[Description("Verlustbehaftet")]
		Lossy = 2
	}
}
