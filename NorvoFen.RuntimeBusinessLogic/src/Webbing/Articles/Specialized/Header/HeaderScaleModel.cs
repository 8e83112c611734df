/*
 * Holds vertical crop alignments for header images: one global value, Center by default, plus
 * overrides keyed by image index.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.Header
{
    public sealed class HeaderScaleModel
    {
        public HeaderCropRectAlignment GlobalVerticalAlignment { get; set; } = HeaderCropRectAlignment.Center;
 public Dictionary<int, HeaderCropRectAlignment> PerImageVerticalAlignment { get; set; } = new Dictionary<int, HeaderCropRectAlignment>();
    }
}
