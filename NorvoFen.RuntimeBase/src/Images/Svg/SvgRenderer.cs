/*
 * Renders SVG files to images and reads their rounded pixel size through the Svg library, and
 * tests a path's extension for ".svg". ZlpFileInfo overloads pass FullName to the string versions,
 * and each call opens and parses the file again. IsSvgImage never opens the file and returns false
 * for null.
 */
using System.Drawing;

using Svg;

using ZetaLongPaths;




namespace NorvoFen.RuntimeBase.Images.Svg
{
    public static class SvgRenderer
    {
        public static Image RenderSvgToImage(ZlpFileInfo svgFilePath)
        {
            // A null argument fails here on FullName, unlike IsSvgImage, which returns false for
            // null.
            return RenderSvgToImage(svgFilePath.FullName);
        }

        public static Image RenderSvgToImage(string svgFilePath)
        {
            SvgDocument svgDocument = SvgDocument.Open<SvgDocument>(svgFilePath);

            // The returned Image is a new object owned by the caller.
            return svgDocument.Draw();
        }

        public static Size GetSvgDimensions(ZlpFileInfo svgFilePath)
        {
            return GetSvgDimensions(svgFilePath.FullName);
        }

        public static Size GetSvgDimensions(string svgFilePath)
        {
            SvgDocument svgDocument = SvgDocument.Open<SvgDocument>(svgFilePath);

            SizeF size = SizeF.Empty;

            // The size starts empty and is filled in by this call.
            svgDocument.RasterizeDimensions(ref size, 0, 0);

            // Fractional sizes become whole pixels, e.g. 100.6 x 49.4 becomes 101 x 49.
            return Size.Round(size);
        }

        /// <summary>
        /// Entscheidet anhand der Dateierweiterung, ob es sich um eine SVG-Grafik handelt
        /// </summary>
        public static bool IsSvgImage(string imageFilePath)
        {
            if (imageFilePath == null)
                return false;

            // Only the extension text decides; the file's content is never checked.
            return ZlpPathHelper.GetExtension(imageFilePath).EqualsNoCase(".svg");
        }

        /// <summary>
        /// Entscheidet anhand der Dateierweiterung, ob es sich um eine SVG-Grafik handelt
        /// </summary>
        public static bool IsSvgImage(ZlpFileInfo imageFilePath)
        {
            if (imageFilePath == null)
                return false;

            return imageFilePath.Extension.EqualsNoCase(".svg");
        }
    }
}
