/*
 * Input to ZoomCropImage: source image, zoom factor, crop size and offset. Anyone may set these,
 * but only this assembly reads them.
 */
using System.Drawing;

namespace NorvoFen.ImageEditing.Core.Special.ZoomPanBusinessLogic
{
  public class ImageZoomCropOperationInformation
  {
    public Image InMemoryContentImage { internal get; set; }
    
    public float InMemoryImageZoomFactor { internal get; set; }

    public Size InMemoryCropSize { internal get; set; }

    public Point InMemoryImageToCropRectOffset { internal get; set; }
  }
}
