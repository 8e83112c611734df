using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	/// <summary>
	/// Property grid helper for the field types that have no own one: adds the general settings of a field.
	/// </summary>
	public class StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase : StyleFieldDefinitionPropertyGridProviderBase
	{
		protected internal StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Whether the field is shown as a single line.
		/// </summary>
		public virtual bool TreatAsSingleLine
		{
			get { return Owner.TreatAsSingleLine; }
			set { Owner.TreatAsSingleLine = value; }
		}
	}
}
