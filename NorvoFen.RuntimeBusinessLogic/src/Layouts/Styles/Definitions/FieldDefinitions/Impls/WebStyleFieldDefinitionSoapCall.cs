/*
 * Describes a non-visual field that carries a SOAP endpoint URL. The URL is kept as a raw string
 * in DynamicSettings.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionSoapCall : WebStyleFieldDefinitionBase
    {
        public WebStyleFieldDefinitionSoapCall(IArticleStyleLike style)
            : base(StyleFieldType.SoapCall, style)
        {
            // Gives the field a localized default name from the resources as soon as it is
            // created.
            Name = Resources.SR_WebStyleFieldDefinitionLine_WebStyleFieldDefinitionLine_SoapCall;
        }

        public override bool IsCapableOfBeingResizedInY
        {
            get { return false; }
        }

        /// <summary>
        /// Stored and returned as is, with no parsing or culture conversion.
        /// </summary>
        public string Url
        {
            get { return DynamicSettings["Url"]; }

            set { DynamicSettings["Url"] = value; }
        }

        public override bool IsHtmlFieldType
        {
            get { return false; }
        }
        
        /// <summary>
        /// The field shows no label and, through IsNonVisual, renders nothing visible. It is still
        /// not marked GUI-only.
        /// </summary>
        public override bool HasLabel
        {
            get { return false; }
        }

        public override bool IsForGuiOnly
        {
            get { return false; }
        }

        public override bool IsNonVisual
        {
            get { return true; }
        }

        /// <summary>
        /// Returns a fresh SOAP-call property grid provider bound to this definition on each read.
        /// </summary>
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get
            {
                return new StyleFieldDefinitionPropertyGridProviderSoapCall(this);
            }
        }
    }
}
