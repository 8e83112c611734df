using System;
using System.Drawing;
using Zeta.EnterpriseLibrary.Tools;
using Zeta.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
    public class WebStyleFieldDefinitionColorSelect : WebStyleFieldDefinitionBase
    {
        public WebStyleFieldDefinitionColorSelect(WebStyleBase style)
            : base(StyleFieldType.ColorSelect, style)
        {

        }

	    #region IFormattable Members

        /// <summary>
        /// A Color gives its HTML form. A recognised colour string gives its HTML form, followed by
        /// ", name" for named colours. Null, empty or unparsable values come back through
        /// ConvertHelper.ToString.
        /// </summary>
        public override string FormatString(object fieldValue)
        {
            if (fieldValue is Color)
            {
                Color selectedColor = (Color)fieldValue;

                return ImageHelper.ConvertColorToHtmlColor(selectedColor);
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
                    // Parsing may fail, and the result is null in that case. The original text is
                    // then returned unchanged instead of raising an error.
                    Color? selectedColor = ImageHelper.ConvertHtmlColorToColor(selectedHtmlColor);

                    if (selectedColor.HasValue)
                    {
                        if (selectedColor.Value.IsNamedColor)
                        {
                            return "" + ImageHelper.ConvertColorToHtmlColor(selectedColor.Value) + ", " + selectedColor.Value.Name;
                        }
                        else
                        {
                            return ImageHelper.ConvertColorToHtmlColor(selectedColor.Value);
                        }
                    }
                    else
                    {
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

        public override bool IsHtmlFieldType
        {
            get { return false; }
        }
    }
}
