// Part of NorvoFen.BaseImaging, the product's missing imaging assembly, written here in 004 (see README).
namespace NorvoFen.BaseImaging;

/// <summary>
/// How a WebP file would be written; System.Drawing has no WebP encoder, so other formats ignore it.
/// </summary>
public enum ZetaImagingWebPCompressionMode
{
    NotDefined,
    NoOption,
    Lossless,
    Lossy,
    DefaultLossy,
}
