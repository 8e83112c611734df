/*
 * Output of WebProjectUpgrader.CheckNeedConvert. That method never sets Force, so Force stays
 * false there.
 */
namespace NorvoFen.Upgrading.ClientLibrary.Converter.Information;

public sealed class NeedConvertResultParameter
{
    public bool Force { get; set; }
    public bool NeedConvert { get; set; }
    public bool IsMajorVersionUpgrade { get; set; }
    public int MajorUpgradeFromVersion { get; set; }
    public bool NeedLegacyConverter { get; set; }
}
