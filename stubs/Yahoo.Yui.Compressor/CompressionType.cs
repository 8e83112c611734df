// Stand-in for the YUI Compressor's CompressionType: Standard minifies, None leaves the text as it is.
namespace Yahoo.Yui.Compressor
{
    public enum CompressionType
    {
        Standard,
        None
    }
}
