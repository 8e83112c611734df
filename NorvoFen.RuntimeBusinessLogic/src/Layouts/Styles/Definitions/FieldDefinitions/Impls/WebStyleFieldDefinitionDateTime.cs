/*
 * Defines a single-line date field that cannot be resized vertically and is not HTML. It keeps a
 * show-time flag as text in DynamicSettings. Formatting turns DateTime values into a date-only
 * short string, returns an empty string for null, and hands every other value to the base class.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionDateTime : WebStyleFieldDefinitionBaseSingleLine
    {
        public WebStyleFieldDefinitionDateTime(IArticleStyleLike style)
            : base(StyleFieldType.DateTime, style)
        {
        }
        public override bool IsCapableOfBeingResizedInY => false;
        public override bool IsHtmlFieldType => false;

        public bool AlsoShowTime
        {
            // The flag round-trips through DynamicSettings as text: the setter writes
            // bool.ToString() and the getter converts that text back with ConvertHelper.ToBoolean.
            get => ConvertHelper.ToBoolean(DynamicSettings["alsoShowTime"]);
            set => DynamicSettings["alsoShowTime"] = value.ToString();
        }

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderDateTime(this);

        public override string FormatString(object fieldValue, WebProject webProject)
        {
            if (fieldValue == null)
            {
                return string.Empty;
            }

            if (fieldValue is DateTime)
            {
                // Taking .Date drops the time of day, so a value at any hour prints the same as
                // midnight of that day. The "d" standard pattern then applies the current
                // culture's short date layout.
                var d = ConvertHelper.ToDateTime(fieldValue).Date;

                return d.ToString("d");
            }

            return base.FormatString(fieldValue, webProject);
        }
    }
}
