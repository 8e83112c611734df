/*
 * Records a focus point as two whole numbers without changing any pixels: SetFocusPoint only
 * stores it, Replay returns the image as given, and ReadInMemoryFocusPointPercentage reads the
 * stored point back.
 */
using System;
using System.Drawing;
using System.Globalization;

using NorvoFen.ImageEditing.Core.Store;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
    public class FocusPointImageOperation : BaseImageOperation
    {
        public const string StaticInternalName = "focuspoint";

        public FocusPointImageOperation(StoreController storeController) : base(storeController)
        {
        }

        public override string InternalName
        {
            get { return StaticInternalName; }
        }

        public override bool IsDimensionChanging
        {
            get { return false; }
        }

        public override Image Replay(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
        {
            return image;
        }

        public override SortSuggestion SortSuggestion
        {
            get { return SortSuggestion.AllowDate; }
        }

        public static Point ReadInMemoryFocusPointPercentage(ImageOperationStoreInformation information)
        {
            // Null information, or either missing key, falls back to 50, so an unset point reads
            // as (50, 50).
            if (information == null)
                return new Point(50, 50);

            return new Point(information.GetInfoInt32("in-memory-focus-point-percentage-x", 50),
                information.GetInfoInt32("in-memory-focus-point-percentage-y", 50));
        }

        public Image SetFocusPoint(Image image, PointF inMemoryFocusPointPercentage, ImageOperationApplyStoreBehaviour storeOperation)
        {
            //-----------------auf Historie setzen-------------------
            if (CheckStore(storeOperation))
            {
                // The cast truncates toward zero, so 33.7 is stored and later read back as 33.
                LastStoredOperation = StoreController.StoreImageOperation(new ImageOperationStoreInformation() { Operation = this }
                    .AddInfo("in-memory-focus-point-percentage-x", ((Int32) inMemoryFocusPointPercentage.X).ToString(CultureInfo.InvariantCulture))
                    .AddInfo("in-memory-focus-point-percentage-y", ((Int32) inMemoryFocusPointPercentage.Y).ToString(CultureInfo.InvariantCulture))
                    .AddInfo("img-width", image.Width.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("img-height", image.Height.ToString(CultureInfo.InvariantCulture))
                );
            }
            // Whether or not anything was stored, the image is returned unchanged.
            return image;
        }
    }
}
