/*
 * Rewrites an SVG file so that its width and height fill a 9999 by 9999 box, keeping the aspect
 * ratio when the original size allows it. It loads the document, sets the new dimensions and
 * writes it back over the same path. It then patches the written text so the space attribute uses
 * the xml prefix again and the doctype line is removed.
 */
using System;
using System.IO;
using Svg;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Images
{
    public static class ProducerSvgHelper
    {
        private const float MaxWidth = 9999;
        private const float MaxHeight = 9999;

        public static void SetFileDimensionsNaivelyMax(FileInfo filePath)
        {
            var svg = SvgDocument.Open<SvgDocument>(filePath.FullName);

            var origDimension = svg.Width;
            var heightDimension = svg.Height;
            
            // The aspect ratio is kept only when width and height use the same unit and both are
            // positive; otherwise both become 9999 pixels.
            if (origDimension.Type == heightDimension.Type &&
                origDimension.Value > 0 && heightDimension > 0)
            {
                var type = origDimension.Type;

                // Example: 200 by 100 gives a factor of 2, so width 9999 and height 4999.5; 100 by
                // 200 gives 0.5, so height 9999 and width 4999.5. A square, with factor 1, takes
                // the else branch and becomes 9999 by 9999.
                var origFactor = origDimension.Value / heightDimension.Value;
                
                if (origFactor > 1)
                {
                    var newWidth = MaxWidth;
                    var newHeight = newWidth / origFactor;

                    svg.Width = new SvgUnit(type, newWidth);
                    svg.Height = new SvgUnit(type, newHeight);
                }
                else
                {
                    var newHeight = MaxHeight;
                    var newWidth = newHeight * origFactor;

                    svg.Width = new SvgUnit(type, newWidth);
                    svg.Height = new SvgUnit(type, newHeight);
                }
            }
            else
            {
                svg.Width = new SvgUnit(SvgUnitType.Pixel, MaxWidth);
                svg.Height = new SvgUnit(SvgUnitType.Pixel, MaxHeight);
            }

            // The existing file is deleted before the document is written to the same path.
            filePath.SafeDelete();
            svg.Write(filePath.FullName, true);

            // Because the Svg library does not properly handle xml:space, we need to fix it manually
            var read = filePath.ReadAllText();
            var temp = read;
            
            temp = temp.Replace("""<!DOCTYPE svg PUBLIC "-//W3C//DTD SVG 1.1//EN" "http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd">""", string.Empty);
            
            // The writer declares the XML namespace under the prefix d1p1; removing that
            // declaration and renaming the prefixed attribute restores the standard xml:space
            // form.
            temp = temp.Replace("xmlns:d1p1=\"http://www.w3.org/XML/1998/namespace\"", string.Empty);
            temp = temp.Replace("d1p1:space", "xml:space");
            
            // The file is written again only if one of the replacements changed the text.
            if (temp != read)
            {
                filePath.SafeDelete();
                filePath.WriteAllText(temp);
            }
        }
    }
}
