using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Designers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Operations;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ZetaPageTags;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.StaticAccerssors;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
    public class WebStyleFieldDefinitionHtmlSourceCodeEditor : WebStyleFieldDefinitionMultiLineBase
    {
        public WebStyleFieldDefinitionHtmlSourceCodeEditor(WebStyleBase style)
            : base(StyleFieldType.HtmlSourceCodeEditor, style)
        {
            // nothing to do
        }

        public override string FormatString(object fieldValue)
        {
            return ConvertHelper.ToString(fieldValue);
        }

        public override bool IsHtmlFieldType
        {
            get { return true; }
        }
    }
}
