/*
 * Keeps a gradient selection in a StringObjectDictionary under one field name: entries with the
 * suffixes "-color", "-gradient", "-size" and "-repeat", plus the bare field name, which holds the
 * CSS composed by AsString. Besides reading and writing that group, it compares, clones and tests
 * models and builds one from style defaults. Most methods accept null arguments and fall back to
 * empty results instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssGradient
{
    public static class CssGradientController
    {
        /// <summary>
        /// Two nulls are equal and one null is unequal; otherwise all four parts must match under
        /// stringEquals.
        /// </summary>
        public static bool AreModelsEqual(CssGradientModel m1, CssGradientModel m2)
        {
            if (m1 == null && m2 == null)
            {
                return true;
            }
            if (m1 == null || m2 == null)
            {
                return false;
            }
            return stringEquals(m1.Color, m2.Color) && stringEquals(m1.Gradient, m2.Gradient) && stringEquals(m1.Size, m2.Size) && stringEquals(m1.Repeat, m2.Repeat);
        }

        /// <summary>
        /// Copies the four string references into a new model; null gives null.
        /// </summary>
        public static CssGradientModel CloneModel(CssGradientModel model)
        {
            if (model != null)
            {
                return new CssGradientModel()
                {
                    Color = model.Color,
                    Gradient = model.Gradient,
                    Size = model.Size,
                    Repeat = model.Repeat
                };
            }
            return null;
        }

        private static bool stringEquals(string s1, string s2)
        {
            // Null, empty and whitespace-only values count as equal to each other. Other values
            // are compared case-insensitively but not trimmed, so "red" and " red" differ.
            return (string.IsNullOrWhiteSpace(s1) && string.IsNullOrWhiteSpace(s2)) || string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True for null or when all four parts are blank.
        /// </summary>
        public static bool IsEmpty(CssGradientModel model)
        {
            if (model == null)
            {
                return true;
            }
            return string.IsNullOrWhiteSpace(model.Color) && string.IsNullOrWhiteSpace(model.Gradient) && string.IsNullOrWhiteSpace(model.Size) && string.IsNullOrWhiteSpace(model.Repeat);
        }

        /// <summary>
        /// True when any of the four suffixed keys or the bare field name is present.
        /// </summary>
        public static bool HasModelKeys(StringObjectDictionary values, string fieldName)
        {
            if (values == null || string.IsNullOrWhiteSpace(fieldName))
            {
                return false;
            }
            return (values.ContainsKey(fieldName + "-color") || values.ContainsKey(fieldName + "-gradient") || values.ContainsKey(fieldName + "-size") || values.ContainsKey(fieldName + "-repeat") || values.ContainsKey(fieldName));
        }

        /// <summary>
        /// A null dictionary is allowed, and any part that converts to null becomes an empty
        /// string.
        /// </summary>
        public static CssGradientModel GetModel(StringObjectDictionary values, string fieldName)
        {
            return new CssGradientModel()
            {
                Color = ConvertHelper.ToString(values?[fieldName + "-color"]) ?? string.Empty,
                Gradient = ConvertHelper.ToString(values?[fieldName + "-gradient"]) ?? string.Empty,
                Size = ConvertHelper.ToString(values?[fieldName + "-size"]) ?? string.Empty,
                Repeat = ConvertHelper.ToString(values?[fieldName + "-repeat"]) ?? string.Empty,
            };
        }

        /// <summary>
        /// A null defaults sequence is allowed and leaves every part as whatever
        /// ConvertHelper.ToString returns for null.
        /// </summary>
        public static CssGradientModel GetDefaults(IEnumerable<StyleDefault> defaults)
        {
            var _defaults = defaults?.ToArray();
            return new CssGradientModel()
            {
                Color = ConvertHelper.ToString(_defaults?.GetDefault("background-color")),
                Gradient = ConvertHelper.ToString(_defaults?.GetDefault("background-gradient")),
                Size = ConvertHelper.ToString(_defaults?.GetDefault("background-size")),
                Repeat = ConvertHelper.ToString(_defaults?.GetDefault("background-repeat"))
            };
        }

        public static void PutModel(StringObjectDictionary values, string fieldName, CssGradientModel model)
        {
            if (values == null || string.IsNullOrWhiteSpace(fieldName))
            {
                // Without a dictionary or a usable field name, nothing is written.
                return;
            }
            // A null model is allowed here: the parts are stored as null and AsString returns an
            // empty string, because every helper reads the model with null-conditionals.
            model.TrimAll();
            values[fieldName + "-color"] = model?.Color;
            values[fieldName + "-gradient"] = model?.Gradient;
            values[fieldName + "-size"] = model?.Size;
            values[fieldName + "-repeat"] = model?.Repeat;
            values[fieldName] = model.AsString();
        }
    }
}
