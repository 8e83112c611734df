// Part of NorvoFen.BaseImaging, the product's missing imaging assembly, written here in 004 (see README).
namespace NorvoFen.BaseImaging;

/// <summary>
/// How a WebP file is written (lossless, else lossy); other formats ignore it.
/// </summary>
public enum ZetaImagingWebPCompressionMode
{
    NotDefined,
    NoOption,
    Lossless,
    Lossy,
    DefaultLossy,
}
