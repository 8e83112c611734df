using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines a simple HTML WYSIWYG editor.
	///</summary>
	public class WebStyleFieldDefinitionSimpleHtmlWysiwygEditor : WebStyleFieldDefinitionMultiLineBase
	{
		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionSimpleHtmlWysiwygEditor(WebStyleBase style)
			: base(StyleFieldType.SimpleHtmlWysiwygEditor, style)
		{
		}

		/// <summary>
		/// This type holds HTML and is edited externally, like the other multi-line based types.
		/// </summary>
		public override bool IsExternEditField
		{
			get { return true; }
		}

		public override bool IsHtmlFieldType
		{
			get { return true; }
		}

		/// <summary>
		/// A provider for a property grid.
		/// </summary>
		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get
			{
				return new StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(this);
			}
		}

	}
}
