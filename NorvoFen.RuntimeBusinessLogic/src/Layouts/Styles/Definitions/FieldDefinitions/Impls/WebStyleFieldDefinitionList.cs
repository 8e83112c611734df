/*
 * Stores the choices of a drop-down list field in the field's DynamicSettings and turns them back
 * into (text, value) pairs for use. ListValues is the editing form: one entry per line. RawValues
 * is the stored form: the same entries joined with ValuesDefaultHelper.PairsSeparator under the
 * "values" key. Values parses each stored entry as "text|value". The other members fix the field's
 * layout behaviour, supply its property-grid provider and render a value as plain text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;


namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public sealed class WebStyleFieldDefinitionList : WebStyleFieldDefinitionBaseSingleLine
    {
        public WebStyleFieldDefinitionList(IArticleStyleLike style) : base(StyleFieldType.DropDownList, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY => false;

        /// <summary>
        /// Vertical resizing is turned off above, but the starting height is still kept as
        /// invariant-culture text under "initialHeight". A value such as 1.5 is written and read as
        /// "1.5" whatever the machine culture is.
        /// </summary>
        public override double InitialHeight
        {
            get => ConvertHelper.ToDouble(DynamicSettings["initialHeight"], 1.0, CultureInfo.InvariantCulture);
            set => DynamicSettings["initialHeight"] = value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An empty or missing "values" setting yields an empty list, not null, because empty
        /// entries are dropped on split. Setting null stores an empty string, which reads back as
        /// that same empty list.
        /// </summary>
        private IList<string>? RawValues
        {
            get =>
                ConvertHelper.ToString(DynamicSettings["values"], string.Empty)?.Split(new[] {ValuesDefaultHelper.PairsSeparator}, StringSplitOptions.RemoveEmptyEntries);
            set =>
                DynamicSettings["values"] = value == null ? string.Empty : string.Join(ValuesDefaultHelper.PairsSeparator, value);
        }

        /// <summary>
        /// Each entry containing "|" is trimmed and split on "|" with empty parts removed, then
        /// mapped to a (text, value) pair. For example, "Red|r" gives (Red, r), "Red|" gives (Red,
        /// Red) and "|r" gives (r, r). The result is copied to an array, so callers get a snapshot
        /// rather than a live view.
        /// </summary>
        public IEnumerable<Tuple<string, string>> Values
        {
            get
            {
                var result = new List<MyTuple<string, string>>();

                if (RawValues != null)
                {
                    foreach (var rawValue in RawValues)
                    {
                        if (!string.IsNullOrEmpty(rawValue) && rawValue.Contains("|"))
                        {
                            var contentAndValue = rawValue.Trim().Split(new[] {"|"}, StringSplitOptions.RemoveEmptyEntries);
                            switch (contentAndValue.Length)
                            {
                                // Only the first two parts are used, so "a|b|c" becomes (a, b) and
                                // "c" is dropped.
                                case > 1:
                                    result.Add(new MyTuple<string, string>(contentAndValue[0].Trim(), contentAndValue[1].Trim()));
                                    break;
                                case > 0:
                                    result.Add(new MyTuple<string, string>(contentAndValue[0].Trim(), contentAndValue[0].Trim()));
                                    break;
                                // An entry made only of separators, such as "|", leaves no parts
                                // and is kept as-is for both text and value.
                                default:
                                    result.Add(new MyTuple<string, string>(rawValue, rawValue));
                                    break;
                            }
                        }
                        else
                        {
                            // Entries without "|" use the whole untrimmed entry as both text and
                            // value.
                            result.Add(new MyTuple<string, string>(rawValue, rawValue));
                        }
                    }
                }

                var array = result.ToArray();
                return array;
            }
        }

        public override string ListValues
        {
            get
            {
                var rawValues = RawValues;
                if (rawValues == null)
                {
                    return null;
                }

                var test = rawValues.ToArray();
                // An empty list reads as null rather than "". Entries are joined with
                // Environment.NewLine, so text set with bare "\n" comes back with the platform
                // line ending.
                return !test.Any() ? null : string.Join(Environment.NewLine, test);
            }
            set
            {
                if (value == null)
                {
                    RawValues = Array.Empty<string>();
                }
                else
                {
                    // Line endings are normalised to "\n" first, so Windows, old Mac and Unix
                    // input all split the same way.
                    var test = value;
                    test = test.Replace("\r\n", "\n");
                    test = test.Replace("\r", "\n");
                    // Two passes shrink blank-line runs: "\n\n\n\n" becomes "\n\n" and then "\n".
                    // Any empty lines left after splitting are dropped when RawValues is read
                    // back.
                    test = test.Replace("\n\n", "\n");
                    test = test.Replace("\n\n", "\n");

                    RawValues = test.Split('\n');
                }
            }
        }

        #region overrides

        public override bool IsHtmlFieldType => false;

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider =>
            new StyleFieldDefinitionPropertyGridProviderList(this);

        /// <summary>
        /// Stored with bool.ToString() as "True" or "False". The getter passes true along with the
        /// stored value, matching the DefaultValue attribute that designers and property grids use.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowEmptyListValue
        {
            get => ConvertHelper.ToBoolean(DynamicSettings["showEmptyListValue"], true);
            set => DynamicSettings["showEmptyListValue"] = value.ToString();
        }

        /// <summary>
        /// The web project is not used. The value is converted straight to text, and null gives an
        /// empty string.
        /// </summary>
        public override string FormatString(object fieldValue, WebProject webProject)
        {
            return ConvertHelper.ToString(fieldValue) ?? string.Empty;
        }

        #endregion
    }
}
