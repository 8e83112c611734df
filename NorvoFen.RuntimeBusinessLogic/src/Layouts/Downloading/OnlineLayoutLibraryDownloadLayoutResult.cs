/*
 * Library reply holding one result per layout plus free key-value extras.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;


public sealed class OnlineLayoutLibraryDownloadLayoutResult
{
  public InfoValue[] AdditionalInfos { get; set; }
  public OnlineLayoutLibrarySingleLayoutResult[] LayoutResults { get; set; }
}
