using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines a multiline field that is converted into HTML with BR's.
	///</summary>
	public class WebStyleFieldDefinitionMultiLineBR : WebStyleFieldDefinitionMultiLineBase
	{
		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionMultiLineBR(WebStyleBase style)
			: base(StyleFieldType.TextBoxMultiLineBR, style)
		{
		}

		/// <summary>
		/// This type reports the same extern-edit and HTML flags as the plain multi-line field.
		/// They differ only in the field type passed to the base.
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
