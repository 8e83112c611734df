/*
 * Holds the result of `createThumbWithInfo`: whether a thumbnail was created and its dimensions.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom {

  public sealed class WebImageAssetThumbnailInfo {
    public bool created { get; internal set; }
    public int width { get; internal set; }
    public int height { get; internal set; }
  }

}
