/*
 * Per-layout reply. Content may arrive as inline bytes or through a direct-download URL, alongside
 * the version, target folder name, layout ID and flags for being up to date and for selection
 * permission.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;

public sealed class OnlineLayoutLibrarySingleLayoutResult
{
  public InfoValue[] AdditionalInfos { get; set; }
  public byte[] ContentBytes { get; set; }
  public string ContentFolderName { get; set; } // @ContentFolderName string
  public string DirectDownloadFromUrl { get; set; } // @DirectDownloadFromUrl string
  public string IsVersionNumber { get; set; } // @IsVersionNumber string
  public string LayoutID { get; set; } // @LayoutID string
  public bool NotAllowedToSelectLayout { get; set; } // @NotAllowedToSelectLayout boolean
  public bool YourVersionIsUpToDate { get; set; } // @YourVersionIsUpToDate boolean
}
