// Stand-in for DevExpress.Utils.Svg.SvgImage: a vector image; the stand-in draws no SVG.
using System;

namespace DevExpress.Utils.Svg
{
    [Serializable]
    public class SvgImage
    {
    }
}
