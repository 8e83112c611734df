/*
 * Request asking whether updates exist for the listed layouts, with environment info and key-value
 * extras.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;

public sealed class OnlineLayoutLibraryIsUpdatePresentInformation
{
  public InfoValue[] AdditionalInfos { get; set; }
  public SafeApplicationEnvironmentInformation EnvironmentInfo { get; set; } // @EnvironmentInfo SafeApplicationEnvironmentInformation
  public OnlineLayoutLibrarySingleLayoutInfo[] LayoutInfos { get; set; }
}
