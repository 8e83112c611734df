/*
 * Defines a single-line drop-down field whose choices are kept as one string in DynamicSettings,
 * joined by ValuesDefaultHelper.PairsSeparator. ListValues converts between that stored form and
 * newline-separated text for editing. Values parses each stored entry into a pair of strings split
 * at "|". The initial height defaults to 1.0 and, like the empty-choice flag, is stored as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public sealed class WebStyleFieldDefinitionDropDownList : WebStyleFieldDefinitionBaseSingleLine
    {
        public WebStyleFieldDefinitionDropDownList(IArticleStyleLike style)
            : base(StyleFieldType.DropDownList, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY => false;

        public override double InitialHeight
        {
            // Invariant culture on both sides keeps a height such as 1.5 stored as "1.5" and
            // parsed back the same under any machine locale. 1.0 is passed to ConvertHelper as the
            // fallback.
            get => ConvertHelper.ToDouble(DynamicSettings["initialHeight"], 1.0, CultureInfo.InvariantCulture);
            set => DynamicSettings["initialHeight"] = value.ToString(CultureInfo.InvariantCulture);
        }

        private IList<string> RawValues
        {
            // RemoveEmptyEntries drops blank entries, so adjacent separators left by empty lines
            // never produce an empty choice.
            get => ConvertHelper.ToString(DynamicSettings["values"], string.Empty)?.Split(new[] { ValuesDefaultHelper.PairsSeparator }, StringSplitOptions.RemoveEmptyEntries);
            set => DynamicSettings["Values"] = value == null ? string.Empty : string.Join(ValuesDefaultHelper.PairsSeparator, value);
        }

        public IEnumerable<Tuple<string, string>> Values
        {
            get
            {
                var l = new List<MyTuple<string, string>>();

                if (RawValues != null)
                {
                    foreach (var s0 in RawValues)
                    {
                        if (!string.IsNullOrEmpty(s0) && s0.Contains("|"))
                        {
                            var arr = s0.Trim().Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                            // Worked cases: "a|Apple" gives ("a", "Apple") and "a|b|c" keeps only
                            // the first two parts, giving ("a", "b"). "x|" splits to one part and
                            // gives ("x", "x"). A lone "|" splits to nothing and falls to default,
                            // giving ("|", "|"). An entry without "|" goes to the else branch and
                            // is paired with itself.
                            switch (arr.Length)
                            {
                                case > 1:
                                    l.Add(new MyTuple<string, string>(arr[0].Trim(), arr[1].Trim()));

                                    break;
                                case > 0:
                                    l.Add(new MyTuple<string, string>(arr[0].Trim(), arr[0].Trim()));

                                    break;
                                default:
                                    l.Add(new MyTuple<string, string>(s0, s0));

                                    break;
                            }
                        }
                        else
                        {
                            l.Add(new MyTuple<string, string>(s0, s0));
                        }
                    }
                }

                return l.ToArray();
            }
        }

        public override string ListValues
        {
            get
            {
                var rawValues = RawValues;

                // Returns null rather than an empty string when nothing is stored; otherwise it
                // returns one choice per line, joined with Environment.NewLine.
                return rawValues == null || !rawValues.ToArray().Any() ? null : string.Join(Environment.NewLine, rawValues.ToArray());
            }

            set
            {
                if (value == null)
                {
                    RawValues = [];
                }
                else
                {
                    var s1 = value;
                    // Normalizes line endings to \n and collapses doubled breaks: "a\r\nb\r\rc"
                    // becomes "a\nb\n\nc" and then "a\nb\nc". Two passes reduce a run of up to
                    // four breaks to one. Any empty lines still left are dropped by the getter's
                    // RemoveEmptyEntries when the entries are read back.
                    s1 = s1.Replace("\r\n", "\n");
                    s1 = s1.Replace("\r", "\n");
                    s1 = s1.Replace("\n\n", "\n");
                    s1 = s1.Replace("\n\n", "\n");

                    RawValues = s1.Split('\n');
                }
            }
        }

        public override bool IsHtmlFieldType => false;

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderList(this);

        [DefaultValue(true)]
        public bool ShowEmptyListValue
        {
            get => ConvertHelper.ToBoolean(DynamicSettings["showEmptyListValue"], true);
            set => DynamicSettings["showEmptyListValue"] = value.ToString();
        }

        public override string FormatString(object fieldValue, WebProject webProject)
        {
            // Drop-down values are shown exactly as stored, with a null result from ConvertHelper
            // mapped to an empty string.
            return ConvertHelper.ToString(fieldValue) ?? string.Empty;
        }
    }
}
