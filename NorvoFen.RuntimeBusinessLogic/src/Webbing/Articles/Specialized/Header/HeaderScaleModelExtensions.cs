/*
 * Gives the vertical crop alignment for one header image index: the per-index override when the
 * map holds one, otherwise the global value.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.Header
{
    static class HeaderScaleModelExtensions
    {
        public static HeaderCropRectAlignment GetVerticalAlignmentForIndex(this HeaderScaleModel model, int index)
        {
            if (model.PerImageVerticalAlignment != null && model.PerImageVerticalAlignment.TryGetValue(index, out var remoteVal))
            {
                return remoteVal;
            }

            return model.GlobalVerticalAlignment;
        }
    }
}
