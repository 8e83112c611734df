/*
 * Describes a single-line text box field with a password flag and a character limit, both stored
 * in DynamicSettings. When the password flag is set, formatting returns an empty string instead of
 * the value.
 */
using System.Globalization;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionTextBoxSingleLine :
          WebStyleFieldDefinitionBaseSingleLine
    {
        public WebStyleFieldDefinitionTextBoxSingleLine(IArticleStyleLike style)
            : base(StyleFieldType.TextBoxSingleLine, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY
        {
            get { return false; }
        }

        /// <summary>
        /// Stored as "True" or "False". The getter passes no explicit fallback.
        /// </summary>
        public bool IsPassword
        {
            get { return ConvertHelper.ToBoolean(DynamicSettings["IsPassword"]); }
            set { DynamicSettings["IsPassword"] = value.ToString(); }
        }

        /// <summary>
        /// Read and written with the invariant culture. The getter passes no explicit fallback.
        /// </summary>
        public int MaxCharacters
        {
            get
            {
                return ConvertHelper.ToInt32(DynamicSettings["MaxCharacters"], CultureInfo.InvariantCulture);
            }
            set { DynamicSettings["MaxCharacters"] = value.ToString(CultureInfo.InvariantCulture); }
        }

        public override bool IsHtmlFieldType
        {
            get { return false; }
        }

        /// <summary>
        /// A new provider bound to this definition is created on every read.
        /// </summary>
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get
            {
                return new StyleFieldDefinitionPropertyGridProviderTextBoxSingleLine(this);
            }
        }

        /// <summary>
        /// For password fields, the value is never turned into text and an empty string is
        /// returned. All other values go through the base formatting unchanged.
        /// </summary>
        public override string FormatString(object fieldValue, WebProject webProject)
        {
            if (IsPassword)
                return string.Empty;
            else
                return base.FormatString(fieldValue, webProject);
        }
    }
}
