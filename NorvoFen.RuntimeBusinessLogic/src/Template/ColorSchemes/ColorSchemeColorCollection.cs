/*
 * Holds the colors of one color scheme, read from the "color" child nodes of an XML element, with
 * each entry created bound to the scheme given to the constructor. Load replaces the whole
 * content, and DirectColors gives the plain Color values in list order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.ColorSchemes
{
    /// <summary>
    /// List of colors defined in a color scheme.
    /// </summary>
    public class ColorSchemeColorCollection : List<ColorSchemeColor>
    {
        readonly ColorScheme _colorScheme;

        public ColorSchemeColorCollection(ColorScheme colorScheme)
        {
            _colorScheme = colorScheme;
        }
        
        /// <summary>
        /// Clears first, so repeated loads do not accumulate entries; a null parent leaves the list
        /// empty. Nodes without attributes are skipped.
        /// </summary>
        public void Load(XmlNode parentNode)
        {
            Clear();

            if (parentNode != null)
            {
                XmlNodeList childNodes = parentNode.SelectNodes("color");
                if (childNodes != null)
                {
                    foreach (XmlNode colorNode in childNodes)
                    {
                        if (colorNode.Attributes != null)
                        {
                            ColorSchemeColor color = new ColorSchemeColor(_colorScheme);

                            String colorString;
                            XmlHelper.ReadAttribute(out colorString, colorNode.Attributes["color"]);
                            // A missing or empty color attribute leaves the new entry's default
                            // color in place, while a string that fails to convert gives
                            // Color.Empty. The name is assigned whether or not it was read.
                            if (!string.IsNullOrEmpty(colorString))
                            {
                                Color? readC = ImageHelper.ConvertHtmlColorToColor(colorString);
                                color.Color = readC.HasValue ? readC.Value : Color.Empty;
                            }

                            string name;
                            XmlHelper.ReadAttribute(out name, colorNode.Attributes["name"]);
                            color.Name = name;

                            Add(color);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new array on every access, so changing it does not affect the entries.
        /// </summary>
        public Color[] DirectColors
        {
            get
            {
                List<Color> colors = new List<Color>();
                foreach (ColorSchemeColor col in this)
                {
                    colors.Add(col.Color);
                }

                return (colors.ToArray());
            }
        }
    }
}
