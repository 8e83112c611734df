/*
 * Grid provider for the plain image-select field; it declares no grid properties of its own.
 */
using System.ComponentModel;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionImageSelectPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region ctor

		protected internal StyleFieldDefinitionImageSelectPropertyGridProvider(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Typed owner, hidden from the grid; nothing in this class reads it.
		/// </summary>
		[Browsable(false)]
		protected new WebStyleFieldDefinitionImageSelect Owner
		{
			get { return (WebStyleFieldDefinitionImageSelect)base.Owner; }
		}

		#endregion
	}
}
