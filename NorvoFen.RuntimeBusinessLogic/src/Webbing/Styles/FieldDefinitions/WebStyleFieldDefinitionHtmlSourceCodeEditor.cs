using System;
using System.Drawing;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    public class WebStyleFieldDefinitionHtmlSourceCodeEditor : WebStyleFieldDefinitionMultiLineBase
    {
        public WebStyleFieldDefinitionHtmlSourceCodeEditor(WebStyleBase style)
            : base(StyleFieldType.HtmlSourceCodeEditor, style)
        {
            // nothing to do
        }

        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            return ConvertHelper.ToString(fieldValue);
        }

        public override bool IsHtmlFieldType
        {
            get { return true; }
        }
    }
}
