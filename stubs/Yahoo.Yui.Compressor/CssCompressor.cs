// Stand-in for the YUI Compressor's CssCompressor: minifies with NUglify.
using NUglify;
using NUglify.Css;

namespace Yahoo.Yui.Compressor
{
    public class CssCompressor
    {
        public bool RemoveComments { get; set; } = true;

        public int LineBreakPosition { get; set; } = -1;

        public CompressionType CompressionType { get; set; } = CompressionType.Standard;

        public string Compress(string source)
        {
            if (CompressionType == CompressionType.None || string.IsNullOrEmpty(source)) return source;

            var settings = new CssSettings { CommentMode = RemoveComments ? CssComment.None : CssComment.All };
            if (LineBreakPosition > 0)
            {
                settings.OutputMode = OutputMode.MultipleLines;
                settings.LineBreakThreshold = LineBreakPosition;
            }
            return Uglify.Css(source, settings).Code ?? string.Empty;
        }
    }
}
