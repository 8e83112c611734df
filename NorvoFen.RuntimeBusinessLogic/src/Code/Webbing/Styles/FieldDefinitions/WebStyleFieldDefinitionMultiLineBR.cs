/*
 * Defines the TextBoxMultiLineBR multi-line style field, which reports itself as edited externally
 * and as an HTML field type and takes all other behaviour from its multi-line base.
 */
using Zeta.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
    public class WebStyleFieldDefinitionMultiLineBR : WebStyleFieldDefinitionMultiLineBase
	{
        public WebStyleFieldDefinitionMultiLineBR(WebStyleBase style)
            : base(StyleFieldType.TextBoxMultiLineBR, style)
		{
		}

		public override bool IsExternEditField { get { return true; } }
        public override bool IsHtmlFieldType { get { return true; } }
	}
}
