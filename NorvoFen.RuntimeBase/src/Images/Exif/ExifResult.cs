/*
 * Holds the title, caption and keywords read from an image; only this assembly can set them.
 */
namespace NorvoFen.RuntimeBase.Images.Exif
{
    public sealed class ExifResult
    {
        public string Title { get; internal set; }
        public string Caption { get; internal set; }
        public string[] Keywords { get; internal set; }
    }
}
