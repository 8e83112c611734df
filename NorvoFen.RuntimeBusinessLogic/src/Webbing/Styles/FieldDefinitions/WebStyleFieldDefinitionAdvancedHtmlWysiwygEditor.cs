using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///HTML text that is edited with the advanced WYSIWYG editor.
	///</summary>
	public class WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor : WebStyleFieldDefinitionMultiLineBase
	{
		public WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor(WebStyleBase style)
			: base(StyleFieldType.AdvancedHtmlWysiwygEditor, style)
		{
		}

		public override bool IsExternEditField
		{
			get { return true; }
		}

		public override bool IsHtmlFieldType
		{
			get { return true; }
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get { return new StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(this); }
		}
	}
}
