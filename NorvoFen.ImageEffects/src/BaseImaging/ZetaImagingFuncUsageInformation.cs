// Part of NorvoFen.BaseImaging, the product's missing imaging assembly, written here in 004 (see README).
namespace NorvoFen.BaseImaging;

/// <summary>
/// Options handed to the imaging scaler; callers only use Default.
/// </summary>
public sealed class ZetaImagingFuncUsageInformation
{
    public static ZetaImagingFuncUsageInformation Default { get; } = new ZetaImagingFuncUsageInformation();
}
