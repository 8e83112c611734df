/*
 * Moves a CSS background gradient setting between a flat key-value store and a CssGradientModel.
 * Each of the four parts is stored under the field name plus a suffix such as "-color". GetModel
 * reads those parts. PutModel trims them, writes them back and also stores the combined CSS text
 * under the bare field name. GetDefaults builds a model from style defaults that use background-*
 * names.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssGradient
{
    public static class CssGradientController
    {
        #region Public Methods (3) 

        public static CssGradientModel GetModel(StringObjectDictionary values, string fieldName)
        {
            // A null conversion result becomes an empty string, so a model read here holds no null
            // parts; GetDefaults applies no such fallback.
            return new CssGradientModel
                {
                    Color = ConvertHelper.ToString(values[fieldName + "-color"]) ?? string.Empty,
                    Gradient = ConvertHelper.ToString(values[fieldName + "-gradient"]) ?? string.Empty,
                    Size = ConvertHelper.ToString(values[fieldName + "-size"]) ?? string.Empty,
                    Repeat = ConvertHelper.ToString(values[fieldName + "-repeat"]) ?? string.Empty,
                };
        }

        public static CssGradientModel GetDefaults(IEnumerable<StyleDefault> defaults)
        {
            // The source is turned into an array once so the four lookups below don't enumerate it
            // again.
            var defaultsA = defaults.ToArray();
            return new CssGradientModel
                {
                    Color = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defaultsA, "background-color")),
                    Gradient = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defaultsA, "background-gradient")),
                    Size = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defaultsA, "background-size")),
                    Repeat = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defaultsA, "background-repeat")),
                };
        }

        public static void PutModel(StringObjectDictionary values, string fieldName, CssGradientModel model)
        {
            // Trimming first keeps the stored parts and the combined string built from them the
            // same.
            model.TrimAll();

            values[fieldName + "-color"] = model.Color;
            values[fieldName + "-gradient"] = model.Gradient;
            values[fieldName + "-size"] = model.Size;
            values[fieldName + "-repeat"] = model.Repeat;

            // For field "bg", the parts go to "bg-color", "bg-gradient", "bg-size" and
            // "bg-repeat", and AsString's declaration text goes to "bg" itself.
            var str = model.AsString();
            values[fieldName] = str;
        }

        #endregion Public Methods 
    }
}
