/*
 * Describes the settings of a single-line numeric up/down field in an article style. Its lower and
 * upper bounds are kept as invariant-culture strings in the inherited DynamicSettings dictionary,
 * and the property grid is built by a dedicated provider.
 */
using System.Globalization;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionSingleLineUpDown :
          WebStyleFieldDefinitionBaseSingleLine
    {
        /// <summary>
        /// Passes the SingleLineUpDown field type to the base, so the base class knows which kind
        /// of field this definition describes.
        /// </summary>
        public WebStyleFieldDefinitionSingleLineUpDown(IArticleStyleLike style)
            : base(StyleFieldType.SingleLineUpDown, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY
        {
            get { return false; }
        }

        /// <summary>
        /// The lower bound is read from the "MinimumValue" setting. The getter passes no explicit
        /// fallback, unlike MaximumValue.
        /// </summary>
        public int MinimumValue
        {
            get
            {
                return ConvertHelper.ToInt32(DynamicSettings["MinimumValue"], CultureInfo.InvariantCulture);
            }
            // Writes with the invariant culture so the stored text parses the same way on any
            // server culture. For example, -5 is stored as "-5".
            set { DynamicSettings["MinimumValue"] = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The upper bound is read from the "MaximumValue" setting, with 100 passed as the fallback
        /// value.
        /// </summary>
        public int MaximumValue
        {
            get
            {
                return ConvertHelper.ToInt32(DynamicSettings["MaximumValue"], 100, CultureInfo.InvariantCulture);
            }
            set { DynamicSettings["MaximumValue"] = value.ToString(CultureInfo.InvariantCulture); }
        }

        public override bool IsHtmlFieldType
        {
            get { return false; }
        }

        /// <summary>
        /// A new provider wrapping this instance is created on every read, so no provider state is
        /// kept between calls.
        /// </summary>
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get
            {
                return new StyleFieldDefinitionPropertyGridProviderSingleLineUpDown(this);
            }
        }
    }
}
