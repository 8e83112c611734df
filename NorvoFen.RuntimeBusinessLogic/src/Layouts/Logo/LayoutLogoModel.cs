/*
 * Holds a resolved logo image file together with its configured width and height.
 */
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Logo;

public sealed class LayoutLogoModel
{
	public int Width { get; set; }

	public int Height { get; set; }

	public FileInfo FilePath { get; set; }
}
