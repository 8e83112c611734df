/*
 * Formats the value of a colour-select style field as text. Color values go straight through
 * ColorTranslator.ToHtml. Strings are parsed as HTML colours, and a parsed named colour is shown
 * as its HTML form followed by its name. Empty strings, unparseable strings and any other type
 * fall back to ConvertHelper.ToString.
 */
using System;
using System.Drawing;
using ImageHelper = Ralvenor.EnterpriseLibrary.Tools.ImageHelper;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    public class WebStyleFieldDefinitionColorSelect : WebStyleFieldDefinitionBase
    {
        public WebStyleFieldDefinitionColorSelect(WebStyleBase style)
            : base(StyleFieldType.ColorSelect, style)
        {

        }

	    #region IFormattable Members

        /// <summary>
        /// For Color values, ColorTranslator.ToHtml gives a known colour's name (Color.Red gives
        /// "Red") and "#RRGGBB" for others.
        /// </summary>
        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            if (fieldValue is Color)
            {
                Color selectedColor = (Color)fieldValue;

                return ColorTranslator.ToHtml(selectedColor);
            }
            else if (fieldValue is String)
            {
                string selectedHtmlColor = fieldValue as string;

                if(String.IsNullOrEmpty(selectedHtmlColor))
                {
                    return ConvertHelper.ToString(fieldValue);
                }
                else
                {
                    Color? selectedColor = ImageHelper.ConvertHtmlColorToColor(selectedHtmlColor);

                    if (selectedColor.HasValue)
                    {
                        // A parsed named colour is shown as ToHtml output plus ", " and the colour
                        // name.
                        if (selectedColor.Value.IsNamedColor)
                        {
                            return "" + ColorTranslator.ToHtml(selectedColor.Value) + ", " + selectedColor.Value.Name;
                        }
                        else
                        {
                            return ColorTranslator.ToHtml(selectedColor.Value);
                        }
                    }
                    else
                    {
                        // A string that is not a recognised HTML colour is returned through
                        // ConvertHelper.ToString without changes.
                        return ConvertHelper.ToString(fieldValue);
                    }
                }
            }
            else
	        {
                return ConvertHelper.ToString(fieldValue);
	        }
        }

        #endregion

        /// <summary>
        /// Colour fields cannot be resized vertically and are not HTML fields.
        /// </summary>
        public override bool IsCapableOfBeingResizedInY => false;

        public override bool IsHtmlFieldType
        {
            get { return false; }
        }
    }
}
