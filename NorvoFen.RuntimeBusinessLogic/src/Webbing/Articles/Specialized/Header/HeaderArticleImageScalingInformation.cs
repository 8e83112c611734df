/*
 * Carries the header scale model into cropping and starts with a fresh default model.
 */
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.Header
{
    public sealed class HeaderArticleImageScalingInformation
    {
        public HeaderScaleModel HeaderScaleModel { get; set; } = new HeaderScaleModel();
    }
}
