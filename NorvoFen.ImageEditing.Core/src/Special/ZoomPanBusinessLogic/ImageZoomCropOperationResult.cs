/*
 * Output of ZoomCropImage. Its setters are internal, so outside callers only read the image, PNG
 * flag and XML.
 */
using System.Drawing;

namespace NorvoFen.ImageEditing.Core.Special.ZoomPanBusinessLogic
{
  public class ImageZoomCropOperationResult
  {
    public Image Image { get; internal set; }

    public bool WantPng { get; internal set; }
    
    public string TransformationXml { get; internal set; }
  }
}
