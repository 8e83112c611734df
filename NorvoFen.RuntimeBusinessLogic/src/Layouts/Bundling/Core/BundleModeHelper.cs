namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Core;

/// <summary>
/// Reads the bundle mode that a layout's assets file names ("copy", "bundle").
/// </summary>
public static class BundleModeHelper
{
    public static BundleMode Convert(string mode)
    {
        return (BundleMode)System.Enum.Parse(typeof(BundleMode), mode.Trim(), true);
    }
}
