/*
 * Request to the online layout library. The factory fills one LayoutInfos entry and sets
 * DownloadOnlyRequestedLayouts to true, leaving ApiKey and AdditionalInfos unset.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;

public sealed class OnlineLayoutLibraryDownloadLayoutInformation
{
  public bool DownloadOnlyRequestedLayouts { get; set; } // @DownloadOnlyRequestedLayouts boolean
  public InfoValue[] AdditionalInfos { get; set; }
  public string ApiKey { get; set; } // @ApiKey string
  public SafeApplicationEnvironmentInformation EnvironmentInfo { get; set; } // @EnvironmentInfo SafeApplicationEnvironmentInformation
  public OnlineLayoutLibrarySingleLayoutInfo[] LayoutInfos { get; set; }
}
