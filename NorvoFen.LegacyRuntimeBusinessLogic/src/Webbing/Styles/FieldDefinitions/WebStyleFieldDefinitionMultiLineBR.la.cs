/*
 * Defines the TextBoxMultiLineBR field type, which is edited externally, treated as an HTML field
 * and shown with the general-purpose property grid provider. Its height-resize behaviour is
 * inherited from the multi-line base.
 */
using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionMultiLineBR : WebStyleFieldDefinitionMultiLineBase
	{
		public WebStyleFieldDefinitionMultiLineBR(WebStyleBase style)
			: base(StyleFieldType.TextBoxMultiLineBR, style)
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
