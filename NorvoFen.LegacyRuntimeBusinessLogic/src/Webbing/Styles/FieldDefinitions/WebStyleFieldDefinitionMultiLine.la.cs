/*
 * Defines a multi-line text field that, unlike the BR variant, reports itself as resizable in
 * height. It is edited externally, counts as an HTML field and uses the general-purpose property
 * grid provider.
 */
using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions 
{
	public class WebStyleFieldDefinitionMultiLine : WebStyleFieldDefinitionMultiLineBase 
	{
		public WebStyleFieldDefinitionMultiLine(WebStyleBase style) 
			: base(StyleFieldType.TextBoxMultiLine, style)
		{
		}

		public override bool IsCapableOfBeingResizedInY { get { return true; } }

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
