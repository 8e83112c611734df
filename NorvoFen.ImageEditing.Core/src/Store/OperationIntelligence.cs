/*
 * Extension methods that drop resize or rotate records from an operation array, matching on the
 * operation's InternalName. The rotate variant also reports the summed degrees of the records it
 * drops. Null or empty input is returned as-is, with a total of 0.
 */
using System.Linq;
using MoreLinq;
using NorvoFen.ImageEditing.Core.ImageOperations;

namespace NorvoFen.ImageEditing.Core.Store
{
  public static class OperationIntelligence
  {
    public static ImageOperationStoreInformation[] StripResizeInformations(this ImageOperationStoreInformation[] informations)
    {
      return informations is null || informations.Length <= 0
               ? informations
               : informations.Where(x => x.Operation.InternalName != "resize").ToArray();
    }

    public static ImageOperationStoreInformation[] StripRotateInformations(this ImageOperationStoreInformation[] informations, out int totalRotate)
    {
      if (informations is null || informations.Length <= 0)
      {
        totalRotate = 0;
        return informations;
      }

      var myRotate = 0;
      // Degrees are added without wrapping, so records of 90, 90 and 270 give a total of 450.
      informations.Where(x => x.Operation.InternalName == "rotate").ForEach(x =>
      {
        myRotate += RotateImageOperation.ReadDegrees(x);
      });

      totalRotate = myRotate;
      return informations.Where(x => x.Operation.InternalName != "rotate").ToArray();
    }
  }
}
