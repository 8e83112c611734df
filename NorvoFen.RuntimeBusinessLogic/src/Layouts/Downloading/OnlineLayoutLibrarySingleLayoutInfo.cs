/*
 * Describes one locally held layout to the library: its folder name, installed version as text and
 * incompleteness, plus an optional ID, flags and key-value extras.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;

public sealed class OnlineLayoutLibrarySingleLayoutInfo
{
  public InfoValue[] AdditionalInfos { get; set; }
  public string HaveLayoutVersionNumber { get; set; } // @HaveLayoutVersionNumber string
  public bool IsIncomplete { get; set; } // @IsIncomplete boolean
  public string LayoutFolderName { get; set; } // @LayoutFolderName string
  public string LayoutID { get; set; } // @LayoutID string
  public bool UseOnlyWhileCheckingForNewLayouts { get; set; } // @UseOnlyWhileCheckingForNewLayouts boolean
}
