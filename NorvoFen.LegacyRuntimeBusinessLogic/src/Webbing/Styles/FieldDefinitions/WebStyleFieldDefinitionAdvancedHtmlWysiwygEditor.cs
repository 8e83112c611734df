using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	/// <summary>
	/// Simple HTML editor field that is edited outside the field and holds HTML.
	/// </summary>
	public class WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor : WebStyleFieldDefinitionMultiLineBase
	{
		public WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor(WebStyleBase style) : 
			base(StyleFieldType.AdvancedHtmlWysiwygEditor, style) 
		{
		}

		public override bool IsExternEditField { get { return true; } }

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
